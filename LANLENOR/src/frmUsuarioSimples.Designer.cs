namespace LANLENOR
{
    partial class frmUsuarioSimples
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmUsuarioSimples));
            pnl_toolStrip = new System.Windows.Forms.Panel();
            toolStrip1 = new System.Windows.Forms.ToolStrip();
            toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            tsbSair = new System.Windows.Forms.ToolStripButton();
            tsbAdicinar = new System.Windows.Forms.ToolStripButton();
            tsbAlterar = new System.Windows.Forms.ToolStripButton();
            tsbExcluir = new System.Windows.Forms.ToolStripButton();
            tsbExcluirPerm = new System.Windows.Forms.ToolStripButton();
            tsbRecuperarExcluido = new System.Windows.Forms.ToolStripButton();
            tsbAtualizar = new System.Windows.Forms.ToolStripButton();
            tsbClearUpload = new System.Windows.Forms.ToolStripButton();
            dgvDatos = new System.Windows.Forms.DataGridView();
            ColId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ColLogin = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ColNome = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ColSobrenome = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ColEmail = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ColGrupoAcesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ColAreaAcesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ColPostoAcesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            lbl_buscar = new System.Windows.Forms.Label();
            txt_buscar = new System.Windows.Forms.TextBox();
            pnl_edt = new System.Windows.Forms.Panel();
            lbl_Id = new System.Windows.Forms.Label();
            txt_Id = new System.Windows.Forms.TextBox();
            lbl_Nome = new System.Windows.Forms.Label();
            txt_Nome = new System.Windows.Forms.TextBox();
            lbl_Sobrenome = new System.Windows.Forms.Label();
            txt_Sobrenome = new System.Windows.Forms.TextBox();
            lbl_Email = new System.Windows.Forms.Label();
            txt_Email = new System.Windows.Forms.TextBox();
            lbl_Senha = new System.Windows.Forms.Label();
            txt_Senha = new System.Windows.Forms.TextBox();
            lbl_GrupoAcesso = new System.Windows.Forms.Label();
            txt_GrupoAcesso = new System.Windows.Forms.TextBox();
            lbl_AreaAcesso = new System.Windows.Forms.Label();
            txt_AreaAcesso = new System.Windows.Forms.TextBox();
            lbl_PostoAcesso = new System.Windows.Forms.Label();
            txt_PostoAcesso = new System.Windows.Forms.TextBox();
            txt_IdGrupoAcesso = new System.Windows.Forms.TextBox();
            txt_IdAreaAcesso = new System.Windows.Forms.TextBox();
            txt_IdPostoAcesso = new System.Windows.Forms.TextBox();
            btnGrupoAcesso = new System.Windows.Forms.Button();
            btnAreaAcesso = new System.Windows.Forms.Button();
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
            toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripProgressBar, toolStripLabel, toolStripSeparator1, tsbSair, tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido, tsbAtualizar, tsbClearUpload });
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
            // tsbExcluirPerm
            // 
            tsbExcluirPerm.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbExcluirPerm.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbExcluirPerm.Image = Properties.Resources.deletar_permanente;
            resources.ApplyResources(tsbExcluirPerm, "tsbExcluirPerm");
            tsbExcluirPerm.Name = "tsbExcluirPerm";
            tsbExcluirPerm.Click += tsbExcluirPerm_Click;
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
            dgvDatos.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { ColId, ColLogin, ColNome, ColSobrenome, ColEmail, ColGrupoAcesso, ColAreaAcesso, ColPostoAcesso });
            dgvDatos.Name = "dgvDatos";
            dgvDatos.ReadOnly = true;
            dgvDatos.CellClick += dgvDatos_CellClick;
            // 
            // ColId
            // 
            resources.ApplyResources(ColId, "ColId");
            ColId.Name = "ColId";
            ColId.ReadOnly = true;
            // 
            // ColLogin
            // 
            resources.ApplyResources(ColLogin, "ColLogin");
            ColLogin.Name = "ColLogin";
            ColLogin.ReadOnly = true;
            // 
            // ColNome
            // 
            resources.ApplyResources(ColNome, "ColNome");
            ColNome.Name = "ColNome";
            ColNome.ReadOnly = true;
            // 
            // ColSobrenome
            // 
            resources.ApplyResources(ColSobrenome, "ColSobrenome");
            ColSobrenome.Name = "ColSobrenome";
            ColSobrenome.ReadOnly = true;
            // 
            // ColEmail
            // 
            resources.ApplyResources(ColEmail, "ColEmail");
            ColEmail.Name = "ColEmail";
            ColEmail.ReadOnly = true;
            // 
            // ColGrupoAcesso
            // 
            resources.ApplyResources(ColGrupoAcesso, "ColGrupoAcesso");
            ColGrupoAcesso.Name = "ColGrupoAcesso";
            ColGrupoAcesso.ReadOnly = true;
            // 
            // ColAreaAcesso
            // 
            resources.ApplyResources(ColAreaAcesso, "ColAreaAcesso");
            ColAreaAcesso.Name = "ColAreaAcesso";
            ColAreaAcesso.ReadOnly = true;
            // 
            // ColPostoAcesso
            // 
            resources.ApplyResources(ColPostoAcesso, "ColPostoAcesso");
            ColPostoAcesso.Name = "ColPostoAcesso";
            ColPostoAcesso.ReadOnly = true;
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
            pnl_edt.Controls.Add(lbl_Id);
            pnl_edt.Controls.Add(txt_Id);
            pnl_edt.Controls.Add(lbl_Nome);
            pnl_edt.Controls.Add(txt_Nome);
            pnl_edt.Controls.Add(lbl_Sobrenome);
            pnl_edt.Controls.Add(txt_Sobrenome);
            pnl_edt.Controls.Add(lbl_Email);
            pnl_edt.Controls.Add(txt_Email);
            pnl_edt.Controls.Add(lbl_Senha);
            pnl_edt.Controls.Add(txt_Senha);
            pnl_edt.Controls.Add(lbl_GrupoAcesso);
            pnl_edt.Controls.Add(txt_GrupoAcesso);
            pnl_edt.Controls.Add(txt_IdGrupoAcesso);
            pnl_edt.Controls.Add(btnGrupoAcesso);
            pnl_edt.Controls.Add(lbl_AreaAcesso);
            pnl_edt.Controls.Add(txt_AreaAcesso);
            pnl_edt.Controls.Add(txt_IdAreaAcesso);
            pnl_edt.Controls.Add(btnAreaAcesso);
            pnl_edt.Controls.Add(lbl_PostoAcesso);
            pnl_edt.Controls.Add(txt_PostoAcesso);
            pnl_edt.Controls.Add(txt_IdPostoAcesso);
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
            // lbl_Nome
            // 
            resources.ApplyResources(lbl_Nome, "lbl_Nome");
            lbl_Nome.Name = "lbl_Nome";
            // 
            // txt_Nome
            // 
            resources.ApplyResources(txt_Nome, "txt_Nome");
            txt_Nome.Name = "txt_Nome";
            // 
            // lbl_Sobrenome
            // 
            resources.ApplyResources(lbl_Sobrenome, "lbl_Sobrenome");
            lbl_Sobrenome.Name = "lbl_Sobrenome";
            // 
            // txt_Sobrenome
            // 
            resources.ApplyResources(txt_Sobrenome, "txt_Sobrenome");
            txt_Sobrenome.Name = "txt_Sobrenome";
            // 
            // lbl_Email
            // 
            resources.ApplyResources(lbl_Email, "lbl_Email");
            lbl_Email.Name = "lbl_Email";
            // 
            // txt_Email
            // 
            resources.ApplyResources(txt_Email, "txt_Email");
            txt_Email.Name = "txt_Email";
            // 
            // lbl_Senha
            // 
            resources.ApplyResources(lbl_Senha, "lbl_Senha");
            lbl_Senha.Name = "lbl_Senha";
            // 
            // txt_Senha
            // 
            resources.ApplyResources(txt_Senha, "txt_Senha");
            txt_Senha.Name = "txt_Senha";
            // 
            // lbl_GrupoAcesso
            // 
            resources.ApplyResources(lbl_GrupoAcesso, "lbl_GrupoAcesso");
            lbl_GrupoAcesso.Name = "lbl_GrupoAcesso";
            // 
            // txt_GrupoAcesso
            // 
            resources.ApplyResources(txt_GrupoAcesso, "txt_GrupoAcesso");
            txt_GrupoAcesso.Name = "txt_GrupoAcesso";
            txt_GrupoAcesso.ReadOnly = true;
            // 
            // txt_IdGrupoAcesso
            // 
            resources.ApplyResources(txt_IdGrupoAcesso, "txt_IdGrupoAcesso");
            txt_IdGrupoAcesso.Name = "txt_IdGrupoAcesso";
            txt_IdGrupoAcesso.ReadOnly = true;
            // 
            // btnGrupoAcesso
            // 
            resources.ApplyResources(btnGrupoAcesso, "btnGrupoAcesso");
            btnGrupoAcesso.Name = "btnGrupoAcesso";
            btnGrupoAcesso.UseVisualStyleBackColor = true;
            btnGrupoAcesso.Click += btnGrupoAcesso_Click;
            // 
            // lbl_AreaAcesso
            // 
            resources.ApplyResources(lbl_AreaAcesso, "lbl_AreaAcesso");
            lbl_AreaAcesso.Name = "lbl_AreaAcesso";
            // 
            // txt_AreaAcesso
            // 
            resources.ApplyResources(txt_AreaAcesso, "txt_AreaAcesso");
            txt_AreaAcesso.Name = "txt_AreaAcesso";
            txt_AreaAcesso.ReadOnly = true;
            // 
            // txt_IdAreaAcesso
            // 
            resources.ApplyResources(txt_IdAreaAcesso, "txt_IdAreaAcesso");
            txt_IdAreaAcesso.Name = "txt_IdAreaAcesso";
            txt_IdAreaAcesso.ReadOnly = true;
            // 
            // btnAreaAcesso
            // 
            resources.ApplyResources(btnAreaAcesso, "btnAreaAcesso");
            btnAreaAcesso.Name = "btnAreaAcesso";
            btnAreaAcesso.UseVisualStyleBackColor = true;
            btnAreaAcesso.Click += btnAreaAcesso_Click;
            // 
            // lbl_PostoAcesso
            // 
            resources.ApplyResources(lbl_PostoAcesso, "lbl_PostoAcesso");
            lbl_PostoAcesso.Name = "lbl_PostoAcesso";
            // 
            // txt_PostoAcesso
            // 
            resources.ApplyResources(txt_PostoAcesso, "txt_PostoAcesso");
            txt_PostoAcesso.Name = "txt_PostoAcesso";
            txt_PostoAcesso.ReadOnly = true;
            // 
            // txt_IdPostoAcesso
            // 
            resources.ApplyResources(txt_IdPostoAcesso, "txt_IdPostoAcesso");
            txt_IdPostoAcesso.Name = "txt_IdPostoAcesso";
            txt_IdPostoAcesso.ReadOnly = true;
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
            panel1.Controls.Add(lbl_buscar);
            panel1.Controls.Add(txt_buscar);
            panel1.Name = "panel1";
            // 
            // frmUsuarioSimples
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(panel1);
            Controls.Add(pnl_toolStrip);
            Controls.Add(pnl_edt);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "frmUsuarioSimples";
            Opacity = 0.95;
            ShowIcon = false;
            Load += frmUsuarioSimples_Load;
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
        private System.Windows.Forms.ToolStripButton tsbExcluirPerm;
        private System.Windows.Forms.ToolStripButton tsbRecuperarExcluido;
        private System.Windows.Forms.ToolStripButton tsbAtualizar;
        private System.Windows.Forms.ToolStripButton tsbClearUpload;
        private System.Windows.Forms.DataGridView dgvDatos;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColId;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColLogin;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColNome;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColSobrenome;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColEmail;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColGrupoAcesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColAreaAcesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColPostoAcesso;
        private System.Windows.Forms.Label lbl_buscar;
        private System.Windows.Forms.TextBox txt_buscar;
        private System.Windows.Forms.Panel pnl_edt;
        private System.Windows.Forms.Label lbl_Id;
        private System.Windows.Forms.TextBox txt_Id;
        private System.Windows.Forms.Label lbl_Nome;
        private System.Windows.Forms.TextBox txt_Nome;
        private System.Windows.Forms.Label lbl_Sobrenome;
        private System.Windows.Forms.TextBox txt_Sobrenome;
        private System.Windows.Forms.Label lbl_Email;
        private System.Windows.Forms.TextBox txt_Email;
        private System.Windows.Forms.Label lbl_Senha;
        private System.Windows.Forms.TextBox txt_Senha;
        private System.Windows.Forms.Label lbl_GrupoAcesso;
        private System.Windows.Forms.TextBox txt_GrupoAcesso;
        private System.Windows.Forms.Label lbl_AreaAcesso;
        private System.Windows.Forms.TextBox txt_AreaAcesso;
        private System.Windows.Forms.Label lbl_PostoAcesso;
        private System.Windows.Forms.TextBox txt_PostoAcesso;
        private System.Windows.Forms.TextBox txt_IdGrupoAcesso;
        private System.Windows.Forms.TextBox txt_IdAreaAcesso;
        private System.Windows.Forms.TextBox txt_IdPostoAcesso;
        private System.Windows.Forms.Button btnGrupoAcesso;
        private System.Windows.Forms.Button btnAreaAcesso;
        private System.Windows.Forms.Button btnPostoAcesso;
        private System.Windows.Forms.Panel panel1;
    }
}
