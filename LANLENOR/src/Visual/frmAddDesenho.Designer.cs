namespace LANLENOR.Visual
{
    partial class frmAddDesenho
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblIdentificadorCliente;
        private System.Windows.Forms.TextBox txtIdentificadorCliente;
        private System.Windows.Forms.TextBox txt_descricao_produto;
        private System.Windows.Forms.GroupBox groupBox200000;
        private System.Windows.Forms.Button btnOpenFrmCliente;
        private System.Windows.Forms.GroupBox gb_info_produto;
        private System.Windows.Forms.Label lbl_descricao_produto;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.Label lbl_rev_ref_cliente;
        private System.Windows.Forms.TextBox txt_rev_ref_cliente;
        private System.Windows.Forms.Label lbl_ref_cod_cliente;
        private System.Windows.Forms.TextBox txt_ref_cod_cliente;
        private System.Windows.Forms.Label lbl_mat_norma_cliente;
        private System.Windows.Forms.TextBox txt_mat_norma_cliente;
        private System.Windows.Forms.TextBox txt_material_interno_p2m;
        private System.Windows.Forms.Label lbl_material_interno;
        private System.Windows.Forms.TextBox txt_material_interno_p1m;
        private System.Windows.Forms.Label lbl_peso_produto;
        private System.Windows.Forms.TextBox txt_peso_produto;
        private System.Windows.Forms.Label lbl_familia_produto;
        private System.Windows.Forms.TextBox txtFamiliaProduto;
        private System.Windows.Forms.Label lbl_cantidad;
        private System.Windows.Forms.TextBox txt_cantidad;
        private System.Windows.Forms.Label lbl_rev_ref_cod_interna;
        private System.Windows.Forms.TextBox txt_rev_ref_cod_interna;
        private System.Windows.Forms.Label lbl_ref_cod_interno;
        private System.Windows.Forms.TextBox txt_ref_cod_interno;
        private System.Windows.Forms.TextBox txtfullName;
        private System.Windows.Forms.Label lbl_Status;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button btnUpload_1;
        private System.ComponentModel.BackgroundWorker backgroundWorker;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.ToolStripLabel toolStripLabel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStrip_btn_SalvarEnviar;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStripButton toolStrip_btn_add_info;
        private System.Windows.Forms.ToolStripButton toolStripButton4;
        private System.Windows.Forms.ToolStripButton toolStrip_btn_send_upload;
        private System.Windows.Forms.Label lbl_arquivo_mb;
        private System.Windows.Forms.Label lbl_name_file;
        private System.Windows.Forms.Label lbl_full_path;
        private System.Windows.Forms.TextBox txt_tam_arquivo;
        private System.Windows.Forms.TextBox txt_nome_arquivo;
        private System.Windows.Forms.ToolStripButton toolStrip_btn_clear_upload;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox txtClientName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtIdentificadorFamProd;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.gb_info_produto = new System.Windows.Forms.GroupBox();
            this.lbl_arquivo_mb = new System.Windows.Forms.Label();
            this.lbl_name_file = new System.Windows.Forms.Label();
            this.lbl_full_path = new System.Windows.Forms.Label();
            this.txt_tam_arquivo = new System.Windows.Forms.TextBox();
            this.txt_nome_arquivo = new System.Windows.Forms.TextBox();
            this.txtfullName = new System.Windows.Forms.TextBox();
            this.lbl_Status = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.btnUpload_1 = new System.Windows.Forms.Button();
            this.lbl_cantidad = new System.Windows.Forms.Label();
            this.txt_cantidad = new System.Windows.Forms.TextBox();
            this.lbl_rev_ref_cod_interna = new System.Windows.Forms.Label();
            this.txt_rev_ref_cod_interna = new System.Windows.Forms.TextBox();
            this.lbl_ref_cod_interno = new System.Windows.Forms.Label();
            this.txt_ref_cod_interno = new System.Windows.Forms.TextBox();
            this.button5 = new System.Windows.Forms.Button();
            this.lbl_rev_ref_cliente = new System.Windows.Forms.Label();
            this.txt_rev_ref_cliente = new System.Windows.Forms.TextBox();
            this.lbl_ref_cod_cliente = new System.Windows.Forms.Label();
            this.txt_ref_cod_cliente = new System.Windows.Forms.TextBox();
            this.lbl_mat_norma_cliente = new System.Windows.Forms.Label();
            this.txt_mat_norma_cliente = new System.Windows.Forms.TextBox();
            this.txt_material_interno_p2m = new System.Windows.Forms.TextBox();
            this.lbl_material_interno = new System.Windows.Forms.Label();
            this.txt_material_interno_p1m = new System.Windows.Forms.TextBox();
            this.lbl_peso_produto = new System.Windows.Forms.Label();
            this.txt_peso_produto = new System.Windows.Forms.TextBox();
            this.lbl_familia_produto = new System.Windows.Forms.Label();
            this.txtFamiliaProduto = new System.Windows.Forms.TextBox();
            this.btnDelete = new System.Windows.Forms.Button();
            this.lbl_descricao_produto = new System.Windows.Forms.Label();
            this.txt_descricao_produto = new System.Windows.Forms.TextBox();
            this.groupBox200000 = new System.Windows.Forms.GroupBox();
            this.btnOpenFrmCliente = new System.Windows.Forms.Button();
            this.lblIdentificadorCliente = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.txtIdentificadorCliente = new System.Windows.Forms.TextBox();
            this.txtClientName = new System.Windows.Forms.TextBox();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.panel2 = new System.Windows.Forms.Panel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton4 = new System.Windows.Forms.ToolStripButton();
            this.toolStrip_btn_SalvarEnviar = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStrip_btn_add_info = new System.Windows.Forms.ToolStripButton();
            this.toolStrip_btn_send_upload = new System.Windows.Forms.ToolStripButton();
            this.toolStrip_btn_clear_upload = new System.Windows.Forms.ToolStripButton();
            this.label1 = new System.Windows.Forms.Label();
            this.txtIdentificadorFamProd = new System.Windows.Forms.TextBox();
            this.panel1.SuspendLayout();
            this.gb_info_produto.SuspendLayout();
            this.groupBox200000.SuspendLayout();
            this.panel2.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.panel1.Controls.Add(this.gb_info_produto);
            this.panel1.Controls.Add(this.groupBox200000);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1002, 769);
            this.panel1.TabIndex = 0;
            // 
            // gb_info_produto
            // 
            this.gb_info_produto.Controls.Add(this.label1);
            this.gb_info_produto.Controls.Add(this.txtIdentificadorFamProd);
            this.gb_info_produto.Controls.Add(this.lbl_arquivo_mb);
            this.gb_info_produto.Controls.Add(this.lbl_name_file);
            this.gb_info_produto.Controls.Add(this.lbl_full_path);
            this.gb_info_produto.Controls.Add(this.txt_tam_arquivo);
            this.gb_info_produto.Controls.Add(this.txt_nome_arquivo);
            this.gb_info_produto.Controls.Add(this.txtfullName);
            this.gb_info_produto.Controls.Add(this.lbl_Status);
            this.gb_info_produto.Controls.Add(this.progressBar);
            this.gb_info_produto.Controls.Add(this.btnUpload_1);
            this.gb_info_produto.Controls.Add(this.lbl_cantidad);
            this.gb_info_produto.Controls.Add(this.txt_cantidad);
            this.gb_info_produto.Controls.Add(this.lbl_rev_ref_cod_interna);
            this.gb_info_produto.Controls.Add(this.txt_rev_ref_cod_interna);
            this.gb_info_produto.Controls.Add(this.lbl_ref_cod_interno);
            this.gb_info_produto.Controls.Add(this.txt_ref_cod_interno);
            this.gb_info_produto.Controls.Add(this.button5);
            this.gb_info_produto.Controls.Add(this.lbl_rev_ref_cliente);
            this.gb_info_produto.Controls.Add(this.txt_rev_ref_cliente);
            this.gb_info_produto.Controls.Add(this.lbl_ref_cod_cliente);
            this.gb_info_produto.Controls.Add(this.txt_ref_cod_cliente);
            this.gb_info_produto.Controls.Add(this.lbl_mat_norma_cliente);
            this.gb_info_produto.Controls.Add(this.txt_mat_norma_cliente);
            this.gb_info_produto.Controls.Add(this.txt_material_interno_p2m);
            this.gb_info_produto.Controls.Add(this.lbl_material_interno);
            this.gb_info_produto.Controls.Add(this.txt_material_interno_p1m);
            this.gb_info_produto.Controls.Add(this.lbl_peso_produto);
            this.gb_info_produto.Controls.Add(this.txt_peso_produto);
            this.gb_info_produto.Controls.Add(this.lbl_familia_produto);
            this.gb_info_produto.Controls.Add(this.txtFamiliaProduto);
            this.gb_info_produto.Controls.Add(this.btnDelete);
            this.gb_info_produto.Controls.Add(this.lbl_descricao_produto);
            this.gb_info_produto.Controls.Add(this.txt_descricao_produto);
            this.gb_info_produto.Location = new System.Drawing.Point(11, 100);
            this.gb_info_produto.Name = "gb_info_produto";
            this.gb_info_produto.Size = new System.Drawing.Size(979, 212);
            this.gb_info_produto.TabIndex = 5;
            this.gb_info_produto.TabStop = false;
            this.gb_info_produto.Text = "Informacion de Cotizacion";
            // 
            // lbl_arquivo_mb
            // 
            this.lbl_arquivo_mb.AutoSize = true;
            this.lbl_arquivo_mb.Location = new System.Drawing.Point(752, 162);
            this.lbl_arquivo_mb.Name = "lbl_arquivo_mb";
            this.lbl_arquivo_mb.Size = new System.Drawing.Size(79, 13);
            this.lbl_arquivo_mb.TabIndex = 34;
            this.lbl_arquivo_mb.Text = "Megabyte (MB)";
            // 
            // lbl_name_file
            // 
            this.lbl_name_file.AutoSize = true;
            this.lbl_name_file.Location = new System.Drawing.Point(497, 162);
            this.lbl_name_file.Name = "lbl_name_file";
            this.lbl_name_file.Size = new System.Drawing.Size(89, 13);
            this.lbl_name_file.TabIndex = 33;
            this.lbl_name_file.Text = "Nome do Arquivo";
            // 
            // lbl_full_path
            // 
            this.lbl_full_path.AutoSize = true;
            this.lbl_full_path.Location = new System.Drawing.Point(6, 162);
            this.lbl_full_path.Name = "lbl_full_path";
            this.lbl_full_path.Size = new System.Drawing.Size(48, 13);
            this.lbl_full_path.TabIndex = 32;
            this.lbl_full_path.Text = "Full Path";
            // 
            // txt_tam_arquivo
            // 
            this.txt_tam_arquivo.Location = new System.Drawing.Point(755, 178);
            this.txt_tam_arquivo.Name = "txt_tam_arquivo";
            this.txt_tam_arquivo.ReadOnly = true;
            this.txt_tam_arquivo.Size = new System.Drawing.Size(131, 20);
            this.txt_tam_arquivo.TabIndex = 31;
            // 
            // txt_nome_arquivo
            // 
            this.txt_nome_arquivo.Location = new System.Drawing.Point(500, 178);
            this.txt_nome_arquivo.Name = "txt_nome_arquivo";
            this.txt_nome_arquivo.ReadOnly = true;
            this.txt_nome_arquivo.Size = new System.Drawing.Size(232, 20);
            this.txt_nome_arquivo.TabIndex = 31;
            // 
            // txtfullName
            // 
            this.txtfullName.Location = new System.Drawing.Point(9, 178);
            this.txtfullName.Name = "txtfullName";
            this.txtfullName.ReadOnly = true;
            this.txtfullName.Size = new System.Drawing.Size(458, 20);
            this.txtfullName.TabIndex = 31;
            // 
            // lbl_Status
            // 
            this.lbl_Status.AutoSize = true;
            this.lbl_Status.Location = new System.Drawing.Point(455, 229);
            this.lbl_Status.Name = "lbl_Status";
            this.lbl_Status.Size = new System.Drawing.Size(70, 13);
            this.lbl_Status.TabIndex = 30;
            this.lbl_Status.Text = "Uploaded 0%";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(9, 214);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(958, 12);
            this.progressBar.TabIndex = 29;
            // 
            // btnUpload_1
            // 
            this.btnUpload_1.Location = new System.Drawing.Point(892, 175);
            this.btnUpload_1.Name = "btnUpload_1";
            this.btnUpload_1.Size = new System.Drawing.Size(75, 23);
            this.btnUpload_1.TabIndex = 28;
            this.btnUpload_1.Text = "Upload";
            this.btnUpload_1.UseVisualStyleBackColor = true;
            this.btnUpload_1.Click += new System.EventHandler(this.btnUpload_1_Click);
            // 
            // lbl_cantidad
            // 
            this.lbl_cantidad.AutoSize = true;
            this.lbl_cantidad.Location = new System.Drawing.Point(127, 74);
            this.lbl_cantidad.Name = "lbl_cantidad";
            this.lbl_cantidad.Size = new System.Drawing.Size(49, 13);
            this.lbl_cantidad.TabIndex = 27;
            this.lbl_cantidad.Text = "Cantidad";
            // 
            // txt_cantidad
            // 
            this.txt_cantidad.Location = new System.Drawing.Point(130, 90);
            this.txt_cantidad.Name = "txt_cantidad";
            this.txt_cantidad.Size = new System.Drawing.Size(94, 20);
            this.txt_cantidad.TabIndex = 26;
            // 
            // lbl_rev_ref_cod_interna
            // 
            this.lbl_rev_ref_cod_interna.AutoSize = true;
            this.lbl_rev_ref_cod_interna.Location = new System.Drawing.Point(752, 118);
            this.lbl_rev_ref_cod_interna.Name = "lbl_rev_ref_cod_interna";
            this.lbl_rev_ref_cod_interna.Size = new System.Drawing.Size(192, 13);
            this.lbl_rev_ref_cod_interna.TabIndex = 25;
            this.lbl_rev_ref_cod_interna.Text = "Revision de Referencia/Codigo Interno";
            // 
            // txt_rev_ref_cod_interna
            // 
            this.txt_rev_ref_cod_interna.Location = new System.Drawing.Point(755, 134);
            this.txt_rev_ref_cod_interna.Name = "txt_rev_ref_cod_interna";
            this.txt_rev_ref_cod_interna.Size = new System.Drawing.Size(212, 20);
            this.txt_rev_ref_cod_interna.TabIndex = 24;
            // 
            // lbl_ref_cod_interno
            // 
            this.lbl_ref_cod_interno.AutoSize = true;
            this.lbl_ref_cod_interno.Location = new System.Drawing.Point(497, 118);
            this.lbl_ref_cod_interno.Name = "lbl_ref_cod_interno";
            this.lbl_ref_cod_interno.Size = new System.Drawing.Size(150, 13);
            this.lbl_ref_cod_interno.TabIndex = 23;
            this.lbl_ref_cod_interno.Text = "Referencia/Codigo del Interno";
            // 
            // txt_ref_cod_interno
            // 
            this.txt_ref_cod_interno.Location = new System.Drawing.Point(500, 134);
            this.txt_ref_cod_interno.Name = "txt_ref_cod_interno";
            this.txt_ref_cod_interno.Size = new System.Drawing.Size(232, 20);
            this.txt_ref_cod_interno.TabIndex = 22;
            // 
            // button5
            // 
            this.button5.Location = new System.Drawing.Point(921, 44);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(46, 23);
            this.button5.TabIndex = 21;
            this.button5.Text = "...";
            this.button5.UseVisualStyleBackColor = true;
            // 
            // lbl_rev_ref_cliente
            // 
            this.lbl_rev_ref_cliente.AutoSize = true;
            this.lbl_rev_ref_cliente.Location = new System.Drawing.Point(240, 118);
            this.lbl_rev_ref_cliente.Name = "lbl_rev_ref_cliente";
            this.lbl_rev_ref_cliente.Size = new System.Drawing.Size(170, 13);
            this.lbl_rev_ref_cliente.TabIndex = 20;
            this.lbl_rev_ref_cliente.Text = "Revision de Referencia del Cliente";
            // 
            // txt_rev_ref_cliente
            // 
            this.txt_rev_ref_cliente.Location = new System.Drawing.Point(243, 134);
            this.txt_rev_ref_cliente.Name = "txt_rev_ref_cliente";
            this.txt_rev_ref_cliente.Size = new System.Drawing.Size(224, 20);
            this.txt_rev_ref_cliente.TabIndex = 19;
            // 
            // lbl_ref_cod_cliente
            // 
            this.lbl_ref_cod_cliente.AutoSize = true;
            this.lbl_ref_cod_cliente.Location = new System.Drawing.Point(6, 118);
            this.lbl_ref_cod_cliente.Name = "lbl_ref_cod_cliente";
            this.lbl_ref_cod_cliente.Size = new System.Drawing.Size(149, 13);
            this.lbl_ref_cod_cliente.TabIndex = 18;
            this.lbl_ref_cod_cliente.Text = "Referencia/Codigo del Cliente";
            // 
            // txt_ref_cod_cliente
            // 
            this.txt_ref_cod_cliente.Location = new System.Drawing.Point(9, 134);
            this.txt_ref_cod_cliente.Name = "txt_ref_cod_cliente";
            this.txt_ref_cod_cliente.Size = new System.Drawing.Size(215, 20);
            this.txt_ref_cod_cliente.TabIndex = 17;
            // 
            // lbl_mat_norma_cliente
            // 
            this.lbl_mat_norma_cliente.AutoSize = true;
            this.lbl_mat_norma_cliente.Location = new System.Drawing.Point(240, 74);
            this.lbl_mat_norma_cliente.Name = "lbl_mat_norma_cliente";
            this.lbl_mat_norma_cliente.Size = new System.Drawing.Size(132, 13);
            this.lbl_mat_norma_cliente.TabIndex = 16;
            this.lbl_mat_norma_cliente.Text = "Material/Norma del Cliente";
            // 
            // txt_mat_norma_cliente
            // 
            this.txt_mat_norma_cliente.Location = new System.Drawing.Point(243, 90);
            this.txt_mat_norma_cliente.Name = "txt_mat_norma_cliente";
            this.txt_mat_norma_cliente.Size = new System.Drawing.Size(224, 20);
            this.txt_mat_norma_cliente.TabIndex = 15;
            // 
            // txt_material_interno_p2m
            // 
            this.txt_material_interno_p2m.Location = new System.Drawing.Point(685, 90);
            this.txt_material_interno_p2m.Name = "txt_material_interno_p2m";
            this.txt_material_interno_p2m.Size = new System.Drawing.Size(282, 20);
            this.txt_material_interno_p2m.TabIndex = 13;
            // 
            // lbl_material_interno
            // 
            this.lbl_material_interno.AutoSize = true;
            this.lbl_material_interno.Location = new System.Drawing.Point(497, 74);
            this.lbl_material_interno.Name = "lbl_material_interno";
            this.lbl_material_interno.Size = new System.Drawing.Size(80, 13);
            this.lbl_material_interno.TabIndex = 12;
            this.lbl_material_interno.Text = "Material Interno";
            // 
            // txt_material_interno_p1m
            // 
            this.txt_material_interno_p1m.Location = new System.Drawing.Point(500, 90);
            this.txt_material_interno_p1m.Name = "txt_material_interno_p1m";
            this.txt_material_interno_p1m.Size = new System.Drawing.Size(179, 20);
            this.txt_material_interno_p1m.TabIndex = 11;
            // 
            // lbl_peso_produto
            // 
            this.lbl_peso_produto.AutoSize = true;
            this.lbl_peso_produto.Location = new System.Drawing.Point(6, 74);
            this.lbl_peso_produto.Name = "lbl_peso_produto";
            this.lbl_peso_produto.Size = new System.Drawing.Size(52, 13);
            this.lbl_peso_produto.TabIndex = 10;
            this.lbl_peso_produto.Text = "Peso (kg)";
            // 
            // txt_peso_produto
            // 
            this.txt_peso_produto.Location = new System.Drawing.Point(9, 90);
            this.txt_peso_produto.Name = "txt_peso_produto";
            this.txt_peso_produto.Size = new System.Drawing.Size(104, 20);
            this.txt_peso_produto.TabIndex = 9;
            // 
            // lbl_familia_produto
            // 
            this.lbl_familia_produto.AutoSize = true;
            this.lbl_familia_produto.Location = new System.Drawing.Point(650, 28);
            this.lbl_familia_produto.Name = "lbl_familia_produto";
            this.lbl_familia_produto.Size = new System.Drawing.Size(102, 13);
            this.lbl_familia_produto.TabIndex = 8;
            this.lbl_familia_produto.Text = "Familia del Producto";
            // 
            // txtFamiliaProduto
            // 
            this.txtFamiliaProduto.Location = new System.Drawing.Point(653, 46);
            this.txtFamiliaProduto.Name = "txtFamiliaProduto";
            this.txtFamiliaProduto.ReadOnly = true;
            this.txtFamiliaProduto.Size = new System.Drawing.Size(263, 20);
            this.txtFamiliaProduto.TabIndex = 7;
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new System.Drawing.Point(921, 11);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(46, 22);
            this.btnDelete.TabIndex = 6;
            this.btnDelete.Text = "Excluir";
            this.btnDelete.UseVisualStyleBackColor = true;
            // 
            // lbl_descricao_produto
            // 
            this.lbl_descricao_produto.AutoSize = true;
            this.lbl_descricao_produto.Location = new System.Drawing.Point(6, 30);
            this.lbl_descricao_produto.Name = "lbl_descricao_produto";
            this.lbl_descricao_produto.Size = new System.Drawing.Size(126, 13);
            this.lbl_descricao_produto.TabIndex = 5;
            this.lbl_descricao_produto.Text = "Descripcion del Producto";
            // 
            // txt_descricao_produto
            // 
            this.txt_descricao_produto.Location = new System.Drawing.Point(9, 46);
            this.txt_descricao_produto.Name = "txt_descricao_produto";
            this.txt_descricao_produto.Size = new System.Drawing.Size(458, 20);
            this.txt_descricao_produto.TabIndex = 4;
            // 
            // groupBox200000
            // 
            this.groupBox200000.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.groupBox200000.Controls.Add(this.btnOpenFrmCliente);
            this.groupBox200000.Controls.Add(this.lblIdentificadorCliente);
            this.groupBox200000.Controls.Add(this.label11);
            this.groupBox200000.Controls.Add(this.txtIdentificadorCliente);
            this.groupBox200000.Controls.Add(this.txtClientName);
            this.groupBox200000.Location = new System.Drawing.Point(11, 12);
            this.groupBox200000.Name = "groupBox200000";
            this.groupBox200000.Size = new System.Drawing.Size(979, 82);
            this.groupBox200000.TabIndex = 1;
            this.groupBox200000.TabStop = false;
            this.groupBox200000.Text = "Informacion del Cliente";
            // 
            // btnOpenFrmCliente
            // 
            this.btnOpenFrmCliente.Location = new System.Drawing.Point(921, 39);
            this.btnOpenFrmCliente.Name = "btnOpenFrmCliente";
            this.btnOpenFrmCliente.Size = new System.Drawing.Size(46, 23);
            this.btnOpenFrmCliente.TabIndex = 16;
            this.btnOpenFrmCliente.Text = "...";
            this.btnOpenFrmCliente.UseVisualStyleBackColor = true;
            this.btnOpenFrmCliente.Click += new System.EventHandler(this.btnOpenFrmCliente_Click);
            // 
            // lblIdentificadorCliente
            // 
            this.lblIdentificadorCliente.AutoSize = true;
            this.lblIdentificadorCliente.Location = new System.Drawing.Point(6, 26);
            this.lblIdentificadorCliente.Name = "lblIdentificadorCliente";
            this.lblIdentificadorCliente.Size = new System.Drawing.Size(100, 13);
            this.lblIdentificadorCliente.TabIndex = 9;
            this.lblIdentificadorCliente.Text = "Identificador Cliente";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(181, 25);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(39, 13);
            this.label11.TabIndex = 9;
            this.label11.Text = "Cliente";
            // 
            // txtIdentificadorCliente
            // 
            this.txtIdentificadorCliente.Location = new System.Drawing.Point(9, 42);
            this.txtIdentificadorCliente.Name = "txtIdentificadorCliente";
            this.txtIdentificadorCliente.ReadOnly = true;
            this.txtIdentificadorCliente.Size = new System.Drawing.Size(146, 20);
            this.txtIdentificadorCliente.TabIndex = 8;
            // 
            // txtClientName
            // 
            this.txtClientName.Location = new System.Drawing.Point(184, 41);
            this.txtClientName.Name = "txtClientName";
            this.txtClientName.ReadOnly = true;
            this.txtClientName.Size = new System.Drawing.Size(726, 20);
            this.txtClientName.TabIndex = 8;
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.WorkerSupportsCancellation = true;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.panel2.Controls.Add(this.toolStrip1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 769);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(1002, 28);
            this.panel2.TabIndex = 1;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBar,
            this.toolStripLabel,
            this.toolStripSeparator1,
            this.toolStripButton4,
            this.toolStrip_btn_SalvarEnviar,
            this.toolStripButton2,
            this.toolStrip_btn_add_info,
            this.toolStrip_btn_send_upload,
            this.toolStrip_btn_clear_upload});
            this.toolStrip1.Location = new System.Drawing.Point(0, 3);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1002, 25);
            this.toolStrip1.TabIndex = 12;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Size = new System.Drawing.Size(100, 22);
            // 
            // toolStripLabel
            // 
            this.toolStripLabel.Name = "toolStripLabel";
            this.toolStripLabel.Size = new System.Drawing.Size(17, 22);
            this.toolStripLabel.Text = "%";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButton4
            // 
            this.toolStripButton4.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton4.Image = global::LANLENOR.Properties.Resources.Sair_cancelar;
            this.toolStripButton4.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton4.Text = "toolStripButton4";
            // 
            // toolStrip_btn_SalvarEnviar
            // 
            this.toolStrip_btn_SalvarEnviar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStrip_btn_SalvarEnviar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStrip_btn_SalvarEnviar.Image = global::LANLENOR.Properties.Resources.salvar_enviar;
            this.toolStrip_btn_SalvarEnviar.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStrip_btn_SalvarEnviar.Name = "toolStrip_btn_SalvarEnviar";
            this.toolStrip_btn_SalvarEnviar.Size = new System.Drawing.Size(23, 22);
            this.toolStrip_btn_SalvarEnviar.Text = "+";
            this.toolStrip_btn_SalvarEnviar.Click += new System.EventHandler(this.toolStrip_btn_SalvarEnviar_Click);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton2.Image = global::LANLENOR.Properties.Resources.salvar;
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton2.Text = "toolStripButton2";
            // 
            // toolStrip_btn_add_info
            // 
            this.toolStrip_btn_add_info.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStrip_btn_add_info.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStrip_btn_add_info.Image = global::LANLENOR.Properties.Resources.agregar;
            this.toolStrip_btn_add_info.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStrip_btn_add_info.Name = "toolStrip_btn_add_info";
            this.toolStrip_btn_add_info.Size = new System.Drawing.Size(23, 22);
            this.toolStrip_btn_add_info.Text = "toolStripButton3";
            this.toolStrip_btn_add_info.Click += new System.EventHandler(this.toolStrip_btn_add_info_Click);
            // 
            // toolStrip_btn_send_upload
            // 
            this.toolStrip_btn_send_upload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStrip_btn_send_upload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStrip_btn_send_upload.Image = global::LANLENOR.Properties.Resources.send_upload;
            this.toolStrip_btn_send_upload.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStrip_btn_send_upload.Name = "toolStrip_btn_send_upload";
            this.toolStrip_btn_send_upload.Size = new System.Drawing.Size(23, 22);
            this.toolStrip_btn_send_upload.Text = "toolStrip_btn_send_upload";
            this.toolStrip_btn_send_upload.Click += new System.EventHandler(this.toolStrip_btn_send_upload_Click);
            // 
            // toolStrip_btn_clear_upload
            // 
            this.toolStrip_btn_clear_upload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStrip_btn_clear_upload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStrip_btn_clear_upload.Image = global::LANLENOR.Properties.Resources.clear_upload;
            this.toolStrip_btn_clear_upload.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStrip_btn_clear_upload.Name = "toolStrip_btn_clear_upload";
            this.toolStrip_btn_clear_upload.Size = new System.Drawing.Size(23, 22);
            this.toolStrip_btn_clear_upload.Text = "toolStripButton3";
            this.toolStrip_btn_clear_upload.Click += new System.EventHandler(this.toolStrip_btn_clear_upload_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(498, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 13);
            this.label1.TabIndex = 36;
            this.label1.Text = "Identificador Cliente";
            // 
            // txtIdentificadorFamProd
            // 
            this.txtIdentificadorFamProd.Location = new System.Drawing.Point(501, 46);
            this.txtIdentificadorFamProd.Name = "txtIdentificadorFamProd";
            this.txtIdentificadorFamProd.ReadOnly = true;
            this.txtIdentificadorFamProd.Size = new System.Drawing.Size(146, 20);
            this.txtIdentificadorFamProd.TabIndex = 35;
            // 
            // frmAddDesenho
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(1002, 797);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);

            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAddDesenho";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Agregar Plano";
            this.Load += new System.EventHandler(this.frmAddDesenho_Load);
            this.panel1.ResumeLayout(false);
            this.gb_info_produto.ResumeLayout(false);
            this.gb_info_produto.PerformLayout();
            this.groupBox200000.ResumeLayout(false);
            this.groupBox200000.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
