namespace LANLENOR
{
    partial class frmSetupConfiguraCotizacao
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
            this.tabConfiguracao = new System.Windows.Forms.TabControl();
            this.tpElemento = new System.Windows.Forms.TabPage();
            this.tpProdutosOrdem = new System.Windows.Forms.TabPage();
            this.dgvProdutosOrdem = new System.Windows.Forms.DataGridView();
            this.btnSair = new System.Windows.Forms.Button();
            this.lblNomeElementoEnCotizacion = new System.Windows.Forms.Label();
            this.txtNomeElementoEnCotizacion = new System.Windows.Forms.TextBox();
            this.lblIdOrdenDeCompra = new System.Windows.Forms.Label();
            this.txtIdOrdenDeCompra = new System.Windows.Forms.TextBox();
            this.lblOrdenDeCompra = new System.Windows.Forms.Label();
            this.txtOrdenDeCompra = new System.Windows.Forms.TextBox();
            this.lblIdCliente = new System.Windows.Forms.Label();
            this.txtIdCliente = new System.Windows.Forms.TextBox();
            this.lblCliente = new System.Windows.Forms.Label();
            this.txtCliente = new System.Windows.Forms.TextBox();
            this.lblIdCodProduto = new System.Windows.Forms.Label();
            this.txtIdCodProduto = new System.Windows.Forms.TextBox();
            this.lblCodigoProduto = new System.Windows.Forms.Label();
            this.txtCodigoProduto = new System.Windows.Forms.TextBox();
            this.colIdProdutoOrdemCompra = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colCodigoProduto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colNomeProduto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colQuantidade = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colMaterial = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colComentario = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabConfiguracao.SuspendLayout();
            this.tpElemento.SuspendLayout();
            this.tpProdutosOrdem.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvProdutosOrdem)).BeginInit();
            this.SuspendLayout();
            // 
            // tabConfiguracao
            // 
            this.tabConfiguracao.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tabConfiguracao.Controls.Add(this.tpElemento);
            this.tabConfiguracao.Controls.Add(this.tpProdutosOrdem);
            this.tabConfiguracao.Location = new System.Drawing.Point(8, 8);
            this.tabConfiguracao.Name = "tabConfiguracao";
            this.tabConfiguracao.SelectedIndex = 0;
            this.tabConfiguracao.Size = new System.Drawing.Size(768, 400);
            this.tabConfiguracao.TabIndex = 0;
            // 
            // tpElemento
            // 
            this.tpElemento.Controls.Add(this.lblNomeElementoEnCotizacion);
            this.tpElemento.Controls.Add(this.txtNomeElementoEnCotizacion);
            this.tpElemento.Controls.Add(this.lblIdOrdenDeCompra);
            this.tpElemento.Controls.Add(this.txtIdOrdenDeCompra);
            this.tpElemento.Controls.Add(this.lblOrdenDeCompra);
            this.tpElemento.Controls.Add(this.txtOrdenDeCompra);
            this.tpElemento.Controls.Add(this.lblIdCliente);
            this.tpElemento.Controls.Add(this.txtIdCliente);
            this.tpElemento.Controls.Add(this.lblCliente);
            this.tpElemento.Controls.Add(this.txtCliente);
            this.tpElemento.Controls.Add(this.lblIdCodProduto);
            this.tpElemento.Controls.Add(this.txtIdCodProduto);
            this.tpElemento.Controls.Add(this.lblCodigoProduto);
            this.tpElemento.Controls.Add(this.txtCodigoProduto);
            this.tpElemento.Location = new System.Drawing.Point(4, 22);
            this.tpElemento.Name = "tpElemento";
            this.tpElemento.Padding = new System.Windows.Forms.Padding(3);
            this.tpElemento.Size = new System.Drawing.Size(760, 374);
            this.tpElemento.TabIndex = 0;
            this.tpElemento.Text = "Elemento";
            this.tpElemento.UseVisualStyleBackColor = true;
            // 
            // lblNomeElementoEnCotizacion
            // 
            this.lblNomeElementoEnCotizacion.AutoSize = true;
            this.lblNomeElementoEnCotizacion.Location = new System.Drawing.Point(12, 19);
            this.lblNomeElementoEnCotizacion.Name = "lblNomeElementoEnCotizacion";
            this.lblNomeElementoEnCotizacion.Text = "Elemento na cotizacao";
            // 
            // txtNomeElementoEnCotizacion
            // 
            this.txtNomeElementoEnCotizacion.Location = new System.Drawing.Point(180, 16);
            this.txtNomeElementoEnCotizacion.Name = "txtNomeElementoEnCotizacion";
            this.txtNomeElementoEnCotizacion.ReadOnly = true;
            this.txtNomeElementoEnCotizacion.Size = new System.Drawing.Size(560, 20);
            this.txtNomeElementoEnCotizacion.TabIndex = 0;
            // 
            // lblIdOrdenDeCompra
            // 
            this.lblIdOrdenDeCompra.AutoSize = true;
            this.lblIdOrdenDeCompra.Location = new System.Drawing.Point(12, 53);
            this.lblIdOrdenDeCompra.Name = "lblIdOrdenDeCompra";
            this.lblIdOrdenDeCompra.Text = "Id ordem de compra";
            // 
            // txtIdOrdenDeCompra
            // 
            this.txtIdOrdenDeCompra.Location = new System.Drawing.Point(180, 50);
            this.txtIdOrdenDeCompra.Name = "txtIdOrdenDeCompra";
            this.txtIdOrdenDeCompra.ReadOnly = true;
            this.txtIdOrdenDeCompra.Size = new System.Drawing.Size(560, 20);
            this.txtIdOrdenDeCompra.TabIndex = 1;
            // 
            // lblOrdenDeCompra
            // 
            this.lblOrdenDeCompra.AutoSize = true;
            this.lblOrdenDeCompra.Location = new System.Drawing.Point(12, 87);
            this.lblOrdenDeCompra.Name = "lblOrdenDeCompra";
            this.lblOrdenDeCompra.Text = "Ordem de compra";
            // 
            // txtOrdenDeCompra
            // 
            this.txtOrdenDeCompra.Location = new System.Drawing.Point(180, 84);
            this.txtOrdenDeCompra.Name = "txtOrdenDeCompra";
            this.txtOrdenDeCompra.ReadOnly = true;
            this.txtOrdenDeCompra.Size = new System.Drawing.Size(560, 20);
            this.txtOrdenDeCompra.TabIndex = 2;
            // 
            // lblIdCliente
            // 
            this.lblIdCliente.AutoSize = true;
            this.lblIdCliente.Location = new System.Drawing.Point(12, 121);
            this.lblIdCliente.Name = "lblIdCliente";
            this.lblIdCliente.Text = "Id cliente";
            // 
            // txtIdCliente
            // 
            this.txtIdCliente.Location = new System.Drawing.Point(180, 118);
            this.txtIdCliente.Name = "txtIdCliente";
            this.txtIdCliente.ReadOnly = true;
            this.txtIdCliente.Size = new System.Drawing.Size(560, 20);
            this.txtIdCliente.TabIndex = 3;
            // 
            // lblCliente
            // 
            this.lblCliente.AutoSize = true;
            this.lblCliente.Location = new System.Drawing.Point(12, 155);
            this.lblCliente.Name = "lblCliente";
            this.lblCliente.Text = "Cliente";
            // 
            // txtCliente
            // 
            this.txtCliente.Location = new System.Drawing.Point(180, 152);
            this.txtCliente.Name = "txtCliente";
            this.txtCliente.ReadOnly = true;
            this.txtCliente.Size = new System.Drawing.Size(560, 20);
            this.txtCliente.TabIndex = 4;
            // 
            // lblIdCodProduto
            // 
            this.lblIdCodProduto.AutoSize = true;
            this.lblIdCodProduto.Location = new System.Drawing.Point(12, 189);
            this.lblIdCodProduto.Name = "lblIdCodProduto";
            this.lblIdCodProduto.Text = "Id codigo do produto";
            // 
            // txtIdCodProduto
            // 
            this.txtIdCodProduto.Location = new System.Drawing.Point(180, 186);
            this.txtIdCodProduto.Name = "txtIdCodProduto";
            this.txtIdCodProduto.ReadOnly = true;
            this.txtIdCodProduto.Size = new System.Drawing.Size(560, 20);
            this.txtIdCodProduto.TabIndex = 5;
            // 
            // lblCodigoProduto
            // 
            this.lblCodigoProduto.AutoSize = true;
            this.lblCodigoProduto.Location = new System.Drawing.Point(12, 223);
            this.lblCodigoProduto.Name = "lblCodigoProduto";
            this.lblCodigoProduto.Text = "Codigo do produto";
            // 
            // txtCodigoProduto
            // 
            this.txtCodigoProduto.Location = new System.Drawing.Point(180, 220);
            this.txtCodigoProduto.Name = "txtCodigoProduto";
            this.txtCodigoProduto.ReadOnly = true;
            this.txtCodigoProduto.Size = new System.Drawing.Size(560, 20);
            this.txtCodigoProduto.TabIndex = 6;
            // 
            // tpProdutosOrdem
            // 
            this.tpProdutosOrdem.Controls.Add(this.dgvProdutosOrdem);
            this.tpProdutosOrdem.Location = new System.Drawing.Point(4, 22);
            this.tpProdutosOrdem.Name = "tpProdutosOrdem";
            this.tpProdutosOrdem.Padding = new System.Windows.Forms.Padding(3);
            this.tpProdutosOrdem.Size = new System.Drawing.Size(760, 374);
            this.tpProdutosOrdem.TabIndex = 1;
            this.tpProdutosOrdem.Text = "Produtos da ordem";
            this.tpProdutosOrdem.UseVisualStyleBackColor = true;
            // 
            // dgvProdutosOrdem
            // 
            this.dgvProdutosOrdem.AllowUserToAddRows = false;
            this.dgvProdutosOrdem.AllowUserToDeleteRows = false;
            this.dgvProdutosOrdem.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvProdutosOrdem.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colIdProdutoOrdemCompra,
            this.colCodigoProduto,
            this.colNomeProduto,
            this.colQuantidade,
            this.colMaterial,
            this.colComentario});
            this.dgvProdutosOrdem.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvProdutosOrdem.Name = "dgvProdutosOrdem";
            this.dgvProdutosOrdem.ReadOnly = true;
            this.dgvProdutosOrdem.RowHeadersVisible = false;
            this.dgvProdutosOrdem.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvProdutosOrdem.TabIndex = 0;
            // 
            // colIdProdutoOrdemCompra
            // 
            this.colIdProdutoOrdemCompra.HeaderText = "Id";
            this.colIdProdutoOrdemCompra.Name = "colIdProdutoOrdemCompra";
            this.colIdProdutoOrdemCompra.ReadOnly = true;
            this.colIdProdutoOrdemCompra.Width = 60;
            // 
            // colCodigoProduto
            // 
            this.colCodigoProduto.HeaderText = "Codigo";
            this.colCodigoProduto.Name = "colCodigoProduto";
            this.colCodigoProduto.ReadOnly = true;
            this.colCodigoProduto.Width = 120;
            // 
            // colNomeProduto
            // 
            this.colNomeProduto.HeaderText = "Produto";
            this.colNomeProduto.Name = "colNomeProduto";
            this.colNomeProduto.ReadOnly = true;
            this.colNomeProduto.Width = 220;
            // 
            // colQuantidade
            // 
            this.colQuantidade.HeaderText = "Quantidade";
            this.colQuantidade.Name = "colQuantidade";
            this.colQuantidade.ReadOnly = true;
            this.colQuantidade.Width = 80;
            // 
            // colMaterial
            // 
            this.colMaterial.HeaderText = "Material";
            this.colMaterial.Name = "colMaterial";
            this.colMaterial.ReadOnly = true;
            this.colMaterial.Width = 140;
            // 
            // colComentario
            // 
            this.colComentario.HeaderText = "Comentario";
            this.colComentario.Name = "colComentario";
            this.colComentario.ReadOnly = true;
            this.colComentario.Width = 200;
            // 
            // btnSair
            // 
            this.btnSair.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSair.Location = new System.Drawing.Point(676, 416);
            this.btnSair.Name = "btnSair";
            this.btnSair.Size = new System.Drawing.Size(100, 28);
            this.btnSair.TabIndex = 1;
            this.btnSair.Text = "Sair";
            this.btnSair.UseVisualStyleBackColor = true;
            this.btnSair.Click += new System.EventHandler(this.btnSair_Click);
            // 
            // frmSetupConfiguraCotizacao
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnSair;
            this.ClientSize = new System.Drawing.Size(784, 452);
            this.Controls.Add(this.tabConfiguracao);
            this.Controls.Add(this.btnSair);
            this.Name = "frmSetupConfiguraCotizacao";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Configuracao da cotizacao";
            this.tabConfiguracao.ResumeLayout(false);
            this.tpElemento.ResumeLayout(false);
            this.tpElemento.PerformLayout();
            this.tpProdutosOrdem.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvProdutosOrdem)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TabControl tabConfiguracao;
        private System.Windows.Forms.TabPage tpElemento;
        private System.Windows.Forms.TabPage tpProdutosOrdem;
        private System.Windows.Forms.DataGridView dgvProdutosOrdem;
        private System.Windows.Forms.Button btnSair;
        private System.Windows.Forms.Label lblNomeElementoEnCotizacion;
        internal System.Windows.Forms.TextBox txtNomeElementoEnCotizacion;
        private System.Windows.Forms.Label lblIdOrdenDeCompra;
        internal System.Windows.Forms.TextBox txtIdOrdenDeCompra;
        private System.Windows.Forms.Label lblOrdenDeCompra;
        internal System.Windows.Forms.TextBox txtOrdenDeCompra;
        private System.Windows.Forms.Label lblIdCliente;
        internal System.Windows.Forms.TextBox txtIdCliente;
        private System.Windows.Forms.Label lblCliente;
        internal System.Windows.Forms.TextBox txtCliente;
        private System.Windows.Forms.Label lblIdCodProduto;
        internal System.Windows.Forms.TextBox txtIdCodProduto;
        private System.Windows.Forms.Label lblCodigoProduto;
        internal System.Windows.Forms.TextBox txtCodigoProduto;
        private System.Windows.Forms.DataGridViewTextBoxColumn colIdProdutoOrdemCompra;
        private System.Windows.Forms.DataGridViewTextBoxColumn colCodigoProduto;
        private System.Windows.Forms.DataGridViewTextBoxColumn colNomeProduto;
        private System.Windows.Forms.DataGridViewTextBoxColumn colQuantidade;
        private System.Windows.Forms.DataGridViewTextBoxColumn colMaterial;
        private System.Windows.Forms.DataGridViewTextBoxColumn colComentario;
    }
}
