namespace LANLENOR
{
    public partial class frmConfiguracaoReader : System.Windows.Forms.Form, LANLENOR.Class.IFormularioTraduzivel
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.lblAviso = new System.Windows.Forms.Label();
            this.txtPacotes = new System.Windows.Forms.TextBox();
            this.lblPacotes = new System.Windows.Forms.Label();
            this.txtVistoHa = new System.Windows.Forms.TextBox();
            this.lblVistoHa = new System.Windows.Forms.Label();
            this.txtSnr = new System.Windows.Forms.TextBox();
            this.lblSnr = new System.Windows.Forms.Label();
            this.txtRssi = new System.Windows.Forms.TextBox();
            this.lblRssi = new System.Windows.Forms.Label();
            this.txtOrigem = new System.Windows.Forms.TextBox();
            this.lblOrigem = new System.Windows.Forms.Label();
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
            this.txt_frmConfiguracaoReader_buscar = new System.Windows.Forms.TextBox();
            this.tabControl2 = new System.Windows.Forms.TabControl();
            this.tabParametros = new System.Windows.Forms.TabPage();
            this.dgvParametros = new System.Windows.Forms.DataGridView();
            this.tabRecebendo = new System.Windows.Forms.TabPage();
            this.dgvRecebendo = new System.Windows.Forms.DataGridView();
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
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tslModoLeitura = new System.Windows.Forms.ToolStripLabel();
            this.tscModoLeitura = new System.Windows.Forms.ToolStripComboBox();
            this.tslTempoLeitura = new System.Windows.Forms.ToolStripLabel();
            this.tsbExportarRecebendo = new System.Windows.Forms.ToolStripButton();
            this.tsbExportarParametros = new System.Windows.Forms.ToolStripButton();
            this.tsbImportarDeGateway = new System.Windows.Forms.ToolStripButton();
            this.tsbImportarDeReader = new System.Windows.Forms.ToolStripButton();
            this.tsbReiniciar = new System.Windows.Forms.ToolStripButton();
            this.pnlFiltroRecebendo = new System.Windows.Forms.Panel();
            this.cboCategoriaRecebendo = new System.Windows.Forms.ComboBox();
            this.txt_frmConfiguracaoReader_buscarRecebendo = new System.Windows.Forms.TextBox();
            this.timerTela = new System.Windows.Forms.Timer(this.components);
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.pnlFiltroRecebendo.SuspendLayout();
            this.tabControl2.SuspendLayout();
            this.tabParametros.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvParametros)).BeginInit();
            this.tabRecebendo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvRecebendo)).BeginInit();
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
            this.tabPage1.Controls.Add(this.txtPacotes);
            this.tabPage1.Controls.Add(this.lblPacotes);
            this.tabPage1.Controls.Add(this.txtVistoHa);
            this.tabPage1.Controls.Add(this.lblVistoHa);
            this.tabPage1.Controls.Add(this.txtSnr);
            this.tabPage1.Controls.Add(this.lblSnr);
            this.tabPage1.Controls.Add(this.txtRssi);
            this.tabPage1.Controls.Add(this.lblRssi);
            this.tabPage1.Controls.Add(this.txtOrigem);
            this.tabPage1.Controls.Add(this.lblOrigem);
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
            this.tabPage1.Text = "Dispositivo";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // lblAviso
            // 
            this.lblAviso.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(156)))), ((int)(((byte)(28)))), ((int)(((byte)(28)))));
            this.lblAviso.Location = new System.Drawing.Point(650, 60);
            this.lblAviso.Name = "lblAviso";
            this.lblAviso.Size = new System.Drawing.Size(582, 50);
            this.lblAviso.TabIndex = 0x14;
            // 
            // txtPacotes
            // 
            this.txtPacotes.Location = new System.Drawing.Point(524, 74);
            this.txtPacotes.Name = "txtPacotes";
            this.txtPacotes.ReadOnly = true;
            this.txtPacotes.Size = new System.Drawing.Size(120, 23);
            this.txtPacotes.TabIndex = 0x13;
            // 
            // lblPacotes
            // 
            this.lblPacotes.AutoSize = true;
            this.lblPacotes.Location = new System.Drawing.Point(524, 56);
            this.lblPacotes.Name = "lblPacotes";
            this.lblPacotes.Size = new System.Drawing.Size(102, 15);
            this.lblPacotes.TabIndex = 0x12;
            this.lblPacotes.Text = "Pacotes recebidos";
            // 
            // txtVistoHa
            // 
            this.txtVistoHa.Location = new System.Drawing.Point(418, 74);
            this.txtVistoHa.Name = "txtVistoHa";
            this.txtVistoHa.ReadOnly = true;
            this.txtVistoHa.Size = new System.Drawing.Size(100, 23);
            this.txtVistoHa.TabIndex = 0x11;
            // 
            // lblVistoHa
            // 
            this.lblVistoHa.AutoSize = true;
            this.lblVistoHa.Location = new System.Drawing.Point(418, 56);
            this.lblVistoHa.Name = "lblVistoHa";
            this.lblVistoHa.Size = new System.Drawing.Size(49, 15);
            this.lblVistoHa.TabIndex = 0x10;
            this.lblVistoHa.Text = "Visto ha";
            // 
            // txtSnr
            // 
            this.txtSnr.Location = new System.Drawing.Point(172, 74);
            this.txtSnr.Name = "txtSnr";
            this.txtSnr.ReadOnly = true;
            this.txtSnr.Size = new System.Drawing.Size(240, 23);
            this.txtSnr.TabIndex = 0xF;
            // 
            // lblSnr
            // 
            this.lblSnr.AutoSize = true;
            this.lblSnr.Location = new System.Drawing.Point(172, 56);
            this.lblSnr.Name = "lblSnr";
            this.lblSnr.Size = new System.Drawing.Size(54, 15);
            this.lblSnr.TabIndex = 0xE;
            this.lblSnr.Text = "SNR (dB)";
            // 
            // txtRssi
            // 
            this.txtRssi.Location = new System.Drawing.Point(6, 74);
            this.txtRssi.Name = "txtRssi";
            this.txtRssi.ReadOnly = true;
            this.txtRssi.Size = new System.Drawing.Size(160, 23);
            this.txtRssi.TabIndex = 13;
            // 
            // lblRssi
            // 
            this.lblRssi.AutoSize = true;
            this.lblRssi.Location = new System.Drawing.Point(6, 56);
            this.lblRssi.Name = "lblRssi";
            this.lblRssi.Size = new System.Drawing.Size(65, 15);
            this.lblRssi.TabIndex = 12;
            this.lblRssi.Text = "RSSI (dBm)";
            // 
            // txtOrigem
            // 
            this.txtOrigem.Location = new System.Drawing.Point(916, 24);
            this.txtOrigem.Name = "txtOrigem";
            this.txtOrigem.ReadOnly = true;
            this.txtOrigem.Size = new System.Drawing.Size(316, 23);
            this.txtOrigem.TabIndex = 11;
            // 
            // lblOrigem
            // 
            this.lblOrigem.AutoSize = true;
            this.lblOrigem.Location = new System.Drawing.Point(916, 6);
            this.lblOrigem.Name = "lblOrigem";
            this.lblOrigem.Size = new System.Drawing.Size(104, 15);
            this.lblOrigem.TabIndex = 10;
            this.lblOrigem.Text = "Origem dos dados";
            // 
            // txtPerfil
            // 
            this.txtPerfil.Location = new System.Drawing.Point(650, 24);
            this.txtPerfil.Name = "txtPerfil";
            this.txtPerfil.ReadOnly = true;
            this.txtPerfil.Size = new System.Drawing.Size(260, 23);
            this.txtPerfil.TabIndex = 9;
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
            // txtFirmware
            // 
            this.txtFirmware.Location = new System.Drawing.Point(524, 24);
            this.txtFirmware.Name = "txtFirmware";
            this.txtFirmware.ReadOnly = true;
            this.txtFirmware.Size = new System.Drawing.Size(120, 23);
            this.txtFirmware.TabIndex = 7;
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
            // txtPorta
            // 
            this.txtPorta.Location = new System.Drawing.Point(418, 24);
            this.txtPorta.Name = "txtPorta";
            this.txtPorta.ReadOnly = true;
            this.txtPorta.Size = new System.Drawing.Size(100, 23);
            this.txtPorta.TabIndex = 5;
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
            // txtApelido
            // 
            this.txtApelido.Location = new System.Drawing.Point(172, 24);
            this.txtApelido.Name = "txtApelido";
            this.txtApelido.ReadOnly = true;
            this.txtApelido.Size = new System.Drawing.Size(240, 23);
            this.txtApelido.TabIndex = 3;
            // 
            // lblApelido
            // 
            this.lblApelido.AutoSize = true;
            this.lblApelido.Location = new System.Drawing.Point(172, 6);
            this.lblApelido.Name = "lblApelido";
            this.lblApelido.Size = new System.Drawing.Size(48, 15);
            this.lblApelido.TabIndex = 2;
            this.lblApelido.Text = "Apelido";
            // 
            // txtDeviceId
            // 
            this.txtDeviceId.Location = new System.Drawing.Point(6, 24);
            this.txtDeviceId.Name = "txtDeviceId";
            this.txtDeviceId.ReadOnly = true;
            this.txtDeviceId.Size = new System.Drawing.Size(160, 23);
            this.txtDeviceId.TabIndex = 1;
            // 
            // lblDeviceId
            // 
            this.lblDeviceId.AutoSize = true;
            this.lblDeviceId.Location = new System.Drawing.Point(6, 6);
            this.lblDeviceId.Name = "lblDeviceId";
            this.lblDeviceId.Size = new System.Drawing.Size(56, 15);
            this.lblDeviceId.TabIndex = 0;
            this.lblDeviceId.Text = "Device ID";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.cboCategoria);
            this.panel1.Controls.Add(this.txt_frmConfiguracaoReader_buscar);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1236, 47);
            this.panel1.TabIndex = 1;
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
            // txt_frmConfiguracaoReader_buscar
            // 
            this.txt_frmConfiguracaoReader_buscar.Location = new System.Drawing.Point(8, 18);
            this.txt_frmConfiguracaoReader_buscar.Name = "txt_frmConfiguracaoReader_buscar";
            this.txt_frmConfiguracaoReader_buscar.Size = new System.Drawing.Size(820, 23);
            this.txt_frmConfiguracaoReader_buscar.TabIndex = 1;
            // 
            // tabControl2
            // 
            this.tabControl2.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this.tabControl2.Controls.Add(this.tabParametros);
            this.tabControl2.Controls.Add(this.tabRecebendo);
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
            // tabRecebendo
            // 
            this.tabRecebendo.Controls.Add(this.dgvRecebendo);
            this.tabRecebendo.Controls.Add(this.pnlFiltroRecebendo);
            this.tabRecebendo.Location = new System.Drawing.Point(4, 4);
            this.tabRecebendo.Name = "tabRecebendo";
            this.tabRecebendo.Padding = new System.Windows.Forms.Padding(3);
            this.tabRecebendo.Size = new System.Drawing.Size(1242, 637);
            this.tabRecebendo.TabIndex = 1;
            this.tabRecebendo.Text = "Recebendo agora";
            this.tabRecebendo.UseVisualStyleBackColor = true;
            // 
            // dgvRecebendo
            // 
            this.dgvRecebendo.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvRecebendo.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvRecebendo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvRecebendo.Location = new System.Drawing.Point(3, 50);
            this.dgvRecebendo.Name = "dgvRecebendo";
            this.dgvRecebendo.RowTemplate.Height = 23;
            this.dgvRecebendo.Size = new System.Drawing.Size(1236, 584);
            this.dgvRecebendo.TabIndex = 0;
            // 
            // pnlFiltroRecebendo
            // 
            this.pnlFiltroRecebendo.Controls.Add(this.cboCategoriaRecebendo);
            this.pnlFiltroRecebendo.Controls.Add(this.txt_frmConfiguracaoReader_buscarRecebendo);
            this.pnlFiltroRecebendo.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlFiltroRecebendo.Location = new System.Drawing.Point(3, 3);
            this.pnlFiltroRecebendo.Name = "pnlFiltroRecebendo";
            this.pnlFiltroRecebendo.Size = new System.Drawing.Size(1236, 47);
            this.pnlFiltroRecebendo.TabIndex = 1;
            // 
            // cboCategoriaRecebendo
            // 
            this.cboCategoriaRecebendo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCategoriaRecebendo.FormattingEnabled = true;
            this.cboCategoriaRecebendo.Location = new System.Drawing.Point(838, 18);
            this.cboCategoriaRecebendo.Name = "cboCategoriaRecebendo";
            this.cboCategoriaRecebendo.Size = new System.Drawing.Size(392, 23);
            this.cboCategoriaRecebendo.TabIndex = 3;
            // 
            // txt_frmConfiguracaoReader_buscarRecebendo
            // 
            this.txt_frmConfiguracaoReader_buscarRecebendo.Location = new System.Drawing.Point(8, 18);
            this.txt_frmConfiguracaoReader_buscarRecebendo.Name = "txt_frmConfiguracaoReader_buscarRecebendo";
            this.txt_frmConfiguracaoReader_buscarRecebendo.Size = new System.Drawing.Size(820, 23);
            this.txt_frmConfiguracaoReader_buscarRecebendo.TabIndex = 1;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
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
                this.toolStripSeparator2,
                this.tslModoLeitura,
                this.tscModoLeitura,
                this.tslTempoLeitura,
                this.tsbExportarRecebendo,
                this.tsbExportarParametros,
                this.tsbImportarDeGateway,
                this.tsbImportarDeReader,
                this.tsbReiniciar
            });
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
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 31);
            // 
            // tslModoLeitura
            // 
            this.tslModoLeitura.Name = "tslModoLeitura";
            this.tslModoLeitura.Size = new System.Drawing.Size(42, 28);
            this.tslModoLeitura.Text = "Modo:";
            // 
            // tscModoLeitura
            // 
            this.tscModoLeitura.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tscModoLeitura.Name = "tscModoLeitura";
            this.tscModoLeitura.Size = new System.Drawing.Size(150, 31);
            // 
            // tslTempoLeitura
            // 
            this.tslTempoLeitura.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(156)))), ((int)(((byte)(28)))), ((int)(((byte)(28)))));
            this.tslTempoLeitura.Margin = new System.Windows.Forms.Padding(12, 1, 0, 2);
            this.tslTempoLeitura.Name = "tslTempoLeitura";
            this.tslTempoLeitura.Size = new System.Drawing.Size(0, 28);
            // 
            // tsbExportarRecebendo
            // 
            this.tsbExportarRecebendo.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExportarRecebendo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExportarRecebendo.Margin = new System.Windows.Forms.Padding(0, 1, 8, 2);
            this.tsbExportarRecebendo.Name = "tsbExportarRecebendo";
            this.tsbExportarRecebendo.Size = new System.Drawing.Size(23, 28);
            this.tsbExportarRecebendo.Text = "Recebendo";
            this.tsbExportarRecebendo.ToolTipText = "Exportar as ultimas informacoes recebidas (Excel ou JSON)";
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
            this.tsbReiniciar.ToolTipText = "Reiniciar o reader (pelo radio)";
            // 
            // timerTela
            // 
            this.timerTela.Interval = 1000;
            // 
            // frmConfiguracaoReader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1256, 852);
            this.Controls.Add(this.toolStrip1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "frmConfiguracaoReader";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Configuracao do Reader";
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.pnlFiltroRecebendo.ResumeLayout(false);
            this.pnlFiltroRecebendo.PerformLayout();
            this.tabControl2.ResumeLayout(false);
            this.tabParametros.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvParametros)).EndInit();
            this.tabRecebendo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvRecebendo)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
