using LANLENOR.Class;

namespace LANLENOR
{
    partial class frmCodigoProduto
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCodigoProduto));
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
            this.panel1 = new System.Windows.Forms.Panel();
            this.dgv_frmCliente_ListaCliente = new System.Windows.Forms.DataGridView();
            this.Id = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Cliente = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lblBuscarCodigoProduto = new System.Windows.Forms.Label();
            this.txtBuscarCodigoProduto = new System.Windows.Forms.TextBox();
            this.pnlEdicaoCodigoProduto = new System.Windows.Forms.Panel();
            this.lblDescricaoCodigoProduto = new System.Windows.Forms.Label();
            this.txtIdCodigoProduto = new System.Windows.Forms.TextBox();
            this.txtDescricaoCodigoProduto = new System.Windows.Forms.TextBox();
            this.lblIdentificadorCodigoProduto = new System.Windows.Forms.Label();
            this.pnl_toolStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_frmCliente_ListaCliente)).BeginInit();
            this.pnlEdicaoCodigoProduto.SuspendLayout();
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
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.Controls.Add(this.dgv_frmCliente_ListaCliente);
            this.panel1.Controls.Add(this.lblBuscarCodigoProduto);
            this.panel1.Controls.Add(this.txtBuscarCodigoProduto);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // dgv_frmCliente_ListaCliente
            // 
            this.dgv_frmCliente_ListaCliente.AllowUserToAddRows = false;
            this.dgv_frmCliente_ListaCliente.AllowUserToDeleteRows = false;
            this.dgv_frmCliente_ListaCliente.AllowUserToOrderColumns = true;
            resources.ApplyResources(this.dgv_frmCliente_ListaCliente, "dgv_frmCliente_ListaCliente");
            this.dgv_frmCliente_ListaCliente.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgv_frmCliente_ListaCliente.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_frmCliente_ListaCliente.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Id,
            this.Cliente});
            this.dgv_frmCliente_ListaCliente.Name = "dgv_frmCliente_ListaCliente";
            this.dgv_frmCliente_ListaCliente.ReadOnly = true;
            this.dgv_frmCliente_ListaCliente.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_frmCliente_ListaCliente_CellClick);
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
            // lblBuscarCodigoProduto
            // 
            resources.ApplyResources(this.lblBuscarCodigoProduto, "lblBuscarCodigoProduto");
            this.lblBuscarCodigoProduto.Name = "lblBuscarCodigoProduto";
            // 
            // txtBuscarCodigoProduto
            // 
            resources.ApplyResources(this.txtBuscarCodigoProduto, "txtBuscarCodigoProduto");
            this.txtBuscarCodigoProduto.Name = "txtBuscarCodigoProduto";
            this.txtBuscarCodigoProduto.TextChanged += new System.EventHandler(this.txtBuscarCodigoProduto_TextChanged);
            // 
            // pnlEdicaoCodigoProduto
            // 
            this.pnlEdicaoCodigoProduto.BackColor = System.Drawing.SystemColors.Window;
            this.pnlEdicaoCodigoProduto.Controls.Add(this.lblDescricaoCodigoProduto);
            this.pnlEdicaoCodigoProduto.Controls.Add(this.txtIdCodigoProduto);
            this.pnlEdicaoCodigoProduto.Controls.Add(this.txtDescricaoCodigoProduto);
            this.pnlEdicaoCodigoProduto.Controls.Add(this.lblIdentificadorCodigoProduto);
            resources.ApplyResources(this.pnlEdicaoCodigoProduto, "pnlEdicaoCodigoProduto");
            this.pnlEdicaoCodigoProduto.Name = "pnlEdicaoCodigoProduto";
            // 
            // lblDescricaoCodigoProduto
            // 
            resources.ApplyResources(this.lblDescricaoCodigoProduto, "lblDescricaoCodigoProduto");
            this.lblDescricaoCodigoProduto.Name = "lblDescricaoCodigoProduto";
            // 
            // txtIdCodigoProduto
            // 
            resources.ApplyResources(this.txtIdCodigoProduto, "txtIdCodigoProduto");
            this.txtIdCodigoProduto.Name = "txtIdCodigoProduto";
            this.txtIdCodigoProduto.ReadOnly = true;
            // 
            // txtDescricaoCodigoProduto
            // 
            resources.ApplyResources(this.txtDescricaoCodigoProduto, "txtDescricaoCodigoProduto");
            this.txtDescricaoCodigoProduto.Name = "txtDescricaoCodigoProduto";
            // 
            // lblIdentificadorCodigoProduto
            // 
            resources.ApplyResources(this.lblIdentificadorCodigoProduto, "lblIdentificadorCodigoProduto");
            this.lblIdentificadorCodigoProduto.Name = "lblIdentificadorCodigoProduto";
            // 
            // frmCodigoProduto
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnl_toolStrip);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnlEdicaoCodigoProduto);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCodigoProduto";
            this.Opacity = 0.95D;
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.frmCodigoProduto_Load);
            this.pnl_toolStrip.ResumeLayout(false);
            this.pnl_toolStrip.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_frmCliente_ListaCliente)).EndInit();
            this.pnlEdicaoCodigoProduto.ResumeLayout(false);
            this.pnlEdicaoCodigoProduto.PerformLayout();
            this.ResumeLayout(false);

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
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.DataGridView dgv_frmCliente_ListaCliente;
        private System.Windows.Forms.DataGridViewTextBoxColumn Id;
        private System.Windows.Forms.DataGridViewTextBoxColumn Cliente;
        private System.Windows.Forms.Label lblBuscarCodigoProduto;
        private System.Windows.Forms.TextBox txtBuscarCodigoProduto;
        private System.Windows.Forms.Panel pnlEdicaoCodigoProduto;
        private System.Windows.Forms.Label lblDescricaoCodigoProduto;
        private System.Windows.Forms.TextBox txtIdCodigoProduto;
        private System.Windows.Forms.TextBox txtDescricaoCodigoProduto;
        private System.Windows.Forms.Label lblIdentificadorCodigoProduto;
        private System.Windows.Forms.Panel pnl_toolStrip;
        private System.Windows.Forms.ToolStripButton tsbAlterar;
        private System.Windows.Forms.ToolStripButton tsbExcluir;
    }
}
