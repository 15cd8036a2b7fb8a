namespace LANLENOR
{
    partial class frmPais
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPais));
            this.pnl_toolStrip = new System.Windows.Forms.Panel();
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
            this.tsbAtualizar = new System.Windows.Forms.ToolStripButton();
            this.tsbClearUpload = new System.Windows.Forms.ToolStripButton();
            this.tsbSendUpload = new System.Windows.Forms.ToolStripButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.dgvDatos = new System.Windows.Forms.DataGridView();
            this.Id = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Nome = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Iso2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Iso3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CodigoNumerico = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Comentario = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NomeCanonico = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_area_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_posto_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_grupo_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lblBuscarPais = new System.Windows.Forms.Label();
            this.txtBuscarPais = new System.Windows.Forms.TextBox();
            this.pnlEdicaoPais = new System.Windows.Forms.Panel();
            this.lblIdentificadorPais = new System.Windows.Forms.Label();
            this.txtIdPais = new System.Windows.Forms.TextBox();
            this.lblDescricaoPais = new System.Windows.Forms.Label();
            this.txtNome = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtIso2 = new System.Windows.Forms.TextBox();
            this.lblIso3 = new System.Windows.Forms.Label();
            this.txtIso3 = new System.Windows.Forms.TextBox();
            this.lblCodigoNumerico = new System.Windows.Forms.Label();
            this.txtCodigoNumerico = new System.Windows.Forms.TextBox();
            this.lblComentario = new System.Windows.Forms.Label();
            this.txtComentario = new System.Windows.Forms.TextBox();
            this.pnl_toolStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).BeginInit();
            this.pnlEdicaoPais.SuspendLayout();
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
            this.tsbAtualizar,
            this.tsbClearUpload,
            this.tsbSendUpload});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // tslTotalResultado
            // 
            this.tslTotalResultado.Name = "tslTotalResultado";
            resources.ApplyResources(this.tslTotalResultado, "tslTotalResultado");
            // 
            // tssTotalResultado
            // 
            this.tssTotalResultado.Name = "tssTotalResultado";
            resources.ApplyResources(this.tssTotalResultado, "tssTotalResultado");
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
            // tsbAtualizar
            // 
            this.tsbAtualizar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAtualizar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAtualizar.Image = global::LANLENOR.Properties.Resources.atualizar;
            resources.ApplyResources(this.tsbAtualizar, "tsbAtualizar");
            this.tsbAtualizar.Name = "tsbAtualizar";
            this.tsbAtualizar.Click += new System.EventHandler(this.tsbAtualizar_Click);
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
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.Controls.Add(this.dgvDatos);
            this.panel1.Controls.Add(this.lblBuscarPais);
            this.panel1.Controls.Add(this.txtBuscarPais);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // dgvDatos
            // 
            this.dgvDatos.AllowUserToAddRows = false;
            this.dgvDatos.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.dgvDatos, "dgvDatos");
            this.dgvDatos.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvDatos.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDatos.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Id,
            this.Nome,
            this.Iso2,
            this.Iso3,
            this.CodigoNumerico,
            this.Comentario,
            this.NomeCanonico,
            this.lp_fk_id_area_acesso,
            this.lp_fk_id_posto_acesso,
            this.lp_fk_id_grupo_acesso});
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
            // Nome
            // 
            resources.ApplyResources(this.Nome, "Nome");
            this.Nome.Name = "Nome";
            this.Nome.ReadOnly = true;
            // 
            // Iso2
            // 
            resources.ApplyResources(this.Iso2, "Iso2");
            this.Iso2.Name = "Iso2";
            this.Iso2.ReadOnly = true;
            // 
            // Iso3
            // 
            resources.ApplyResources(this.Iso3, "Iso3");
            this.Iso3.Name = "Iso3";
            this.Iso3.ReadOnly = true;
            // 
            // CodigoNumerico
            // 
            resources.ApplyResources(this.CodigoNumerico, "CodigoNumerico");
            this.CodigoNumerico.Name = "CodigoNumerico";
            this.CodigoNumerico.ReadOnly = true;
            // 
            // Comentario
            // 
            resources.ApplyResources(this.Comentario, "Comentario");
            this.Comentario.Name = "Comentario";
            this.Comentario.ReadOnly = true;
            // 
            // NomeCanonico
            // 
            resources.ApplyResources(this.NomeCanonico, "NomeCanonico");
            this.NomeCanonico.Name = "NomeCanonico";
            this.NomeCanonico.ReadOnly = true;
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
            // lblBuscarPais
            // 
            resources.ApplyResources(this.lblBuscarPais, "lblBuscarPais");
            this.lblBuscarPais.Name = "lblBuscarPais";
            // 
            // txtBuscarPais
            // 
            resources.ApplyResources(this.txtBuscarPais, "txtBuscarPais");
            this.txtBuscarPais.Name = "txtBuscarPais";
            this.txtBuscarPais.TextChanged += new System.EventHandler(this.txtBuscarPais_TextChanged);
            // 
            // pnlEdicaoPais
            // 
            this.pnlEdicaoPais.BackColor = System.Drawing.SystemColors.Window;
            this.pnlEdicaoPais.Controls.Add(this.lblIdentificadorPais);
            this.pnlEdicaoPais.Controls.Add(this.txtIdPais);
            this.pnlEdicaoPais.Controls.Add(this.lblDescricaoPais);
            this.pnlEdicaoPais.Controls.Add(this.txtNome);
            this.pnlEdicaoPais.Controls.Add(this.label1);
            this.pnlEdicaoPais.Controls.Add(this.txtIso2);
            this.pnlEdicaoPais.Controls.Add(this.lblIso3);
            this.pnlEdicaoPais.Controls.Add(this.txtIso3);
            this.pnlEdicaoPais.Controls.Add(this.lblCodigoNumerico);
            this.pnlEdicaoPais.Controls.Add(this.txtCodigoNumerico);
            this.pnlEdicaoPais.Controls.Add(this.lblComentario);
            this.pnlEdicaoPais.Controls.Add(this.txtComentario);
            resources.ApplyResources(this.pnlEdicaoPais, "pnlEdicaoPais");
            this.pnlEdicaoPais.Name = "pnlEdicaoPais";
            // 
            // lblIdentificadorPais
            // 
            resources.ApplyResources(this.lblIdentificadorPais, "lblIdentificadorPais");
            this.lblIdentificadorPais.Name = "lblIdentificadorPais";
            // 
            // txtIdPais
            // 
            resources.ApplyResources(this.txtIdPais, "txtIdPais");
            this.txtIdPais.Name = "txtIdPais";
            this.txtIdPais.ReadOnly = true;
            // 
            // lblDescricaoPais
            // 
            resources.ApplyResources(this.lblDescricaoPais, "lblDescricaoPais");
            this.lblDescricaoPais.Name = "lblDescricaoPais";
            // 
            // txtNome
            // 
            resources.ApplyResources(this.txtNome, "txtNome");
            this.txtNome.Name = "txtNome";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // txtIso2
            // 
            resources.ApplyResources(this.txtIso2, "txtIso2");
            this.txtIso2.Name = "txtIso2";
            this.txtIso2.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            // 
            // lblIso3
            // 
            resources.ApplyResources(this.lblIso3, "lblIso3");
            this.lblIso3.Name = "lblIso3";
            // 
            // txtIso3
            // 
            resources.ApplyResources(this.txtIso3, "txtIso3");
            this.txtIso3.Name = "txtIso3";
            this.txtIso3.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            // 
            // lblCodigoNumerico
            // 
            resources.ApplyResources(this.lblCodigoNumerico, "lblCodigoNumerico");
            this.lblCodigoNumerico.Name = "lblCodigoNumerico";
            // 
            // txtCodigoNumerico
            // 
            resources.ApplyResources(this.txtCodigoNumerico, "txtCodigoNumerico");
            this.txtCodigoNumerico.Name = "txtCodigoNumerico";
            // 
            // lblComentario
            // 
            resources.ApplyResources(this.lblComentario, "lblComentario");
            this.lblComentario.Name = "lblComentario";
            // 
            // txtComentario
            // 
            resources.ApplyResources(this.txtComentario, "txtComentario");
            this.txtComentario.Name = "txtComentario";
            // 
            // frmPais
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnl_toolStrip);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnlEdicaoPais);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmPais";
            this.Opacity = 0.95D;
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.frmPais_Load);
            this.pnl_toolStrip.ResumeLayout(false);
            this.pnl_toolStrip.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).EndInit();
            this.pnlEdicaoPais.ResumeLayout(false);
            this.pnlEdicaoPais.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel pnl_toolStrip;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.ToolStripLabel toolStripLabel;
        private System.Windows.Forms.ToolStripLabel tslTotalResultado;
        private System.Windows.Forms.ToolStripSeparator tssTotalResultado;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tsbSair;
        private System.Windows.Forms.ToolStripButton tsbSalvarEnviar;
        private System.Windows.Forms.ToolStripButton tsbGuardar;
        private System.Windows.Forms.ToolStripButton tsbAdicinar;
        private System.Windows.Forms.ToolStripButton tsbAlterar;
        private System.Windows.Forms.ToolStripButton tsbExcluir;
        private System.Windows.Forms.ToolStripButton tsbExcluirPerm;
        private System.Windows.Forms.ToolStripButton tsbRecuperarExcluido;
        private System.Windows.Forms.ToolStripButton tsbAtualizar;
        private System.Windows.Forms.ToolStripButton tsbClearUpload;
        private System.Windows.Forms.ToolStripButton tsbSendUpload;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.DataGridView dgvDatos;
        private System.Windows.Forms.Label lblBuscarPais;
        private System.Windows.Forms.TextBox txtBuscarPais;
        private System.Windows.Forms.Panel pnlEdicaoPais;
        private System.Windows.Forms.Label lblIdentificadorPais;
        private System.Windows.Forms.TextBox txtIdPais;
        private System.Windows.Forms.Label lblDescricaoPais;
        private System.Windows.Forms.TextBox txtNome;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtIso2;
        private System.Windows.Forms.Label lblIso3;
        private System.Windows.Forms.TextBox txtIso3;
        private System.Windows.Forms.Label lblCodigoNumerico;
        private System.Windows.Forms.TextBox txtCodigoNumerico;
        private System.Windows.Forms.Label lblComentario;
        private System.Windows.Forms.TextBox txtComentario;
        private System.Windows.Forms.DataGridViewTextBoxColumn Id;
        private System.Windows.Forms.DataGridViewTextBoxColumn Nome;
        private System.Windows.Forms.DataGridViewTextBoxColumn Iso2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Iso3;
        private System.Windows.Forms.DataGridViewTextBoxColumn CodigoNumerico;
        private System.Windows.Forms.DataGridViewTextBoxColumn Comentario;
        private System.Windows.Forms.DataGridViewTextBoxColumn NomeCanonico;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_area_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_posto_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_grupo_acesso;
    }
}
