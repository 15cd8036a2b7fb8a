namespace LANLENOR
{
    partial class frmOrdemCompra
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmOrdemCompra));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbSair = new FontAwesome.Sharp.IconToolStripButton();
            this.tsbSalvarEnviar = new FontAwesome.Sharp.IconToolStripButton();
            this.tsbGuardar = new FontAwesome.Sharp.IconToolStripButton();
            this.tsbAdicinar = new FontAwesome.Sharp.IconToolStripButton();
            this.tsbAlterar = new FontAwesome.Sharp.IconToolStripButton();
            this.tsbClearUpload = new FontAwesome.Sharp.IconToolStripButton();
            this.tsbExcluirPerm = new FontAwesome.Sharp.IconToolStripButton();
            this.tsbRecuperarExcluido = new FontAwesome.Sharp.IconToolStripButton();
            this.tsbExcluir = new FontAwesome.Sharp.IconToolStripButton();
            this.tsbSendUpload = new FontAwesome.Sharp.IconToolStripButton();
            this.tslTotalResultado = new System.Windows.Forms.ToolStripLabel();
            this.tsbAtualizaGrid = new FontAwesome.Sharp.IconToolStripButton();
            this.dgvDatos = new System.Windows.Forms.DataGridView();
            this.id_ordem_compra = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_codigo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cli_nome = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_status_percent = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_data_ordem_compra = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_data_recebimento = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_data_divulgacao_interna = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_data_entrega_cliente = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_data_entrega_proveedor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_timestamp = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_comentario = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_status_ordem_compra = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_id_cliente = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cli_unidade = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.oc_id_arquivo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivo_codigo_arquivo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.arquivo_revisao = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_area_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_posto_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_grupo_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.txt_frmOrdemCompra_buscar = new System.Windows.Forms.TextBox();
            this.pnl_frmOrdemCompra_edt = new System.Windows.Forms.Panel();
            this.label11 = new System.Windows.Forms.Label();
            this.txtIdDocumentoEntrada = new System.Windows.Forms.TextBox();
            this.btnClearDtpDataOrdemCompra = new System.Windows.Forms.Button();
            this.btnClearDtpDataRecebimento = new System.Windows.Forms.Button();
            this.btnClearDtpDataDivulgacaoInterna = new System.Windows.Forms.Button();
            this.btnClearDtpDataEntregaProveedor = new System.Windows.Forms.Button();
            this.btnClearDtpDataEntregaCliente = new System.Windows.Forms.Button();
            this.btnDocOrdemCompra = new System.Windows.Forms.Button();
            this.btnOpenFrmCliente = new System.Windows.Forms.Button();
            this.dtpDataEntregaProveedor = new System.Windows.Forms.DateTimePicker();
            this.dtpDataEntregaCliente = new System.Windows.Forms.DateTimePicker();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.dtpDataDivulgacaoInterna = new System.Windows.Forms.DateTimePicker();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.dtpDataRecebimento = new System.Windows.Forms.DateTimePicker();
            this.dtpDataOrdemCompra = new System.Windows.Forms.DateTimePicker();
            this.label3 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.txtComentario = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtNomeCliente = new System.Windows.Forms.TextBox();
            this.txtRevisionDocumentoEntrada = new System.Windows.Forms.TextBox();
            this.txtDocumentoEntrada = new System.Windows.Forms.TextBox();
            this.txtOrdemCompra = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).BeginInit();
            this.pnl_frmOrdemCompra_edt.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.toolStrip1, 22);
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBar,
            this.toolStripLabel,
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
            this.tsbSendUpload,
            this.tslTotalResultado});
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
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // tsbSair
            // 
            this.tsbSair.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSair.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSair.IconChar = FontAwesome.Sharp.IconChar.RightFromBracket;
            this.tsbSair.IconColor = System.Drawing.Color.SteelBlue;
            this.tsbSair.IconFont = FontAwesome.Sharp.IconFont.Auto;
            this.tsbSair.IconSize = 24;
            resources.ApplyResources(this.tsbSair, "tsbSair");
            this.tsbSair.Name = "tsbSair";
            this.tsbSair.Click += new System.EventHandler(this.tsbSair_Click);
            // 
            // tsbSalvarEnviar
            // 
            this.tsbSalvarEnviar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSalvarEnviar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSalvarEnviar.IconChar = FontAwesome.Sharp.IconChar.PaperPlane;
            this.tsbSalvarEnviar.IconColor = System.Drawing.Color.SteelBlue;
            this.tsbSalvarEnviar.IconFont = FontAwesome.Sharp.IconFont.Auto;
            this.tsbSalvarEnviar.IconSize = 24;
            resources.ApplyResources(this.tsbSalvarEnviar, "tsbSalvarEnviar");
            this.tsbSalvarEnviar.Name = "tsbSalvarEnviar";
            // 
            // tsbGuardar
            // 
            this.tsbGuardar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbGuardar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbGuardar.IconChar = FontAwesome.Sharp.IconChar.FloppyDisk;
            this.tsbGuardar.IconColor = System.Drawing.Color.SteelBlue;
            this.tsbGuardar.IconFont = FontAwesome.Sharp.IconFont.Auto;
            this.tsbGuardar.IconSize = 24;
            resources.ApplyResources(this.tsbGuardar, "tsbGuardar");
            this.tsbGuardar.Name = "tsbGuardar";
            // 
            // tsbAdicinar
            // 
            this.tsbAdicinar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAdicinar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAdicinar.IconChar = FontAwesome.Sharp.IconChar.Plus;
            this.tsbAdicinar.IconColor = System.Drawing.Color.SeaGreen;
            this.tsbAdicinar.IconFont = FontAwesome.Sharp.IconFont.Auto;
            this.tsbAdicinar.IconSize = 24;
            resources.ApplyResources(this.tsbAdicinar, "tsbAdicinar");
            this.tsbAdicinar.Name = "tsbAdicinar";
            this.tsbAdicinar.Click += new System.EventHandler(this.tsbAdicinar_Click);
            // 
            // tsbAlterar
            // 
            this.tsbAlterar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAlterar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAlterar.IconChar = FontAwesome.Sharp.IconChar.PenToSquare;
            this.tsbAlterar.IconColor = System.Drawing.Color.DarkOrange;
            this.tsbAlterar.IconFont = FontAwesome.Sharp.IconFont.Auto;
            this.tsbAlterar.IconSize = 24;
            resources.ApplyResources(this.tsbAlterar, "tsbAlterar");
            this.tsbAlterar.Name = "tsbAlterar";
            this.tsbAlterar.Click += new System.EventHandler(this.tsbAlterar_Click);
            // 
            // tsbClearUpload
            // 
            this.tsbClearUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbClearUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbClearUpload.IconChar = FontAwesome.Sharp.IconChar.Eraser;
            this.tsbClearUpload.IconColor = System.Drawing.Color.SteelBlue;
            this.tsbClearUpload.IconFont = FontAwesome.Sharp.IconFont.Auto;
            this.tsbClearUpload.IconSize = 24;
            resources.ApplyResources(this.tsbClearUpload, "tsbClearUpload");
            this.tsbClearUpload.Name = "tsbClearUpload";
            this.tsbClearUpload.Click += new System.EventHandler(this.tsbClearUpload_Click);
            // 
            // tsbRecuperarExcluido
            // 
            this.tsbRecuperarExcluido.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbRecuperarExcluido.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRecuperarExcluido.IconChar = FontAwesome.Sharp.IconChar.TrashCanArrowUp;
            this.tsbRecuperarExcluido.IconColor = System.Drawing.Color.SeaGreen;
            this.tsbRecuperarExcluido.IconFont = FontAwesome.Sharp.IconFont.Auto;
            this.tsbRecuperarExcluido.IconSize = 24;
            resources.ApplyResources(this.tsbRecuperarExcluido, "tsbRecuperarExcluido");
            this.tsbRecuperarExcluido.Name = "tsbRecuperarExcluido";
            this.tsbRecuperarExcluido.Click += new System.EventHandler(this.tsbRecuperarExcluido_Click);
            // 
            // tsbExcluirPerm
            // 
            this.tsbExcluirPerm.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluirPerm.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluirPerm.IconChar = FontAwesome.Sharp.IconChar.TrashCan;
            this.tsbExcluirPerm.IconColor = System.Drawing.Color.Firebrick;
            this.tsbExcluirPerm.IconFont = FontAwesome.Sharp.IconFont.Auto;
            this.tsbExcluirPerm.IconSize = 24;
            resources.ApplyResources(this.tsbExcluirPerm, "tsbExcluirPerm");
            this.tsbExcluirPerm.Name = "tsbExcluirPerm";
            this.tsbExcluirPerm.Click += new System.EventHandler(this.tsbExcluirPerm_Click);
            // 
            // tsbExcluir
            // 
            this.tsbExcluir.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluir.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluir.IconChar = FontAwesome.Sharp.IconChar.Trash;
            this.tsbExcluir.IconColor = System.Drawing.Color.IndianRed;
            this.tsbExcluir.IconFont = FontAwesome.Sharp.IconFont.Auto;
            this.tsbExcluir.IconSize = 24;
            resources.ApplyResources(this.tsbExcluir, "tsbExcluir");
            this.tsbExcluir.Name = "tsbExcluir";
            this.tsbExcluir.Click += new System.EventHandler(this.tsbExcluir_Click);
            // 
            // tsbSendUpload
            // 
            this.tsbSendUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSendUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSendUpload.IconChar = FontAwesome.Sharp.IconChar.Upload;
            this.tsbSendUpload.IconColor = System.Drawing.Color.SteelBlue;
            this.tsbSendUpload.IconFont = FontAwesome.Sharp.IconFont.Auto;
            this.tsbSendUpload.IconSize = 24;
            resources.ApplyResources(this.tsbSendUpload, "tsbSendUpload");
            this.tsbSendUpload.Name = "tsbSendUpload";
            // 
            // tslTotalResultado
            // 
            this.tslTotalResultado.Name = "tslTotalResultado";
            resources.ApplyResources(this.tslTotalResultado, "tslTotalResultado");
            // 
            // tsbAtualizaGrid
            // 
            this.tsbAtualizaGrid.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAtualizaGrid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAtualizaGrid.IconChar = FontAwesome.Sharp.IconChar.ArrowsRotate;
            this.tsbAtualizaGrid.IconColor = System.Drawing.Color.SteelBlue;
            this.tsbAtualizaGrid.IconFont = FontAwesome.Sharp.IconFont.Auto;
            this.tsbAtualizaGrid.IconSize = 24;
            resources.ApplyResources(this.tsbAtualizaGrid, "tsbAtualizaGrid");
            this.tsbAtualizaGrid.Name = "tsbAtualizaGrid";
            this.tsbAtualizaGrid.Click += new System.EventHandler(this.tsbAtualizaGrid_Click);
            // 
            // dgvDatos
            // 
            this.dgvDatos.AllowUserToAddRows = false;
            this.dgvDatos.AllowUserToDeleteRows = false;
            this.dgvDatos.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvDatos.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDatos.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.id_ordem_compra,
            this.oc_codigo,
            this.cli_nome,
            this.oc_status_percent,
            this.oc_data_ordem_compra,
            this.oc_data_recebimento,
            this.oc_data_divulgacao_interna,
            this.oc_data_entrega_cliente,
            this.oc_data_entrega_proveedor,
            this.oc_timestamp,
            this.oc_comentario,
            this.oc_status_ordem_compra,
            this.oc_id_cliente,
            this.cli_unidade,
            this.oc_id_arquivo,
            this.arquivo_codigo_arquivo,
            this.arquivo_revisao,
            this.lp_fk_id_area_acesso,
            this.lp_fk_id_posto_acesso,
            this.lp_fk_id_grupo_acesso});
            this.tableLayoutPanel1.SetColumnSpan(this.dgvDatos, 20);
            resources.ApplyResources(this.dgvDatos, "dgvDatos");
            this.dgvDatos.Name = "dgvDatos";
            this.dgvDatos.ReadOnly = true;
            this.dgvDatos.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDatos_CellClick);
            this.dgvDatos.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDatos_CellDoubleClick);
            this.dgvDatos.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dgvDatos_Scroll);
            // 
            // id_ordem_compra
            // 
            resources.ApplyResources(this.id_ordem_compra, "id_ordem_compra");
            this.id_ordem_compra.Name = "id_ordem_compra";
            this.id_ordem_compra.ReadOnly = true;
            // 
            // oc_codigo
            // 
            this.oc_codigo.FillWeight = 120F;
            resources.ApplyResources(this.oc_codigo, "oc_codigo");
            this.oc_codigo.Name = "oc_codigo";
            this.oc_codigo.ReadOnly = true;
            // 
            // cli_nome
            // 
            resources.ApplyResources(this.cli_nome, "cli_nome");
            this.cli_nome.Name = "cli_nome";
            this.cli_nome.ReadOnly = true;
            // 
            // oc_status_percent
            // 
            resources.ApplyResources(this.oc_status_percent, "oc_status_percent");
            this.oc_status_percent.Name = "oc_status_percent";
            this.oc_status_percent.ReadOnly = true;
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
            // oc_timestamp
            // 
            resources.ApplyResources(this.oc_timestamp, "oc_timestamp");
            this.oc_timestamp.Name = "oc_timestamp";
            this.oc_timestamp.ReadOnly = true;
            // 
            // oc_comentario
            // 
            resources.ApplyResources(this.oc_comentario, "oc_comentario");
            this.oc_comentario.Name = "oc_comentario";
            this.oc_comentario.ReadOnly = true;
            // 
            // oc_status_ordem_compra
            // 
            resources.ApplyResources(this.oc_status_ordem_compra, "oc_status_ordem_compra");
            this.oc_status_ordem_compra.Name = "oc_status_ordem_compra";
            this.oc_status_ordem_compra.ReadOnly = true;
            // 
            // oc_id_cliente
            // 
            resources.ApplyResources(this.oc_id_cliente, "oc_id_cliente");
            this.oc_id_cliente.Name = "oc_id_cliente";
            this.oc_id_cliente.ReadOnly = true;
            // 
            // cli_unidade
            // 
            resources.ApplyResources(this.cli_unidade, "cli_unidade");
            this.cli_unidade.Name = "cli_unidade";
            this.cli_unidade.ReadOnly = true;
            // 
            // oc_id_arquivo
            // 
            resources.ApplyResources(this.oc_id_arquivo, "oc_id_arquivo");
            this.oc_id_arquivo.Name = "oc_id_arquivo";
            this.oc_id_arquivo.ReadOnly = true;
            // 
            // arquivo_codigo_arquivo
            // 
            resources.ApplyResources(this.arquivo_codigo_arquivo, "arquivo_codigo_arquivo");
            this.arquivo_codigo_arquivo.Name = "arquivo_codigo_arquivo";
            this.arquivo_codigo_arquivo.ReadOnly = true;
            // 
            // arquivo_revisao
            // 
            resources.ApplyResources(this.arquivo_revisao, "arquivo_revisao");
            this.arquivo_revisao.Name = "arquivo_revisao";
            this.arquivo_revisao.ReadOnly = true;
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
            // lp_fk_id_grupo_acesso
            // 
            resources.ApplyResources(this.lp_fk_id_grupo_acesso, "lp_fk_id_grupo_acesso");
            this.lp_fk_id_grupo_acesso.Name = "lp_fk_id_grupo_acesso";
            this.lp_fk_id_grupo_acesso.ReadOnly = true;
            // 
            // txt_frmOrdemCompra_buscar
            // 
            resources.ApplyResources(this.txt_frmOrdemCompra_buscar, "txt_frmOrdemCompra_buscar");
            this.txt_frmOrdemCompra_buscar.Name = "txt_frmOrdemCompra_buscar";
            this.txt_frmOrdemCompra_buscar.TextChanged += new System.EventHandler(this.txt_frmOrdemCompra_buscar_TextChanged);
            this.txt_frmOrdemCompra_buscar.VisibleChanged += new System.EventHandler(this.txt_frmOrdemCompra_buscar_VisibleChanged);
            // 
            // pnl_frmOrdemCompra_edt
            // 
            this.pnl_frmOrdemCompra_edt.BackColor = System.Drawing.SystemColors.Window;
            this.tableLayoutPanel1.SetColumnSpan(this.pnl_frmOrdemCompra_edt, 20);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.label11);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.txtIdDocumentoEntrada);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.btnClearDtpDataOrdemCompra);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.btnClearDtpDataRecebimento);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.btnClearDtpDataDivulgacaoInterna);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.btnClearDtpDataEntregaProveedor);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.btnClearDtpDataEntregaCliente);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.btnDocOrdemCompra);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.btnOpenFrmCliente);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.dtpDataEntregaProveedor);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.dtpDataEntregaCliente);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.label10);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.label9);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.dtpDataDivulgacaoInterna);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.label5);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.label4);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.dtpDataRecebimento);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.dtpDataOrdemCompra);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.label3);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.label12);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.label7);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.label2);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.label8);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.txtComentario);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.label1);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.txtNomeCliente);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.txtRevisionDocumentoEntrada);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.txtDocumentoEntrada);
            this.pnl_frmOrdemCompra_edt.Controls.Add(this.txtOrdemCompra);
            resources.ApplyResources(this.pnl_frmOrdemCompra_edt, "pnl_frmOrdemCompra_edt");
            this.pnl_frmOrdemCompra_edt.Name = "pnl_frmOrdemCompra_edt";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // txtIdDocumentoEntrada
            // 
            resources.ApplyResources(this.txtIdDocumentoEntrada, "txtIdDocumentoEntrada");
            this.txtIdDocumentoEntrada.Name = "txtIdDocumentoEntrada";
            this.txtIdDocumentoEntrada.ReadOnly = true;
            // 
            // btnClearDtpDataOrdemCompra
            // 
            resources.ApplyResources(this.btnClearDtpDataOrdemCompra, "btnClearDtpDataOrdemCompra");
            this.btnClearDtpDataOrdemCompra.Name = "btnClearDtpDataOrdemCompra";
            this.btnClearDtpDataOrdemCompra.UseVisualStyleBackColor = true;
            this.btnClearDtpDataOrdemCompra.Click += new System.EventHandler(this.btnClearDtpDataOrdemCompra_Click);
            // 
            // btnClearDtpDataRecebimento
            // 
            resources.ApplyResources(this.btnClearDtpDataRecebimento, "btnClearDtpDataRecebimento");
            this.btnClearDtpDataRecebimento.Name = "btnClearDtpDataRecebimento";
            this.btnClearDtpDataRecebimento.UseVisualStyleBackColor = true;
            this.btnClearDtpDataRecebimento.Click += new System.EventHandler(this.btnClearDtpDataRecebimento_Click);
            // 
            // btnClearDtpDataDivulgacaoInterna
            // 
            resources.ApplyResources(this.btnClearDtpDataDivulgacaoInterna, "btnClearDtpDataDivulgacaoInterna");
            this.btnClearDtpDataDivulgacaoInterna.Name = "btnClearDtpDataDivulgacaoInterna";
            this.btnClearDtpDataDivulgacaoInterna.UseVisualStyleBackColor = true;
            this.btnClearDtpDataDivulgacaoInterna.Click += new System.EventHandler(this.btnClearDtpDataDivulgacaoInterna_Click);
            // 
            // btnClearDtpDataEntregaProveedor
            // 
            resources.ApplyResources(this.btnClearDtpDataEntregaProveedor, "btnClearDtpDataEntregaProveedor");
            this.btnClearDtpDataEntregaProveedor.Name = "btnClearDtpDataEntregaProveedor";
            this.btnClearDtpDataEntregaProveedor.UseVisualStyleBackColor = true;
            this.btnClearDtpDataEntregaProveedor.Click += new System.EventHandler(this.btnClearDtpDataEntregaProveedor_Click);
            this.btnClearDtpDataEntregaProveedor.Enter += new System.EventHandler(this.btnClearDtpDataEntregaProveedor_Enter);
            // 
            // btnClearDtpDataEntregaCliente
            // 
            resources.ApplyResources(this.btnClearDtpDataEntregaCliente, "btnClearDtpDataEntregaCliente");
            this.btnClearDtpDataEntregaCliente.Name = "btnClearDtpDataEntregaCliente";
            this.btnClearDtpDataEntregaCliente.UseVisualStyleBackColor = true;
            this.btnClearDtpDataEntregaCliente.Click += new System.EventHandler(this.btnClearDtpDataEntregaCliente_Click);
            this.btnClearDtpDataEntregaCliente.Enter += new System.EventHandler(this.btnClearDtpDataEntregaCliente_Enter);
            // 
            // btnDocOrdemCompra
            // 
            resources.ApplyResources(this.btnDocOrdemCompra, "btnDocOrdemCompra");
            this.btnDocOrdemCompra.Name = "btnDocOrdemCompra";
            this.btnDocOrdemCompra.UseVisualStyleBackColor = true;
            this.btnDocOrdemCompra.Click += new System.EventHandler(this.btnDocOrdemCompra_Click);
            // 
            // btnOpenFrmCliente
            // 
            resources.ApplyResources(this.btnOpenFrmCliente, "btnOpenFrmCliente");
            this.btnOpenFrmCliente.Name = "btnOpenFrmCliente";
            this.btnOpenFrmCliente.UseVisualStyleBackColor = true;
            this.btnOpenFrmCliente.Click += new System.EventHandler(this.btnOpenFrmCliente_Click);
            // 
            // dtpDataEntregaProveedor
            // 
            this.dtpDataEntregaProveedor.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            resources.ApplyResources(this.dtpDataEntregaProveedor, "dtpDataEntregaProveedor");
            this.dtpDataEntregaProveedor.Name = "dtpDataEntregaProveedor";
            this.dtpDataEntregaProveedor.Enter += new System.EventHandler(this.dtpDataDivulgacaoInterna_Enter);
            // 
            // dtpDataEntregaCliente
            // 
            this.dtpDataEntregaCliente.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            resources.ApplyResources(this.dtpDataEntregaCliente, "dtpDataEntregaCliente");
            this.dtpDataEntregaCliente.Name = "dtpDataEntregaCliente";
            this.dtpDataEntregaCliente.Enter += new System.EventHandler(this.dtpDataDivulgacaoInterna_Enter);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // dtpDataDivulgacaoInterna
            // 
            this.dtpDataDivulgacaoInterna.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            resources.ApplyResources(this.dtpDataDivulgacaoInterna, "dtpDataDivulgacaoInterna");
            this.dtpDataDivulgacaoInterna.Name = "dtpDataDivulgacaoInterna";
            this.dtpDataDivulgacaoInterna.Enter += new System.EventHandler(this.dtpDataDivulgacaoInterna_Enter);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // dtpDataRecebimento
            // 
            this.dtpDataRecebimento.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            resources.ApplyResources(this.dtpDataRecebimento, "dtpDataRecebimento");
            this.dtpDataRecebimento.Name = "dtpDataRecebimento";
            this.dtpDataRecebimento.Enter += new System.EventHandler(this.dtpDataRecebimento_Enter);
            // 
            // dtpDataOrdemCompra
            // 
            this.dtpDataOrdemCompra.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            resources.ApplyResources(this.dtpDataOrdemCompra, "dtpDataOrdemCompra");
            this.dtpDataOrdemCompra.Name = "dtpDataOrdemCompra";
            this.dtpDataOrdemCompra.Enter += new System.EventHandler(this.dtpDataOrdemCompra_Enter);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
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
            this.txtComentario.TextChanged += new System.EventHandler(this.TxtfrmOrdemCompraUnidade_TextChanged);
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
            this.txtNomeCliente.TextChanged += new System.EventHandler(this.TxtfrmOrdemCompraUnidade_TextChanged);
            // 
            // txtRevisionDocumentoEntrada
            // 
            resources.ApplyResources(this.txtRevisionDocumentoEntrada, "txtRevisionDocumentoEntrada");
            this.txtRevisionDocumentoEntrada.Name = "txtRevisionDocumentoEntrada";
            this.txtRevisionDocumentoEntrada.ReadOnly = true;
            this.txtRevisionDocumentoEntrada.TextChanged += new System.EventHandler(this.Txt_frmOrdemCompra_Descricao_TextChanged);
            // 
            // txtDocumentoEntrada
            // 
            resources.ApplyResources(this.txtDocumentoEntrada, "txtDocumentoEntrada");
            this.txtDocumentoEntrada.Name = "txtDocumentoEntrada";
            this.txtDocumentoEntrada.ReadOnly = true;
            this.txtDocumentoEntrada.TextChanged += new System.EventHandler(this.Txt_frmOrdemCompra_Descricao_TextChanged);
            // 
            // txtOrdemCompra
            // 
            resources.ApplyResources(this.txtOrdemCompra, "txtOrdemCompra");
            this.txtOrdemCompra.Name = "txtOrdemCompra";
            this.txtOrdemCompra.TextChanged += new System.EventHandler(this.Txt_frmOrdemCompra_Descricao_TextChanged);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.toolStrip1, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.pnl_frmOrdemCompra_edt, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.dgvDatos, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 1, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panel1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.panel1, 20);
            this.panel1.Controls.Add(this.label6);
            this.panel1.Controls.Add(this.txt_frmOrdemCompra_buscar);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // frmOrdemCompra
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmOrdemCompra";
            this.Opacity = 0.95D;
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.frmOrdemCompra_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).EndInit();
            this.pnl_frmOrdemCompra_edt.ResumeLayout(false);
            this.pnl_frmOrdemCompra_edt.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.ToolStripLabel toolStripLabel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private FontAwesome.Sharp.IconToolStripButton tsbSair;
        private FontAwesome.Sharp.IconToolStripButton tsbSalvarEnviar;
        private FontAwesome.Sharp.IconToolStripButton tsbGuardar;
        private FontAwesome.Sharp.IconToolStripButton tsbAdicinar;
        private FontAwesome.Sharp.IconToolStripButton tsbSendUpload;
        private FontAwesome.Sharp.IconToolStripButton tsbClearUpload;
        private System.Windows.Forms.DataGridView dgvDatos;
        private System.Windows.Forms.TextBox txt_frmOrdemCompra_buscar;
        private System.Windows.Forms.Panel pnl_frmOrdemCompra_edt;
        private System.Windows.Forms.TextBox txtOrdemCompra;
        private FontAwesome.Sharp.IconToolStripButton tsbAlterar;
        private FontAwesome.Sharp.IconToolStripButton tsbExcluir;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtNomeCliente;
        private FontAwesome.Sharp.IconToolStripButton tsbExcluirPerm;
        private FontAwesome.Sharp.IconToolStripButton tsbRecuperarExcluido;
        private System.Windows.Forms.ToolStripLabel tslTotalResultado;
        private FontAwesome.Sharp.IconToolStripButton tsbAtualizaGrid;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DateTimePicker dtpDataOrdemCompra;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnOpenFrmCliente;
        private System.Windows.Forms.DateTimePicker dtpDataDivulgacaoInterna;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtDocumentoEntrada;
        private System.Windows.Forms.Button btnDocOrdemCompra;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txtComentario;
        private System.Windows.Forms.DateTimePicker dtpDataRecebimento;
        private System.Windows.Forms.DateTimePicker dtpDataEntregaProveedor;
        private System.Windows.Forms.DateTimePicker dtpDataEntregaCliente;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button btnClearDtpDataOrdemCompra;
        private System.Windows.Forms.Button btnClearDtpDataRecebimento;
        private System.Windows.Forms.Button btnClearDtpDataDivulgacaoInterna;
        private System.Windows.Forms.Button btnClearDtpDataEntregaCliente;
        private System.Windows.Forms.Button btnClearDtpDataEntregaProveedor;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox txtIdDocumentoEntrada;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox txtRevisionDocumentoEntrada;
        private System.Windows.Forms.DataGridViewTextBoxColumn id_ordem_compra;
        private System.Windows.Forms.DataGridViewTextBoxColumn oc_codigo;
        private System.Windows.Forms.DataGridViewTextBoxColumn cli_nome;
        private System.Windows.Forms.DataGridViewTextBoxColumn oc_status_percent;
        private System.Windows.Forms.DataGridViewTextBoxColumn oc_data_ordem_compra;
        private System.Windows.Forms.DataGridViewTextBoxColumn oc_data_recebimento;
        private System.Windows.Forms.DataGridViewTextBoxColumn oc_data_divulgacao_interna;
        private System.Windows.Forms.DataGridViewTextBoxColumn oc_data_entrega_cliente;
        private System.Windows.Forms.DataGridViewTextBoxColumn oc_data_entrega_proveedor;
        private System.Windows.Forms.DataGridViewTextBoxColumn oc_timestamp;
        private System.Windows.Forms.DataGridViewTextBoxColumn oc_comentario;
        private System.Windows.Forms.DataGridViewTextBoxColumn oc_status_ordem_compra;
        private System.Windows.Forms.DataGridViewTextBoxColumn oc_id_cliente;
        private System.Windows.Forms.DataGridViewTextBoxColumn cli_unidade;
        private System.Windows.Forms.DataGridViewTextBoxColumn oc_id_arquivo;
        private System.Windows.Forms.DataGridViewTextBoxColumn arquivo_codigo_arquivo;
        private System.Windows.Forms.DataGridViewTextBoxColumn arquivo_revisao;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_area_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_posto_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_grupo_acesso;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
