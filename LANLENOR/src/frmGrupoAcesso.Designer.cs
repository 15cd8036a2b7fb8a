namespace LANLENOR
{
    partial class frmGrupoAcesso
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmGrupoAcesso));
            pnl_toolStrip = new System.Windows.Forms.Panel();
            toolStrip1 = new System.Windows.Forms.ToolStrip();
            toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            tsbSair = new System.Windows.Forms.ToolStripButton();
            tsbSalvarEnviar = new System.Windows.Forms.ToolStripButton();
            tsbGuardar = new System.Windows.Forms.ToolStripButton();
            tsbAdicinar = new System.Windows.Forms.ToolStripButton();
            tsbAlterar = new System.Windows.Forms.ToolStripButton();
            tsbExcluirPerm = new System.Windows.Forms.ToolStripButton();
            tsbRecuperarExcluido = new System.Windows.Forms.ToolStripButton();
            tsbAtualizar = new System.Windows.Forms.ToolStripButton();
            tsbExcluir = new System.Windows.Forms.ToolStripButton();
            tsbSendUpload = new System.Windows.Forms.ToolStripButton();
            tsbClearUpload = new System.Windows.Forms.ToolStripButton();
            dgvDatos = new System.Windows.Forms.DataGridView();
            Col1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Col2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Col3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            lbl_buscar = new System.Windows.Forms.Label();
            txt_buscar = new System.Windows.Forms.TextBox();
            pnl_edt = new System.Windows.Forms.Panel();
            label1 = new System.Windows.Forms.Label();
            lbl_Descripcion = new System.Windows.Forms.Label();
            txt_Id = new System.Windows.Forms.TextBox();
            txt_Comentario = new System.Windows.Forms.TextBox();
            txt_Descricao = new System.Windows.Forms.TextBox();
            lbl_Identificador = new System.Windows.Forms.Label();
            panel1 = new System.Windows.Forms.Panel();
            pnl_toolStrip.SuspendLayout();
            toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvDatos).BeginInit();
            pnl_edt.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // pnl_toolStrip
            // 
            resources.ApplyResources(pnl_toolStrip, "pnl_toolStrip");
            pnl_toolStrip.BackColor = System.Drawing.SystemColors.Window;
            pnl_toolStrip.Controls.Add(toolStrip1);
            pnl_toolStrip.Name = "pnl_toolStrip";
            // 
            // toolStrip1
            // 
            resources.ApplyResources(toolStrip1, "toolStrip1");
            toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripProgressBar, toolStripLabel, toolStripSeparator1, tsbSair, tsbSalvarEnviar, tsbGuardar, tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido, tsbAtualizar, tsbClearUpload, tsbSendUpload });
            toolStrip1.Name = "toolStrip1";
            // 
            // toolStripProgressBar
            // 
            toolStripProgressBar.Name = "toolStripProgressBar";
            resources.ApplyResources(toolStripProgressBar, "toolStripProgressBar");
            // 
            // toolStripLabel
            // 
            toolStripLabel.Name = "toolStripLabel";
            resources.ApplyResources(toolStripLabel, "toolStripLabel");
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // tsbSair
            // 
            tsbSair.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbSair.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbSair.Image = Properties.Resources.Sair_cancelar;
            resources.ApplyResources(tsbSair, "tsbSair");
            tsbSair.Name = "tsbSair";
            tsbSair.Click += tsbSair_Click;
            // 
            // tsbSalvarEnviar
            // 
            tsbSalvarEnviar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbSalvarEnviar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbSalvarEnviar.Image = Properties.Resources.salvar_enviar;
            resources.ApplyResources(tsbSalvarEnviar, "tsbSalvarEnviar");
            tsbSalvarEnviar.Name = "tsbSalvarEnviar";
            // 
            // tsbGuardar
            // 
            tsbGuardar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbGuardar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbGuardar.Image = Properties.Resources.salvar;
            resources.ApplyResources(tsbGuardar, "tsbGuardar");
            tsbGuardar.Name = "tsbGuardar";
            // 
            // tsbAdicinar
            // 
            tsbAdicinar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbAdicinar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbAdicinar.Image = Properties.Resources.agregar;
            resources.ApplyResources(tsbAdicinar, "tsbAdicinar");
            tsbAdicinar.Name = "tsbAdicinar";
            tsbAdicinar.Click += tsbAdicinar_Click;
            // 
            // tsbAlterar
            // 
            tsbAlterar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbAlterar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbAlterar.Image = Properties.Resources.alterar;
            resources.ApplyResources(tsbAlterar, "tsbAlterar");
            tsbAlterar.Name = "tsbAlterar";
            tsbAlterar.Click += tsbAlterar_Click;
            // 
            // tsbRecuperarExcluido
            // 
            tsbRecuperarExcluido.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbRecuperarExcluido.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbRecuperarExcluido.Image = Properties.Resources.icons8_reestablecer_las_bases_de_datos_30;
            resources.ApplyResources(tsbRecuperarExcluido, "tsbRecuperarExcluido");
            tsbRecuperarExcluido.Name = "tsbRecuperarExcluido";
            tsbRecuperarExcluido.Click += tsbRecuperarExcluido_Click;
            // 
            // tsbAtualizar
            // 
            tsbAtualizar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbAtualizar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbAtualizar.Image = Properties.Resources.atualizar;
            resources.ApplyResources(tsbAtualizar, "tsbAtualizar");
            tsbAtualizar.Name = "tsbAtualizar";
            tsbAtualizar.Click += tsbAtualizar_Click;
            // 
            // tsbExcluirPerm
            // 
            tsbExcluirPerm.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbExcluirPerm.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbExcluirPerm.Image = Properties.Resources.deletar_permanente;
            resources.ApplyResources(tsbExcluirPerm, "tsbExcluirPerm");
            tsbExcluirPerm.Name = "tsbExcluirPerm";
            tsbExcluirPerm.Click += tsbExcluirPerm_Click;
            // 
            // tsbExcluir
            // 
            tsbExcluir.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbExcluir.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbExcluir.Image = Properties.Resources.deletar;
            resources.ApplyResources(tsbExcluir, "tsbExcluir");
            tsbExcluir.Name = "tsbExcluir";
            tsbExcluir.Click += tsbExcluir_Click;
            // 
            // tsbSendUpload
            // 
            tsbSendUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbSendUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbSendUpload.Image = Properties.Resources.send_upload;
            resources.ApplyResources(tsbSendUpload, "tsbSendUpload");
            tsbSendUpload.Name = "tsbSendUpload";
            // 
            // tsbClearUpload
            // 
            tsbClearUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbClearUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbClearUpload.Image = Properties.Resources.clear_upload;
            resources.ApplyResources(tsbClearUpload, "tsbClearUpload");
            tsbClearUpload.Name = "tsbClearUpload";
            tsbClearUpload.Click += tsbClearUpload_Click;
            // 
            // dgvDatos
            // 
            dgvDatos.AllowUserToAddRows = false;
            dgvDatos.AllowUserToDeleteRows = false;
            resources.ApplyResources(dgvDatos, "dgvDatos");
            dgvDatos.BackgroundColor = System.Drawing.SystemColors.Window;
            dgvDatos.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvDatos.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { Col1, Col2, Col3 });
            dgvDatos.Name = "dgvDatos";
            dgvDatos.ReadOnly = true;
            dgvDatos.CellClick += dgvDatos_CellClick;
            // 
            // Col1
            // 
            resources.ApplyResources(Col1, "Col1");
            Col1.Name = "Col1";
            Col1.ReadOnly = true;
            // 
            // Col2
            // 
            resources.ApplyResources(Col2, "Col2");
            Col2.Name = "Col2";
            Col2.ReadOnly = true;
            // 
            // Col3
            // 
            resources.ApplyResources(Col3, "Col3");
            Col3.Name = "Col3";
            Col3.ReadOnly = true;
            // 
            // lbl_buscar
            // 
            resources.ApplyResources(lbl_buscar, "lbl_buscar");
            lbl_buscar.Name = "lbl_buscar";
            // 
            // txt_buscar
            // 
            resources.ApplyResources(txt_buscar, "txt_buscar");
            txt_buscar.Name = "txt_buscar";
            txt_buscar.TextChanged += txt_buscar_TextChanged;
            // 
            // pnl_edt
            // 
            resources.ApplyResources(pnl_edt, "pnl_edt");
            pnl_edt.BackColor = System.Drawing.SystemColors.Window;
            pnl_edt.Controls.Add(label1);
            pnl_edt.Controls.Add(lbl_Descripcion);
            pnl_edt.Controls.Add(txt_Id);
            pnl_edt.Controls.Add(txt_Comentario);
            pnl_edt.Controls.Add(txt_Descricao);
            pnl_edt.Controls.Add(lbl_Identificador);
            pnl_edt.Name = "pnl_edt";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // lbl_Descripcion
            // 
            resources.ApplyResources(lbl_Descripcion, "lbl_Descripcion");
            lbl_Descripcion.Name = "lbl_Descripcion";
            // 
            // txt_Id
            // 
            resources.ApplyResources(txt_Id, "txt_Id");
            txt_Id.Name = "txt_Id";
            txt_Id.ReadOnly = true;
            // 
            // txt_Comentario
            // 
            resources.ApplyResources(txt_Comentario, "txt_Comentario");
            txt_Comentario.Name = "txt_Comentario";
            txt_Comentario.KeyPress += txt_Descricao_KeyPress;
            // 
            // txt_Descricao
            // 
            resources.ApplyResources(txt_Descricao, "txt_Descricao");
            txt_Descricao.Name = "txt_Descricao";
            txt_Descricao.KeyPress += txt_Descricao_KeyPress;
            // 
            // lbl_Identificador
            // 
            resources.ApplyResources(lbl_Identificador, "lbl_Identificador");
            lbl_Identificador.Name = "lbl_Identificador";
            // 
            // panel1
            // 
            resources.ApplyResources(panel1, "panel1");
            panel1.BackColor = System.Drawing.SystemColors.Window;
            panel1.Controls.Add(dgvDatos);
            panel1.Controls.Add(lbl_buscar);
            panel1.Controls.Add(txt_buscar);
            panel1.Name = "panel1";
            // 
            // frmGrupoAcesso
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(panel1);
            Controls.Add(pnl_toolStrip);
            Controls.Add(pnl_edt);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "frmGrupoAcesso";
            Opacity = 0.95;
            ShowIcon = false;
            Load += frmGrupoAcesso_Load;
            pnl_toolStrip.ResumeLayout(false);
            pnl_toolStrip.PerformLayout();
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dgvDatos).EndInit();
            pnl_edt.ResumeLayout(false);
            pnl_edt.PerformLayout();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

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
        private System.Windows.Forms.Label lbl_buscar;
        private System.Windows.Forms.TextBox txt_buscar;
        private System.Windows.Forms.Panel pnl_edt;
        private System.Windows.Forms.Label lbl_Descripcion;
        private System.Windows.Forms.TextBox txt_Id;
        private System.Windows.Forms.TextBox txt_Descricao;
        private System.Windows.Forms.Label lbl_Identificador;
        private System.Windows.Forms.Panel pnl_toolStrip;
        private System.Windows.Forms.ToolStripButton tsbAlterar;
        private System.Windows.Forms.ToolStripButton tsbExcluir;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txt_Comentario;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Col1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Col2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Col3;
        private System.Windows.Forms.ToolStripButton tsbExcluirPerm;
        private System.Windows.Forms.ToolStripButton tsbRecuperarExcluido;
        private System.Windows.Forms.ToolStripButton tsbAtualizar;
    }
}
