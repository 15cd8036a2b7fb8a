namespace LANLENOR
{
    partial class frmMQTT
    {
        private System.ComponentModel.IContainer components;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMQTT));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbSair = new System.Windows.Forms.ToolStripButton();
            this.tsbSalvarEnviar = new System.Windows.Forms.ToolStripButton();
            this.tsbGuardar = new System.Windows.Forms.ToolStripButton();
            this.tsbAdicinar = new System.Windows.Forms.ToolStripButton();
            this.tsbAlterar = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluirPerm = new System.Windows.Forms.ToolStripButton();
            this.tsbRecuperarExcluido = new System.Windows.Forms.ToolStripButton();
            this.tsbAtualizar = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluir = new System.Windows.Forms.ToolStripButton();
            this.tsbSendUpload = new System.Windows.Forms.ToolStripButton();
            this.tsbClearUpload = new System.Windows.Forms.ToolStripButton();
            this.dgvDatos = new System.Windows.Forms.DataGridView();
            this.Id = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Cliente = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cli_unidade = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_area_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_posto_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_grupo_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.txt_frmMQTT_buscar = new System.Windows.Forms.TextBox();
            this.pnl_frmMQTT_edt = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.dateTimePicker3 = new System.Windows.Forms.DateTimePicker();
            this.label5 = new System.Windows.Forms.Label();
            this.dateTimePicker2 = new System.Windows.Forms.DateTimePicker();
            this.label4 = new System.Windows.Forms.Label();
            this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtUnidade = new System.Windows.Forms.TextBox();
            this.txtDescricao = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label6 = new System.Windows.Forms.Label();
            this.statusConexao = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).BeginInit();
            this.pnl_frmMQTT_edt.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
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
            this.tsbAtualizar,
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
            // tsbRecuperarExcluido
            // 
            this.tsbRecuperarExcluido.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbRecuperarExcluido.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRecuperarExcluido.Image = global::LANLENOR.Properties.Resources.icons8_reestablecer_las_bases_de_datos_30;
            resources.ApplyResources(this.tsbRecuperarExcluido, "tsbRecuperarExcluido");
            this.tsbRecuperarExcluido.Name = "tsbRecuperarExcluido";
            this.tsbRecuperarExcluido.Click += new System.EventHandler(this.tsbRecuperarExcluido_Click);
            // 
            // tsbAtualizar
            // 
            this.tsbAtualizar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAtualizar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAtualizar.Image = global::LANLENOR.Properties.Resources.atualizar;
            resources.ApplyResources(this.tsbAtualizar, "tsbAtualizar");
            this.tsbAtualizar.Name = "tsbAtualizar";
            this.tsbAtualizar.Click += new System.EventHandler(this.tsbAtualizar_Click);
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
            // tsbExcluir
            // 
            this.tsbExcluir.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluir.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluir.Image = global::LANLENOR.Properties.Resources.deletar;
            resources.ApplyResources(this.tsbExcluir, "tsbExcluir");
            this.tsbExcluir.Name = "tsbExcluir";
            this.tsbExcluir.Click += new System.EventHandler(this.tsbExcluir_Click);
            // 
            // tsbSendUpload
            // 
            this.tsbSendUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSendUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSendUpload.Image = global::LANLENOR.Properties.Resources.send_upload;
            resources.ApplyResources(this.tsbSendUpload, "tsbSendUpload");
            this.tsbSendUpload.Name = "tsbSendUpload";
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
            // dgvDatos
            // 
            this.dgvDatos.AllowUserToAddRows = false;
            this.dgvDatos.AllowUserToDeleteRows = false;
            this.dgvDatos.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvDatos.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDatos.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Id,
            this.Cliente,
            this.cli_unidade,
            this.lp_fk_id_area_acesso,
            this.lp_fk_id_posto_acesso,
            this.lp_fk_id_grupo_acesso});
            this.tableLayoutPanel1.SetColumnSpan(this.dgvDatos, 20);
            resources.ApplyResources(this.dgvDatos, "dgvDatos");
            this.dgvDatos.Name = "dgvDatos";
            this.dgvDatos.ReadOnly = true;
            this.dgvDatos.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDatos_CellClick);
            // 
            // Id
            // 
            resources.ApplyResources(this.Id, "Id");
            this.Id.Name = "Id";
            this.Id.ReadOnly = true;
            // 
            // Cliente
            // 
            resources.ApplyResources(this.Cliente, "Cliente");
            this.Cliente.Name = "Cliente";
            this.Cliente.ReadOnly = true;
            // 
            // cli_unidade
            // 
            resources.ApplyResources(this.cli_unidade, "cli_unidade");
            this.cli_unidade.Name = "cli_unidade";
            this.cli_unidade.ReadOnly = true;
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
            // txt_frmMQTT_buscar
            // 
            resources.ApplyResources(this.txt_frmMQTT_buscar, "txt_frmMQTT_buscar");
            this.txt_frmMQTT_buscar.Name = "txt_frmMQTT_buscar";
            this.txt_frmMQTT_buscar.TextChanged += new System.EventHandler(this.txt_frmMQTT_buscar_TextChanged_1);
            // 
            // pnl_frmMQTT_edt
            // 
            this.pnl_frmMQTT_edt.BackColor = System.Drawing.SystemColors.Window;
            this.tableLayoutPanel1.SetColumnSpan(this.pnl_frmMQTT_edt, 20);
            this.pnl_frmMQTT_edt.Controls.Add(this.button1);
            this.pnl_frmMQTT_edt.Controls.Add(this.dateTimePicker3);
            this.pnl_frmMQTT_edt.Controls.Add(this.label5);
            this.pnl_frmMQTT_edt.Controls.Add(this.dateTimePicker2);
            this.pnl_frmMQTT_edt.Controls.Add(this.label4);
            this.pnl_frmMQTT_edt.Controls.Add(this.dateTimePicker1);
            this.pnl_frmMQTT_edt.Controls.Add(this.label3);
            this.pnl_frmMQTT_edt.Controls.Add(this.label2);
            this.pnl_frmMQTT_edt.Controls.Add(this.label9);
            this.pnl_frmMQTT_edt.Controls.Add(this.statusConexao);
            this.pnl_frmMQTT_edt.Controls.Add(this.label8);
            this.pnl_frmMQTT_edt.Controls.Add(this.label6);
            this.pnl_frmMQTT_edt.Controls.Add(this.label1);
            this.pnl_frmMQTT_edt.Controls.Add(this.txtUnidade);
            this.pnl_frmMQTT_edt.Controls.Add(this.txtDescricao);
            resources.ApplyResources(this.pnl_frmMQTT_edt, "pnl_frmMQTT_edt");
            this.pnl_frmMQTT_edt.Name = "pnl_frmMQTT_edt";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // dateTimePicker3
            // 
            this.dateTimePicker3.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            resources.ApplyResources(this.dateTimePicker3, "dateTimePicker3");
            this.dateTimePicker3.Name = "dateTimePicker3";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // dateTimePicker2
            // 
            this.dateTimePicker2.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            resources.ApplyResources(this.dateTimePicker2, "dateTimePicker2");
            this.dateTimePicker2.Name = "dateTimePicker2";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            resources.ApplyResources(this.dateTimePicker1, "dateTimePicker1");
            this.dateTimePicker1.Name = "dateTimePicker1";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // txtUnidade
            // 
            resources.ApplyResources(this.txtUnidade, "txtUnidade");
            this.txtUnidade.Name = "txtUnidade";
            this.txtUnidade.TextChanged += new System.EventHandler(this.TxtfrmMQTTUnidade_TextChanged);
            // 
            // txtDescricao
            // 
            resources.ApplyResources(this.txtDescricao, "txtDescricao");
            this.txtDescricao.Name = "txtDescricao";
            this.txtDescricao.TextChanged += new System.EventHandler(this.Txt_frmMQTT_Descricao_TextChanged);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.txt_frmMQTT_buscar, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.toolStrip1, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.pnl_frmMQTT_edt, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.dgvDatos, 1, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // statusConexao
            // 
            resources.ApplyResources(this.statusConexao, "statusConexao");
            this.statusConexao.Name = "statusConexao";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // frmMQTT
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmMQTT";
            this.Opacity = 0.95D;
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.frmMQTT_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).EndInit();
            this.pnl_frmMQTT_edt.ResumeLayout(false);
            this.pnl_frmMQTT_edt.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.ToolStripLabel toolStripLabel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tsbSair;
        private System.Windows.Forms.ToolStripButton tsbSalvarEnviar;
        private System.Windows.Forms.ToolStripButton tsbGuardar;
        private System.Windows.Forms.ToolStripButton tsbAdicinar;
        private System.Windows.Forms.ToolStripButton tsbSendUpload;
        private System.Windows.Forms.ToolStripButton tsbClearUpload;
        private System.Windows.Forms.DataGridView dgvDatos;
        private System.Windows.Forms.TextBox txt_frmMQTT_buscar;
        private System.Windows.Forms.Panel pnl_frmMQTT_edt;
        private System.Windows.Forms.TextBox txtDescricao;
        private System.Windows.Forms.ToolStripButton tsbAlterar;
        private System.Windows.Forms.ToolStripButton tsbExcluir;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtUnidade;
        private System.Windows.Forms.DataGridViewTextBoxColumn Id;
        private System.Windows.Forms.DataGridViewTextBoxColumn Cliente;
        private System.Windows.Forms.DataGridViewTextBoxColumn cli_unidade;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_area_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_posto_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_grupo_acesso;
        private System.Windows.Forms.ToolStripButton tsbExcluirPerm;
        private System.Windows.Forms.ToolStripButton tsbRecuperarExcluido;
        private System.Windows.Forms.ToolStripButton tsbAtualizar;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DateTimePicker dateTimePicker1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.DateTimePicker dateTimePicker3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.DateTimePicker dateTimePicker2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label statusConexao;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label6;
    }
}
