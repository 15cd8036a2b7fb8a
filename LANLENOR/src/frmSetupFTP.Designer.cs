namespace LANLENOR
{
    partial class frmSetupFTP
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSetupFTP));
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
            ColNomeConexao = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ColCategoriaAmbiente = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ColHost = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ColPorta = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ColUsuario = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ColModoTransferencia = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ColAtivo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            lbl_buscar = new System.Windows.Forms.Label();
            txt_buscar = new System.Windows.Forms.TextBox();
            pnl_edt = new System.Windows.Forms.Panel();
            lbl_Id = new System.Windows.Forms.Label();
            txt_Id = new System.Windows.Forms.TextBox();
            lbl_NomeConexao = new System.Windows.Forms.Label();
            txt_NomeConexao = new System.Windows.Forms.TextBox();
            lbl_CategoriaAmbiente = new System.Windows.Forms.Label();
            txt_CategoriaAmbiente = new System.Windows.Forms.TextBox();
            lbl_Host = new System.Windows.Forms.Label();
            txt_Host = new System.Windows.Forms.TextBox();
            lbl_Porta = new System.Windows.Forms.Label();
            txt_Porta = new System.Windows.Forms.TextBox();
            lbl_Usuario = new System.Windows.Forms.Label();
            txt_Usuario = new System.Windows.Forms.TextBox();
            lbl_Senha = new System.Windows.Forms.Label();
            txt_Senha = new System.Windows.Forms.TextBox();
            lbl_ModoTransferencia = new System.Windows.Forms.Label();
            cmb_ModoTransferencia = new System.Windows.Forms.ComboBox();
            lbl_LocalDownload = new System.Windows.Forms.Label();
            txt_LocalDownload = new System.Windows.Forms.TextBox();
            lbl_Comentario = new System.Windows.Forms.Label();
            txt_Comentario = new System.Windows.Forms.TextBox();
            chk_Ativo = new System.Windows.Forms.CheckBox();
            chk_ConectaServidorApp = new System.Windows.Forms.CheckBox();
            btnTestarConexao = new System.Windows.Forms.Button();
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
            dgvDatos.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { ColId, ColNomeConexao, ColCategoriaAmbiente, ColHost, ColPorta, ColUsuario, ColModoTransferencia, ColAtivo });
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
            // ColNomeConexao
            // 
            resources.ApplyResources(ColNomeConexao, "ColNomeConexao");
            ColNomeConexao.Name = "ColNomeConexao";
            ColNomeConexao.ReadOnly = true;
            // 
            // ColCategoriaAmbiente
            // 
            resources.ApplyResources(ColCategoriaAmbiente, "ColCategoriaAmbiente");
            ColCategoriaAmbiente.Name = "ColCategoriaAmbiente";
            ColCategoriaAmbiente.ReadOnly = true;
            // 
            // ColHost
            // 
            resources.ApplyResources(ColHost, "ColHost");
            ColHost.Name = "ColHost";
            ColHost.ReadOnly = true;
            // 
            // ColPorta
            // 
            resources.ApplyResources(ColPorta, "ColPorta");
            ColPorta.Name = "ColPorta";
            ColPorta.ReadOnly = true;
            // 
            // ColUsuario
            // 
            resources.ApplyResources(ColUsuario, "ColUsuario");
            ColUsuario.Name = "ColUsuario";
            ColUsuario.ReadOnly = true;
            // 
            // ColModoTransferencia
            // 
            resources.ApplyResources(ColModoTransferencia, "ColModoTransferencia");
            ColModoTransferencia.Name = "ColModoTransferencia";
            ColModoTransferencia.ReadOnly = true;
            // 
            // ColAtivo
            // 
            resources.ApplyResources(ColAtivo, "ColAtivo");
            ColAtivo.Name = "ColAtivo";
            ColAtivo.ReadOnly = true;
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
            pnl_edt.Controls.Add(lbl_NomeConexao);
            pnl_edt.Controls.Add(txt_NomeConexao);
            pnl_edt.Controls.Add(lbl_CategoriaAmbiente);
            pnl_edt.Controls.Add(txt_CategoriaAmbiente);
            pnl_edt.Controls.Add(lbl_Host);
            pnl_edt.Controls.Add(txt_Host);
            pnl_edt.Controls.Add(lbl_Porta);
            pnl_edt.Controls.Add(txt_Porta);
            pnl_edt.Controls.Add(lbl_Usuario);
            pnl_edt.Controls.Add(txt_Usuario);
            pnl_edt.Controls.Add(lbl_Senha);
            pnl_edt.Controls.Add(txt_Senha);
            pnl_edt.Controls.Add(lbl_ModoTransferencia);
            pnl_edt.Controls.Add(cmb_ModoTransferencia);
            pnl_edt.Controls.Add(lbl_LocalDownload);
            pnl_edt.Controls.Add(txt_LocalDownload);
            pnl_edt.Controls.Add(lbl_Comentario);
            pnl_edt.Controls.Add(txt_Comentario);
            pnl_edt.Controls.Add(chk_Ativo);
            pnl_edt.Controls.Add(chk_ConectaServidorApp);
            pnl_edt.Controls.Add(btnTestarConexao);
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
            // lbl_NomeConexao
            // 
            resources.ApplyResources(lbl_NomeConexao, "lbl_NomeConexao");
            lbl_NomeConexao.Name = "lbl_NomeConexao";
            // 
            // txt_NomeConexao
            // 
            resources.ApplyResources(txt_NomeConexao, "txt_NomeConexao");
            txt_NomeConexao.Name = "txt_NomeConexao";
            // 
            // lbl_CategoriaAmbiente
            // 
            resources.ApplyResources(lbl_CategoriaAmbiente, "lbl_CategoriaAmbiente");
            lbl_CategoriaAmbiente.Name = "lbl_CategoriaAmbiente";
            // 
            // txt_CategoriaAmbiente
            // 
            resources.ApplyResources(txt_CategoriaAmbiente, "txt_CategoriaAmbiente");
            txt_CategoriaAmbiente.Name = "txt_CategoriaAmbiente";
            // 
            // lbl_Host
            // 
            resources.ApplyResources(lbl_Host, "lbl_Host");
            lbl_Host.Name = "lbl_Host";
            // 
            // txt_Host
            // 
            resources.ApplyResources(txt_Host, "txt_Host");
            txt_Host.Name = "txt_Host";
            // 
            // lbl_Porta
            // 
            resources.ApplyResources(lbl_Porta, "lbl_Porta");
            lbl_Porta.Name = "lbl_Porta";
            // 
            // txt_Porta
            // 
            resources.ApplyResources(txt_Porta, "txt_Porta");
            txt_Porta.Name = "txt_Porta";
            // 
            // lbl_Usuario
            // 
            resources.ApplyResources(lbl_Usuario, "lbl_Usuario");
            lbl_Usuario.Name = "lbl_Usuario";
            // 
            // txt_Usuario
            // 
            resources.ApplyResources(txt_Usuario, "txt_Usuario");
            txt_Usuario.Name = "txt_Usuario";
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
            // lbl_ModoTransferencia
            // 
            resources.ApplyResources(lbl_ModoTransferencia, "lbl_ModoTransferencia");
            lbl_ModoTransferencia.Name = "lbl_ModoTransferencia";
            // 
            // cmb_ModoTransferencia
            // 
            resources.ApplyResources(cmb_ModoTransferencia, "cmb_ModoTransferencia");
            cmb_ModoTransferencia.Name = "cmb_ModoTransferencia";
            cmb_ModoTransferencia.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // lbl_LocalDownload
            // 
            resources.ApplyResources(lbl_LocalDownload, "lbl_LocalDownload");
            lbl_LocalDownload.Name = "lbl_LocalDownload";
            // 
            // txt_LocalDownload
            // 
            resources.ApplyResources(txt_LocalDownload, "txt_LocalDownload");
            txt_LocalDownload.Name = "txt_LocalDownload";
            // 
            // lbl_Comentario
            // 
            resources.ApplyResources(lbl_Comentario, "lbl_Comentario");
            lbl_Comentario.Name = "lbl_Comentario";
            // 
            // txt_Comentario
            // 
            resources.ApplyResources(txt_Comentario, "txt_Comentario");
            txt_Comentario.Name = "txt_Comentario";
            // 
            // chk_Ativo
            // 
            resources.ApplyResources(chk_Ativo, "chk_Ativo");
            chk_Ativo.Name = "chk_Ativo";
            // 
            // chk_ConectaServidorApp
            // 
            resources.ApplyResources(chk_ConectaServidorApp, "chk_ConectaServidorApp");
            chk_ConectaServidorApp.Name = "chk_ConectaServidorApp";
            // 
            // btnTestarConexao
            // 
            resources.ApplyResources(btnTestarConexao, "btnTestarConexao");
            btnTestarConexao.Name = "btnTestarConexao";
            btnTestarConexao.UseVisualStyleBackColor = true;
            btnTestarConexao.Click += btnTestarConexao_Click;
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
            // frmSetupFTP
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(panel1);
            Controls.Add(pnl_toolStrip);
            Controls.Add(pnl_edt);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "frmSetupFTP";
            Opacity = 0.95;
            ShowIcon = false;
            Load += frmSetupFTP_Load;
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
        private System.Windows.Forms.DataGridViewTextBoxColumn ColNomeConexao;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColCategoriaAmbiente;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColHost;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColPorta;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColUsuario;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColModoTransferencia;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColAtivo;
        private System.Windows.Forms.Label lbl_buscar;
        private System.Windows.Forms.TextBox txt_buscar;
        private System.Windows.Forms.Panel pnl_edt;
        private System.Windows.Forms.Label lbl_Id;
        private System.Windows.Forms.TextBox txt_Id;
        private System.Windows.Forms.Label lbl_NomeConexao;
        private System.Windows.Forms.TextBox txt_NomeConexao;
        private System.Windows.Forms.Label lbl_CategoriaAmbiente;
        private System.Windows.Forms.TextBox txt_CategoriaAmbiente;
        private System.Windows.Forms.Label lbl_Host;
        private System.Windows.Forms.TextBox txt_Host;
        private System.Windows.Forms.Label lbl_Porta;
        private System.Windows.Forms.TextBox txt_Porta;
        private System.Windows.Forms.Label lbl_Usuario;
        private System.Windows.Forms.TextBox txt_Usuario;
        private System.Windows.Forms.Label lbl_Senha;
        private System.Windows.Forms.TextBox txt_Senha;
        private System.Windows.Forms.Label lbl_ModoTransferencia;
        private System.Windows.Forms.ComboBox cmb_ModoTransferencia;
        private System.Windows.Forms.Label lbl_LocalDownload;
        private System.Windows.Forms.TextBox txt_LocalDownload;
        private System.Windows.Forms.Label lbl_Comentario;
        private System.Windows.Forms.TextBox txt_Comentario;
        private System.Windows.Forms.CheckBox chk_Ativo;
        private System.Windows.Forms.CheckBox chk_ConectaServidorApp;
        private System.Windows.Forms.Button btnTestarConexao;
        private System.Windows.Forms.Panel panel1;
    }
}
