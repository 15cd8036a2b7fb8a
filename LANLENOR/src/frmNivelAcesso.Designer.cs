using System.Windows.Forms;

namespace LANLENOR
{
    partial class frmNivelAcesso
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmNivelAcesso));
            this.pnl_toolStrip = new System.Windows.Forms.Panel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbSair = new System.Windows.Forms.ToolStripButton();
            this.tsbSalvarEnviar = new System.Windows.Forms.ToolStripButton();
            this.tsbGuardar = new System.Windows.Forms.ToolStripButton();
            this.tsbAdicinar = new System.Windows.Forms.ToolStripButton();
            this.tsbAlterar = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluir = new System.Windows.Forms.ToolStripButton();
            this.tsbSendUpload = new System.Windows.Forms.ToolStripButton();
            this.tsbClearUpload = new System.Windows.Forms.ToolStripButton();
            this.dgvDatos = new System.Windows.Forms.DataGridView();
            this.idRole = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.grupoAcesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.descripcionPontoAcesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tipo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.acessar = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.leitura = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.agregarGrupoAcesso = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.alterarGrupoAcesso = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.excluirGrupoAcesso = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.excluirPermGrupoAcesso = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.idGrupoAcesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lbl_buscar = new System.Windows.Forms.Label();
            this.txt_buscar = new System.Windows.Forms.TextBox();
            this.pnl_edt = new System.Windows.Forms.Panel();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtGrupoAcessoDesc = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnWriteClear = new System.Windows.Forms.Button();
            this.btnGrupoAcesso = new System.Windows.Forms.Button();
            this.openFrmGrupoAcesso = new System.Windows.Forms.Button();
            this.txtIdGrupoAcesso = new System.Windows.Forms.TextBox();
            this.lbl_Identificador = new System.Windows.Forms.Label();
            this.txtGrupoAcesso = new System.Windows.Forms.TextBox();
            this.lbl_Descripcion = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pnl_toolStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).BeginInit();
            this.pnl_edt.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnl_toolStrip
            // 
            this.pnl_toolStrip.BackColor = System.Drawing.SystemColors.Window;
            this.pnl_toolStrip.Controls.Add(this.toolStrip1);
            resources.ApplyResources(this.pnl_toolStrip, "pnl_toolStrip");
            this.pnl_toolStrip.Name = "pnl_toolStrip";
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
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
            this.tsbSendUpload,
            this.tsbClearUpload});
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
            resources.ApplyResources(this.dgvDatos, "dgvDatos");
            this.dgvDatos.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvDatos.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDatos.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.idRole,
            this.grupoAcesso,
            this.descripcionPontoAcesso,
            this.tipo,
            this.acessar,
            this.leitura,
            this.agregarGrupoAcesso,
            this.alterarGrupoAcesso,
            this.excluirGrupoAcesso,
            this.excluirPermGrupoAcesso,
            this.idGrupoAcesso});
            this.dgvDatos.Name = "dgvDatos";
            this.dgvDatos.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDatos_CellClick);
            this.dgvDatos.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDatos_CellContentClick);
            this.dgvDatos.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDatos_CellValueChanged);
            // 
            // idRole
            // 
            resources.ApplyResources(this.idRole, "idRole");
            this.idRole.Name = "idRole";
            // 
            // grupoAcesso
            // 
            resources.ApplyResources(this.grupoAcesso, "grupoAcesso");
            this.grupoAcesso.Name = "grupoAcesso";
            // 
            // descripcionPontoAcesso
            // 
            resources.ApplyResources(this.descripcionPontoAcesso, "descripcionPontoAcesso");
            this.descripcionPontoAcesso.Name = "descripcionPontoAcesso";
            this.descripcionPontoAcesso.ReadOnly = true;
            // 
            // tipo
            // 
            resources.ApplyResources(this.tipo, "tipo");
            this.tipo.Name = "tipo";
            this.tipo.ReadOnly = true;
            // 
            // acessar
            // 
            resources.ApplyResources(this.acessar, "acessar");
            this.acessar.Name = "acessar";
            this.acessar.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.acessar.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // leitura
            // 
            resources.ApplyResources(this.leitura, "leitura");
            this.leitura.Name = "leitura";
            this.leitura.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.leitura.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // agregarGrupoAcesso
            // 
            resources.ApplyResources(this.agregarGrupoAcesso, "agregarGrupoAcesso");
            this.agregarGrupoAcesso.Name = "agregarGrupoAcesso";
            this.agregarGrupoAcesso.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.agregarGrupoAcesso.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // alterarGrupoAcesso
            // 
            resources.ApplyResources(this.alterarGrupoAcesso, "alterarGrupoAcesso");
            this.alterarGrupoAcesso.Name = "alterarGrupoAcesso";
            this.alterarGrupoAcesso.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.alterarGrupoAcesso.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // excluirGrupoAcesso
            // 
            resources.ApplyResources(this.excluirGrupoAcesso, "excluirGrupoAcesso");
            this.excluirGrupoAcesso.Name = "excluirGrupoAcesso";
            this.excluirGrupoAcesso.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.excluirGrupoAcesso.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // excluirPermGrupoAcesso
            // 
            resources.ApplyResources(this.excluirPermGrupoAcesso, "excluirPermGrupoAcesso");
            this.excluirPermGrupoAcesso.Name = "excluirPermGrupoAcesso";
            this.excluirPermGrupoAcesso.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.excluirPermGrupoAcesso.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // idGrupoAcesso
            // 
            resources.ApplyResources(this.idGrupoAcesso, "idGrupoAcesso");
            this.idGrupoAcesso.Name = "idGrupoAcesso";
            // 
            // lbl_buscar
            // 
            resources.ApplyResources(this.lbl_buscar, "lbl_buscar");
            this.lbl_buscar.Name = "lbl_buscar";
            // 
            // txt_buscar
            // 
            resources.ApplyResources(this.txt_buscar, "txt_buscar");
            this.txt_buscar.Name = "txt_buscar";
            this.txt_buscar.TextChanged += new System.EventHandler(this.txt_buscar_TextChanged);
            // 
            // pnl_edt
            // 
            this.pnl_edt.BackColor = System.Drawing.SystemColors.Window;
            this.pnl_edt.Controls.Add(this.groupBox3);
            this.pnl_edt.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.pnl_edt, "pnl_edt");
            this.pnl_edt.Name = "pnl_edt";
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.txtGrupoAcessoDesc);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // txtGrupoAcessoDesc
            // 
            resources.ApplyResources(this.txtGrupoAcessoDesc, "txtGrupoAcessoDesc");
            this.txtGrupoAcessoDesc.Name = "txtGrupoAcessoDesc";
            this.txtGrupoAcessoDesc.ReadOnly = true;
            this.txtGrupoAcessoDesc.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_Descricao_KeyPress);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.btnWriteClear);
            this.groupBox1.Controls.Add(this.btnGrupoAcesso);
            this.groupBox1.Controls.Add(this.openFrmGrupoAcesso);
            this.groupBox1.Controls.Add(this.txtIdGrupoAcesso);
            this.groupBox1.Controls.Add(this.lbl_Identificador);
            this.groupBox1.Controls.Add(this.txtGrupoAcesso);
            this.groupBox1.Controls.Add(this.lbl_Descripcion);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // btnWriteClear
            // 
            resources.ApplyResources(this.btnWriteClear, "btnWriteClear");
            this.btnWriteClear.Name = "btnWriteClear";
            this.btnWriteClear.UseVisualStyleBackColor = true;
            this.btnWriteClear.Click += new System.EventHandler(this.btnWriteClear_Click);
            // 
            // btnGrupoAcesso
            // 
            resources.ApplyResources(this.btnGrupoAcesso, "btnGrupoAcesso");
            this.btnGrupoAcesso.Name = "btnGrupoAcesso";
            this.btnGrupoAcesso.UseVisualStyleBackColor = true;
            this.btnGrupoAcesso.Click += new System.EventHandler(this.btnGrupoAcesso_Click);
            // 
            // openFrmGrupoAcesso
            // 
            resources.ApplyResources(this.openFrmGrupoAcesso, "openFrmGrupoAcesso");
            this.openFrmGrupoAcesso.Name = "openFrmGrupoAcesso";
            this.openFrmGrupoAcesso.UseVisualStyleBackColor = true;
            this.openFrmGrupoAcesso.Click += new System.EventHandler(this.openFrmGrupoAcesso_Click);
            // 
            // txtIdGrupoAcesso
            // 
            resources.ApplyResources(this.txtIdGrupoAcesso, "txtIdGrupoAcesso");
            this.txtIdGrupoAcesso.Name = "txtIdGrupoAcesso";
            this.txtIdGrupoAcesso.ReadOnly = true;
            this.txtIdGrupoAcesso.TextChanged += new System.EventHandler(this.txtIdGrupoAcesso_TextChanged);
            // 
            // lbl_Identificador
            // 
            resources.ApplyResources(this.lbl_Identificador, "lbl_Identificador");
            this.lbl_Identificador.Name = "lbl_Identificador";
            // 
            // txtGrupoAcesso
            // 
            resources.ApplyResources(this.txtGrupoAcesso, "txtGrupoAcesso");
            this.txtGrupoAcesso.Name = "txtGrupoAcesso";
            this.txtGrupoAcesso.ReadOnly = true;
            this.txtGrupoAcesso.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_Descricao_KeyPress);
            // 
            // lbl_Descripcion
            // 
            resources.ApplyResources(this.lbl_Descripcion, "lbl_Descripcion");
            this.lbl_Descripcion.Name = "lbl_Descripcion";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.Controls.Add(this.dgvDatos);
            this.panel1.Controls.Add(this.lbl_buscar);
            this.panel1.Controls.Add(this.txt_buscar);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // frmNivelAcesso
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnl_toolStrip);
            this.Controls.Add(this.pnl_edt);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmNivelAcesso";
            this.Opacity = 0.95D;
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.frmNivelAcesso_Load);
            this.pnl_toolStrip.ResumeLayout(false);
            this.pnl_toolStrip.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).EndInit();
            this.pnl_edt.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tsbSair;
        private System.Windows.Forms.ToolStripButton tsbSalvarEnviar;
        private System.Windows.Forms.ToolStripButton tsbGuardar;
        private System.Windows.Forms.ToolStripButton tsbAdicinar;
        private System.Windows.Forms.ToolStripButton tsbSendUpload;
        private System.Windows.Forms.ToolStripButton tsbClearUpload;
        private System.Windows.Forms.DataGridView dgvDatos;
        private System.Windows.Forms.Label lbl_buscar;
        private System.Windows.Forms.TextBox txt_buscar;
        private System.Windows.Forms.Panel pnl_edt;
        private System.Windows.Forms.Label lbl_Descripcion;
        private System.Windows.Forms.TextBox txtIdGrupoAcesso;
        private System.Windows.Forms.TextBox txtGrupoAcesso;
        private System.Windows.Forms.Label lbl_Identificador;
        private System.Windows.Forms.Panel pnl_toolStrip;
        private System.Windows.Forms.ToolStripButton tsbAlterar;
        private System.Windows.Forms.ToolStripButton tsbExcluir;
        private System.Windows.Forms.ToolStripLabel toolStripLabel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private Panel panel1;
        private GroupBox groupBox1;
        private GroupBox groupBox3;
        private Label label1;
        private DataGridViewTextBoxColumn idRole;
        private DataGridViewTextBoxColumn grupoAcesso;
        private DataGridViewTextBoxColumn descripcionPontoAcesso;
        private DataGridViewTextBoxColumn tipo;
        private DataGridViewCheckBoxColumn acessar;
        private DataGridViewCheckBoxColumn leitura;
        private DataGridViewCheckBoxColumn agregarGrupoAcesso;
        private DataGridViewCheckBoxColumn alterarGrupoAcesso;
        private DataGridViewCheckBoxColumn excluirGrupoAcesso;
        private DataGridViewCheckBoxColumn excluirPermGrupoAcesso;
        private DataGridViewTextBoxColumn idGrupoAcesso;
        private TextBox txtGrupoAcessoDesc;
        private Button openFrmGrupoAcesso;
        private Button btnGrupoAcesso;
        private Button btnWriteClear;
    }
}
