using System.Windows.Forms;

namespace LANLENOR.Visual
{
    partial class frmProduto
    {
        /// <summary>
        /// Variável de designer necessária.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Limpar os recursos que estão sendo usados.
        /// </summary>
        /// <param name="disposing">true se for necessário descartar os recursos gerenciados; caso contrário, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código gerado pelo Windows Form Designer

        /// <summary>
        /// Método necessário para suporte ao Designer - não modifique 
        /// o conteúdo deste método com o editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            panel1 = new System.Windows.Forms.Panel();
            gb_info_produto = new System.Windows.Forms.GroupBox();
            label1 = new System.Windows.Forms.Label();
            txtIdentificadorFamProd = new System.Windows.Forms.TextBox();
            lbl_arquivo_mb = new System.Windows.Forms.Label();
            lbl_name_file = new System.Windows.Forms.Label();
            lbl_full_path = new System.Windows.Forms.Label();
            txt_tam_arquivo = new System.Windows.Forms.TextBox();
            txt_nome_arquivo = new System.Windows.Forms.TextBox();
            txtfullName = new System.Windows.Forms.TextBox();
            lbl_Status = new System.Windows.Forms.Label();
            progressBar = new System.Windows.Forms.ProgressBar();
            btnUpload_1 = new System.Windows.Forms.Button();
            lbl_cantidad = new System.Windows.Forms.Label();
            txt_cantidad = new System.Windows.Forms.TextBox();
            lbl_rev_ref_cod_interna = new System.Windows.Forms.Label();
            txt_rev_ref_cod_interna = new System.Windows.Forms.TextBox();
            lbl_ref_cod_interno = new System.Windows.Forms.Label();
            txt_ref_cod_interno = new System.Windows.Forms.TextBox();
            button5 = new System.Windows.Forms.Button();
            lbl_rev_ref_cliente = new System.Windows.Forms.Label();
            txt_rev_ref_cliente = new System.Windows.Forms.TextBox();
            lbl_ref_cod_cliente = new System.Windows.Forms.Label();
            txt_ref_cod_cliente = new System.Windows.Forms.TextBox();
            lbl_mat_norma_cliente = new System.Windows.Forms.Label();
            txt_mat_norma_cliente = new System.Windows.Forms.TextBox();
            txt_material_interno_p2m = new System.Windows.Forms.TextBox();
            lbl_material_interno = new System.Windows.Forms.Label();
            txt_material_interno_p1m = new System.Windows.Forms.TextBox();
            lbl_peso_produto = new System.Windows.Forms.Label();
            txt_peso_produto = new System.Windows.Forms.TextBox();
            lbl_familia_produto = new System.Windows.Forms.Label();
            txtFamiliaProduto = new System.Windows.Forms.TextBox();
            btnDelete = new System.Windows.Forms.Button();
            lbl_descricao_produto = new System.Windows.Forms.Label();
            txt_descricao_produto = new System.Windows.Forms.TextBox();
            groupBox200000 = new System.Windows.Forms.GroupBox();
            btnOpenFrmCliente = new System.Windows.Forms.Button();
            lblIdentificadorCliente = new System.Windows.Forms.Label();
            label11 = new System.Windows.Forms.Label();
            txtIdentificadorCliente = new System.Windows.Forms.TextBox();
            txtClientName = new System.Windows.Forms.TextBox();
            backgroundWorker = new System.ComponentModel.BackgroundWorker();
            panel2 = new System.Windows.Forms.Panel();
            toolStrip1 = new System.Windows.Forms.ToolStrip();
            toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            toolStripButton4 = new System.Windows.Forms.ToolStripButton();
            toolStrip_btn_SalvarEnviar = new System.Windows.Forms.ToolStripButton();
            toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            toolStrip_btn_add_info = new System.Windows.Forms.ToolStripButton();
            toolStrip_btn_send_upload = new System.Windows.Forms.ToolStripButton();
            toolStrip_btn_clear_upload = new System.Windows.Forms.ToolStripButton();
            panel1.SuspendLayout();
            gb_info_produto.SuspendLayout();
            groupBox200000.SuspendLayout();
            panel2.SuspendLayout();
            toolStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.AutoScroll = true;
            panel1.BackColor = System.Drawing.SystemColors.ButtonFace;
            panel1.Controls.Add(gb_info_produto);
            panel1.Controls.Add(groupBox200000);
            panel1.Dock = System.Windows.Forms.DockStyle.Top;
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(1002, 769);
            panel1.TabIndex = 0;
            // 
            // gb_info_produto
            // 
            gb_info_produto.Controls.Add(label1);
            gb_info_produto.Controls.Add(txtIdentificadorFamProd);
            gb_info_produto.Controls.Add(lbl_arquivo_mb);
            gb_info_produto.Controls.Add(lbl_name_file);
            gb_info_produto.Controls.Add(lbl_full_path);
            gb_info_produto.Controls.Add(txt_tam_arquivo);
            gb_info_produto.Controls.Add(txt_nome_arquivo);
            gb_info_produto.Controls.Add(txtfullName);
            gb_info_produto.Controls.Add(lbl_Status);
            gb_info_produto.Controls.Add(progressBar);
            gb_info_produto.Controls.Add(btnUpload_1);
            gb_info_produto.Controls.Add(lbl_cantidad);
            gb_info_produto.Controls.Add(txt_cantidad);
            gb_info_produto.Controls.Add(lbl_rev_ref_cod_interna);
            gb_info_produto.Controls.Add(txt_rev_ref_cod_interna);
            gb_info_produto.Controls.Add(lbl_ref_cod_interno);
            gb_info_produto.Controls.Add(txt_ref_cod_interno);
            gb_info_produto.Controls.Add(button5);
            gb_info_produto.Controls.Add(lbl_rev_ref_cliente);
            gb_info_produto.Controls.Add(txt_rev_ref_cliente);
            gb_info_produto.Controls.Add(lbl_ref_cod_cliente);
            gb_info_produto.Controls.Add(txt_ref_cod_cliente);
            gb_info_produto.Controls.Add(lbl_mat_norma_cliente);
            gb_info_produto.Controls.Add(txt_mat_norma_cliente);
            gb_info_produto.Controls.Add(txt_material_interno_p2m);
            gb_info_produto.Controls.Add(lbl_material_interno);
            gb_info_produto.Controls.Add(txt_material_interno_p1m);
            gb_info_produto.Controls.Add(lbl_peso_produto);
            gb_info_produto.Controls.Add(txt_peso_produto);
            gb_info_produto.Controls.Add(lbl_familia_produto);
            gb_info_produto.Controls.Add(txtFamiliaProduto);
            gb_info_produto.Controls.Add(btnDelete);
            gb_info_produto.Controls.Add(lbl_descricao_produto);
            gb_info_produto.Controls.Add(txt_descricao_produto);
            gb_info_produto.Location = new System.Drawing.Point(11, 100);
            gb_info_produto.Name = "gb_info_produto";
            gb_info_produto.Size = new System.Drawing.Size(979, 212);
            gb_info_produto.TabIndex = 5;
            gb_info_produto.TabStop = false;
            gb_info_produto.Text = "Informacion de Cotizacion";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(498, 30);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(100, 13);
            label1.TabIndex = 36;
            label1.Text = "Identificador Cliente";
            // 
            // txtIdentificadorFamProd
            // 
            txtIdentificadorFamProd.Location = new System.Drawing.Point(501, 46);
            txtIdentificadorFamProd.Name = "txtIdentificadorFamProd";
            txtIdentificadorFamProd.ReadOnly = true;
            txtIdentificadorFamProd.Size = new System.Drawing.Size(146, 20);
            txtIdentificadorFamProd.TabIndex = 35;
            // 
            // lbl_arquivo_mb
            // 
            lbl_arquivo_mb.AutoSize = true;
            lbl_arquivo_mb.Location = new System.Drawing.Point(752, 162);
            lbl_arquivo_mb.Name = "lbl_arquivo_mb";
            lbl_arquivo_mb.Size = new System.Drawing.Size(79, 13);
            lbl_arquivo_mb.TabIndex = 34;
            lbl_arquivo_mb.Text = "Megabyte (MB)";
            // 
            // lbl_name_file
            // 
            lbl_name_file.AutoSize = true;
            lbl_name_file.Location = new System.Drawing.Point(497, 162);
            lbl_name_file.Name = "lbl_name_file";
            lbl_name_file.Size = new System.Drawing.Size(89, 13);
            lbl_name_file.TabIndex = 33;
            lbl_name_file.Text = "Nome do Arquivo";
            // 
            // lbl_full_path
            // 
            lbl_full_path.AutoSize = true;
            lbl_full_path.Location = new System.Drawing.Point(6, 162);
            lbl_full_path.Name = "lbl_full_path";
            lbl_full_path.Size = new System.Drawing.Size(48, 13);
            lbl_full_path.TabIndex = 32;
            lbl_full_path.Text = "Full Path";
            // 
            // txt_tam_arquivo
            // 
            txt_tam_arquivo.Location = new System.Drawing.Point(755, 178);
            txt_tam_arquivo.Name = "txt_tam_arquivo";
            txt_tam_arquivo.ReadOnly = true;
            txt_tam_arquivo.Size = new System.Drawing.Size(131, 20);
            txt_tam_arquivo.TabIndex = 31;
            // 
            // txt_nome_arquivo
            // 
            txt_nome_arquivo.Location = new System.Drawing.Point(500, 178);
            txt_nome_arquivo.Name = "txt_nome_arquivo";
            txt_nome_arquivo.ReadOnly = true;
            txt_nome_arquivo.Size = new System.Drawing.Size(232, 20);
            txt_nome_arquivo.TabIndex = 31;
            // 
            // txtfullName
            // 
            txtfullName.Location = new System.Drawing.Point(9, 178);
            txtfullName.Name = "txtfullName";
            txtfullName.ReadOnly = true;
            txtfullName.Size = new System.Drawing.Size(458, 20);
            txtfullName.TabIndex = 31;
            // 
            // lbl_Status
            // 
            lbl_Status.AutoSize = true;
            lbl_Status.Location = new System.Drawing.Point(455, 229);
            lbl_Status.Name = "lbl_Status";
            lbl_Status.Size = new System.Drawing.Size(70, 13);
            lbl_Status.TabIndex = 30;
            lbl_Status.Text = "Uploaded 0%";
            // 
            // progressBar
            // 
            progressBar.Location = new System.Drawing.Point(9, 214);
            progressBar.Name = "progressBar";
            progressBar.Size = new System.Drawing.Size(958, 12);
            progressBar.TabIndex = 29;
            // 
            // btnUpload_1
            // 
            btnUpload_1.Location = new System.Drawing.Point(892, 175);
            btnUpload_1.Name = "btnUpload_1";
            btnUpload_1.Size = new System.Drawing.Size(75, 23);
            btnUpload_1.TabIndex = 28;
            btnUpload_1.Text = "Upload";
            btnUpload_1.UseVisualStyleBackColor = true;
            btnUpload_1.Click += btnUpload_1_Click;
            // 
            // lbl_cantidad
            // 
            lbl_cantidad.AutoSize = true;
            lbl_cantidad.Location = new System.Drawing.Point(127, 74);
            lbl_cantidad.Name = "lbl_cantidad";
            lbl_cantidad.Size = new System.Drawing.Size(49, 13);
            lbl_cantidad.TabIndex = 27;
            lbl_cantidad.Text = "Cantidad";
            // 
            // txt_cantidad
            // 
            txt_cantidad.Location = new System.Drawing.Point(130, 90);
            txt_cantidad.Name = "txt_cantidad";
            txt_cantidad.Size = new System.Drawing.Size(94, 20);
            txt_cantidad.TabIndex = 26;
            // 
            // lbl_rev_ref_cod_interna
            // 
            lbl_rev_ref_cod_interna.AutoSize = true;
            lbl_rev_ref_cod_interna.Location = new System.Drawing.Point(752, 118);
            lbl_rev_ref_cod_interna.Name = "lbl_rev_ref_cod_interna";
            lbl_rev_ref_cod_interna.Size = new System.Drawing.Size(192, 13);
            lbl_rev_ref_cod_interna.TabIndex = 25;
            lbl_rev_ref_cod_interna.Text = "Revision de Referencia/Codigo Interno";
            // 
            // txt_rev_ref_cod_interna
            // 
            txt_rev_ref_cod_interna.Location = new System.Drawing.Point(755, 134);
            txt_rev_ref_cod_interna.Name = "txt_rev_ref_cod_interna";
            txt_rev_ref_cod_interna.Size = new System.Drawing.Size(212, 20);
            txt_rev_ref_cod_interna.TabIndex = 24;
            // 
            // lbl_ref_cod_interno
            // 
            lbl_ref_cod_interno.AutoSize = true;
            lbl_ref_cod_interno.Location = new System.Drawing.Point(497, 118);
            lbl_ref_cod_interno.Name = "lbl_ref_cod_interno";
            lbl_ref_cod_interno.Size = new System.Drawing.Size(150, 13);
            lbl_ref_cod_interno.TabIndex = 23;
            lbl_ref_cod_interno.Text = "Referencia/Codigo del Interno";
            // 
            // txt_ref_cod_interno
            // 
            txt_ref_cod_interno.Location = new System.Drawing.Point(500, 134);
            txt_ref_cod_interno.Name = "txt_ref_cod_interno";
            txt_ref_cod_interno.Size = new System.Drawing.Size(232, 20);
            txt_ref_cod_interno.TabIndex = 22;
            // 
            // button5
            // 
            button5.Location = new System.Drawing.Point(921, 44);
            button5.Name = "button5";
            button5.Size = new System.Drawing.Size(46, 23);
            button5.TabIndex = 21;
            button5.Text = "...";
            button5.UseVisualStyleBackColor = true;
            // 
            // lbl_rev_ref_cliente
            // 
            lbl_rev_ref_cliente.AutoSize = true;
            lbl_rev_ref_cliente.Location = new System.Drawing.Point(240, 118);
            lbl_rev_ref_cliente.Name = "lbl_rev_ref_cliente";
            lbl_rev_ref_cliente.Size = new System.Drawing.Size(170, 13);
            lbl_rev_ref_cliente.TabIndex = 20;
            lbl_rev_ref_cliente.Text = "Revision de Referencia del Cliente";
            // 
            // txt_rev_ref_cliente
            // 
            txt_rev_ref_cliente.Location = new System.Drawing.Point(243, 134);
            txt_rev_ref_cliente.Name = "txt_rev_ref_cliente";
            txt_rev_ref_cliente.Size = new System.Drawing.Size(224, 20);
            txt_rev_ref_cliente.TabIndex = 19;
            // 
            // lbl_ref_cod_cliente
            // 
            lbl_ref_cod_cliente.AutoSize = true;
            lbl_ref_cod_cliente.Location = new System.Drawing.Point(6, 118);
            lbl_ref_cod_cliente.Name = "lbl_ref_cod_cliente";
            lbl_ref_cod_cliente.Size = new System.Drawing.Size(149, 13);
            lbl_ref_cod_cliente.TabIndex = 18;
            lbl_ref_cod_cliente.Text = "Referencia/Codigo del Cliente";
            // 
            // txt_ref_cod_cliente
            // 
            txt_ref_cod_cliente.Location = new System.Drawing.Point(9, 134);
            txt_ref_cod_cliente.Name = "txt_ref_cod_cliente";
            txt_ref_cod_cliente.Size = new System.Drawing.Size(215, 20);
            txt_ref_cod_cliente.TabIndex = 17;
            // 
            // lbl_mat_norma_cliente
            // 
            lbl_mat_norma_cliente.AutoSize = true;
            lbl_mat_norma_cliente.Location = new System.Drawing.Point(240, 74);
            lbl_mat_norma_cliente.Name = "lbl_mat_norma_cliente";
            lbl_mat_norma_cliente.Size = new System.Drawing.Size(132, 13);
            lbl_mat_norma_cliente.TabIndex = 16;
            lbl_mat_norma_cliente.Text = "Material/Norma del Cliente";
            // 
            // txt_mat_norma_cliente
            // 
            txt_mat_norma_cliente.Location = new System.Drawing.Point(243, 90);
            txt_mat_norma_cliente.Name = "txt_mat_norma_cliente";
            txt_mat_norma_cliente.Size = new System.Drawing.Size(224, 20);
            txt_mat_norma_cliente.TabIndex = 15;
            // 
            // txt_material_interno_p2m
            // 
            txt_material_interno_p2m.Location = new System.Drawing.Point(685, 90);
            txt_material_interno_p2m.Name = "txt_material_interno_p2m";
            txt_material_interno_p2m.Size = new System.Drawing.Size(282, 20);
            txt_material_interno_p2m.TabIndex = 13;
            // 
            // lbl_material_interno
            // 
            lbl_material_interno.AutoSize = true;
            lbl_material_interno.Location = new System.Drawing.Point(497, 74);
            lbl_material_interno.Name = "lbl_material_interno";
            lbl_material_interno.Size = new System.Drawing.Size(80, 13);
            lbl_material_interno.TabIndex = 12;
            lbl_material_interno.Text = "Material Interno";
            // 
            // txt_material_interno_p1m
            // 
            txt_material_interno_p1m.Location = new System.Drawing.Point(500, 90);
            txt_material_interno_p1m.Name = "txt_material_interno_p1m";
            txt_material_interno_p1m.Size = new System.Drawing.Size(179, 20);
            txt_material_interno_p1m.TabIndex = 11;
            // 
            // lbl_peso_produto
            // 
            lbl_peso_produto.AutoSize = true;
            lbl_peso_produto.Location = new System.Drawing.Point(6, 74);
            lbl_peso_produto.Name = "lbl_peso_produto";
            lbl_peso_produto.Size = new System.Drawing.Size(52, 13);
            lbl_peso_produto.TabIndex = 10;
            lbl_peso_produto.Text = "Peso (kg)";
            // 
            // txt_peso_produto
            // 
            txt_peso_produto.Location = new System.Drawing.Point(9, 90);
            txt_peso_produto.Name = "txt_peso_produto";
            txt_peso_produto.Size = new System.Drawing.Size(104, 20);
            txt_peso_produto.TabIndex = 9;
            // 
            // lbl_familia_produto
            // 
            lbl_familia_produto.AutoSize = true;
            lbl_familia_produto.Location = new System.Drawing.Point(650, 28);
            lbl_familia_produto.Name = "lbl_familia_produto";
            lbl_familia_produto.Size = new System.Drawing.Size(102, 13);
            lbl_familia_produto.TabIndex = 8;
            lbl_familia_produto.Text = "Familia del Producto";
            // 
            // txtFamiliaProduto
            // 
            txtFamiliaProduto.Location = new System.Drawing.Point(653, 46);
            txtFamiliaProduto.Name = "txtFamiliaProduto";
            txtFamiliaProduto.ReadOnly = true;
            txtFamiliaProduto.Size = new System.Drawing.Size(263, 20);
            txtFamiliaProduto.TabIndex = 7;
            // 
            // btnDelete
            // 
            btnDelete.Location = new System.Drawing.Point(921, 11);
            btnDelete.Name = "btnDelete";
            btnDelete.Size = new System.Drawing.Size(46, 22);
            btnDelete.TabIndex = 6;
            btnDelete.Text = "Excluir";
            btnDelete.UseVisualStyleBackColor = true;
            // 
            // lbl_descricao_produto
            // 
            lbl_descricao_produto.AutoSize = true;
            lbl_descricao_produto.Location = new System.Drawing.Point(6, 30);
            lbl_descricao_produto.Name = "lbl_descricao_produto";
            lbl_descricao_produto.Size = new System.Drawing.Size(126, 13);
            lbl_descricao_produto.TabIndex = 5;
            lbl_descricao_produto.Text = "Descripcion del Producto";
            // 
            // txt_descricao_produto
            // 
            txt_descricao_produto.Location = new System.Drawing.Point(9, 46);
            txt_descricao_produto.Name = "txt_descricao_produto";
            txt_descricao_produto.Size = new System.Drawing.Size(458, 20);
            txt_descricao_produto.TabIndex = 4;
            // 
            // groupBox200000
            // 
            groupBox200000.BackColor = System.Drawing.SystemColors.ButtonFace;
            groupBox200000.Controls.Add(btnOpenFrmCliente);
            groupBox200000.Controls.Add(lblIdentificadorCliente);
            groupBox200000.Controls.Add(label11);
            groupBox200000.Controls.Add(txtIdentificadorCliente);
            groupBox200000.Controls.Add(txtClientName);
            groupBox200000.Location = new System.Drawing.Point(11, 12);
            groupBox200000.Name = "groupBox200000";
            groupBox200000.Size = new System.Drawing.Size(979, 82);
            groupBox200000.TabIndex = 1;
            groupBox200000.TabStop = false;
            groupBox200000.Text = "Informacion del Cliente";
            // 
            // btnOpenFrmCliente
            // 
            btnOpenFrmCliente.Location = new System.Drawing.Point(921, 39);
            btnOpenFrmCliente.Name = "btnOpenFrmCliente";
            btnOpenFrmCliente.Size = new System.Drawing.Size(46, 23);
            btnOpenFrmCliente.TabIndex = 16;
            btnOpenFrmCliente.Text = "...";
            btnOpenFrmCliente.UseVisualStyleBackColor = true;
            btnOpenFrmCliente.Click += btnOpenFrmCliente_Click;
            // 
            // lblIdentificadorCliente
            // 
            lblIdentificadorCliente.AutoSize = true;
            lblIdentificadorCliente.Location = new System.Drawing.Point(6, 26);
            lblIdentificadorCliente.Name = "lblIdentificadorCliente";
            lblIdentificadorCliente.Size = new System.Drawing.Size(100, 13);
            lblIdentificadorCliente.TabIndex = 9;
            lblIdentificadorCliente.Text = "Identificador Cliente";
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Location = new System.Drawing.Point(181, 25);
            label11.Name = "label11";
            label11.Size = new System.Drawing.Size(39, 13);
            label11.TabIndex = 9;
            label11.Text = "Cliente";
            // 
            // txtIdentificadorCliente
            // 
            txtIdentificadorCliente.Location = new System.Drawing.Point(9, 42);
            txtIdentificadorCliente.Name = "txtIdentificadorCliente";
            txtIdentificadorCliente.ReadOnly = true;
            txtIdentificadorCliente.Size = new System.Drawing.Size(146, 20);
            txtIdentificadorCliente.TabIndex = 8;
            // 
            // txtClientName
            // 
            txtClientName.Location = new System.Drawing.Point(184, 41);
            txtClientName.Name = "txtClientName";
            txtClientName.ReadOnly = true;
            txtClientName.Size = new System.Drawing.Size(726, 20);
            txtClientName.TabIndex = 8;
            // 
            // backgroundWorker
            // 
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;
            // 
            // panel2
            // 
            panel2.BackColor = System.Drawing.SystemColors.ButtonFace;
            panel2.Controls.Add(toolStrip1);
            panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            panel2.Location = new System.Drawing.Point(0, 769);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(1002, 28);
            panel2.TabIndex = 1;
            // 
            // toolStrip1
            // 
            toolStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
            toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripProgressBar, toolStripLabel, toolStripSeparator1, toolStripButton4, toolStrip_btn_SalvarEnviar, toolStripButton2, toolStrip_btn_add_info, toolStrip_btn_send_upload, toolStrip_btn_clear_upload });
            toolStrip1.Location = new System.Drawing.Point(0, 3);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new System.Drawing.Size(1002, 25);
            toolStrip1.TabIndex = 12;
            toolStrip1.Text = "toolStrip1";
            // 
            // toolStripProgressBar
            // 
            toolStripProgressBar.Name = "toolStripProgressBar";
            toolStripProgressBar.Size = new System.Drawing.Size(100, 22);
            // 
            // toolStripLabel
            // 
            toolStripLabel.Name = "toolStripLabel";
            toolStripLabel.Size = new System.Drawing.Size(17, 22);
            toolStripLabel.Text = "%";
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButton4
            // 
            toolStripButton4.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            toolStripButton4.Image = Properties.Resources.Sair_cancelar;
            toolStripButton4.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolStripButton4.Name = "toolStripButton4";
            toolStripButton4.Size = new System.Drawing.Size(23, 22);
            toolStripButton4.Text = "toolStripButton4";
            // 
            // toolStrip_btn_SalvarEnviar
            // 
            toolStrip_btn_SalvarEnviar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            toolStrip_btn_SalvarEnviar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            toolStrip_btn_SalvarEnviar.Image = Properties.Resources.salvar_enviar;
            toolStrip_btn_SalvarEnviar.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolStrip_btn_SalvarEnviar.Name = "toolStrip_btn_SalvarEnviar";
            toolStrip_btn_SalvarEnviar.Size = new System.Drawing.Size(23, 22);
            toolStrip_btn_SalvarEnviar.Text = "+";
            toolStrip_btn_SalvarEnviar.Click += toolStrip_btn_SalvarEnviar_Click;
            // 
            // toolStripButton2
            // 
            toolStripButton2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            toolStripButton2.Image = Properties.Resources.salvar;
            toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolStripButton2.Name = "toolStripButton2";
            toolStripButton2.Size = new System.Drawing.Size(23, 22);
            toolStripButton2.Text = "toolStripButton2";
            // 
            // toolStrip_btn_add_info
            // 
            toolStrip_btn_add_info.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            toolStrip_btn_add_info.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            toolStrip_btn_add_info.Image = Properties.Resources.agregar;
            toolStrip_btn_add_info.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolStrip_btn_add_info.Name = "toolStrip_btn_add_info";
            toolStrip_btn_add_info.Size = new System.Drawing.Size(23, 22);
            toolStrip_btn_add_info.Text = "toolStripButton3";
            toolStrip_btn_add_info.Click += toolStrip_btn_add_info_Click;
            // 
            // toolStrip_btn_send_upload
            // 
            toolStrip_btn_send_upload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            toolStrip_btn_send_upload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            toolStrip_btn_send_upload.Image = Properties.Resources.send_upload;
            toolStrip_btn_send_upload.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolStrip_btn_send_upload.Name = "toolStrip_btn_send_upload";
            toolStrip_btn_send_upload.Size = new System.Drawing.Size(23, 22);
            toolStrip_btn_send_upload.Text = "toolStrip_btn_send_upload";
            toolStrip_btn_send_upload.Click += toolStrip_btn_send_upload_Click;
            // 
            // toolStrip_btn_clear_upload
            // 
            toolStrip_btn_clear_upload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            toolStrip_btn_clear_upload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            toolStrip_btn_clear_upload.Image = Properties.Resources.clear_upload;
            toolStrip_btn_clear_upload.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolStrip_btn_clear_upload.Name = "toolStrip_btn_clear_upload";
            toolStrip_btn_clear_upload.Size = new System.Drawing.Size(23, 22);
            toolStrip_btn_clear_upload.Text = "toolStripButton3";
            toolStrip_btn_clear_upload.Click += toolStrip_btn_clear_upload_Click;
            // 
            // frmProduto
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.SystemColors.Window;
            ClientSize = new System.Drawing.Size(1002, 797);
            Controls.Add(panel2);
            Controls.Add(panel1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmProduto";
            ShowIcon = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Produto";
            Load += frmProduto_Load;
            panel1.ResumeLayout(false);
            gb_info_produto.ResumeLayout(false);
            gb_info_produto.PerformLayout();
            groupBox200000.ResumeLayout(false);
            groupBox200000.PerformLayout();
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ResumeLayout(false);
        }

        public string ClientName
        {
            get { return this.txtClientName.Text; }
            set { this.txtClientName.Text = value; }
        }

        #endregion

        private Panel panel1;
        private Label lblIdentificadorCliente;
        private TextBox txtIdentificadorCliente;
        private TextBox txt_descricao_produto;
        private GroupBox groupBox200000;
        private Button btnOpenFrmCliente;
        private GroupBox gb_info_produto;
        private Label lbl_descricao_produto;
        private Button btnDelete;
        private Button button5;
        private Label lbl_rev_ref_cliente;
        private TextBox txt_rev_ref_cliente;
        private Label lbl_ref_cod_cliente;
        private TextBox txt_ref_cod_cliente;
        private Label lbl_mat_norma_cliente;
        private TextBox txt_mat_norma_cliente;
        private TextBox txt_material_interno_p2m;
        private Label lbl_material_interno;
        private TextBox txt_material_interno_p1m;
        private Label lbl_peso_produto;
        private TextBox txt_peso_produto;
        private Label lbl_familia_produto;
        private TextBox txtFamiliaProduto;
        private Label lbl_cantidad;
        private TextBox txt_cantidad;
        private Label lbl_rev_ref_cod_interna;
        private TextBox txt_rev_ref_cod_interna;
        private Label lbl_ref_cod_interno;
        private TextBox txt_ref_cod_interno;
        private TextBox txtfullName;
        private Label lbl_Status;
        private ProgressBar progressBar;
        private Button btnUpload_1;
        private System.ComponentModel.BackgroundWorker backgroundWorker;
        private Panel panel2;
        private ToolStrip toolStrip1;
        private ToolStripProgressBar toolStripProgressBar;
        private ToolStripLabel toolStripLabel;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton toolStrip_btn_SalvarEnviar;
        private ToolStripButton toolStripButton2;
        private ToolStripButton toolStrip_btn_add_info;
        private ToolStripButton toolStripButton4;
        private ToolStripButton toolStrip_btn_send_upload;
        private Label lbl_arquivo_mb;
        private Label lbl_name_file;
        private Label lbl_full_path;
        private TextBox txt_tam_arquivo;
        private TextBox txt_nome_arquivo;
        private ToolStripButton toolStrip_btn_clear_upload;
        private Label label11;
        private TextBox txtClientName;
        private Label label1;
        private TextBox txtIdentificadorFamProd;
    }
}
