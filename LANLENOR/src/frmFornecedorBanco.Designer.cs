namespace LANLENOR
{
    partial class frmFornecedorBanco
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
            this.Banco = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Titular = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NumeroConta = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Moeda = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TipoConta = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Principal = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Verificacao = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_area_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_posto_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_grupo_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lblBuscarFornecedorBanco = new System.Windows.Forms.Label();
            this.txtBuscarFornecedorBanco = new System.Windows.Forms.TextBox();
            this.pnlEdicaoFornecedorBanco = new System.Windows.Forms.Panel();
            this.lblBancoNome = new System.Windows.Forms.Label();
            this.txtBancoNome = new System.Windows.Forms.TextBox();
            this.lblTitular = new System.Windows.Forms.Label();
            this.txtTitular = new System.Windows.Forms.TextBox();
            this.lblId = new System.Windows.Forms.Label();
            this.txtIdFornecedorBanco = new System.Windows.Forms.TextBox();
            this.lblPaisBanco = new System.Windows.Forms.Label();
            this.txtPaisBanco = new System.Windows.Forms.TextBox();
            this.btnPaisBanco = new System.Windows.Forms.Button();
            this.lblAgencia = new System.Windows.Forms.Label();
            this.txtAgencia = new System.Windows.Forms.TextBox();
            this.lblTipoConta = new System.Windows.Forms.Label();
            this.cboTipoConta = new System.Windows.Forms.ComboBox();
            this.lblNumeroConta = new System.Windows.Forms.Label();
            this.txtNumeroConta = new System.Windows.Forms.TextBox();
            this.lblMoeda = new System.Windows.Forms.Label();
            this.txtMoeda = new System.Windows.Forms.TextBox();
            this.btnMoeda = new System.Windows.Forms.Button();
            this.chkPrincipal = new System.Windows.Forms.CheckBox();
            this.lblCodigoBanco = new System.Windows.Forms.Label();
            this.txtCodigoBanco = new System.Windows.Forms.TextBox();
            this.lblCodigoInterbancario = new System.Windows.Forms.Label();
            this.txtCodigoInterbancario = new System.Windows.Forms.TextBox();
            this.lblSwiftBic = new System.Windows.Forms.Label();
            this.txtSwiftBic = new System.Windows.Forms.TextBox();
            this.lblIban = new System.Windows.Forms.Label();
            this.txtIban = new System.Windows.Forms.TextBox();
            this.lblAbaRouting = new System.Windows.Forms.Label();
            this.txtAbaRouting = new System.Windows.Forms.TextBox();
            this.lblContaDetracao = new System.Windows.Forms.Label();
            this.txtContaDetracao = new System.Windows.Forms.TextBox();
            this.lblBancoIntermediario = new System.Windows.Forms.Label();
            this.txtBancoIntermediario = new System.Windows.Forms.TextBox();
            this.lblVerificacao = new System.Windows.Forms.Label();
            this.cboVerificacao = new System.Windows.Forms.ComboBox();
            this.lblVerificadoEm = new System.Windows.Forms.Label();
            this.txtVerificadoEm = new System.Windows.Forms.TextBox();
            this.lblVerificacaoOrigem = new System.Windows.Forms.Label();
            this.txtVerificacaoOrigem = new System.Windows.Forms.TextBox();
            this.lblObservacao = new System.Windows.Forms.Label();
            this.txtObservacao = new System.Windows.Forms.TextBox();
            this.lblAvisoMascara = new System.Windows.Forms.Label();
            this.pnl_toolStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).BeginInit();
            this.pnlEdicaoFornecedorBanco.SuspendLayout();
            this.SuspendLayout();
            //
            // pnl_toolStrip
            //
            this.pnl_toolStrip.BackColor = System.Drawing.SystemColors.Window;
            this.pnl_toolStrip.Controls.Add(this.toolStrip1);
            this.pnl_toolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnl_toolStrip.Location = new System.Drawing.Point(0, 729);
            this.pnl_toolStrip.Name = "pnl_toolStrip";
            this.pnl_toolStrip.Size = new System.Drawing.Size(1000, 31);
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
            this.toolStrip1.Size = new System.Drawing.Size(1000, 31);
            this.toolStrip1.TabIndex = 0;
            //
            // toolStripProgressBar
            //
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Size = new System.Drawing.Size(100, 28);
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
            this.tsbSalvarEnviar.Visible = false;
            //
            // tsbGuardar
            //
            this.tsbGuardar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbGuardar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbGuardar.Image = global::LANLENOR.Properties.Resources.salvar;
            this.tsbGuardar.Name = "tsbGuardar";
            this.tsbGuardar.Size = new System.Drawing.Size(23, 28);
            this.tsbGuardar.Visible = false;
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
            this.panel1.Controls.Add(this.lblBuscarFornecedorBanco);
            this.panel1.Controls.Add(this.txtBuscarFornecedorBanco);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 352);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1000, 408);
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
            this.Banco,
            this.Titular,
            this.NumeroConta,
            this.Moeda,
            this.TipoConta,
            this.Principal,
            this.Verificacao,
            this.lp_fk_id_area_acesso,
            this.lp_fk_id_posto_acesso,
            this.lp_fk_id_grupo_acesso});
            this.dgvDatos.Location = new System.Drawing.Point(12, 38);
            this.dgvDatos.Name = "dgvDatos";
            this.dgvDatos.ReadOnly = true;
            this.dgvDatos.Size = new System.Drawing.Size(976, 333);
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
            // Banco
            //
            this.Banco.HeaderText = "Banco";
            this.Banco.Name = "Banco";
            this.Banco.ReadOnly = true;
            this.Banco.Width = 200;
            //
            // Titular
            //
            this.Titular.HeaderText = "Titular";
            this.Titular.Name = "Titular";
            this.Titular.ReadOnly = true;
            this.Titular.Width = 200;
            //
            // NumeroConta
            //
            this.NumeroConta.HeaderText = "Número de cuenta";
            this.NumeroConta.Name = "NumeroConta";
            this.NumeroConta.ReadOnly = true;
            this.NumeroConta.Width = 130;
            //
            // Moeda
            //
            this.Moeda.HeaderText = "Moneda";
            this.Moeda.Name = "Moeda";
            this.Moeda.ReadOnly = true;
            this.Moeda.Width = 70;
            //
            // TipoConta
            //
            this.TipoConta.HeaderText = "Tipo";
            this.TipoConta.Name = "TipoConta";
            this.TipoConta.ReadOnly = true;
            this.TipoConta.Width = 110;
            //
            // Principal
            //
            this.Principal.HeaderText = "Principal";
            this.Principal.Name = "Principal";
            this.Principal.ReadOnly = true;
            this.Principal.Width = 70;
            //
            // Verificacao
            //
            this.Verificacao.HeaderText = "Verificación";
            this.Verificacao.Name = "Verificacao";
            this.Verificacao.ReadOnly = true;
            this.Verificacao.Width = 110;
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
            // lblBuscarFornecedorBanco
            //
            this.lblBuscarFornecedorBanco.Location = new System.Drawing.Point(12, 12);
            this.lblBuscarFornecedorBanco.Name = "lblBuscarFornecedorBanco";
            this.lblBuscarFornecedorBanco.Size = new System.Drawing.Size(60, 13);
            this.lblBuscarFornecedorBanco.TabIndex = 1;
            this.lblBuscarFornecedorBanco.Text = "Buscar";
            //
            // txtBuscarFornecedorBanco
            //
            this.txtBuscarFornecedorBanco.Location = new System.Drawing.Point(78, 9);
            this.txtBuscarFornecedorBanco.Name = "txtBuscarFornecedorBanco";
            this.txtBuscarFornecedorBanco.Size = new System.Drawing.Size(400, 20);
            this.txtBuscarFornecedorBanco.TabIndex = 2;
            this.txtBuscarFornecedorBanco.TextChanged += new System.EventHandler(this.txtBuscarFornecedorBanco_TextChanged);
            //
            // pnlEdicaoFornecedorBanco
            //
            this.pnlEdicaoFornecedorBanco.BackColor = System.Drawing.SystemColors.Window;
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.lblBancoNome);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.txtBancoNome);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.lblTitular);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.txtTitular);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.lblId);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.txtIdFornecedorBanco);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.lblPaisBanco);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.txtPaisBanco);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.btnPaisBanco);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.lblAgencia);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.txtAgencia);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.lblTipoConta);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.cboTipoConta);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.lblNumeroConta);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.txtNumeroConta);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.lblMoeda);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.txtMoeda);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.btnMoeda);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.chkPrincipal);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.lblCodigoBanco);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.txtCodigoBanco);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.lblCodigoInterbancario);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.txtCodigoInterbancario);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.lblSwiftBic);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.txtSwiftBic);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.lblIban);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.txtIban);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.lblAbaRouting);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.txtAbaRouting);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.lblContaDetracao);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.txtContaDetracao);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.lblBancoIntermediario);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.txtBancoIntermediario);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.lblVerificacao);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.cboVerificacao);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.lblVerificadoEm);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.txtVerificadoEm);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.lblVerificacaoOrigem);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.txtVerificacaoOrigem);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.lblObservacao);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.txtObservacao);
            this.pnlEdicaoFornecedorBanco.Controls.Add(this.lblAvisoMascara);
            this.pnlEdicaoFornecedorBanco.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlEdicaoFornecedorBanco.Location = new System.Drawing.Point(0, 0);
            this.pnlEdicaoFornecedorBanco.Name = "pnlEdicaoFornecedorBanco";
            this.pnlEdicaoFornecedorBanco.Size = new System.Drawing.Size(1000, 352);
            this.pnlEdicaoFornecedorBanco.TabIndex = 2;
            //
            // lblBancoNome
            //
            this.lblBancoNome.Location = new System.Drawing.Point(132, 10);
            this.lblBancoNome.Name = "lblBancoNome";
            this.lblBancoNome.Size = new System.Drawing.Size(200, 13);
            this.lblBancoNome.TabIndex = 0;
            this.lblBancoNome.Text = "Banco";
            //
            // txtBancoNome
            //
            this.txtBancoNome.Location = new System.Drawing.Point(132, 27);
            this.txtBancoNome.Name = "txtBancoNome";
            this.txtBancoNome.Size = new System.Drawing.Size(380, 20);
            this.txtBancoNome.TabIndex = 1;
            //
            // lblTitular
            //
            this.lblTitular.Location = new System.Drawing.Point(518, 9);
            this.lblTitular.Name = "lblTitular";
            this.lblTitular.Size = new System.Drawing.Size(200, 13);
            this.lblTitular.TabIndex = 2;
            this.lblTitular.Text = "Titular de la cuenta";
            //
            // txtTitular
            //
            this.txtTitular.Location = new System.Drawing.Point(518, 26);
            this.txtTitular.Name = "txtTitular";
            this.txtTitular.Size = new System.Drawing.Size(470, 20);
            this.txtTitular.TabIndex = 3;
            //
            // lblId
            //
            this.lblId.Location = new System.Drawing.Point(12, 9);
            this.lblId.Name = "lblId";
            this.lblId.Size = new System.Drawing.Size(112, 14);
            this.lblId.TabIndex = 4;
            this.lblId.Text = "Id";
            //
            // txtIdFornecedorBanco
            //
            this.txtIdFornecedorBanco.Location = new System.Drawing.Point(12, 26);
            this.txtIdFornecedorBanco.Name = "txtIdFornecedorBanco";
            this.txtIdFornecedorBanco.ReadOnly = true;
            this.txtIdFornecedorBanco.Size = new System.Drawing.Size(112, 20);
            this.txtIdFornecedorBanco.TabIndex = 5;
            this.txtIdFornecedorBanco.TabStop = false;
            //
            // lblPaisBanco
            //
            this.lblPaisBanco.Location = new System.Drawing.Point(12, 54);
            this.lblPaisBanco.Name = "lblPaisBanco";
            this.lblPaisBanco.Size = new System.Drawing.Size(200, 13);
            this.lblPaisBanco.TabIndex = 6;
            this.lblPaisBanco.Text = "País del banco";
            //
            // txtPaisBanco
            //
            this.txtPaisBanco.Location = new System.Drawing.Point(12, 71);
            this.txtPaisBanco.Name = "txtPaisBanco";
            this.txtPaisBanco.ReadOnly = true;
            this.txtPaisBanco.Size = new System.Drawing.Size(300, 20);
            this.txtPaisBanco.TabIndex = 7;
            this.txtPaisBanco.TabStop = false;
            //
            // btnPaisBanco
            //
            this.btnPaisBanco.Location = new System.Drawing.Point(318, 69);
            this.btnPaisBanco.Name = "btnPaisBanco";
            this.btnPaisBanco.Size = new System.Drawing.Size(26, 22);
            this.btnPaisBanco.TabIndex = 8;
            this.btnPaisBanco.Text = "...";
            this.btnPaisBanco.UseVisualStyleBackColor = true;
            this.btnPaisBanco.Click += new System.EventHandler(this.btnPaisBanco_Click);
            //
            // lblAgencia
            //
            this.lblAgencia.Location = new System.Drawing.Point(350, 54);
            this.lblAgencia.Name = "lblAgencia";
            this.lblAgencia.Size = new System.Drawing.Size(200, 13);
            this.lblAgencia.TabIndex = 9;
            this.lblAgencia.Text = "Dirección / agencia";
            //
            // txtAgencia
            //
            this.txtAgencia.Location = new System.Drawing.Point(350, 71);
            this.txtAgencia.Name = "txtAgencia";
            this.txtAgencia.Size = new System.Drawing.Size(332, 20);
            this.txtAgencia.TabIndex = 10;
            //
            // lblTipoConta
            //
            this.lblTipoConta.Location = new System.Drawing.Point(688, 54);
            this.lblTipoConta.Name = "lblTipoConta";
            this.lblTipoConta.Size = new System.Drawing.Size(200, 13);
            this.lblTipoConta.TabIndex = 11;
            this.lblTipoConta.Text = "Tipo de cuenta";
            //
            // cboTipoConta
            //
            this.cboTipoConta.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTipoConta.FormattingEnabled = true;
            this.cboTipoConta.Location = new System.Drawing.Point(688, 71);
            this.cboTipoConta.Name = "cboTipoConta";
            this.cboTipoConta.Size = new System.Drawing.Size(300, 21);
            this.cboTipoConta.TabIndex = 12;
            //
            // lblNumeroConta
            //
            this.lblNumeroConta.Location = new System.Drawing.Point(12, 100);
            this.lblNumeroConta.Name = "lblNumeroConta";
            this.lblNumeroConta.Size = new System.Drawing.Size(200, 13);
            this.lblNumeroConta.TabIndex = 13;
            this.lblNumeroConta.Text = "Número de cuenta";
            //
            // txtNumeroConta
            //
            this.txtNumeroConta.Location = new System.Drawing.Point(12, 117);
            this.txtNumeroConta.Name = "txtNumeroConta";
            this.txtNumeroConta.Size = new System.Drawing.Size(332, 20);
            this.txtNumeroConta.TabIndex = 14;
            //
            // lblMoeda
            //
            this.lblMoeda.Location = new System.Drawing.Point(350, 100);
            this.lblMoeda.Name = "lblMoeda";
            this.lblMoeda.Size = new System.Drawing.Size(200, 13);
            this.lblMoeda.TabIndex = 15;
            this.lblMoeda.Text = "Moneda";
            //
            // txtMoeda
            //
            this.txtMoeda.Location = new System.Drawing.Point(350, 117);
            this.txtMoeda.Name = "txtMoeda";
            this.txtMoeda.ReadOnly = true;
            this.txtMoeda.Size = new System.Drawing.Size(300, 20);
            this.txtMoeda.TabIndex = 16;
            this.txtMoeda.TabStop = false;
            //
            // btnMoeda
            //
            this.btnMoeda.Location = new System.Drawing.Point(656, 115);
            this.btnMoeda.Name = "btnMoeda";
            this.btnMoeda.Size = new System.Drawing.Size(26, 22);
            this.btnMoeda.TabIndex = 17;
            this.btnMoeda.Text = "...";
            this.btnMoeda.UseVisualStyleBackColor = true;
            this.btnMoeda.Click += new System.EventHandler(this.btnMoeda_Click);
            //
            // chkPrincipal
            //
            this.chkPrincipal.Location = new System.Drawing.Point(688, 119);
            this.chkPrincipal.Name = "chkPrincipal";
            this.chkPrincipal.Size = new System.Drawing.Size(290, 17);
            this.chkPrincipal.TabIndex = 18;
            this.chkPrincipal.Text = "Cuenta principal (por moneda)";
            //
            // lblCodigoBanco
            //
            this.lblCodigoBanco.Location = new System.Drawing.Point(12, 146);
            this.lblCodigoBanco.Name = "lblCodigoBanco";
            this.lblCodigoBanco.Size = new System.Drawing.Size(200, 13);
            this.lblCodigoBanco.TabIndex = 19;
            this.lblCodigoBanco.Text = "Código del banco";
            //
            // txtCodigoBanco
            //
            this.txtCodigoBanco.Location = new System.Drawing.Point(12, 163);
            this.txtCodigoBanco.Name = "txtCodigoBanco";
            this.txtCodigoBanco.Size = new System.Drawing.Size(332, 20);
            this.txtCodigoBanco.TabIndex = 20;
            //
            // lblCodigoInterbancario
            //
            this.lblCodigoInterbancario.Location = new System.Drawing.Point(350, 146);
            this.lblCodigoInterbancario.Name = "lblCodigoInterbancario";
            this.lblCodigoInterbancario.Size = new System.Drawing.Size(200, 13);
            this.lblCodigoInterbancario.TabIndex = 21;
            this.lblCodigoInterbancario.Text = "Código interbancario (CCI)";
            //
            // txtCodigoInterbancario
            //
            this.txtCodigoInterbancario.Location = new System.Drawing.Point(350, 163);
            this.txtCodigoInterbancario.Name = "txtCodigoInterbancario";
            this.txtCodigoInterbancario.Size = new System.Drawing.Size(332, 20);
            this.txtCodigoInterbancario.TabIndex = 22;
            //
            // lblSwiftBic
            //
            this.lblSwiftBic.Location = new System.Drawing.Point(688, 146);
            this.lblSwiftBic.Name = "lblSwiftBic";
            this.lblSwiftBic.Size = new System.Drawing.Size(200, 13);
            this.lblSwiftBic.TabIndex = 23;
            this.lblSwiftBic.Text = "SWIFT / BIC";
            //
            // txtSwiftBic
            //
            this.txtSwiftBic.Location = new System.Drawing.Point(688, 163);
            this.txtSwiftBic.Name = "txtSwiftBic";
            this.txtSwiftBic.Size = new System.Drawing.Size(300, 20);
            this.txtSwiftBic.TabIndex = 24;
            //
            // lblIban
            //
            this.lblIban.Location = new System.Drawing.Point(12, 192);
            this.lblIban.Name = "lblIban";
            this.lblIban.Size = new System.Drawing.Size(200, 13);
            this.lblIban.TabIndex = 25;
            this.lblIban.Text = "IBAN";
            //
            // txtIban
            //
            this.txtIban.Location = new System.Drawing.Point(12, 209);
            this.txtIban.Name = "txtIban";
            this.txtIban.Size = new System.Drawing.Size(332, 20);
            this.txtIban.TabIndex = 26;
            //
            // lblAbaRouting
            //
            this.lblAbaRouting.Location = new System.Drawing.Point(350, 192);
            this.lblAbaRouting.Name = "lblAbaRouting";
            this.lblAbaRouting.Size = new System.Drawing.Size(200, 13);
            this.lblAbaRouting.TabIndex = 27;
            this.lblAbaRouting.Text = "ABA / Routing";
            //
            // txtAbaRouting
            //
            this.txtAbaRouting.Location = new System.Drawing.Point(350, 209);
            this.txtAbaRouting.Name = "txtAbaRouting";
            this.txtAbaRouting.Size = new System.Drawing.Size(332, 20);
            this.txtAbaRouting.TabIndex = 28;
            //
            // lblContaDetracao
            //
            this.lblContaDetracao.Location = new System.Drawing.Point(688, 192);
            this.lblContaDetracao.Name = "lblContaDetracao";
            this.lblContaDetracao.Size = new System.Drawing.Size(200, 13);
            this.lblContaDetracao.TabIndex = 29;
            this.lblContaDetracao.Text = "Cuenta de detracción";
            //
            // txtContaDetracao
            //
            this.txtContaDetracao.Location = new System.Drawing.Point(688, 209);
            this.txtContaDetracao.Name = "txtContaDetracao";
            this.txtContaDetracao.Size = new System.Drawing.Size(300, 20);
            this.txtContaDetracao.TabIndex = 30;
            //
            // lblBancoIntermediario
            //
            this.lblBancoIntermediario.Location = new System.Drawing.Point(12, 238);
            this.lblBancoIntermediario.Name = "lblBancoIntermediario";
            this.lblBancoIntermediario.Size = new System.Drawing.Size(200, 13);
            this.lblBancoIntermediario.TabIndex = 31;
            this.lblBancoIntermediario.Text = "Banco intermediario";
            //
            // txtBancoIntermediario
            //
            this.txtBancoIntermediario.Location = new System.Drawing.Point(12, 255);
            this.txtBancoIntermediario.Name = "txtBancoIntermediario";
            this.txtBancoIntermediario.Size = new System.Drawing.Size(332, 20);
            this.txtBancoIntermediario.TabIndex = 32;
            //
            // lblVerificacao
            //
            this.lblVerificacao.Location = new System.Drawing.Point(350, 238);
            this.lblVerificacao.Name = "lblVerificacao";
            this.lblVerificacao.Size = new System.Drawing.Size(200, 13);
            this.lblVerificacao.TabIndex = 33;
            this.lblVerificacao.Text = "Verificación";
            //
            // cboVerificacao
            //
            this.cboVerificacao.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboVerificacao.FormattingEnabled = true;
            this.cboVerificacao.Location = new System.Drawing.Point(350, 255);
            this.cboVerificacao.Name = "cboVerificacao";
            this.cboVerificacao.Size = new System.Drawing.Size(332, 21);
            this.cboVerificacao.TabIndex = 34;
            //
            // lblVerificadoEm
            //
            this.lblVerificadoEm.Location = new System.Drawing.Point(688, 238);
            this.lblVerificadoEm.Name = "lblVerificadoEm";
            this.lblVerificadoEm.Size = new System.Drawing.Size(200, 13);
            this.lblVerificadoEm.TabIndex = 35;
            this.lblVerificadoEm.Text = "Verificado el";
            //
            // txtVerificadoEm
            //
            this.txtVerificadoEm.Location = new System.Drawing.Point(688, 255);
            this.txtVerificadoEm.Name = "txtVerificadoEm";
            this.txtVerificadoEm.ReadOnly = true;
            this.txtVerificadoEm.Size = new System.Drawing.Size(300, 20);
            this.txtVerificadoEm.TabIndex = 36;
            this.txtVerificadoEm.TabStop = false;
            //
            // lblVerificacaoOrigem
            //
            this.lblVerificacaoOrigem.Location = new System.Drawing.Point(12, 284);
            this.lblVerificacaoOrigem.Name = "lblVerificacaoOrigem";
            this.lblVerificacaoOrigem.Size = new System.Drawing.Size(200, 13);
            this.lblVerificacaoOrigem.TabIndex = 37;
            this.lblVerificacaoOrigem.Text = "Origen de la verificación";
            //
            // txtVerificacaoOrigem
            //
            this.txtVerificacaoOrigem.Location = new System.Drawing.Point(12, 301);
            this.txtVerificacaoOrigem.Name = "txtVerificacaoOrigem";
            this.txtVerificacaoOrigem.Size = new System.Drawing.Size(332, 20);
            this.txtVerificacaoOrigem.TabIndex = 38;
            //
            // lblObservacao
            //
            this.lblObservacao.Location = new System.Drawing.Point(350, 284);
            this.lblObservacao.Name = "lblObservacao";
            this.lblObservacao.Size = new System.Drawing.Size(200, 13);
            this.lblObservacao.TabIndex = 39;
            this.lblObservacao.Text = "Observaciones";
            //
            // txtObservacao
            //
            this.txtObservacao.Location = new System.Drawing.Point(350, 301);
            this.txtObservacao.Name = "txtObservacao";
            this.txtObservacao.Size = new System.Drawing.Size(638, 20);
            this.txtObservacao.TabIndex = 40;
            //
            // lblAvisoMascara
            //
            this.lblAvisoMascara.ForeColor = System.Drawing.Color.Firebrick;
            this.lblAvisoMascara.Location = new System.Drawing.Point(12, 330);
            this.lblAvisoMascara.Name = "lblAvisoMascara";
            this.lblAvisoMascara.Size = new System.Drawing.Size(960, 13);
            this.lblAvisoMascara.TabIndex = 41;
            this.lblAvisoMascara.Text = "Datos sensibles ocultos: no tiene permiso para verlos completos.";
            this.lblAvisoMascara.Visible = false;
            //
            // frmFornecedorBanco
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 760);
            this.Controls.Add(this.pnl_toolStrip);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnlEdicaoFornecedorBanco);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmFornecedorBanco";
            this.Opacity = 0.95D;
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Cuentas bancarias del proveedor";
            this.Load += new System.EventHandler(this.frmFornecedorBanco_Load);
            this.pnl_toolStrip.ResumeLayout(false);
            this.pnl_toolStrip.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).EndInit();
            this.pnlEdicaoFornecedorBanco.ResumeLayout(false);
            this.pnlEdicaoFornecedorBanco.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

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
        private System.Windows.Forms.Label lblBuscarFornecedorBanco;
        private System.Windows.Forms.TextBox txtBuscarFornecedorBanco;
        private System.Windows.Forms.Panel pnlEdicaoFornecedorBanco;
        private System.Windows.Forms.Label lblBancoNome;
        private System.Windows.Forms.TextBox txtBancoNome;
        private System.Windows.Forms.Label lblTitular;
        private System.Windows.Forms.TextBox txtTitular;
        private System.Windows.Forms.Label lblId;
        private System.Windows.Forms.TextBox txtIdFornecedorBanco;
        private System.Windows.Forms.Label lblPaisBanco;
        private System.Windows.Forms.TextBox txtPaisBanco;
        private System.Windows.Forms.Button btnPaisBanco;
        private System.Windows.Forms.Label lblAgencia;
        private System.Windows.Forms.TextBox txtAgencia;
        private System.Windows.Forms.Label lblTipoConta;
        private System.Windows.Forms.ComboBox cboTipoConta;
        private System.Windows.Forms.Label lblNumeroConta;
        private System.Windows.Forms.TextBox txtNumeroConta;
        private System.Windows.Forms.Label lblMoeda;
        private System.Windows.Forms.TextBox txtMoeda;
        private System.Windows.Forms.Button btnMoeda;
        private System.Windows.Forms.CheckBox chkPrincipal;
        private System.Windows.Forms.Label lblCodigoBanco;
        private System.Windows.Forms.TextBox txtCodigoBanco;
        private System.Windows.Forms.Label lblCodigoInterbancario;
        private System.Windows.Forms.TextBox txtCodigoInterbancario;
        private System.Windows.Forms.Label lblSwiftBic;
        private System.Windows.Forms.TextBox txtSwiftBic;
        private System.Windows.Forms.Label lblIban;
        private System.Windows.Forms.TextBox txtIban;
        private System.Windows.Forms.Label lblAbaRouting;
        private System.Windows.Forms.TextBox txtAbaRouting;
        private System.Windows.Forms.Label lblContaDetracao;
        private System.Windows.Forms.TextBox txtContaDetracao;
        private System.Windows.Forms.Label lblBancoIntermediario;
        private System.Windows.Forms.TextBox txtBancoIntermediario;
        private System.Windows.Forms.Label lblVerificacao;
        private System.Windows.Forms.ComboBox cboVerificacao;
        private System.Windows.Forms.Label lblVerificadoEm;
        private System.Windows.Forms.TextBox txtVerificadoEm;
        private System.Windows.Forms.Label lblVerificacaoOrigem;
        private System.Windows.Forms.TextBox txtVerificacaoOrigem;
        private System.Windows.Forms.Label lblObservacao;
        private System.Windows.Forms.TextBox txtObservacao;
        private System.Windows.Forms.Label lblAvisoMascara;
        private System.Windows.Forms.DataGridViewTextBoxColumn Id;
        private System.Windows.Forms.DataGridViewTextBoxColumn Banco;
        private System.Windows.Forms.DataGridViewTextBoxColumn Titular;
        private System.Windows.Forms.DataGridViewTextBoxColumn NumeroConta;
        private System.Windows.Forms.DataGridViewTextBoxColumn Moeda;
        private System.Windows.Forms.DataGridViewTextBoxColumn TipoConta;
        private System.Windows.Forms.DataGridViewTextBoxColumn Principal;
        private System.Windows.Forms.DataGridViewTextBoxColumn Verificacao;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_area_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_posto_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_grupo_acesso;
    }
}
