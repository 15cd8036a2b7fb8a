namespace LANLENOR
{
    partial class frmConfiguracaoGateway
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
            this.components = new System.ComponentModel.Container();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.lblAviso = new System.Windows.Forms.Label();
            this.txtServidor = new System.Windows.Forms.TextBox();
            this.lblServidor = new System.Windows.Forms.Label();
            this.txtWifi = new System.Windows.Forms.TextBox();
            this.lblWifi = new System.Windows.Forms.Label();
            this.txtPerfil = new System.Windows.Forms.TextBox();
            this.lblPerfil = new System.Windows.Forms.Label();
            this.txtFirmware = new System.Windows.Forms.TextBox();
            this.lblFirmware = new System.Windows.Forms.Label();
            this.txtPorta = new System.Windows.Forms.TextBox();
            this.lblPorta = new System.Windows.Forms.Label();
            this.txtApelido = new System.Windows.Forms.TextBox();
            this.lblApelido = new System.Windows.Forms.Label();
            this.txtDeviceId = new System.Windows.Forms.TextBox();
            this.lblDeviceId = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.cboCategoria = new System.Windows.Forms.ComboBox();
            this.txt_frmConfiguracaoGateway_buscar = new System.Windows.Forms.TextBox();
            this.tabControl2 = new System.Windows.Forms.TabControl();
            this.tabParametros = new System.Windows.Forms.TabPage();
            this.dgvParametros = new System.Windows.Forms.DataGridView();
            this.tabReaders = new System.Windows.Forms.TabPage();
            this.dgvReaders = new System.Windows.Forms.DataGridView();
            this.tabFila = new System.Windows.Forms.TabPage();
            this.dgvFila = new System.Windows.Forms.DataGridView();
            this.pnlFila = new System.Windows.Forms.Panel();
            this.btnLimparFila = new System.Windows.Forms.Button();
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
            this.tsbExcluirPerm = new System.Windows.Forms.ToolStripButton();
            this.tsbRecuperarExcluido = new System.Windows.Forms.ToolStripButton();
            this.tsbAtualizar = new System.Windows.Forms.ToolStripButton();
            this.tsbClear = new System.Windows.Forms.ToolStripButton();
            this.tsbSendUpload = new System.Windows.Forms.ToolStripButton();
            this.tslTotalResultado = new System.Windows.Forms.ToolStripLabel();
            this.tsbExportarReaders = new System.Windows.Forms.ToolStripButton();
            this.tsbExportarParametros = new System.Windows.Forms.ToolStripButton();
            this.tsbImportarDeGateway = new System.Windows.Forms.ToolStripButton();
            this.tsbImportarDeReader = new System.Windows.Forms.ToolStripButton();
            this.tsbReiniciar = new System.Windows.Forms.ToolStripButton();
            this.timerTela = new System.Windows.Forms.Timer(this.components);
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tabControl2.SuspendLayout();
            this.tabParametros.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvParametros)).BeginInit();
            this.tabReaders.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvReaders)).BeginInit();
            this.tabFila.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvFila)).BeginInit();
            this.pnlFila.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(1250, 144);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.lblAviso);
            this.tabPage1.Controls.Add(this.txtServidor);
            this.tabPage1.Controls.Add(this.lblServidor);
            this.tabPage1.Controls.Add(this.txtWifi);
            this.tabPage1.Controls.Add(this.lblWifi);
            this.tabPage1.Controls.Add(this.txtPerfil);
            this.tabPage1.Controls.Add(this.lblPerfil);
            this.tabPage1.Controls.Add(this.txtFirmware);
            this.tabPage1.Controls.Add(this.lblFirmware);
            this.tabPage1.Controls.Add(this.txtPorta);
            this.tabPage1.Controls.Add(this.lblPorta);
            this.tabPage1.Controls.Add(this.txtApelido);
            this.tabPage1.Controls.Add(this.lblApelido);
            this.tabPage1.Controls.Add(this.txtDeviceId);
            this.tabPage1.Controls.Add(this.lblDeviceId);
            this.tabPage1.Location = new System.Drawing.Point(4, 24);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(1242, 116);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Gateway";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // lblDeviceId
            // 
            this.lblDeviceId.AutoSize = true;
            this.lblDeviceId.Location = new System.Drawing.Point(6, 6);
            this.lblDeviceId.Name = "lblDeviceId";
            this.lblDeviceId.Size = new System.Drawing.Size(58, 15);
            this.lblDeviceId.TabIndex = 0;
            this.lblDeviceId.Text = "Device ID";
            // 
            // txtDeviceId
            // 
            this.txtDeviceId.Location = new System.Drawing.Point(6, 24);
            this.txtDeviceId.Name = "txtDeviceId";
            this.txtDeviceId.ReadOnly = true;
            this.txtDeviceId.Size = new System.Drawing.Size(160, 23);
            this.txtDeviceId.TabIndex = 1;
            // 
            // lblApelido
            // 
            this.lblApelido.AutoSize = true;
            this.lblApelido.Location = new System.Drawing.Point(172, 6);
            this.lblApelido.Name = "lblApelido";
            this.lblApelido.Size = new System.Drawing.Size(47, 15);
            this.lblApelido.TabIndex = 2;
            this.lblApelido.Text = "Apelido";
            // 
            // txtApelido
            // 
            this.txtApelido.Location = new System.Drawing.Point(172, 24);
            this.txtApelido.Name = "txtApelido";
            this.txtApelido.ReadOnly = true;
            this.txtApelido.Size = new System.Drawing.Size(240, 23);
            this.txtApelido.TabIndex = 3;
            // 
            // lblPorta
            // 
            this.lblPorta.AutoSize = true;
            this.lblPorta.Location = new System.Drawing.Point(418, 6);
            this.lblPorta.Name = "lblPorta";
            this.lblPorta.Size = new System.Drawing.Size(35, 15);
            this.lblPorta.TabIndex = 4;
            this.lblPorta.Text = "Porta";
            // 
            // txtPorta
            // 
            this.txtPorta.Location = new System.Drawing.Point(418, 24);
            this.txtPorta.Name = "txtPorta";
            this.txtPorta.ReadOnly = true;
            this.txtPorta.Size = new System.Drawing.Size(100, 23);
            this.txtPorta.TabIndex = 5;
            // 
            // lblFirmware
            // 
            this.lblFirmware.AutoSize = true;
            this.lblFirmware.Location = new System.Drawing.Point(524, 6);
            this.lblFirmware.Name = "lblFirmware";
            this.lblFirmware.Size = new System.Drawing.Size(56, 15);
            this.lblFirmware.TabIndex = 6;
            this.lblFirmware.Text = "Firmware";
            // 
            // txtFirmware
            // 
            this.txtFirmware.Location = new System.Drawing.Point(524, 24);
            this.txtFirmware.Name = "txtFirmware";
            this.txtFirmware.ReadOnly = true;
            this.txtFirmware.Size = new System.Drawing.Size(120, 23);
            this.txtFirmware.TabIndex = 7;
            // 
            // lblPerfil
            // 
            this.lblPerfil.AutoSize = true;
            this.lblPerfil.Location = new System.Drawing.Point(650, 6);
            this.lblPerfil.Name = "lblPerfil";
            this.lblPerfil.Size = new System.Drawing.Size(34, 15);
            this.lblPerfil.TabIndex = 8;
            this.lblPerfil.Text = "Perfil";
            // 
            // txtPerfil
            // 
            this.txtPerfil.Location = new System.Drawing.Point(650, 24);
            this.txtPerfil.Name = "txtPerfil";
            this.txtPerfil.ReadOnly = true;
            this.txtPerfil.Size = new System.Drawing.Size(260, 23);
            this.txtPerfil.TabIndex = 9;
            // 
            // lblWifi
            // 
            this.lblWifi.AutoSize = true;
            this.lblWifi.Location = new System.Drawing.Point(916, 6);
            this.lblWifi.Name = "lblWifi";
            this.lblWifi.Size = new System.Drawing.Size(39, 15);
            this.lblWifi.TabIndex = 10;
            this.lblWifi.Text = "Wi-Fi";
            // 
            // txtWifi
            // 
            this.txtWifi.Location = new System.Drawing.Point(916, 24);
            this.txtWifi.Name = "txtWifi";
            this.txtWifi.ReadOnly = true;
            this.txtWifi.Size = new System.Drawing.Size(150, 23);
            this.txtWifi.TabIndex = 11;
            // 
            // lblServidor
            // 
            this.lblServidor.AutoSize = true;
            this.lblServidor.Location = new System.Drawing.Point(1072, 6);
            this.lblServidor.Name = "lblServidor";
            this.lblServidor.Size = new System.Drawing.Size(96, 15);
            this.lblServidor.TabIndex = 12;
            this.lblServidor.Text = "Envio ao servidor";
            // 
            // txtServidor
            // 
            this.txtServidor.Location = new System.Drawing.Point(1072, 24);
            this.txtServidor.Name = "txtServidor";
            this.txtServidor.ReadOnly = true;
            this.txtServidor.Size = new System.Drawing.Size(160, 23);
            this.txtServidor.TabIndex = 13;
            // 
            // lblAviso
            // 
            this.lblAviso.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(156)))), ((int)(((byte)(28)))), ((int)(((byte)(28)))));
            this.lblAviso.Location = new System.Drawing.Point(6, 60);
            this.lblAviso.Name = "lblAviso";
            this.lblAviso.Size = new System.Drawing.Size(1226, 50);
            this.lblAviso.TabIndex = 14;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.cboCategoria);
            this.panel1.Controls.Add(this.txt_frmConfiguracaoGateway_buscar);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1236, 47);
            this.panel1.TabIndex = 1;
            // 
            // txt_frmConfiguracaoGateway_buscar
            // 
            this.txt_frmConfiguracaoGateway_buscar.Location = new System.Drawing.Point(8, 18);
            this.txt_frmConfiguracaoGateway_buscar.Name = "txt_frmConfiguracaoGateway_buscar";
            this.txt_frmConfiguracaoGateway_buscar.Size = new System.Drawing.Size(820, 23);
            this.txt_frmConfiguracaoGateway_buscar.TabIndex = 1;
            // 
            // cboCategoria
            // 
            this.cboCategoria.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCategoria.FormattingEnabled = true;
            this.cboCategoria.Location = new System.Drawing.Point(838, 18);
            this.cboCategoria.Name = "cboCategoria";
            this.cboCategoria.Size = new System.Drawing.Size(392, 23);
            this.cboCategoria.TabIndex = 3;
            // 
            // tabControl2
            // 
            this.tabControl2.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this.tabControl2.Controls.Add(this.tabParametros);
            this.tabControl2.Controls.Add(this.tabReaders);
            this.tabControl2.Controls.Add(this.tabFila);
            this.tabControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl2.Location = new System.Drawing.Point(3, 153);
            this.tabControl2.Name = "tabControl2";
            this.tabControl2.SelectedIndex = 0;
            this.tabControl2.Size = new System.Drawing.Size(1250, 665);
            this.tabControl2.TabIndex = 2;
            // 
            // tabParametros
            // 
            this.tabParametros.Controls.Add(this.dgvParametros);
            this.tabParametros.Controls.Add(this.panel1);
            this.tabParametros.Location = new System.Drawing.Point(4, 4);
            this.tabParametros.Name = "tabParametros";
            this.tabParametros.Padding = new System.Windows.Forms.Padding(3);
            this.tabParametros.Size = new System.Drawing.Size(1242, 637);
            this.tabParametros.TabIndex = 0;
            this.tabParametros.Text = "Parametros";
            this.tabParametros.UseVisualStyleBackColor = true;
            // 
            // dgvParametros
            // 
            this.dgvParametros.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvParametros.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvParametros.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvParametros.Location = new System.Drawing.Point(3, 50);
            this.dgvParametros.Name = "dgvParametros";
            this.dgvParametros.RowTemplate.Height = 23;
            this.dgvParametros.Size = new System.Drawing.Size(1236, 584);
            this.dgvParametros.TabIndex = 0;
            // 
            // tabReaders
            // 
            this.tabReaders.Controls.Add(this.dgvReaders);
            this.tabReaders.Location = new System.Drawing.Point(4, 4);
            this.tabReaders.Name = "tabReaders";
            this.tabReaders.Padding = new System.Windows.Forms.Padding(3);
            this.tabReaders.Size = new System.Drawing.Size(1242, 637);
            this.tabReaders.TabIndex = 1;
            this.tabReaders.Text = "Readers ouvidos";
            this.tabReaders.UseVisualStyleBackColor = true;
            // 
            // dgvReaders
            // 
            this.dgvReaders.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvReaders.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvReaders.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvReaders.Location = new System.Drawing.Point(3, 3);
            this.dgvReaders.Name = "dgvReaders";
            this.dgvReaders.RowTemplate.Height = 23;
            this.dgvReaders.Size = new System.Drawing.Size(1236, 631);
            this.dgvReaders.TabIndex = 0;
            // 
            // tabFila
            // 
            this.tabFila.Controls.Add(this.dgvFila);
            this.tabFila.Controls.Add(this.pnlFila);
            this.tabFila.Location = new System.Drawing.Point(4, 4);
            this.tabFila.Name = "tabFila";
            this.tabFila.Padding = new System.Windows.Forms.Padding(3);
            this.tabFila.Size = new System.Drawing.Size(1242, 637);
            this.tabFila.TabIndex = 2;
            this.tabFila.Text = "Fila de comandos";
            this.tabFila.UseVisualStyleBackColor = true;
            // 
            // pnlFila
            // 
            this.pnlFila.Controls.Add(this.btnLimparFila);
            this.pnlFila.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlFila.Location = new System.Drawing.Point(3, 3);
            this.pnlFila.Name = "pnlFila";
            this.pnlFila.Size = new System.Drawing.Size(1236, 36);
            this.pnlFila.TabIndex = 1;
            // 
            // btnLimparFila
            // 
            this.btnLimparFila.Location = new System.Drawing.Point(3, 5);
            this.btnLimparFila.Name = "btnLimparFila";
            this.btnLimparFila.Size = new System.Drawing.Size(160, 26);
            this.btnLimparFila.TabIndex = 0;
            this.btnLimparFila.Text = "Limpar fila";
            this.btnLimparFila.UseVisualStyleBackColor = true;
            // 
            // dgvFila
            // 
            this.dgvFila.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvFila.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvFila.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvFila.Location = new System.Drawing.Point(3, 39);
            this.dgvFila.Name = "dgvFila";
            this.dgvFila.RowTemplate.Height = 23;
            this.dgvFila.Size = new System.Drawing.Size(1236, 595);
            this.dgvFila.TabIndex = 0;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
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
            this.tsbExcluirPerm,
            this.tsbRecuperarExcluido,
            this.tsbAtualizar,
            this.tsbClear,
            this.tsbSendUpload,
            this.tslTotalResultado,
            this.tsbExportarReaders,
            this.tsbExportarParametros,
            this.tsbImportarDeGateway,
            this.tsbImportarDeReader,
            this.tsbReiniciar});
            this.toolStrip1.Location = new System.Drawing.Point(0, 821);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1256, 31);
            this.toolStrip1.TabIndex = 3;
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Size = new System.Drawing.Size(117, 28);
            // 
            // toolStripLabel
            // 
            this.toolStripLabel.Name = "toolStripLabel";
            this.toolStripLabel.Size = new System.Drawing.Size(17, 28);
            this.toolStripLabel.Text = "%";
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
            this.tsbSair.Name = "tsbSair";
            this.tsbSair.Size = new System.Drawing.Size(23, 28);
            this.tsbSair.Text = "Sair";
            // 
            // tsbSalvarEnviar
            // 
            this.tsbSalvarEnviar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSalvarEnviar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSalvarEnviar.Name = "tsbSalvarEnviar";
            this.tsbSalvarEnviar.Size = new System.Drawing.Size(23, 28);
            this.tsbSalvarEnviar.Text = "Enviar e gravar";
            // 
            // tsbGuardar
            // 
            this.tsbGuardar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbGuardar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbGuardar.Name = "tsbGuardar";
            this.tsbGuardar.Size = new System.Drawing.Size(23, 28);
            this.tsbGuardar.Text = "Gravar tudo";
            // 
            // tsbAdicinar
            // 
            this.tsbAdicinar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAdicinar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAdicinar.Image = global::LANLENOR.Properties.Resources.agregar;
            this.tsbAdicinar.Name = "tsbAdicinar";
            this.tsbAdicinar.Size = new System.Drawing.Size(23, 28);
            this.tsbAdicinar.Visible = false;
            // 
            // tsbAlterar
            // 
            this.tsbAlterar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAlterar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAlterar.Image = global::LANLENOR.Properties.Resources.alterar;
            this.tsbAlterar.Name = "tsbAlterar";
            this.tsbAlterar.Size = new System.Drawing.Size(23, 28);
            this.tsbAlterar.Visible = false;
            // 
            // tsbExcluir
            // 
            this.tsbExcluir.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluir.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluir.Image = global::LANLENOR.Properties.Resources.deletar;
            this.tsbExcluir.Name = "tsbExcluir";
            this.tsbExcluir.Size = new System.Drawing.Size(23, 28);
            this.tsbExcluir.Visible = false;
            // 
            // tsbExcluirPerm
            // 
            this.tsbExcluirPerm.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluirPerm.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluirPerm.Image = global::LANLENOR.Properties.Resources.deletar_permanente;
            this.tsbExcluirPerm.Name = "tsbExcluirPerm";
            this.tsbExcluirPerm.Size = new System.Drawing.Size(23, 28);
            this.tsbExcluirPerm.Visible = false;
            // 
            // tsbRecuperarExcluido
            // 
            this.tsbRecuperarExcluido.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbRecuperarExcluido.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRecuperarExcluido.Image = global::LANLENOR.Properties.Resources.icons8_reestablecer_las_bases_de_datos_30;
            this.tsbRecuperarExcluido.Name = "tsbRecuperarExcluido";
            this.tsbRecuperarExcluido.Size = new System.Drawing.Size(23, 28);
            this.tsbRecuperarExcluido.Visible = false;
            // 
            // tsbAtualizar
            // 
            this.tsbAtualizar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAtualizar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAtualizar.Name = "tsbAtualizar";
            this.tsbAtualizar.Size = new System.Drawing.Size(23, 28);
            this.tsbAtualizar.Text = "Ler configuracao";
            // 
            // tsbClear
            // 
            this.tsbClear.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbClear.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbClear.Name = "tsbClear";
            this.tsbClear.Size = new System.Drawing.Size(23, 28);
            this.tsbClear.Text = "Desfazer alteracoes";
            // 
            // tsbSendUpload
            // 
            this.tsbSendUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSendUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSendUpload.Name = "tsbSendUpload";
            this.tsbSendUpload.Size = new System.Drawing.Size(23, 28);
            this.tsbSendUpload.Text = "Enviar alteracoes";
            // 
            // tslTotalResultado
            // 
            this.tslTotalResultado.Name = "tslTotalResultado";
            this.tslTotalResultado.Size = new System.Drawing.Size(0, 28);
            // 
            // tsbExportarReaders
            // 
            this.tsbExportarReaders.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExportarReaders.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExportarReaders.Margin = new System.Windows.Forms.Padding(0, 1, 8, 2);
            this.tsbExportarReaders.Name = "tsbExportarReaders";
            this.tsbExportarReaders.Size = new System.Drawing.Size(23, 28);
            this.tsbExportarReaders.Text = "Readers ouvidos";
            this.tsbExportarReaders.ToolTipText = "Exportar os readers ouvidos (Excel ou JSON)";
            // 
            // tsbExportarParametros
            // 
            this.tsbExportarParametros.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExportarParametros.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExportarParametros.Name = "tsbExportarParametros";
            this.tsbExportarParametros.Size = new System.Drawing.Size(23, 28);
            this.tsbExportarParametros.Text = "Parametros";
            this.tsbExportarParametros.ToolTipText = "Exportar os parametros (Excel ou JSON)";
            // 
            // tsbImportarDeGateway
            // 
            this.tsbImportarDeGateway.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbImportarDeGateway.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbImportarDeGateway.Margin = new System.Windows.Forms.Padding(0, 1, 8, 2);
            this.tsbImportarDeGateway.Name = "tsbImportarDeGateway";
            this.tsbImportarDeGateway.Size = new System.Drawing.Size(23, 28);
            this.tsbImportarDeGateway.Text = "Importar de Gateway";
            this.tsbImportarDeGateway.ToolTipText = "Importar parametros de um arquivo exportado de um Gateway (Excel ou JSON)";
            // 
            // tsbImportarDeReader
            // 
            this.tsbImportarDeReader.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbImportarDeReader.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbImportarDeReader.Name = "tsbImportarDeReader";
            this.tsbImportarDeReader.Size = new System.Drawing.Size(23, 28);
            this.tsbImportarDeReader.Text = "Importar de Reader";
            this.tsbImportarDeReader.ToolTipText = "Importar parametros de um arquivo exportado de um Reader (Excel ou JSON)";
            // 
            // tsbReiniciar
            // 
            this.tsbReiniciar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbReiniciar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbReiniciar.Margin = new System.Windows.Forms.Padding(0, 1, 8, 2);
            this.tsbReiniciar.Name = "tsbReiniciar";
            this.tsbReiniciar.Size = new System.Drawing.Size(23, 28);
            this.tsbReiniciar.Text = "Reiniciar";
            this.tsbReiniciar.ToolTipText = "Reiniciar o gateway";
            // 
            // timerTela
            // 
            this.timerTela.Interval = 5000;
            // 
            // frmConfiguracaoGateway
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1256, 852);
            this.Controls.Add(this.tabControl2);
            this.Controls.Add(this.toolStrip1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "frmConfiguracaoGateway";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Configuracao do Gateway";
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tabControl2.ResumeLayout(false);
            this.tabParametros.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvParametros)).EndInit();
            this.tabReaders.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvReaders)).EndInit();
            this.tabFila.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvFila)).EndInit();
            this.pnlFila.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Label lblDeviceId;
        private System.Windows.Forms.TextBox txtDeviceId;
        private System.Windows.Forms.Label lblApelido;
        private System.Windows.Forms.TextBox txtApelido;
        private System.Windows.Forms.Label lblPorta;
        private System.Windows.Forms.TextBox txtPorta;
        private System.Windows.Forms.Label lblFirmware;
        private System.Windows.Forms.TextBox txtFirmware;
        private System.Windows.Forms.Label lblPerfil;
        private System.Windows.Forms.TextBox txtPerfil;
        private System.Windows.Forms.Label lblWifi;
        private System.Windows.Forms.TextBox txtWifi;
        private System.Windows.Forms.Label lblServidor;
        private System.Windows.Forms.TextBox txtServidor;
        private System.Windows.Forms.Label lblAviso;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TextBox txt_frmConfiguracaoGateway_buscar;
        private System.Windows.Forms.ComboBox cboCategoria;
        private System.Windows.Forms.TabControl tabControl2;
        private System.Windows.Forms.TabPage tabParametros;
        private System.Windows.Forms.DataGridView dgvParametros;
        private System.Windows.Forms.TabPage tabReaders;
        private System.Windows.Forms.DataGridView dgvReaders;
        private System.Windows.Forms.TabPage tabFila;
        private System.Windows.Forms.DataGridView dgvFila;
        private System.Windows.Forms.Panel pnlFila;
        private System.Windows.Forms.Button btnLimparFila;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.ToolStripLabel toolStripLabel;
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
        private System.Windows.Forms.ToolStripButton tsbClear;
        private System.Windows.Forms.ToolStripButton tsbSendUpload;
        private System.Windows.Forms.ToolStripLabel tslTotalResultado;
        private System.Windows.Forms.ToolStripButton tsbExportarReaders;
        private System.Windows.Forms.ToolStripButton tsbExportarParametros;
        private System.Windows.Forms.ToolStripButton tsbImportarDeGateway;
        private System.Windows.Forms.ToolStripButton tsbImportarDeReader;
        private System.Windows.Forms.ToolStripButton tsbReiniciar;
        private System.Windows.Forms.Timer timerTela;
    }
}
