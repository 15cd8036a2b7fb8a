namespace LANLENOR
{
    partial class frmFornecedor
    {
        private System.ComponentModel.IContainer components = null;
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
        private System.Windows.Forms.Label lblBuscarFornecedor;
        private System.Windows.Forms.TextBox txtBuscarFornecedor;
        private System.Windows.Forms.Panel pnlEdicaoFornecedor;

        // Grupos del cadastro completo (identificacion + comercial).
        private System.Windows.Forms.GroupBox grpIdentificacao;
        private System.Windows.Forms.GroupBox grpComercial;

        // Identificacion: id/codigo de solo lectura.
        private System.Windows.Forms.Label lblId;
        private System.Windows.Forms.TextBox txtIdFornecedor;
        private System.Windows.Forms.Label lblCodigo;
        private System.Windows.Forms.TextBox txtCodigo;
        private System.Windows.Forms.Label lblOrigem;
        private System.Windows.Forms.TextBox txtOrigem;
        private System.Windows.Forms.Label lblRazaoSocial;
        private System.Windows.Forms.TextBox txtRazaoSocial;
        private System.Windows.Forms.Label lblNomeComercial;
        private System.Windows.Forms.TextBox txtNomeComercial;
        private System.Windows.Forms.Label lblTipo;
        private System.Windows.Forms.ComboBox cboTipo;
        private System.Windows.Forms.Label lblSituacao;
        private System.Windows.Forms.ComboBox cboSituacao;
        private System.Windows.Forms.Label lblPais;
        private System.Windows.Forms.TextBox txtPaisConstituicao;
        private System.Windows.Forms.Button btnPaisConstituicao;
        private System.Windows.Forms.Label lblTipoIdFiscal;
        private System.Windows.Forms.ComboBox cboTipoIdFiscal;
        private System.Windows.Forms.Label lblIdFiscal;
        private System.Windows.Forms.TextBox txtIdentificacaoFiscal;
        private System.Windows.Forms.Label lblIdFiscalOutro;
        private System.Windows.Forms.TextBox txtIdFiscalOutro;
        private System.Windows.Forms.CheckBox chkProvisorio;
        private System.Windows.Forms.Label lblSite;
        private System.Windows.Forms.TextBox txtSite;
        private System.Windows.Forms.Label lblIdioma;
        private System.Windows.Forms.ComboBox cboIdioma;
        private System.Windows.Forms.Label lblObservacao;
        private System.Windows.Forms.TextBox txtObservacao;

        // Comercial.
        private System.Windows.Forms.Label lblCategoria;
        private System.Windows.Forms.TextBox txtCategoria;
        private System.Windows.Forms.Label lblDescricaoFornecimento;
        private System.Windows.Forms.TextBox txtDescricaoFornecimento;
        private System.Windows.Forms.Label lblCondicaoPagamento;
        private System.Windows.Forms.TextBox txtCondicaoPagamento;
        private System.Windows.Forms.Label lblMoeda;
        private System.Windows.Forms.TextBox txtMoeda;
        private System.Windows.Forms.Button btnMoeda;
        private System.Windows.Forms.Label lblTipoDocFiscal;
        private System.Windows.Forms.ComboBox cboTipoDocFiscal;
        private System.Windows.Forms.Label lblPrazoMedioDias;
        private System.Windows.Forms.TextBox txtPrazoMedioDias;
        private System.Windows.Forms.Label lblIncoterm;
        private System.Windows.Forms.TextBox txtIncoterm;
        private System.Windows.Forms.Button btnIncoterm;
        private System.Windows.Forms.Button btnLimparIncoterm;
        private System.Windows.Forms.Label lblObservacaoComercial;
        private System.Windows.Forms.TextBox txtObservacaoComercial;

        // Endereco fiscal y botoes de cada dialogo.
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox txtEnderecoFiscal;
        private System.Windows.Forms.Label lblEnderecoFiscal;
        private System.Windows.Forms.Button btnEnderecos;
        private System.Windows.Forms.Button btnContasBancarias;
        private System.Windows.Forms.Button btnCertificacoes;

        // Columnas del grid.
        private System.Windows.Forms.DataGridViewTextBoxColumn Id;
        private System.Windows.Forms.DataGridViewTextBoxColumn Codigo;
        private System.Windows.Forms.DataGridViewTextBoxColumn RazaoSocial;
        private System.Windows.Forms.DataGridViewTextBoxColumn NomeComercial;
        private System.Windows.Forms.DataGridViewTextBoxColumn Pais;
        private System.Windows.Forms.DataGridViewTextBoxColumn IdentificacaoFiscal;
        private System.Windows.Forms.DataGridViewTextBoxColumn TipoFornecedor;
        private System.Windows.Forms.DataGridViewTextBoxColumn Situacao;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_area_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_posto_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_grupo_acesso;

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
            this.Codigo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RazaoSocial = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NomeComercial = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Pais = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IdentificacaoFiscal = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TipoFornecedor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Situacao = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_area_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_posto_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_grupo_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lblBuscarFornecedor = new System.Windows.Forms.Label();
            this.txtBuscarFornecedor = new System.Windows.Forms.TextBox();
            this.pnlEdicaoFornecedor = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtEnderecoFiscal = new System.Windows.Forms.TextBox();
            this.lblEnderecoFiscal = new System.Windows.Forms.Label();
            this.grpIdentificacao = new System.Windows.Forms.GroupBox();
            this.lblId = new System.Windows.Forms.Label();
            this.txtIdFornecedor = new System.Windows.Forms.TextBox();
            this.lblCodigo = new System.Windows.Forms.Label();
            this.txtCodigo = new System.Windows.Forms.TextBox();
            this.lblOrigem = new System.Windows.Forms.Label();
            this.txtOrigem = new System.Windows.Forms.TextBox();
            this.lblRazaoSocial = new System.Windows.Forms.Label();
            this.txtRazaoSocial = new System.Windows.Forms.TextBox();
            this.lblNomeComercial = new System.Windows.Forms.Label();
            this.txtNomeComercial = new System.Windows.Forms.TextBox();
            this.lblTipo = new System.Windows.Forms.Label();
            this.cboTipo = new System.Windows.Forms.ComboBox();
            this.lblSituacao = new System.Windows.Forms.Label();
            this.cboSituacao = new System.Windows.Forms.ComboBox();
            this.lblPais = new System.Windows.Forms.Label();
            this.txtPaisConstituicao = new System.Windows.Forms.TextBox();
            this.btnPaisConstituicao = new System.Windows.Forms.Button();
            this.lblTipoIdFiscal = new System.Windows.Forms.Label();
            this.cboTipoIdFiscal = new System.Windows.Forms.ComboBox();
            this.lblIdFiscal = new System.Windows.Forms.Label();
            this.txtIdentificacaoFiscal = new System.Windows.Forms.TextBox();
            this.lblIdFiscalOutro = new System.Windows.Forms.Label();
            this.txtIdFiscalOutro = new System.Windows.Forms.TextBox();
            this.chkProvisorio = new System.Windows.Forms.CheckBox();
            this.lblSite = new System.Windows.Forms.Label();
            this.txtSite = new System.Windows.Forms.TextBox();
            this.lblIdioma = new System.Windows.Forms.Label();
            this.cboIdioma = new System.Windows.Forms.ComboBox();
            this.lblObservacao = new System.Windows.Forms.Label();
            this.txtObservacao = new System.Windows.Forms.TextBox();
            this.grpComercial = new System.Windows.Forms.GroupBox();
            this.lblCategoria = new System.Windows.Forms.Label();
            this.txtCategoria = new System.Windows.Forms.TextBox();
            this.lblDescricaoFornecimento = new System.Windows.Forms.Label();
            this.txtDescricaoFornecimento = new System.Windows.Forms.TextBox();
            this.lblCondicaoPagamento = new System.Windows.Forms.Label();
            this.txtCondicaoPagamento = new System.Windows.Forms.TextBox();
            this.lblMoeda = new System.Windows.Forms.Label();
            this.txtMoeda = new System.Windows.Forms.TextBox();
            this.btnMoeda = new System.Windows.Forms.Button();
            this.lblTipoDocFiscal = new System.Windows.Forms.Label();
            this.cboTipoDocFiscal = new System.Windows.Forms.ComboBox();
            this.lblPrazoMedioDias = new System.Windows.Forms.Label();
            this.txtPrazoMedioDias = new System.Windows.Forms.TextBox();
            this.lblIncoterm = new System.Windows.Forms.Label();
            this.txtIncoterm = new System.Windows.Forms.TextBox();
            this.btnIncoterm = new System.Windows.Forms.Button();
            this.btnLimparIncoterm = new System.Windows.Forms.Button();
            this.lblObservacaoComercial = new System.Windows.Forms.Label();
            this.txtObservacaoComercial = new System.Windows.Forms.TextBox();
            this.btnEnderecos = new System.Windows.Forms.Button();
            this.btnContasBancarias = new System.Windows.Forms.Button();
            this.btnCertificacoes = new System.Windows.Forms.Button();
            this.pnl_toolStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).BeginInit();
            this.pnlEdicaoFornecedor.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.grpIdentificacao.SuspendLayout();
            this.grpComercial.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnl_toolStrip
            // 
            this.pnl_toolStrip.BackColor = System.Drawing.SystemColors.Window;
            this.pnl_toolStrip.Controls.Add(this.toolStrip1);
            this.pnl_toolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnl_toolStrip.Location = new System.Drawing.Point(0, 748);
            this.pnl_toolStrip.Name = "pnl_toolStrip";
            this.pnl_toolStrip.Size = new System.Drawing.Size(1256, 31);
            this.pnl_toolStrip.TabIndex = 0;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Fill;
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
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1256, 31);
            this.toolStrip1.TabIndex = 0;
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Size = new System.Drawing.Size(100, 28);
            this.toolStripProgressBar.Visible = false;
            // 
            // toolStripLabel
            // 
            this.toolStripLabel.Name = "toolStripLabel";
            this.toolStripLabel.Size = new System.Drawing.Size(0, 28);
            this.toolStripLabel.Visible = false;
            // 
            // tssTotalResultado
            // 
            this.tssTotalResultado.Name = "tssTotalResultado";
            this.tssTotalResultado.Size = new System.Drawing.Size(6, 31);
            // 
            // tslTotalResultado
            // 
            this.tslTotalResultado.Name = "tslTotalResultado";
            this.tslTotalResultado.Size = new System.Drawing.Size(45, 28);
            this.tslTotalResultado.Text = "Total: 0";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
            // 
            // tsbSair
            // 
            this.tsbSair.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSair.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSair.Image = global::LANLENOR.Properties.Resources.Sair_cancelar;
            this.tsbSair.Name = "tsbSair";
            this.tsbSair.Size = new System.Drawing.Size(23, 28);
            this.tsbSair.Click += new System.EventHandler(this.tsbSair_Click);
            // 
            // tsbSalvarEnviar
            // 
            this.tsbSalvarEnviar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSalvarEnviar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSalvarEnviar.Image = global::LANLENOR.Properties.Resources.salvar_enviar;
            this.tsbSalvarEnviar.Name = "tsbSalvarEnviar";
            this.tsbSalvarEnviar.Size = new System.Drawing.Size(23, 28);
            // 
            // tsbGuardar
            // 
            this.tsbGuardar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbGuardar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbGuardar.Image = global::LANLENOR.Properties.Resources.salvar;
            this.tsbGuardar.Name = "tsbGuardar";
            this.tsbGuardar.Size = new System.Drawing.Size(23, 28);
            // 
            // tsbAdicinar
            // 
            this.tsbAdicinar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAdicinar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAdicinar.Image = global::LANLENOR.Properties.Resources.agregar;
            this.tsbAdicinar.Name = "tsbAdicinar";
            this.tsbAdicinar.Size = new System.Drawing.Size(23, 28);
            this.tsbAdicinar.Click += new System.EventHandler(this.tsbAdicinar_Click);
            // 
            // tsbAlterar
            // 
            this.tsbAlterar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAlterar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAlterar.Image = global::LANLENOR.Properties.Resources.alterar;
            this.tsbAlterar.Name = "tsbAlterar";
            this.tsbAlterar.Size = new System.Drawing.Size(23, 28);
            this.tsbAlterar.Click += new System.EventHandler(this.tsbAlterar_Click);
            // 
            // tsbExcluir
            // 
            this.tsbExcluir.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluir.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluir.Image = global::LANLENOR.Properties.Resources.deletar;
            this.tsbExcluir.Name = "tsbExcluir";
            this.tsbExcluir.Size = new System.Drawing.Size(23, 28);
            this.tsbExcluir.Click += new System.EventHandler(this.tsbExcluir_Click);
            // 
            // tsbExcluirPerm
            // 
            this.tsbExcluirPerm.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluirPerm.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluirPerm.Image = global::LANLENOR.Properties.Resources.deletar_permanente;
            this.tsbExcluirPerm.Name = "tsbExcluirPerm";
            this.tsbExcluirPerm.Size = new System.Drawing.Size(23, 28);
            this.tsbExcluirPerm.Click += new System.EventHandler(this.tsbExcluirPerm_Click);
            // 
            // tsbRecuperarExcluido
            // 
            this.tsbRecuperarExcluido.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbRecuperarExcluido.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRecuperarExcluido.Image = global::LANLENOR.Properties.Resources.icons8_reestablecer_las_bases_de_datos_30;
            this.tsbRecuperarExcluido.Name = "tsbRecuperarExcluido";
            this.tsbRecuperarExcluido.Size = new System.Drawing.Size(23, 28);
            this.tsbRecuperarExcluido.Click += new System.EventHandler(this.tsbRecuperarExcluido_Click);
            // 
            // tsbAtualizar
            // 
            this.tsbAtualizar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAtualizar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAtualizar.Image = global::LANLENOR.Properties.Resources.atualizar;
            this.tsbAtualizar.Name = "tsbAtualizar";
            this.tsbAtualizar.Size = new System.Drawing.Size(23, 28);
            this.tsbAtualizar.Click += new System.EventHandler(this.tsbAtualizar_Click);
            // 
            // tsbClearUpload
            // 
            this.tsbClearUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbClearUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbClearUpload.Image = global::LANLENOR.Properties.Resources.clear_upload;
            this.tsbClearUpload.Name = "tsbClearUpload";
            this.tsbClearUpload.Size = new System.Drawing.Size(23, 28);
            this.tsbClearUpload.Click += new System.EventHandler(this.tsbClearUpload_Click);
            // 
            // tsbSendUpload
            // 
            this.tsbSendUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSendUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSendUpload.Image = global::LANLENOR.Properties.Resources.send_upload;
            this.tsbSendUpload.Name = "tsbSendUpload";
            this.tsbSendUpload.Size = new System.Drawing.Size(23, 28);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.Controls.Add(this.dgvDatos);
            this.panel1.Controls.Add(this.lblBuscarFornecedor);
            this.panel1.Controls.Add(this.txtBuscarFornecedor);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 427);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1256, 352);
            this.panel1.TabIndex = 1;
            // 
            // dgvDatos
            // 
            this.dgvDatos.AllowUserToAddRows = false;
            this.dgvDatos.AllowUserToDeleteRows = false;
            this.dgvDatos.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvDatos.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvDatos.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDatos.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Id,
            this.Codigo,
            this.RazaoSocial,
            this.NomeComercial,
            this.Pais,
            this.IdentificacaoFiscal,
            this.TipoFornecedor,
            this.Situacao,
            this.lp_fk_id_area_acesso,
            this.lp_fk_id_posto_acesso,
            this.lp_fk_id_grupo_acesso});
            this.dgvDatos.Location = new System.Drawing.Point(13, 45);
            this.dgvDatos.Name = "dgvDatos";
            this.dgvDatos.ReadOnly = true;
            this.dgvDatos.Size = new System.Drawing.Size(1229, 270);
            this.dgvDatos.TabIndex = 0;
            this.dgvDatos.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDatos_CellClick);
            // 
            // Id
            // 
            this.Id.HeaderText = "Id";
            this.Id.Name = "Id";
            this.Id.ReadOnly = true;
            this.Id.Width = 50;
            // 
            // Codigo
            // 
            this.Codigo.HeaderText = "Código";
            this.Codigo.Name = "Codigo";
            this.Codigo.ReadOnly = true;
            this.Codigo.Width = 80;
            // 
            // RazaoSocial
            // 
            this.RazaoSocial.HeaderText = "Razón social";
            this.RazaoSocial.Name = "RazaoSocial";
            this.RazaoSocial.ReadOnly = true;
            this.RazaoSocial.Width = 260;
            // 
            // NomeComercial
            // 
            this.NomeComercial.HeaderText = "Nombre comercial";
            this.NomeComercial.Name = "NomeComercial";
            this.NomeComercial.ReadOnly = true;
            this.NomeComercial.Width = 200;
            // 
            // Pais
            // 
            this.Pais.HeaderText = "País";
            this.Pais.Name = "Pais";
            this.Pais.ReadOnly = true;
            this.Pais.Width = 140;
            // 
            // IdentificacaoFiscal
            // 
            this.IdentificacaoFiscal.HeaderText = "Identificación fiscal";
            this.IdentificacaoFiscal.Name = "IdentificacaoFiscal";
            this.IdentificacaoFiscal.ReadOnly = true;
            this.IdentificacaoFiscal.Width = 140;
            // 
            // TipoFornecedor
            // 
            this.TipoFornecedor.HeaderText = "Tipo";
            this.TipoFornecedor.Name = "TipoFornecedor";
            this.TipoFornecedor.ReadOnly = true;
            // 
            // Situacao
            // 
            this.Situacao.HeaderText = "Situación";
            this.Situacao.Name = "Situacao";
            this.Situacao.ReadOnly = true;
            // 
            // lp_fk_id_area_acesso
            // 
            this.lp_fk_id_area_acesso.HeaderText = "lp_fk_id_area_acesso";
            this.lp_fk_id_area_acesso.Name = "lp_fk_id_area_acesso";
            this.lp_fk_id_area_acesso.ReadOnly = true;
            this.lp_fk_id_area_acesso.Visible = false;
            // 
            // lp_fk_id_posto_acesso
            // 
            this.lp_fk_id_posto_acesso.HeaderText = "lp_fk_id_posto_acesso";
            this.lp_fk_id_posto_acesso.Name = "lp_fk_id_posto_acesso";
            this.lp_fk_id_posto_acesso.ReadOnly = true;
            this.lp_fk_id_posto_acesso.Visible = false;
            // 
            // lp_fk_id_grupo_acesso
            // 
            this.lp_fk_id_grupo_acesso.HeaderText = "lp_fk_id_grupo_acesso";
            this.lp_fk_id_grupo_acesso.Name = "lp_fk_id_grupo_acesso";
            this.lp_fk_id_grupo_acesso.ReadOnly = true;
            this.lp_fk_id_grupo_acesso.Visible = false;
            // 
            // lblBuscarFornecedor
            // 
            this.lblBuscarFornecedor.Location = new System.Drawing.Point(14, 3);
            this.lblBuscarFornecedor.Name = "lblBuscarFornecedor";
            this.lblBuscarFornecedor.Size = new System.Drawing.Size(60, 13);
            this.lblBuscarFornecedor.TabIndex = 1;
            this.lblBuscarFornecedor.Text = "Buscar";
            // 
            // txtBuscarFornecedor
            // 
            this.txtBuscarFornecedor.Location = new System.Drawing.Point(14, 19);
            this.txtBuscarFornecedor.Name = "txtBuscarFornecedor";
            this.txtBuscarFornecedor.Size = new System.Drawing.Size(1228, 20);
            this.txtBuscarFornecedor.TabIndex = 2;
            this.txtBuscarFornecedor.TextChanged += new System.EventHandler(this.txtBuscarFornecedor_TextChanged);
            // 
            // pnlEdicaoFornecedor
            // 
            this.pnlEdicaoFornecedor.BackColor = System.Drawing.SystemColors.Window;
            this.pnlEdicaoFornecedor.Controls.Add(this.groupBox1);
            this.pnlEdicaoFornecedor.Controls.Add(this.grpIdentificacao);
            this.pnlEdicaoFornecedor.Controls.Add(this.grpComercial);
            this.pnlEdicaoFornecedor.Controls.Add(this.btnEnderecos);
            this.pnlEdicaoFornecedor.Controls.Add(this.btnContasBancarias);
            this.pnlEdicaoFornecedor.Controls.Add(this.btnCertificacoes);
            this.pnlEdicaoFornecedor.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlEdicaoFornecedor.Location = new System.Drawing.Point(0, 0);
            this.pnlEdicaoFornecedor.Name = "pnlEdicaoFornecedor";
            this.pnlEdicaoFornecedor.Size = new System.Drawing.Size(1256, 427);
            this.pnlEdicaoFornecedor.TabIndex = 2;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtEnderecoFiscal);
            this.groupBox1.Controls.Add(this.lblEnderecoFiscal);
            this.groupBox1.Location = new System.Drawing.Point(8, 356);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(700, 61);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Fiscal";
            // 
            // txtEnderecoFiscal
            // 
            this.txtEnderecoFiscal.Location = new System.Drawing.Point(8, 34);
            this.txtEnderecoFiscal.Name = "txtEnderecoFiscal";
            this.txtEnderecoFiscal.ReadOnly = true;
            this.txtEnderecoFiscal.Size = new System.Drawing.Size(685, 20);
            this.txtEnderecoFiscal.TabIndex = 3;
            this.txtEnderecoFiscal.TabStop = false;
            // 
            // lblEnderecoFiscal
            // 
            this.lblEnderecoFiscal.Location = new System.Drawing.Point(6, 16);
            this.lblEnderecoFiscal.Name = "lblEnderecoFiscal";
            this.lblEnderecoFiscal.Size = new System.Drawing.Size(100, 13);
            this.lblEnderecoFiscal.TabIndex = 2;
            this.lblEnderecoFiscal.Text = "Dirección fiscal";
            // 
            // grpIdentificacao
            // 
            this.grpIdentificacao.Controls.Add(this.lblId);
            this.grpIdentificacao.Controls.Add(this.txtIdFornecedor);
            this.grpIdentificacao.Controls.Add(this.lblCodigo);
            this.grpIdentificacao.Controls.Add(this.txtCodigo);
            this.grpIdentificacao.Controls.Add(this.lblOrigem);
            this.grpIdentificacao.Controls.Add(this.txtOrigem);
            this.grpIdentificacao.Controls.Add(this.lblRazaoSocial);
            this.grpIdentificacao.Controls.Add(this.txtRazaoSocial);
            this.grpIdentificacao.Controls.Add(this.lblNomeComercial);
            this.grpIdentificacao.Controls.Add(this.txtNomeComercial);
            this.grpIdentificacao.Controls.Add(this.lblTipo);
            this.grpIdentificacao.Controls.Add(this.cboTipo);
            this.grpIdentificacao.Controls.Add(this.lblSituacao);
            this.grpIdentificacao.Controls.Add(this.cboSituacao);
            this.grpIdentificacao.Controls.Add(this.lblPais);
            this.grpIdentificacao.Controls.Add(this.txtPaisConstituicao);
            this.grpIdentificacao.Controls.Add(this.btnPaisConstituicao);
            this.grpIdentificacao.Controls.Add(this.lblTipoIdFiscal);
            this.grpIdentificacao.Controls.Add(this.cboTipoIdFiscal);
            this.grpIdentificacao.Controls.Add(this.lblIdFiscal);
            this.grpIdentificacao.Controls.Add(this.txtIdentificacaoFiscal);
            this.grpIdentificacao.Controls.Add(this.lblIdFiscalOutro);
            this.grpIdentificacao.Controls.Add(this.txtIdFiscalOutro);
            this.grpIdentificacao.Controls.Add(this.chkProvisorio);
            this.grpIdentificacao.Controls.Add(this.lblSite);
            this.grpIdentificacao.Controls.Add(this.txtSite);
            this.grpIdentificacao.Controls.Add(this.lblIdioma);
            this.grpIdentificacao.Controls.Add(this.cboIdioma);
            this.grpIdentificacao.Controls.Add(this.lblObservacao);
            this.grpIdentificacao.Controls.Add(this.txtObservacao);
            this.grpIdentificacao.Location = new System.Drawing.Point(8, 4);
            this.grpIdentificacao.Name = "grpIdentificacao";
            this.grpIdentificacao.Size = new System.Drawing.Size(700, 346);
            this.grpIdentificacao.TabIndex = 0;
            this.grpIdentificacao.TabStop = false;
            this.grpIdentificacao.Text = "Identificación";
            // 
            // lblId
            // 
            this.lblId.Location = new System.Drawing.Point(5, 20);
            this.lblId.Name = "lblId";
            this.lblId.Size = new System.Drawing.Size(70, 13);
            this.lblId.TabIndex = 0;
            this.lblId.Text = "Id";
            // 
            // txtIdFornecedor
            // 
            this.txtIdFornecedor.Location = new System.Drawing.Point(5, 34);
            this.txtIdFornecedor.Name = "txtIdFornecedor";
            this.txtIdFornecedor.ReadOnly = true;
            this.txtIdFornecedor.Size = new System.Drawing.Size(80, 20);
            this.txtIdFornecedor.TabIndex = 1;
            this.txtIdFornecedor.TabStop = false;
            // 
            // lblCodigo
            // 
            this.lblCodigo.Location = new System.Drawing.Point(89, 17);
            this.lblCodigo.Name = "lblCodigo";
            this.lblCodigo.Size = new System.Drawing.Size(60, 13);
            this.lblCodigo.TabIndex = 2;
            this.lblCodigo.Text = "Código";
            // 
            // txtCodigo
            // 
            this.txtCodigo.Location = new System.Drawing.Point(92, 34);
            this.txtCodigo.Name = "txtCodigo";
            this.txtCodigo.ReadOnly = true;
            this.txtCodigo.Size = new System.Drawing.Size(80, 20);
            this.txtCodigo.TabIndex = 3;
            this.txtCodigo.TabStop = false;
            // 
            // lblOrigem
            // 
            this.lblOrigem.Location = new System.Drawing.Point(178, 20);
            this.lblOrigem.Name = "lblOrigem";
            this.lblOrigem.Size = new System.Drawing.Size(60, 13);
            this.lblOrigem.TabIndex = 4;
            this.lblOrigem.Text = "Origen";
            // 
            // txtOrigem
            // 
            this.txtOrigem.Location = new System.Drawing.Point(178, 34);
            this.txtOrigem.Name = "txtOrigem";
            this.txtOrigem.ReadOnly = true;
            this.txtOrigem.Size = new System.Drawing.Size(110, 20);
            this.txtOrigem.TabIndex = 5;
            this.txtOrigem.TabStop = false;
            // 
            // lblRazaoSocial
            // 
            this.lblRazaoSocial.Location = new System.Drawing.Point(297, 18);
            this.lblRazaoSocial.Name = "lblRazaoSocial";
            this.lblRazaoSocial.Size = new System.Drawing.Size(100, 13);
            this.lblRazaoSocial.TabIndex = 6;
            this.lblRazaoSocial.Text = "Razón social";
            // 
            // txtRazaoSocial
            // 
            this.txtRazaoSocial.Location = new System.Drawing.Point(300, 34);
            this.txtRazaoSocial.Name = "txtRazaoSocial";
            this.txtRazaoSocial.Size = new System.Drawing.Size(393, 20);
            this.txtRazaoSocial.TabIndex = 7;
            // 
            // lblNomeComercial
            // 
            this.lblNomeComercial.Location = new System.Drawing.Point(3, 57);
            this.lblNomeComercial.Name = "lblNomeComercial";
            this.lblNomeComercial.Size = new System.Drawing.Size(100, 13);
            this.lblNomeComercial.TabIndex = 8;
            this.lblNomeComercial.Text = "Nombre comercial";
            // 
            // txtNomeComercial
            // 
            this.txtNomeComercial.Location = new System.Drawing.Point(5, 73);
            this.txtNomeComercial.Name = "txtNomeComercial";
            this.txtNomeComercial.Size = new System.Drawing.Size(688, 20);
            this.txtNomeComercial.TabIndex = 9;
            // 
            // lblTipo
            // 
            this.lblTipo.Location = new System.Drawing.Point(3, 96);
            this.lblTipo.Name = "lblTipo";
            this.lblTipo.Size = new System.Drawing.Size(100, 13);
            this.lblTipo.TabIndex = 10;
            this.lblTipo.Text = "Tipo de proveedor";
            // 
            // cboTipo
            // 
            this.cboTipo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTipo.FormattingEnabled = true;
            this.cboTipo.Location = new System.Drawing.Point(5, 112);
            this.cboTipo.Name = "cboTipo";
            this.cboTipo.Size = new System.Drawing.Size(373, 21);
            this.cboTipo.TabIndex = 11;
            // 
            // lblSituacao
            // 
            this.lblSituacao.Location = new System.Drawing.Point(382, 96);
            this.lblSituacao.Name = "lblSituacao";
            this.lblSituacao.Size = new System.Drawing.Size(70, 13);
            this.lblSituacao.TabIndex = 12;
            this.lblSituacao.Text = "Situación";
            // 
            // cboSituacao
            // 
            this.cboSituacao.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSituacao.FormattingEnabled = true;
            this.cboSituacao.Location = new System.Drawing.Point(385, 112);
            this.cboSituacao.Name = "cboSituacao";
            this.cboSituacao.Size = new System.Drawing.Size(308, 21);
            this.cboSituacao.TabIndex = 13;
            // 
            // lblPais
            // 
            this.lblPais.Location = new System.Drawing.Point(5, 136);
            this.lblPais.Name = "lblPais";
            this.lblPais.Size = new System.Drawing.Size(135, 14);
            this.lblPais.TabIndex = 14;
            this.lblPais.Text = "País de constitución";
            // 
            // txtPaisConstituicao
            // 
            this.txtPaisConstituicao.Location = new System.Drawing.Point(5, 153);
            this.txtPaisConstituicao.Name = "txtPaisConstituicao";
            this.txtPaisConstituicao.ReadOnly = true;
            this.txtPaisConstituicao.Size = new System.Drawing.Size(656, 20);
            this.txtPaisConstituicao.TabIndex = 15;
            this.txtPaisConstituicao.TabStop = false;
            // 
            // btnPaisConstituicao
            // 
            this.btnPaisConstituicao.Location = new System.Drawing.Point(667, 151);
            this.btnPaisConstituicao.Name = "btnPaisConstituicao";
            this.btnPaisConstituicao.Size = new System.Drawing.Size(26, 22);
            this.btnPaisConstituicao.TabIndex = 16;
            this.btnPaisConstituicao.Text = "...";
            this.btnPaisConstituicao.UseVisualStyleBackColor = true;
            this.btnPaisConstituicao.Click += new System.EventHandler(this.btnPaisConstituicao_Click);
            // 
            // lblTipoIdFiscal
            // 
            this.lblTipoIdFiscal.Location = new System.Drawing.Point(3, 179);
            this.lblTipoIdFiscal.Name = "lblTipoIdFiscal";
            this.lblTipoIdFiscal.Size = new System.Drawing.Size(100, 13);
            this.lblTipoIdFiscal.TabIndex = 17;
            this.lblTipoIdFiscal.Text = "Tipo de documento";
            // 
            // cboTipoIdFiscal
            // 
            this.cboTipoIdFiscal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTipoIdFiscal.FormattingEnabled = true;
            this.cboTipoIdFiscal.Location = new System.Drawing.Point(5, 195);
            this.cboTipoIdFiscal.Name = "cboTipoIdFiscal";
            this.cboTipoIdFiscal.Size = new System.Drawing.Size(259, 21);
            this.cboTipoIdFiscal.TabIndex = 18;
            // 
            // lblIdFiscal
            // 
            this.lblIdFiscal.Location = new System.Drawing.Point(267, 179);
            this.lblIdFiscal.Name = "lblIdFiscal";
            this.lblIdFiscal.Size = new System.Drawing.Size(70, 13);
            this.lblIdFiscal.TabIndex = 19;
            this.lblIdFiscal.Text = "Número";
            // 
            // txtIdentificacaoFiscal
            // 
            this.txtIdentificacaoFiscal.Location = new System.Drawing.Point(270, 195);
            this.txtIdentificacaoFiscal.Name = "txtIdentificacaoFiscal";
            this.txtIdentificacaoFiscal.Size = new System.Drawing.Size(423, 20);
            this.txtIdentificacaoFiscal.TabIndex = 20;
            // 
            // lblIdFiscalOutro
            // 
            this.lblIdFiscalOutro.Location = new System.Drawing.Point(3, 219);
            this.lblIdFiscalOutro.Name = "lblIdFiscalOutro";
            this.lblIdFiscalOutro.Size = new System.Drawing.Size(100, 13);
            this.lblIdFiscalOutro.TabIndex = 21;
            this.lblIdFiscalOutro.Text = "Otro documento";
            // 
            // txtIdFiscalOutro
            // 
            this.txtIdFiscalOutro.Location = new System.Drawing.Point(5, 235);
            this.txtIdFiscalOutro.Name = "txtIdFiscalOutro";
            this.txtIdFiscalOutro.Size = new System.Drawing.Size(460, 20);
            this.txtIdFiscalOutro.TabIndex = 22;
            // 
            // chkProvisorio
            // 
            this.chkProvisorio.Location = new System.Drawing.Point(471, 237);
            this.chkProvisorio.Name = "chkProvisorio";
            this.chkProvisorio.Size = new System.Drawing.Size(156, 18);
            this.chkProvisorio.TabIndex = 23;
            this.chkProvisorio.Text = "Registro provisional";
            // 
            // lblSite
            // 
            this.lblSite.Location = new System.Drawing.Point(3, 258);
            this.lblSite.Name = "lblSite";
            this.lblSite.Size = new System.Drawing.Size(100, 13);
            this.lblSite.TabIndex = 24;
            this.lblSite.Text = "Sitio web";
            // 
            // txtSite
            // 
            this.txtSite.Location = new System.Drawing.Point(5, 274);
            this.txtSite.Name = "txtSite";
            this.txtSite.Size = new System.Drawing.Size(459, 20);
            this.txtSite.TabIndex = 25;
            // 
            // lblIdioma
            // 
            this.lblIdioma.Location = new System.Drawing.Point(468, 257);
            this.lblIdioma.Name = "lblIdioma";
            this.lblIdioma.Size = new System.Drawing.Size(50, 13);
            this.lblIdioma.TabIndex = 26;
            this.lblIdioma.Text = "Idioma";
            // 
            // cboIdioma
            // 
            this.cboIdioma.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboIdioma.FormattingEnabled = true;
            this.cboIdioma.Location = new System.Drawing.Point(471, 273);
            this.cboIdioma.Name = "cboIdioma";
            this.cboIdioma.Size = new System.Drawing.Size(222, 21);
            this.cboIdioma.TabIndex = 27;
            // 
            // lblObservacao
            // 
            this.lblObservacao.Location = new System.Drawing.Point(5, 297);
            this.lblObservacao.Name = "lblObservacao";
            this.lblObservacao.Size = new System.Drawing.Size(100, 13);
            this.lblObservacao.TabIndex = 28;
            this.lblObservacao.Text = "Observaciones";
            // 
            // txtObservacao
            // 
            this.txtObservacao.Location = new System.Drawing.Point(5, 313);
            this.txtObservacao.Name = "txtObservacao";
            this.txtObservacao.Size = new System.Drawing.Size(688, 20);
            this.txtObservacao.TabIndex = 29;
            // 
            // grpComercial
            // 
            this.grpComercial.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpComercial.Controls.Add(this.lblCategoria);
            this.grpComercial.Controls.Add(this.txtCategoria);
            this.grpComercial.Controls.Add(this.lblDescricaoFornecimento);
            this.grpComercial.Controls.Add(this.txtDescricaoFornecimento);
            this.grpComercial.Controls.Add(this.lblCondicaoPagamento);
            this.grpComercial.Controls.Add(this.txtCondicaoPagamento);
            this.grpComercial.Controls.Add(this.lblMoeda);
            this.grpComercial.Controls.Add(this.txtMoeda);
            this.grpComercial.Controls.Add(this.btnMoeda);
            this.grpComercial.Controls.Add(this.lblTipoDocFiscal);
            this.grpComercial.Controls.Add(this.cboTipoDocFiscal);
            this.grpComercial.Controls.Add(this.lblPrazoMedioDias);
            this.grpComercial.Controls.Add(this.txtPrazoMedioDias);
            this.grpComercial.Controls.Add(this.lblIncoterm);
            this.grpComercial.Controls.Add(this.txtIncoterm);
            this.grpComercial.Controls.Add(this.btnIncoterm);
            this.grpComercial.Controls.Add(this.btnLimparIncoterm);
            this.grpComercial.Controls.Add(this.lblObservacaoComercial);
            this.grpComercial.Controls.Add(this.txtObservacaoComercial);
            this.grpComercial.Location = new System.Drawing.Point(714, 4);
            this.grpComercial.Name = "grpComercial";
            this.grpComercial.Size = new System.Drawing.Size(534, 346);
            this.grpComercial.TabIndex = 1;
            this.grpComercial.TabStop = false;
            this.grpComercial.Text = "Información comercial";
            // 
            // lblCategoria
            // 
            this.lblCategoria.Location = new System.Drawing.Point(3, 18);
            this.lblCategoria.Name = "lblCategoria";
            this.lblCategoria.Size = new System.Drawing.Size(100, 13);
            this.lblCategoria.TabIndex = 0;
            this.lblCategoria.Text = "Categoría";
            // 
            // txtCategoria
            // 
            this.txtCategoria.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCategoria.Location = new System.Drawing.Point(6, 34);
            this.txtCategoria.Name = "txtCategoria";
            this.txtCategoria.Size = new System.Drawing.Size(522, 20);
            this.txtCategoria.TabIndex = 1;
            // 
            // lblDescricaoFornecimento
            // 
            this.lblDescricaoFornecimento.Location = new System.Drawing.Point(3, 57);
            this.lblDescricaoFornecimento.Name = "lblDescricaoFornecimento";
            this.lblDescricaoFornecimento.Size = new System.Drawing.Size(100, 13);
            this.lblDescricaoFornecimento.TabIndex = 2;
            this.lblDescricaoFornecimento.Text = "Descripción";
            // 
            // txtDescricaoFornecimento
            // 
            this.txtDescricaoFornecimento.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDescricaoFornecimento.Location = new System.Drawing.Point(6, 73);
            this.txtDescricaoFornecimento.Name = "txtDescricaoFornecimento";
            this.txtDescricaoFornecimento.Size = new System.Drawing.Size(522, 20);
            this.txtDescricaoFornecimento.TabIndex = 3;
            // 
            // lblCondicaoPagamento
            // 
            this.lblCondicaoPagamento.Location = new System.Drawing.Point(3, 96);
            this.lblCondicaoPagamento.Name = "lblCondicaoPagamento";
            this.lblCondicaoPagamento.Size = new System.Drawing.Size(100, 13);
            this.lblCondicaoPagamento.TabIndex = 4;
            this.lblCondicaoPagamento.Text = "Condición de pago";
            // 
            // txtCondicaoPagamento
            // 
            this.txtCondicaoPagamento.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCondicaoPagamento.Location = new System.Drawing.Point(6, 112);
            this.txtCondicaoPagamento.Name = "txtCondicaoPagamento";
            this.txtCondicaoPagamento.Size = new System.Drawing.Size(522, 20);
            this.txtCondicaoPagamento.TabIndex = 5;
            // 
            // lblMoeda
            // 
            this.lblMoeda.Location = new System.Drawing.Point(3, 137);
            this.lblMoeda.Name = "lblMoeda";
            this.lblMoeda.Size = new System.Drawing.Size(100, 13);
            this.lblMoeda.TabIndex = 6;
            this.lblMoeda.Text = "Moneda";
            // 
            // txtMoeda
            // 
            this.txtMoeda.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMoeda.Location = new System.Drawing.Point(6, 153);
            this.txtMoeda.Name = "txtMoeda";
            this.txtMoeda.ReadOnly = true;
            this.txtMoeda.Size = new System.Drawing.Size(490, 20);
            this.txtMoeda.TabIndex = 7;
            this.txtMoeda.TabStop = false;
            // 
            // btnMoeda
            // 
            this.btnMoeda.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMoeda.Location = new System.Drawing.Point(502, 153);
            this.btnMoeda.Name = "btnMoeda";
            this.btnMoeda.Size = new System.Drawing.Size(26, 22);
            this.btnMoeda.TabIndex = 8;
            this.btnMoeda.Text = "...";
            this.btnMoeda.UseVisualStyleBackColor = true;
            this.btnMoeda.Click += new System.EventHandler(this.btnMoeda_Click);
            // 
            // lblTipoDocFiscal
            // 
            this.lblTipoDocFiscal.Location = new System.Drawing.Point(3, 179);
            this.lblTipoDocFiscal.Name = "lblTipoDocFiscal";
            this.lblTipoDocFiscal.Size = new System.Drawing.Size(100, 13);
            this.lblTipoDocFiscal.TabIndex = 9;
            this.lblTipoDocFiscal.Text = "Documento emitido";
            // 
            // cboTipoDocFiscal
            // 
            this.cboTipoDocFiscal.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboTipoDocFiscal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTipoDocFiscal.FormattingEnabled = true;
            this.cboTipoDocFiscal.Location = new System.Drawing.Point(6, 195);
            this.cboTipoDocFiscal.Name = "cboTipoDocFiscal";
            this.cboTipoDocFiscal.Size = new System.Drawing.Size(522, 21);
            this.cboTipoDocFiscal.TabIndex = 10;
            // 
            // lblPrazoMedioDias
            // 
            this.lblPrazoMedioDias.Location = new System.Drawing.Point(3, 219);
            this.lblPrazoMedioDias.Name = "lblPrazoMedioDias";
            this.lblPrazoMedioDias.Size = new System.Drawing.Size(100, 13);
            this.lblPrazoMedioDias.TabIndex = 11;
            this.lblPrazoMedioDias.Text = "Plazo medio (días)";
            // 
            // txtPrazoMedioDias
            // 
            this.txtPrazoMedioDias.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPrazoMedioDias.Location = new System.Drawing.Point(6, 235);
            this.txtPrazoMedioDias.Name = "txtPrazoMedioDias";
            this.txtPrazoMedioDias.Size = new System.Drawing.Size(522, 20);
            this.txtPrazoMedioDias.TabIndex = 12;
            // 
            // lblIncoterm
            // 
            this.lblIncoterm.Location = new System.Drawing.Point(3, 259);
            this.lblIncoterm.Name = "lblIncoterm";
            this.lblIncoterm.Size = new System.Drawing.Size(100, 13);
            this.lblIncoterm.TabIndex = 13;
            this.lblIncoterm.Text = "Incoterm";
            // 
            // txtIncoterm
            // 
            this.txtIncoterm.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtIncoterm.Location = new System.Drawing.Point(6, 275);
            this.txtIncoterm.Name = "txtIncoterm";
            this.txtIncoterm.ReadOnly = true;
            this.txtIncoterm.Size = new System.Drawing.Size(460, 20);
            this.txtIncoterm.TabIndex = 14;
            this.txtIncoterm.TabStop = false;
            // 
            // btnIncoterm
            // 
            this.btnIncoterm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnIncoterm.Location = new System.Drawing.Point(472, 274);
            this.btnIncoterm.Name = "btnIncoterm";
            this.btnIncoterm.Size = new System.Drawing.Size(26, 22);
            this.btnIncoterm.TabIndex = 15;
            this.btnIncoterm.Text = "...";
            this.btnIncoterm.UseVisualStyleBackColor = true;
            this.btnIncoterm.Click += new System.EventHandler(this.btnIncoterm_Click);
            // 
            // btnLimparIncoterm
            // 
            this.btnLimparIncoterm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnLimparIncoterm.Location = new System.Drawing.Point(502, 274);
            this.btnLimparIncoterm.Name = "btnLimparIncoterm";
            this.btnLimparIncoterm.Size = new System.Drawing.Size(26, 22);
            this.btnLimparIncoterm.TabIndex = 16;
            this.btnLimparIncoterm.Text = "X";
            this.btnLimparIncoterm.UseVisualStyleBackColor = true;
            this.btnLimparIncoterm.Click += new System.EventHandler(this.btnLimparIncoterm_Click);
            // 
            // lblObservacaoComercial
            // 
            this.lblObservacaoComercial.Location = new System.Drawing.Point(6, 298);
            this.lblObservacaoComercial.Name = "lblObservacaoComercial";
            this.lblObservacaoComercial.Size = new System.Drawing.Size(100, 13);
            this.lblObservacaoComercial.TabIndex = 17;
            this.lblObservacaoComercial.Text = "Obs. comerciales";
            // 
            // txtObservacaoComercial
            // 
            this.txtObservacaoComercial.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtObservacaoComercial.Location = new System.Drawing.Point(6, 314);
            this.txtObservacaoComercial.Name = "txtObservacaoComercial";
            this.txtObservacaoComercial.Size = new System.Drawing.Size(522, 20);
            this.txtObservacaoComercial.TabIndex = 18;
            // 
            // btnEnderecos
            // 
            this.btnEnderecos.Location = new System.Drawing.Point(714, 394);
            this.btnEnderecos.Name = "btnEnderecos";
            this.btnEnderecos.Size = new System.Drawing.Size(134, 23);
            this.btnEnderecos.TabIndex = 4;
            this.btnEnderecos.Text = "Direcciones";
            this.btnEnderecos.UseVisualStyleBackColor = true;
            this.btnEnderecos.Click += new System.EventHandler(this.btnEnderecos_Click);
            // 
            // btnContasBancarias
            // 
            this.btnContasBancarias.Location = new System.Drawing.Point(872, 394);
            this.btnContasBancarias.Name = "btnContasBancarias";
            this.btnContasBancarias.Size = new System.Drawing.Size(134, 23);
            this.btnContasBancarias.TabIndex = 5;
            this.btnContasBancarias.Text = "Cuentas bancarias";
            this.btnContasBancarias.UseVisualStyleBackColor = true;
            this.btnContasBancarias.Click += new System.EventHandler(this.btnContasBancarias_Click);
            // 
            // btnCertificacoes
            // 
            this.btnCertificacoes.Location = new System.Drawing.Point(1030, 394);
            this.btnCertificacoes.Name = "btnCertificacoes";
            this.btnCertificacoes.Size = new System.Drawing.Size(134, 23);
            this.btnCertificacoes.TabIndex = 6;
            this.btnCertificacoes.Text = "Certificaciones";
            this.btnCertificacoes.UseVisualStyleBackColor = true;
            this.btnCertificacoes.Click += new System.EventHandler(this.btnCertificacoes_Click);
            // 
            // frmFornecedor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1256, 779);
            this.Controls.Add(this.pnl_toolStrip);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnlEdicaoFornecedor);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmFornecedor";
            this.Opacity = 0.95D;
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Proveedores";
            this.Load += new System.EventHandler(this.frmFornecedor_Load);
            this.pnl_toolStrip.ResumeLayout(false);
            this.pnl_toolStrip.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).EndInit();
            this.pnlEdicaoFornecedor.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.grpIdentificacao.ResumeLayout(false);
            this.grpIdentificacao.PerformLayout();
            this.grpComercial.ResumeLayout(false);
            this.grpComercial.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
