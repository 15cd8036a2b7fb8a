namespace LANLENOR
{
    partial class frmPermissaoPorPosto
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPermissaoPorPosto));
            pnl_toolStrip = new System.Windows.Forms.Panel();
            toolStrip1 = new System.Windows.Forms.ToolStrip();
            toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            tsbSair = new System.Windows.Forms.ToolStripButton();
            tsbAdicinar = new System.Windows.Forms.ToolStripButton();
            tsbAlterar = new System.Windows.Forms.ToolStripButton();
            tsbExcluir = new System.Windows.Forms.ToolStripButton();
            tsbClearUpload = new System.Windows.Forms.ToolStripButton();
            tsbAtualizarForm = new System.Windows.Forms.ToolStripButton();
            dgvDatos = new System.Windows.Forms.DataGridView();
            areaAcesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            idAreaAcesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            acessar = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            leitura = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            agregar = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            alterar = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            excluir = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            excluirPerm = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            recuperar = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            acessarArqNaoAtivo = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            leituraArqNaoAtivo = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            pnl_edt = new System.Windows.Forms.Panel();
            lbl_Id = new System.Windows.Forms.Label();
            txt_Id = new System.Windows.Forms.TextBox();
            lbl_Descricao = new System.Windows.Forms.Label();
            txt_Descricao = new System.Windows.Forms.TextBox();
            btnPostoAcesso = new System.Windows.Forms.Button();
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
            toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripProgressBar, toolStripLabel, toolStripSeparator1, tsbSair, tsbAdicinar, tsbAlterar, tsbExcluir, tsbClearUpload, tsbAtualizarForm });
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
            // tsbExcluir
            // 
            tsbExcluir.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbExcluir.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbExcluir.Image = Properties.Resources.deletar;
            resources.ApplyResources(tsbExcluir, "tsbExcluir");
            tsbExcluir.Name = "tsbExcluir";
            tsbExcluir.Click += tsbExcluir_Click;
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
            // tsbAtualizarForm
            // 
            tsbAtualizarForm.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbAtualizarForm.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbAtualizarForm.Image = Properties.Resources.atualizar;
            resources.ApplyResources(tsbAtualizarForm, "tsbAtualizarForm");
            tsbAtualizarForm.Name = "tsbAtualizarForm";
            tsbAtualizarForm.Click += tsbAtualizarForm_Click;
            // 
            // dgvDatos
            // 
            dgvDatos.AllowUserToAddRows = false;
            dgvDatos.AllowUserToDeleteRows = false;
            resources.ApplyResources(dgvDatos, "dgvDatos");
            dgvDatos.BackgroundColor = System.Drawing.SystemColors.Window;
            dgvDatos.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvDatos.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { areaAcesso, idAreaAcesso, acessar, leitura, agregar, alterar, excluir, excluirPerm, recuperar, acessarArqNaoAtivo, leituraArqNaoAtivo });
            dgvDatos.Name = "dgvDatos";
            // 
            // areaAcesso
            // 
            resources.ApplyResources(areaAcesso, "areaAcesso");
            areaAcesso.Name = "areaAcesso";
            areaAcesso.ReadOnly = true;
            // 
            // idAreaAcesso
            // 
            resources.ApplyResources(idAreaAcesso, "idAreaAcesso");
            idAreaAcesso.Name = "idAreaAcesso";
            idAreaAcesso.ReadOnly = true;
            // 
            // acessar
            // 
            resources.ApplyResources(acessar, "acessar");
            acessar.Name = "acessar";
            // 
            // leitura
            // 
            resources.ApplyResources(leitura, "leitura");
            leitura.Name = "leitura";
            // 
            // agregar
            // 
            resources.ApplyResources(agregar, "agregar");
            agregar.Name = "agregar";
            // 
            // alterar
            // 
            resources.ApplyResources(alterar, "alterar");
            alterar.Name = "alterar";
            // 
            // excluir
            // 
            resources.ApplyResources(excluir, "excluir");
            excluir.Name = "excluir";
            // 
            // excluirPerm
            // 
            resources.ApplyResources(excluirPerm, "excluirPerm");
            excluirPerm.Name = "excluirPerm";
            // 
            // recuperar
            // 
            resources.ApplyResources(recuperar, "recuperar");
            recuperar.Name = "recuperar";
            // 
            // acessarArqNaoAtivo
            // 
            resources.ApplyResources(acessarArqNaoAtivo, "acessarArqNaoAtivo");
            acessarArqNaoAtivo.Name = "acessarArqNaoAtivo";
            // 
            // leituraArqNaoAtivo
            // 
            resources.ApplyResources(leituraArqNaoAtivo, "leituraArqNaoAtivo");
            leituraArqNaoAtivo.Name = "leituraArqNaoAtivo";
            // 
            // pnl_edt
            // 
            resources.ApplyResources(pnl_edt, "pnl_edt");
            pnl_edt.BackColor = System.Drawing.SystemColors.Window;
            pnl_edt.Controls.Add(lbl_Id);
            pnl_edt.Controls.Add(txt_Id);
            pnl_edt.Controls.Add(lbl_Descricao);
            pnl_edt.Controls.Add(txt_Descricao);
            pnl_edt.Controls.Add(btnPostoAcesso);
            pnl_edt.Name = "pnl_edt";
            // 
            // lbl_Id
            // 
            resources.ApplyResources(lbl_Id, "lbl_Id");
            lbl_Id.Name = "lbl_Id";
            // 
            // txt_Id
            // 
            resources.ApplyResources(txt_Id, "txt_Id");
            txt_Id.Name = "txt_Id";
            txt_Id.ReadOnly = true;
            // 
            // lbl_Descricao
            // 
            resources.ApplyResources(lbl_Descricao, "lbl_Descricao");
            lbl_Descricao.Name = "lbl_Descricao";
            // 
            // txt_Descricao
            // 
            resources.ApplyResources(txt_Descricao, "txt_Descricao");
            txt_Descricao.Name = "txt_Descricao";
            txt_Descricao.ReadOnly = true;
            // 
            // btnPostoAcesso
            // 
            resources.ApplyResources(btnPostoAcesso, "btnPostoAcesso");
            btnPostoAcesso.Name = "btnPostoAcesso";
            btnPostoAcesso.UseVisualStyleBackColor = true;
            btnPostoAcesso.Click += btnPostoAcesso_Click;
            // 
            // panel1
            // 
            resources.ApplyResources(panel1, "panel1");
            panel1.BackColor = System.Drawing.SystemColors.Window;
            panel1.Controls.Add(dgvDatos);
            panel1.Name = "panel1";
            // 
            // frmPermissaoPorPosto
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(panel1);
            Controls.Add(pnl_toolStrip);
            Controls.Add(pnl_edt);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "frmPermissaoPorPosto";
            Opacity = 0.95;
            ShowIcon = false;
            Load += frmPermissaoPorPosto_Load;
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

        private System.Windows.Forms.Panel pnl_toolStrip;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.ToolStripLabel toolStripLabel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tsbSair;
        private System.Windows.Forms.ToolStripButton tsbAdicinar;
        private System.Windows.Forms.ToolStripButton tsbAlterar;
        private System.Windows.Forms.ToolStripButton tsbExcluir;
        private System.Windows.Forms.ToolStripButton tsbClearUpload;
        private System.Windows.Forms.ToolStripButton tsbAtualizarForm;
        private System.Windows.Forms.DataGridView dgvDatos;
        private System.Windows.Forms.DataGridViewTextBoxColumn areaAcesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn idAreaAcesso;
        private System.Windows.Forms.DataGridViewCheckBoxColumn acessar;
        private System.Windows.Forms.DataGridViewCheckBoxColumn leitura;
        private System.Windows.Forms.DataGridViewCheckBoxColumn agregar;
        private System.Windows.Forms.DataGridViewCheckBoxColumn alterar;
        private System.Windows.Forms.DataGridViewCheckBoxColumn excluir;
        private System.Windows.Forms.DataGridViewCheckBoxColumn excluirPerm;
        private System.Windows.Forms.DataGridViewCheckBoxColumn recuperar;
        private System.Windows.Forms.DataGridViewCheckBoxColumn acessarArqNaoAtivo;
        private System.Windows.Forms.DataGridViewCheckBoxColumn leituraArqNaoAtivo;
        private System.Windows.Forms.Panel pnl_edt;
        private System.Windows.Forms.Label lbl_Id;
        private System.Windows.Forms.TextBox txt_Id;
        private System.Windows.Forms.Label lbl_Descricao;
        private System.Windows.Forms.TextBox txt_Descricao;
        private System.Windows.Forms.Button btnPostoAcesso;
        private System.Windows.Forms.Panel panel1;
    }
}
