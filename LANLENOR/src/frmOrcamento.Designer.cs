namespace LANLENOR
{
    partial class frmOrcamento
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
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbSair = new System.Windows.Forms.ToolStripButton();
            this.tsbClearUpload = new System.Windows.Forms.ToolStripButton();
            this.tsbAdicinar = new System.Windows.Forms.ToolStripButton();
            this.tsbAlterar = new System.Windows.Forms.ToolStripButton();
            this.tsbNovaRevisao = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluir = new System.Windows.Forms.ToolStripButton();
            this.tsbRecuperarExcluido = new System.Windows.Forms.ToolStripButton();
            this.tsbAtualizar = new System.Windows.Forms.ToolStripButton();
            this.tssTotalResultado = new System.Windows.Forms.ToolStripSeparator();
            this.tslTotalResultado = new System.Windows.Forms.ToolStripLabel();
            this.pnlBusca = new System.Windows.Forms.Panel();
            this.lblBuscar = new System.Windows.Forms.Label();
            this.txtBuscar = new System.Windows.Forms.TextBox();
            this.dgvDatos = new System.Windows.Forms.DataGridView();
            this.colId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colCodigo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colRevisao = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colCliente = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colVendedor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colEmissao = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colValidade = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colMoeda = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colTotal = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSituacao = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDescricaoOrc = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pnlCabecalho = new System.Windows.Forms.Panel();
            this.lblCodigo = new System.Windows.Forms.Label();
            this.txtCodigo = new System.Windows.Forms.TextBox();
            this.lblRevisao = new System.Windows.Forms.Label();
            this.txtRevisao = new System.Windows.Forms.TextBox();
            this.lblCliente = new System.Windows.Forms.Label();
            this.txtCliente = new System.Windows.Forms.TextBox();
            this.lblSituacao = new System.Windows.Forms.Label();
            this.txtSituacao = new System.Windows.Forms.TextBox();
            this.lblContatoNome = new System.Windows.Forms.Label();
            this.txtContatoNome = new System.Windows.Forms.TextBox();
            this.lblContatoEmail = new System.Windows.Forms.Label();
            this.txtContatoEmail = new System.Windows.Forms.TextBox();
            this.lblContatoTelefone = new System.Windows.Forms.Label();
            this.txtContatoTelefone = new System.Windows.Forms.TextBox();
            this.lblReferenciaCliente = new System.Windows.Forms.Label();
            this.txtReferenciaCliente = new System.Windows.Forms.TextBox();
            this.lblEmissao = new System.Windows.Forms.Label();
            this.dtpEmissao = new System.Windows.Forms.DateTimePicker();
            this.lblValidade = new System.Windows.Forms.Label();
            this.dtpValidade = new System.Windows.Forms.DateTimePicker();
            this.lblMoeda = new System.Windows.Forms.Label();
            this.cmbMoeda = new System.Windows.Forms.ComboBox();
            this.lblTaxaCambio = new System.Windows.Forms.Label();
            this.txtTaxaCambio = new System.Windows.Forms.TextBox();
            this.lblCondicaoPagamento = new System.Windows.Forms.Label();
            this.txtCondicaoPagamento = new System.Windows.Forms.TextBox();
            this.lblIncoterm = new System.Windows.Forms.Label();
            this.txtIncoterm = new System.Windows.Forms.TextBox();
            this.lblPrazoEntrega = new System.Windows.Forms.Label();
            this.txtPrazoEntrega = new System.Windows.Forms.TextBox();
            this.lblLocalEntrega = new System.Windows.Forms.Label();
            this.txtLocalEntrega = new System.Windows.Forms.TextBox();
            this.lblGarantia = new System.Windows.Forms.Label();
            this.txtGarantia = new System.Windows.Forms.TextBox();
            this.lblDescricao = new System.Windows.Forms.Label();
            this.txtDescricao = new System.Windows.Forms.TextBox();
            this.lblComentario = new System.Windows.Forms.Label();
            this.txtComentario = new System.Windows.Forms.TextBox();
            this.lblVendedor = new System.Windows.Forms.Label();
            this.txtVendedor = new System.Windows.Forms.TextBox();
            this.btnCliente = new System.Windows.Forms.Button();
            this.lblSimboloMoeda = new System.Windows.Forms.Label();
            this.pnlTotais = new System.Windows.Forms.Panel();
            this.lblSubtotal = new System.Windows.Forms.Label();
            this.txtSubtotal = new System.Windows.Forms.TextBox();
            this.lblDesconto = new System.Windows.Forms.Label();
            this.txtDesconto = new System.Windows.Forms.TextBox();
            this.lblImpostos = new System.Windows.Forms.Label();
            this.txtImpostos = new System.Windows.Forms.TextBox();
            this.lblFrete = new System.Windows.Forms.Label();
            this.txtFrete = new System.Windows.Forms.TextBox();
            this.lblTotal = new System.Windows.Forms.Label();
            this.txtTotal = new System.Windows.Forms.TextBox();
            this.dgvItens = new System.Windows.Forms.DataGridView();
            this.colItemCodigo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colItemDescricao = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colItemQuantidade = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colItemUnidade = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.colItemPrecoUnitario = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colItemDesconto = new LANLENOR.ColunaDescontoComMarca();
            this.colItemTotal = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colItemPrazo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colItemAnexo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toolStrip1.SuspendLayout();
            this.pnlBusca.SuspendLayout();
            this.pnlCabecalho.SuspendLayout();
            this.pnlTotais.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvItens)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbSair,
            this.tsbClearUpload,
            this.tsbAdicinar,
            this.tsbAlterar,
            this.tsbNovaRevisao,
            this.tsbExcluir,
            this.tsbRecuperarExcluido,
            this.tsbAtualizar,
            this.tssTotalResultado,
            this.tslTotalResultado});
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.TabIndex = 0;
            // 
            // tsbSair
            // 
            this.tsbSair.Image = global::LANLENOR.Properties.Resources.Sair_cancelar;
            this.tsbSair.Name = "tsbSair";
            this.tsbSair.Text = "Sair";
            this.tsbSair.Click += new System.EventHandler(this.tsbSair_Click);
            // 
            // tsbClearUpload
            // 
            this.tsbClearUpload.Image = global::LANLENOR.Properties.Resources.clear_upload;
            this.tsbClearUpload.Name = "tsbClearUpload";
            this.tsbClearUpload.Text = "Novo";
            this.tsbClearUpload.Click += new System.EventHandler(this.tsbClearUpload_Click);
            // 
            // tsbAdicinar
            // 
            this.tsbAdicinar.Image = global::LANLENOR.Properties.Resources.agregar;
            this.tsbAdicinar.Name = "tsbAdicinar";
            this.tsbAdicinar.Text = "Incluir";
            this.tsbAdicinar.Click += new System.EventHandler(this.tsbAdicinar_Click);
            // 
            // tsbAlterar
            // 
            this.tsbAlterar.Image = global::LANLENOR.Properties.Resources.alterar;
            this.tsbAlterar.Name = "tsbAlterar";
            this.tsbAlterar.Text = "Alterar";
            this.tsbAlterar.Click += new System.EventHandler(this.tsbAlterar_Click);
            // 
            // tsbNovaRevisao
            // 
            this.tsbNovaRevisao.Image = global::LANLENOR.Properties.Resources.salvar;
            this.tsbNovaRevisao.Name = "tsbNovaRevisao";
            this.tsbNovaRevisao.Text = "Nova revisao";
            this.tsbNovaRevisao.Click += new System.EventHandler(this.tsbNovaRevisao_Click);
            // 
            // tsbExcluir
            // 
            this.tsbExcluir.Image = global::LANLENOR.Properties.Resources.deletar;
            this.tsbExcluir.Name = "tsbExcluir";
            this.tsbExcluir.Text = "Excluir";
            this.tsbExcluir.Click += new System.EventHandler(this.tsbExcluir_Click);
            // 
            // tsbRecuperarExcluido
            // 
            this.tsbRecuperarExcluido.Image = global::LANLENOR.Properties.Resources.icons8_reestablecer_las_bases_de_datos_30;
            this.tsbRecuperarExcluido.Name = "tsbRecuperarExcluido";
            this.tsbRecuperarExcluido.Text = "Recuperar";
            this.tsbRecuperarExcluido.Click += new System.EventHandler(this.tsbRecuperarExcluido_Click);
            // 
            // tsbAtualizar
            // 
            this.tsbAtualizar.Image = global::LANLENOR.Properties.Resources.atualizar;
            this.tsbAtualizar.Name = "tsbAtualizar";
            this.tsbAtualizar.Text = "Atualizar";
            this.tsbAtualizar.Click += new System.EventHandler(this.tsbAtualizar_Click);
            // 
            // tslTotalResultado
            // 
            this.tslTotalResultado.Name = "tslTotalResultado";
            // 
            // pnlBusca
            // 
            this.pnlBusca.Controls.Add(this.lblBuscar);
            this.pnlBusca.Controls.Add(this.txtBuscar);
            this.pnlBusca.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlBusca.Name = "pnlBusca";
            this.pnlBusca.Size = new System.Drawing.Size(1184, 30);
            this.lblBuscar.AutoSize = true;
            this.lblBuscar.Location = new System.Drawing.Point(8, 9);
            this.lblBuscar.Name = "lblBuscar";
            this.lblBuscar.Text = "Buscar";
            this.txtBuscar.Location = new System.Drawing.Point(113, 5);
            this.txtBuscar.Name = "txtBuscar";
            this.txtBuscar.Size = new System.Drawing.Size(400, 20);
            this.txtBuscar.TabIndex = 1;
            this.txtBuscar.TextChanged += new System.EventHandler(this.txtBuscar_TextChanged);
            // 
            // dgvDatos
            // 
            this.dgvDatos.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDatos.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colId,
            this.colCodigo,
            this.colRevisao,
            this.colCliente,
            this.colVendedor,
            this.colEmissao,
            this.colValidade,
            this.colMoeda,
            this.colTotal,
            this.colSituacao,
            this.colDescricaoOrc});
            this.dgvDatos.Name = "dgvDatos";
            this.dgvDatos.RowHeadersVisible = false;
            this.dgvDatos.AllowUserToAddRows = false;
            this.dgvDatos.AllowUserToDeleteRows = false;
            this.dgvDatos.ReadOnly = true;
            this.dgvDatos.Dock = System.Windows.Forms.DockStyle.Top;
            this.dgvDatos.Size = new System.Drawing.Size(1184, 200);
            this.dgvDatos.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvDatos.MultiSelect = false;
            this.dgvDatos.TabIndex = 2;
            this.dgvDatos.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDatos_CellClick);
            // 
            // colId
            // 
            this.colId.HeaderText = "Id";
            this.colId.Name = "colId";
            this.colId.Width = 50;
            // 
            // colCodigo
            // 
            this.colCodigo.HeaderText = "Codigo";
            this.colCodigo.Name = "colCodigo";
            this.colCodigo.Width = 80;
            // 
            // colRevisao
            // 
            this.colRevisao.HeaderText = "Rev.";
            this.colRevisao.Name = "colRevisao";
            this.colRevisao.Width = 40;
            // 
            // colCliente
            // 
            this.colCliente.HeaderText = "Cliente";
            this.colCliente.Name = "colCliente";
            this.colCliente.Width = 200;
            // 
            // colVendedor
            // 
            this.colVendedor.HeaderText = "Vendedor";
            this.colVendedor.Name = "colVendedor";
            this.colVendedor.Width = 150;
            // 
            // colEmissao
            // 
            this.colEmissao.HeaderText = "Emissao";
            this.colEmissao.Name = "colEmissao";
            this.colEmissao.Width = 80;
            // 
            // colValidade
            // 
            this.colValidade.HeaderText = "Validade";
            this.colValidade.Name = "colValidade";
            this.colValidade.Width = 80;
            // 
            // colMoeda
            // 
            this.colMoeda.HeaderText = "Moeda";
            this.colMoeda.Name = "colMoeda";
            this.colMoeda.Width = 50;
            // 
            // colTotal
            // 
            this.colTotal.HeaderText = "Total";
            this.colTotal.Name = "colTotal";
            this.colTotal.Width = 100;
            // 
            // colSituacao
            // 
            this.colSituacao.HeaderText = "Situacao";
            this.colSituacao.Name = "colSituacao";
            this.colSituacao.Width = 100;
            // 
            // colDescricaoOrc
            // 
            this.colDescricaoOrc.HeaderText = "Descricao";
            this.colDescricaoOrc.Name = "colDescricaoOrc";
            this.colDescricaoOrc.Width = 250;
            this.colId.Visible = false;
            // 
            // pnlCabecalho
            // 
            this.pnlCabecalho.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlCabecalho.Name = "pnlCabecalho";
            this.pnlCabecalho.Size = new System.Drawing.Size(1184, 150);
            this.pnlCabecalho.Controls.Add(this.lblCodigo);
            this.pnlCabecalho.Controls.Add(this.txtCodigo);
            this.lblCodigo.AutoSize = true;
            this.lblCodigo.Location = new System.Drawing.Point(8, 9);
            this.lblCodigo.Name = "lblCodigo";
            this.lblCodigo.Text = "Codigo";
            this.txtCodigo.Location = new System.Drawing.Point(113, 6);
            this.txtCodigo.Name = "txtCodigo";
            this.txtCodigo.Size = new System.Drawing.Size(180, 20);
            this.txtCodigo.TabIndex = 3;
            this.txtCodigo.ReadOnly = true;
            this.pnlCabecalho.Controls.Add(this.lblRevisao);
            this.pnlCabecalho.Controls.Add(this.txtRevisao);
            this.lblRevisao.AutoSize = true;
            this.lblRevisao.Location = new System.Drawing.Point(300, 9);
            this.lblRevisao.Name = "lblRevisao";
            this.lblRevisao.Text = "Revisao";
            this.txtRevisao.Location = new System.Drawing.Point(405, 6);
            this.txtRevisao.Name = "txtRevisao";
            this.txtRevisao.Size = new System.Drawing.Size(180, 20);
            this.txtRevisao.TabIndex = 4;
            this.txtRevisao.ReadOnly = true;
            this.pnlCabecalho.Controls.Add(this.lblCliente);
            this.pnlCabecalho.Controls.Add(this.txtCliente);
            this.lblCliente.AutoSize = true;
            this.lblCliente.Location = new System.Drawing.Point(592, 9);
            this.lblCliente.Name = "lblCliente";
            this.lblCliente.Text = "Cliente";
            this.txtCliente.Location = new System.Drawing.Point(697, 6);
            this.txtCliente.Name = "txtCliente";
            this.txtCliente.Size = new System.Drawing.Size(150, 20);
            this.txtCliente.TabIndex = 5;
            this.txtCliente.ReadOnly = true;
            this.pnlCabecalho.Controls.Add(this.btnCliente);
            this.btnCliente.Location = new System.Drawing.Point(849, 5);
            this.btnCliente.Name = "btnCliente";
            this.btnCliente.Size = new System.Drawing.Size(28, 21);
            this.btnCliente.TabIndex = 6;
            this.btnCliente.Text = "...";
            this.btnCliente.Click += new System.EventHandler(this.btnCliente_Click);
            this.pnlCabecalho.Controls.Add(this.lblSituacao);
            this.pnlCabecalho.Controls.Add(this.txtSituacao);
            this.lblSituacao.AutoSize = true;
            this.lblSituacao.Location = new System.Drawing.Point(884, 9);
            this.lblSituacao.Name = "lblSituacao";
            this.lblSituacao.Text = "Situacao";
            this.txtSituacao.Location = new System.Drawing.Point(989, 6);
            this.txtSituacao.Name = "txtSituacao";
            this.txtSituacao.Size = new System.Drawing.Size(180, 20);
            this.txtSituacao.TabIndex = 7;
            this.pnlCabecalho.Controls.Add(this.lblContatoNome);
            this.pnlCabecalho.Controls.Add(this.txtContatoNome);
            this.lblContatoNome.AutoSize = true;
            this.lblContatoNome.Location = new System.Drawing.Point(8, 37);
            this.lblContatoNome.Name = "lblContatoNome";
            this.lblContatoNome.Text = "Contato";
            this.txtContatoNome.Location = new System.Drawing.Point(113, 34);
            this.txtContatoNome.Name = "txtContatoNome";
            this.txtContatoNome.Size = new System.Drawing.Size(180, 20);
            this.txtContatoNome.TabIndex = 8;
            this.pnlCabecalho.Controls.Add(this.lblContatoEmail);
            this.pnlCabecalho.Controls.Add(this.txtContatoEmail);
            this.lblContatoEmail.AutoSize = true;
            this.lblContatoEmail.Location = new System.Drawing.Point(300, 37);
            this.lblContatoEmail.Name = "lblContatoEmail";
            this.lblContatoEmail.Text = "E-mail";
            this.txtContatoEmail.Location = new System.Drawing.Point(405, 34);
            this.txtContatoEmail.Name = "txtContatoEmail";
            this.txtContatoEmail.Size = new System.Drawing.Size(180, 20);
            this.txtContatoEmail.TabIndex = 9;
            this.pnlCabecalho.Controls.Add(this.lblContatoTelefone);
            this.pnlCabecalho.Controls.Add(this.txtContatoTelefone);
            this.lblContatoTelefone.AutoSize = true;
            this.lblContatoTelefone.Location = new System.Drawing.Point(592, 37);
            this.lblContatoTelefone.Name = "lblContatoTelefone";
            this.lblContatoTelefone.Text = "Telefone";
            this.txtContatoTelefone.Location = new System.Drawing.Point(697, 34);
            this.txtContatoTelefone.Name = "txtContatoTelefone";
            this.txtContatoTelefone.Size = new System.Drawing.Size(180, 20);
            this.txtContatoTelefone.TabIndex = 10;
            this.pnlCabecalho.Controls.Add(this.lblReferenciaCliente);
            this.pnlCabecalho.Controls.Add(this.txtReferenciaCliente);
            this.lblReferenciaCliente.AutoSize = true;
            this.lblReferenciaCliente.Location = new System.Drawing.Point(884, 37);
            this.lblReferenciaCliente.Name = "lblReferenciaCliente";
            this.lblReferenciaCliente.Text = "Ref. cliente";
            this.txtReferenciaCliente.Location = new System.Drawing.Point(989, 34);
            this.txtReferenciaCliente.Name = "txtReferenciaCliente";
            this.txtReferenciaCliente.Size = new System.Drawing.Size(180, 20);
            this.txtReferenciaCliente.TabIndex = 11;
            this.pnlCabecalho.Controls.Add(this.lblEmissao);
            this.pnlCabecalho.Controls.Add(this.dtpEmissao);
            this.lblEmissao.AutoSize = true;
            this.lblEmissao.Location = new System.Drawing.Point(8, 65);
            this.lblEmissao.Name = "lblEmissao";
            this.lblEmissao.Text = "Emissao";
            this.dtpEmissao.Location = new System.Drawing.Point(113, 62);
            this.dtpEmissao.Name = "dtpEmissao";
            this.dtpEmissao.Size = new System.Drawing.Size(180, 20);
            this.dtpEmissao.TabIndex = 12;
            this.dtpEmissao.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.pnlCabecalho.Controls.Add(this.lblValidade);
            this.pnlCabecalho.Controls.Add(this.dtpValidade);
            this.lblValidade.AutoSize = true;
            this.lblValidade.Location = new System.Drawing.Point(300, 65);
            this.lblValidade.Name = "lblValidade";
            this.lblValidade.Text = "Validade";
            this.dtpValidade.Location = new System.Drawing.Point(405, 62);
            this.dtpValidade.Name = "dtpValidade";
            this.dtpValidade.Size = new System.Drawing.Size(180, 20);
            this.dtpValidade.TabIndex = 13;
            this.dtpValidade.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.pnlCabecalho.Controls.Add(this.lblMoeda);
            this.pnlCabecalho.Controls.Add(this.cmbMoeda);
            this.lblMoeda.AutoSize = true;
            this.lblMoeda.Location = new System.Drawing.Point(592, 65);
            this.lblMoeda.Name = "lblMoeda";
            this.lblMoeda.Text = "Moeda";
            this.cmbMoeda.Location = new System.Drawing.Point(697, 62);
            this.cmbMoeda.Name = "cmbMoeda";
            this.cmbMoeda.Size = new System.Drawing.Size(140, 20);
            this.cmbMoeda.TabIndex = 14;
            this.cmbMoeda.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMoeda.SelectionChangeCommitted += new System.EventHandler(this.cmbMoeda_SelectionChangeCommitted);
            this.pnlCabecalho.Controls.Add(this.lblSimboloMoeda);
            this.lblSimboloMoeda.AutoSize = true;
            this.lblSimboloMoeda.Location = new System.Drawing.Point(842, 65);
            this.lblSimboloMoeda.Name = "lblSimboloMoeda";
            this.pnlCabecalho.Controls.Add(this.lblTaxaCambio);
            this.pnlCabecalho.Controls.Add(this.txtTaxaCambio);
            this.lblTaxaCambio.AutoSize = true;
            this.lblTaxaCambio.Location = new System.Drawing.Point(884, 65);
            this.lblTaxaCambio.Name = "lblTaxaCambio";
            this.lblTaxaCambio.Text = "Taxa cambio";
            this.txtTaxaCambio.Location = new System.Drawing.Point(989, 62);
            this.txtTaxaCambio.Name = "txtTaxaCambio";
            this.txtTaxaCambio.Size = new System.Drawing.Size(180, 20);
            this.txtTaxaCambio.TabIndex = 15;
            this.pnlCabecalho.Controls.Add(this.lblCondicaoPagamento);
            this.pnlCabecalho.Controls.Add(this.txtCondicaoPagamento);
            this.lblCondicaoPagamento.AutoSize = true;
            this.lblCondicaoPagamento.Location = new System.Drawing.Point(8, 93);
            this.lblCondicaoPagamento.Name = "lblCondicaoPagamento";
            this.lblCondicaoPagamento.Text = "Cond. pagamento";
            this.txtCondicaoPagamento.Location = new System.Drawing.Point(113, 90);
            this.txtCondicaoPagamento.Name = "txtCondicaoPagamento";
            this.txtCondicaoPagamento.Size = new System.Drawing.Size(180, 20);
            this.txtCondicaoPagamento.TabIndex = 16;
            this.pnlCabecalho.Controls.Add(this.lblIncoterm);
            this.pnlCabecalho.Controls.Add(this.txtIncoterm);
            this.lblIncoterm.AutoSize = true;
            this.lblIncoterm.Location = new System.Drawing.Point(300, 93);
            this.lblIncoterm.Name = "lblIncoterm";
            this.lblIncoterm.Text = "Incoterm";
            this.txtIncoterm.Location = new System.Drawing.Point(405, 90);
            this.txtIncoterm.Name = "txtIncoterm";
            this.txtIncoterm.Size = new System.Drawing.Size(180, 20);
            this.txtIncoterm.TabIndex = 17;
            this.pnlCabecalho.Controls.Add(this.lblPrazoEntrega);
            this.pnlCabecalho.Controls.Add(this.txtPrazoEntrega);
            this.lblPrazoEntrega.AutoSize = true;
            this.lblPrazoEntrega.Location = new System.Drawing.Point(592, 93);
            this.lblPrazoEntrega.Name = "lblPrazoEntrega";
            this.lblPrazoEntrega.Text = "Prazo entrega";
            this.txtPrazoEntrega.Location = new System.Drawing.Point(697, 90);
            this.txtPrazoEntrega.Name = "txtPrazoEntrega";
            this.txtPrazoEntrega.Size = new System.Drawing.Size(180, 20);
            this.txtPrazoEntrega.TabIndex = 18;
            this.pnlCabecalho.Controls.Add(this.lblLocalEntrega);
            this.pnlCabecalho.Controls.Add(this.txtLocalEntrega);
            this.lblLocalEntrega.AutoSize = true;
            this.lblLocalEntrega.Location = new System.Drawing.Point(884, 93);
            this.lblLocalEntrega.Name = "lblLocalEntrega";
            this.lblLocalEntrega.Text = "Local entrega";
            this.txtLocalEntrega.Location = new System.Drawing.Point(989, 90);
            this.txtLocalEntrega.Name = "txtLocalEntrega";
            this.txtLocalEntrega.Size = new System.Drawing.Size(180, 20);
            this.txtLocalEntrega.TabIndex = 19;
            this.pnlCabecalho.Controls.Add(this.lblGarantia);
            this.pnlCabecalho.Controls.Add(this.txtGarantia);
            this.lblGarantia.AutoSize = true;
            this.lblGarantia.Location = new System.Drawing.Point(8, 121);
            this.lblGarantia.Name = "lblGarantia";
            this.lblGarantia.Text = "Garantia";
            this.txtGarantia.Location = new System.Drawing.Point(113, 118);
            this.txtGarantia.Name = "txtGarantia";
            this.txtGarantia.Size = new System.Drawing.Size(180, 20);
            this.txtGarantia.TabIndex = 20;
            this.pnlCabecalho.Controls.Add(this.lblDescricao);
            this.pnlCabecalho.Controls.Add(this.txtDescricao);
            this.lblDescricao.AutoSize = true;
            this.lblDescricao.Location = new System.Drawing.Point(300, 121);
            this.lblDescricao.Name = "lblDescricao";
            this.lblDescricao.Text = "Descricao";
            this.txtDescricao.Location = new System.Drawing.Point(405, 118);
            this.txtDescricao.Name = "txtDescricao";
            this.txtDescricao.Size = new System.Drawing.Size(180, 20);
            this.txtDescricao.TabIndex = 21;
            this.pnlCabecalho.Controls.Add(this.lblComentario);
            this.pnlCabecalho.Controls.Add(this.txtComentario);
            this.lblComentario.AutoSize = true;
            this.lblComentario.Location = new System.Drawing.Point(592, 121);
            this.lblComentario.Name = "lblComentario";
            this.lblComentario.Text = "Comentario";
            this.txtComentario.Location = new System.Drawing.Point(697, 118);
            this.txtComentario.Name = "txtComentario";
            this.txtComentario.Size = new System.Drawing.Size(180, 20);
            this.txtComentario.TabIndex = 22;
            this.pnlCabecalho.Controls.Add(this.lblVendedor);
            this.pnlCabecalho.Controls.Add(this.txtVendedor);
            this.lblVendedor.AutoSize = true;
            this.lblVendedor.Location = new System.Drawing.Point(884, 121);
            this.lblVendedor.Name = "lblVendedor";
            this.lblVendedor.Text = "Vendedor";
            this.txtVendedor.Location = new System.Drawing.Point(989, 118);
            this.txtVendedor.Name = "txtVendedor";
            this.txtVendedor.Size = new System.Drawing.Size(180, 20);
            this.txtVendedor.TabIndex = 23;
            this.txtVendedor.ReadOnly = true;
            // 
            // pnlTotais
            // 
            this.pnlTotais.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlTotais.Name = "pnlTotais";
            this.pnlTotais.Size = new System.Drawing.Size(1184, 34);
            this.pnlTotais.Controls.Add(this.lblSubtotal);
            this.pnlTotais.Controls.Add(this.txtSubtotal);
            this.lblSubtotal.AutoSize = true;
            this.lblSubtotal.Location = new System.Drawing.Point(8, 10);
            this.lblSubtotal.Name = "lblSubtotal";
            this.lblSubtotal.Text = "Subtotal";
            this.txtSubtotal.Location = new System.Drawing.Point(83, 7);
            this.txtSubtotal.Name = "txtSubtotal";
            this.txtSubtotal.Size = new System.Drawing.Size(130, 20);
            this.txtSubtotal.TabIndex = 24;
            this.txtSubtotal.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtSubtotal.ReadOnly = true;
            this.pnlTotais.Controls.Add(this.lblDesconto);
            this.pnlTotais.Controls.Add(this.txtDesconto);
            this.lblDesconto.AutoSize = true;
            this.lblDesconto.Location = new System.Drawing.Point(238, 10);
            this.lblDesconto.Name = "lblDesconto";
            this.lblDesconto.Text = "Desconto";
            this.txtDesconto.Location = new System.Drawing.Point(313, 7);
            this.txtDesconto.Name = "txtDesconto";
            this.txtDesconto.Size = new System.Drawing.Size(130, 20);
            this.txtDesconto.TabIndex = 25;
            this.txtDesconto.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtDesconto.TextChanged += new System.EventHandler(this.txtTotais_TextChanged);
            this.pnlTotais.Controls.Add(this.lblImpostos);
            this.pnlTotais.Controls.Add(this.txtImpostos);
            this.lblImpostos.AutoSize = true;
            this.lblImpostos.Location = new System.Drawing.Point(468, 10);
            this.lblImpostos.Name = "lblImpostos";
            this.lblImpostos.Text = "Impostos";
            this.txtImpostos.Location = new System.Drawing.Point(543, 7);
            this.txtImpostos.Name = "txtImpostos";
            this.txtImpostos.Size = new System.Drawing.Size(130, 20);
            this.txtImpostos.TabIndex = 26;
            this.txtImpostos.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtImpostos.TextChanged += new System.EventHandler(this.txtTotais_TextChanged);
            this.pnlTotais.Controls.Add(this.lblFrete);
            this.pnlTotais.Controls.Add(this.txtFrete);
            this.lblFrete.AutoSize = true;
            this.lblFrete.Location = new System.Drawing.Point(698, 10);
            this.lblFrete.Name = "lblFrete";
            this.lblFrete.Text = "Frete";
            this.txtFrete.Location = new System.Drawing.Point(773, 7);
            this.txtFrete.Name = "txtFrete";
            this.txtFrete.Size = new System.Drawing.Size(130, 20);
            this.txtFrete.TabIndex = 27;
            this.txtFrete.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtFrete.TextChanged += new System.EventHandler(this.txtTotais_TextChanged);
            this.pnlTotais.Controls.Add(this.lblTotal);
            this.pnlTotais.Controls.Add(this.txtTotal);
            this.lblTotal.AutoSize = true;
            this.lblTotal.Location = new System.Drawing.Point(928, 10);
            this.lblTotal.Name = "lblTotal";
            this.lblTotal.Text = "Total";
            this.txtTotal.Location = new System.Drawing.Point(1003, 7);
            this.txtTotal.Name = "txtTotal";
            this.txtTotal.Size = new System.Drawing.Size(130, 20);
            this.txtTotal.TabIndex = 28;
            this.txtTotal.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtTotal.ReadOnly = true;
            // 
            // dgvItens
            // 
            this.dgvItens.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvItens.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colItemCodigo,
            this.colItemDescricao,
            this.colItemQuantidade,
            this.colItemUnidade,
            this.colItemPrecoUnitario,
            this.colItemDesconto,
            this.colItemTotal,
            this.colItemPrazo,
            this.colItemAnexo});
            this.dgvItens.Name = "dgvItens";
            this.dgvItens.RowHeadersVisible = false;
            this.dgvItens.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvItens.TabIndex = 29;
            this.dgvItens.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvItens_CellDoubleClick);
            this.dgvItens.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvItens_CellEndEdit);
            // 
            // colItemCodigo
            // 
            this.colItemCodigo.HeaderText = "Codigo produto";
            this.colItemCodigo.Name = "colItemCodigo";
            this.colItemCodigo.Width = 120;
            // 
            // colItemDescricao
            // 
            this.colItemDescricao.HeaderText = "Descricao";
            this.colItemDescricao.Name = "colItemDescricao";
            this.colItemDescricao.Width = 260;
            // 
            // colItemQuantidade
            // 
            this.colItemQuantidade.HeaderText = "Quantidade";
            this.colItemQuantidade.Name = "colItemQuantidade";
            this.colItemQuantidade.Width = 80;
            // 
            // colItemUnidade
            // 
            this.colItemUnidade.HeaderText = "Unidade";
            this.colItemUnidade.Name = "colItemUnidade";
            this.colItemUnidade.Width = 70;
            // 
            // colItemPrecoUnitario
            // 
            this.colItemPrecoUnitario.HeaderText = "Preco unitario";
            this.colItemPrecoUnitario.Name = "colItemPrecoUnitario";
            this.colItemPrecoUnitario.Width = 100;
            // 
            // colItemDesconto
            // 
            this.colItemDesconto.HeaderText = "Desconto %";
            this.colItemDesconto.Name = "colItemDesconto";
            this.colItemDesconto.Width = 90;
            // 
            // colItemTotal
            // 
            this.colItemTotal.HeaderText = "Total";
            this.colItemTotal.Name = "colItemTotal";
            this.colItemTotal.Width = 100;
            // 
            // colItemPrazo
            // 
            this.colItemPrazo.HeaderText = "Prazo (dias)";
            this.colItemPrazo.Name = "colItemPrazo";
            this.colItemPrazo.Width = 80;
            // 
            // colItemAnexo
            // 
            this.colItemAnexo.HeaderText = "Anexo";
            this.colItemAnexo.Name = "colItemAnexo";
            this.colItemAnexo.Width = 160;
            this.colItemCodigo.ReadOnly = true;
            this.colItemTotal.ReadOnly = true;
            this.colItemAnexo.ReadOnly = true;
            // 
            // frmOrcamento
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1184, 700);
            this.Controls.Add(this.dgvItens);
            this.Controls.Add(this.pnlTotais);
            this.Controls.Add(this.pnlCabecalho);
            this.Controls.Add(this.dgvDatos);
            this.Controls.Add(this.pnlBusca);
            this.Controls.Add(this.toolStrip1);
            this.Name = "frmOrcamento";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Orcamentos";
            this.Load += new System.EventHandler(this.frmOrcamento_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.pnlBusca.ResumeLayout(false);
            this.pnlBusca.PerformLayout();
            this.pnlCabecalho.ResumeLayout(false);
            this.pnlCabecalho.PerformLayout();
            this.pnlTotais.ResumeLayout(false);
            this.pnlTotais.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvItens)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tsbSair;
        private System.Windows.Forms.ToolStripButton tsbClearUpload;
        private System.Windows.Forms.ToolStripButton tsbAdicinar;
        private System.Windows.Forms.ToolStripButton tsbAlterar;
        private System.Windows.Forms.ToolStripButton tsbNovaRevisao;
        private System.Windows.Forms.ToolStripButton tsbExcluir;
        private System.Windows.Forms.ToolStripButton tsbRecuperarExcluido;
        private System.Windows.Forms.ToolStripButton tsbAtualizar;
        private System.Windows.Forms.ToolStripSeparator tssTotalResultado;
        private System.Windows.Forms.ToolStripLabel tslTotalResultado;
        private System.Windows.Forms.Panel pnlBusca;
        private System.Windows.Forms.Label lblBuscar;
        private System.Windows.Forms.TextBox txtBuscar;
        private System.Windows.Forms.DataGridView dgvDatos;
        private System.Windows.Forms.DataGridViewTextBoxColumn colId;
        private System.Windows.Forms.DataGridViewTextBoxColumn colCodigo;
        private System.Windows.Forms.DataGridViewTextBoxColumn colRevisao;
        private System.Windows.Forms.DataGridViewTextBoxColumn colCliente;
        private System.Windows.Forms.DataGridViewTextBoxColumn colVendedor;
        private System.Windows.Forms.DataGridViewTextBoxColumn colEmissao;
        private System.Windows.Forms.DataGridViewTextBoxColumn colValidade;
        private System.Windows.Forms.DataGridViewTextBoxColumn colMoeda;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTotal;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSituacao;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDescricaoOrc;
        private System.Windows.Forms.Panel pnlCabecalho;
        private System.Windows.Forms.Label lblCodigo;
        private System.Windows.Forms.TextBox txtCodigo;
        private System.Windows.Forms.Label lblRevisao;
        private System.Windows.Forms.TextBox txtRevisao;
        private System.Windows.Forms.Label lblCliente;
        private System.Windows.Forms.TextBox txtCliente;
        private System.Windows.Forms.Label lblSituacao;
        private System.Windows.Forms.TextBox txtSituacao;
        private System.Windows.Forms.Label lblContatoNome;
        private System.Windows.Forms.TextBox txtContatoNome;
        private System.Windows.Forms.Label lblContatoEmail;
        private System.Windows.Forms.TextBox txtContatoEmail;
        private System.Windows.Forms.Label lblContatoTelefone;
        private System.Windows.Forms.TextBox txtContatoTelefone;
        private System.Windows.Forms.Label lblReferenciaCliente;
        private System.Windows.Forms.TextBox txtReferenciaCliente;
        private System.Windows.Forms.Label lblEmissao;
        private System.Windows.Forms.DateTimePicker dtpEmissao;
        private System.Windows.Forms.Label lblValidade;
        private System.Windows.Forms.DateTimePicker dtpValidade;
        private System.Windows.Forms.Label lblMoeda;
        private System.Windows.Forms.ComboBox cmbMoeda;
        private System.Windows.Forms.Label lblTaxaCambio;
        private System.Windows.Forms.TextBox txtTaxaCambio;
        private System.Windows.Forms.Label lblCondicaoPagamento;
        private System.Windows.Forms.TextBox txtCondicaoPagamento;
        private System.Windows.Forms.Label lblIncoterm;
        private System.Windows.Forms.TextBox txtIncoterm;
        private System.Windows.Forms.Label lblPrazoEntrega;
        private System.Windows.Forms.TextBox txtPrazoEntrega;
        private System.Windows.Forms.Label lblLocalEntrega;
        private System.Windows.Forms.TextBox txtLocalEntrega;
        private System.Windows.Forms.Label lblGarantia;
        private System.Windows.Forms.TextBox txtGarantia;
        private System.Windows.Forms.Label lblDescricao;
        private System.Windows.Forms.TextBox txtDescricao;
        private System.Windows.Forms.Label lblComentario;
        private System.Windows.Forms.TextBox txtComentario;
        private System.Windows.Forms.Label lblVendedor;
        private System.Windows.Forms.TextBox txtVendedor;
        private System.Windows.Forms.Button btnCliente;
        private System.Windows.Forms.Label lblSimboloMoeda;
        private System.Windows.Forms.Panel pnlTotais;
        private System.Windows.Forms.Label lblSubtotal;
        private System.Windows.Forms.TextBox txtSubtotal;
        private System.Windows.Forms.Label lblDesconto;
        private System.Windows.Forms.TextBox txtDesconto;
        private System.Windows.Forms.Label lblImpostos;
        private System.Windows.Forms.TextBox txtImpostos;
        private System.Windows.Forms.Label lblFrete;
        private System.Windows.Forms.TextBox txtFrete;
        private System.Windows.Forms.Label lblTotal;
        private System.Windows.Forms.TextBox txtTotal;
        private System.Windows.Forms.DataGridView dgvItens;
        private System.Windows.Forms.DataGridViewTextBoxColumn colItemCodigo;
        private System.Windows.Forms.DataGridViewTextBoxColumn colItemDescricao;
        private System.Windows.Forms.DataGridViewTextBoxColumn colItemQuantidade;
        private System.Windows.Forms.DataGridViewComboBoxColumn colItemUnidade;
        private System.Windows.Forms.DataGridViewTextBoxColumn colItemPrecoUnitario;
        private LANLENOR.ColunaDescontoComMarca colItemDesconto;
        private System.Windows.Forms.DataGridViewTextBoxColumn colItemTotal;
        private System.Windows.Forms.DataGridViewTextBoxColumn colItemPrazo;
        private System.Windows.Forms.DataGridViewTextBoxColumn colItemAnexo;
    }
}
