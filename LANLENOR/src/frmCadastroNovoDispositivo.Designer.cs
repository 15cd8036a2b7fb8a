namespace LANLENOR
{
    partial class frmCadastroNovoDispositivo
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.pnl_frmCadastroNovoDispositivo_edt = new System.Windows.Forms.Panel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.txt_frmCadastroNovoDispositivo_buscar = new System.Windows.Forms.TextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.tabControl2 = new System.Windows.Forms.TabControl();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.dgvDatos = new System.Windows.Forms.DataGridView();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.label23 = new System.Windows.Forms.Label();
            this.txtIdRegistro = new System.Windows.Forms.TextBox();
            this.label24 = new System.Windows.Forms.Label();
            this.txtTokenRaiz = new System.Windows.Forms.TextBox();
            this.txtIdArquivo = new System.Windows.Forms.TextBox();
            this.txtIdModelo = new System.Windows.Forms.TextBox();
            this.txtIdSonda = new System.Windows.Forms.TextBox();
            this.txtNomeSonda = new System.Windows.Forms.TextBox();
            this.txtIdTipoDispositivo = new System.Windows.Forms.TextBox();
            this.txtTipoDispositivo = new System.Windows.Forms.TextBox();
            this.btnBuscaTipoDispositivo = new System.Windows.Forms.Button();
            this.txtIdModeloDispositivo = new System.Windows.Forms.TextBox();
            this.txtModeloDispositivo = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.txtIdDispositivo = new System.Windows.Forms.TextBox();
            this.btnConectaIdDevice = new System.Windows.Forms.Button();
            this.txtIdOrdemCompra = new System.Windows.Forms.TextBox();
            this.txtOrdemCompra = new System.Windows.Forms.TextBox();
            this.btnOpenFrmOrdemCompra = new System.Windows.Forms.Button();
            this.txtIdProduto = new System.Windows.Forms.TextBox();
            this.txtCodigoProduto = new System.Windows.Forms.TextBox();
            this.btnOpenFrmProdOrdemCompra = new System.Windows.Forms.Button();
            this.txtVersionProducto = new System.Windows.Forms.TextBox();
            this.txtNumeroSerie = new System.Windows.Forms.TextBox();
            this.txtEspessuraMaxima = new System.Windows.Forms.TextBox();
            this.txtDegasteMaximoMM = new System.Windows.Forms.TextBox();
            this.txtDegasteMaximoPerc = new System.Windows.Forms.TextBox();
            this.txtEspessuraMinima = new System.Windows.Forms.TextBox();
            this.txtComentario = new System.Windows.Forms.TextBox();
            this.btnConectaDispMQTT = new System.Windows.Forms.Button();
            this.pbxStatus = new System.Windows.Forms.PictureBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.textBox3 = new System.Windows.Forms.TextBox();
            this.textBox4 = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.textBox5 = new System.Windows.Forms.TextBox();
            this.textBox6 = new System.Windows.Forms.TextBox();
            this.textBox7 = new System.Windows.Forms.TextBox();
            this.textBox8 = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.textBox9 = new System.Windows.Forms.TextBox();
            this.textBox10 = new System.Windows.Forms.TextBox();
            this.textBox11 = new System.Windows.Forms.TextBox();
            this.textBox12 = new System.Windows.Forms.TextBox();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.dgvDispositivosDisponiveis = new System.Windows.Forms.DataGridView();
            this.txtComandoSerial = new System.Windows.Forms.TextBox();
            this.btnEnviaComandoSerial = new System.Windows.Forms.Button();
            this.btnDeviceCodificacao = new System.Windows.Forms.Button();
            this.btnFormataJSON = new System.Windows.Forms.Button();
            this.txtComando = new System.Windows.Forms.TextBox();
            this.txtRespostaComando = new System.Windows.Forms.TextBox();
            this.txtRecebeInfoCOM = new System.Windows.Forms.TextBox();
            this.txtRecebeInfoCOMSecundario = new System.Windows.Forms.TextBox();
            this.bntClearAllTxtSerial = new System.Windows.Forms.Button();
            this.tsbSair = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbAdicinar = new System.Windows.Forms.ToolStripButton();
            this.tsbAlterar = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluir = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluirPerm = new System.Windows.Forms.ToolStripButton();
            this.tsbRecuperarExcluido = new System.Windows.Forms.ToolStripButton();
            this.tsbAtualizaGrid = new System.Windows.Forms.ToolStripButton();
            this.tsbClearUpload = new System.Windows.Forms.ToolStripButton();
            this.tsbSendUpload = new System.Windows.Forms.ToolStripButton();
            this.tsbGuardar = new System.Windows.Forms.ToolStripButton();
            this.tsbSalvarEnviar = new System.Windows.Forms.ToolStripButton();
            this.tsbResultados = new System.Windows.Forms.ToolStripButton();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.tslTotalResultado = new System.Windows.Forms.ToolStripLabel();
            this.rd_id_registro_dispositivo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rd_id_arquivo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rd_id_modelo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rd_id_sonda = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rd_nome_sonda = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rd_id_tipo_sensor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rd_id_modelo_sensor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rd_id_dispositivo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rd_id_ordem_compra = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rd_id_codigo_produto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rd_versao_produto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rd_numero_serie = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rd_espessura_maxima_mm = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rd_espessura_minima_mm = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rd_desgaste_maximo_mm = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rd_desgaste_maximo_percentual = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rd_comentario = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rd_timestamp_utc = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rd_id_empresa = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rd_id_login = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rd_ativo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rd_excluir = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableLayoutPanel1.SuspendLayout();
            this.pnl_frmCadastroNovoDispositivo_edt.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tabControl2.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.tabPage5.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDispositivosDisponiveis)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxStatus)).BeginInit();
            this.SuspendLayout();
            //
            // tableLayoutPanel1
            //
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.pnl_frmCadastroNovoDispositivo_edt, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.toolStrip1, 0, 3);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 260F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(1184, 761);
            this.tableLayoutPanel1.TabIndex = 0;
            //
            // pnl_frmCadastroNovoDispositivo_edt
            //
            this.pnl_frmCadastroNovoDispositivo_edt.Controls.Add(this.tabControl1);
            this.pnl_frmCadastroNovoDispositivo_edt.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnl_frmCadastroNovoDispositivo_edt.Name = "pnl_frmCadastroNovoDispositivo_edt";
            this.pnl_frmCadastroNovoDispositivo_edt.TabIndex = 1;
            //
            // tabControl1
            //
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.TabIndex = 2;
            //
            // tabPage1
            //
            this.tabPage1.Controls.Add(this.label23);
            this.tabPage1.Controls.Add(this.txtIdRegistro);
            this.tabPage1.Controls.Add(this.label24);
            this.tabPage1.Controls.Add(this.txtTokenRaiz);
            this.tabPage1.Controls.Add(this.txtIdArquivo);
            this.tabPage1.Controls.Add(this.txtIdModelo);
            this.tabPage1.Controls.Add(this.txtIdSonda);
            this.tabPage1.Controls.Add(this.txtNomeSonda);
            this.tabPage1.Controls.Add(this.txtIdTipoDispositivo);
            this.tabPage1.Controls.Add(this.txtTipoDispositivo);
            this.tabPage1.Controls.Add(this.btnBuscaTipoDispositivo);
            this.tabPage1.Controls.Add(this.txtIdModeloDispositivo);
            this.tabPage1.Controls.Add(this.txtModeloDispositivo);
            this.tabPage1.Controls.Add(this.button1);
            this.tabPage1.Controls.Add(this.txtIdDispositivo);
            this.tabPage1.Controls.Add(this.btnConectaIdDevice);
            this.tabPage1.Controls.Add(this.txtIdOrdemCompra);
            this.tabPage1.Controls.Add(this.txtOrdemCompra);
            this.tabPage1.Controls.Add(this.btnOpenFrmOrdemCompra);
            this.tabPage1.Controls.Add(this.txtIdProduto);
            this.tabPage1.Controls.Add(this.txtCodigoProduto);
            this.tabPage1.Controls.Add(this.btnOpenFrmProdOrdemCompra);
            this.tabPage1.Controls.Add(this.txtVersionProducto);
            this.tabPage1.Controls.Add(this.txtNumeroSerie);
            this.tabPage1.Controls.Add(this.txtEspessuraMaxima);
            this.tabPage1.Controls.Add(this.txtDegasteMaximoMM);
            this.tabPage1.Controls.Add(this.txtDegasteMaximoPerc);
            this.tabPage1.Controls.Add(this.txtEspessuraMinima);
            this.tabPage1.Controls.Add(this.txtComentario);
            this.tabPage1.Controls.Add(this.btnConectaDispMQTT);
            this.tabPage1.Controls.Add(this.pbxStatus);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            this.tabPage1.TabIndex = 3;
            //
            // tabPage2
            //
            this.tabPage2.Controls.Add(this.groupBox1);
            this.tabPage2.Controls.Add(this.groupBox2);
            this.tabPage2.Controls.Add(this.label18);
            this.tabPage2.Controls.Add(this.label19);
            this.tabPage2.Controls.Add(this.textBox9);
            this.tabPage2.Controls.Add(this.textBox10);
            this.tabPage2.Controls.Add(this.textBox11);
            this.tabPage2.Controls.Add(this.textBox12);
            this.tabPage2.Controls.Add(this.button2);
            this.tabPage2.Controls.Add(this.button3);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            this.tabPage2.TabIndex = 4;
            //
            // tabPage3
            //
            this.tabPage3.Controls.Add(this.dgvDispositivosDisponiveis);
            this.tabPage3.Controls.Add(this.txtComandoSerial);
            this.tabPage3.Controls.Add(this.btnEnviaComandoSerial);
            this.tabPage3.Controls.Add(this.btnDeviceCodificacao);
            this.tabPage3.Controls.Add(this.btnFormataJSON);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            this.tabPage3.TabIndex = 5;
            //
            // panel1
            //
            this.panel1.Controls.Add(this.label6);
            this.panel1.Controls.Add(this.txt_frmCadastroNovoDispositivo_buscar);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Name = "panel1";
            this.panel1.TabIndex = 6;
            //
            // label6
            //
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 8);
            this.label6.Size = new System.Drawing.Size(60, 17);
            this.label6.Name = "label6";
            this.label6.TabIndex = 7;
            //
            // txt_frmCadastroNovoDispositivo_buscar
            //
            this.txt_frmCadastroNovoDispositivo_buscar.Location = new System.Drawing.Point(72, 5);
            this.txt_frmCadastroNovoDispositivo_buscar.Size = new System.Drawing.Size(360, 23);
            this.txt_frmCadastroNovoDispositivo_buscar.Name = "txt_frmCadastroNovoDispositivo_buscar";
            this.txt_frmCadastroNovoDispositivo_buscar.TabIndex = 8;
            //
            // panel2
            //
            this.panel2.Controls.Add(this.tabControl2);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Name = "panel2";
            this.panel2.TabIndex = 9;
            //
            // tabControl2
            //
            this.tabControl2.Controls.Add(this.tabPage4);
            this.tabControl2.Controls.Add(this.tabPage5);
            this.tabControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl2.Name = "tabControl2";
            this.tabControl2.TabIndex = 10;
            //
            // tabPage4
            //
            this.tabPage4.Controls.Add(this.dgvDatos);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.UseVisualStyleBackColor = true;
            this.tabPage4.TabIndex = 11;
            //
            // dgvDatos
            //
            this.dgvDatos.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.rd_id_registro_dispositivo,
            this.rd_id_arquivo,
            this.rd_id_modelo,
            this.rd_id_sonda,
            this.rd_nome_sonda,
            this.rd_id_tipo_sensor,
            this.rd_id_modelo_sensor,
            this.rd_id_dispositivo,
            this.rd_id_ordem_compra,
            this.rd_id_codigo_produto,
            this.rd_versao_produto,
            this.rd_numero_serie,
            this.rd_espessura_maxima_mm,
            this.rd_espessura_minima_mm,
            this.rd_desgaste_maximo_mm,
            this.rd_desgaste_maximo_percentual,
            this.rd_comentario,
            this.rd_timestamp_utc,
            this.rd_id_empresa,
            this.rd_id_login,
            this.rd_ativo,
            this.rd_excluir});
            this.dgvDatos.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvDatos.AllowUserToAddRows = false;
            this.dgvDatos.AllowUserToDeleteRows = false;
            this.dgvDatos.ReadOnly = true;
            this.dgvDatos.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvDatos.RowHeadersVisible = false;
            this.dgvDatos.Name = "dgvDatos";
            this.dgvDatos.TabIndex = 12;
            //
            // tabPage5
            //
            this.tabPage5.Controls.Add(this.txtComando);
            this.tabPage5.Controls.Add(this.txtRespostaComando);
            this.tabPage5.Controls.Add(this.txtRecebeInfoCOM);
            this.tabPage5.Controls.Add(this.txtRecebeInfoCOMSecundario);
            this.tabPage5.Controls.Add(this.bntClearAllTxtSerial);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.UseVisualStyleBackColor = true;
            this.tabPage5.TabIndex = 13;
            //
            // toolStrip1
            //
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbSair,
            this.toolStripSeparator1,
            this.tsbAdicinar,
            this.tsbAlterar,
            this.tsbExcluir,
            this.tsbExcluirPerm,
            this.tsbRecuperarExcluido,
            this.tsbAtualizaGrid,
            this.tsbClearUpload,
            this.tsbSendUpload,
            this.tsbGuardar,
            this.tsbSalvarEnviar,
            this.tsbResultados,
            this.toolStripProgressBar,
            this.toolStripLabel,
            this.tslTotalResultado});
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.TabIndex = 14;
            //
            // label23
            //
            this.label23.Location = new System.Drawing.Point(8, 8);
            this.label23.Size = new System.Drawing.Size(180, 23);
            this.label23.Name = "label23";
            this.label23.TabIndex = 15;
            //
            // txtIdRegistro
            //
            this.txtIdRegistro.Location = new System.Drawing.Point(198, 8);
            this.txtIdRegistro.Size = new System.Drawing.Size(180, 23);
            this.txtIdRegistro.Name = "txtIdRegistro";
            this.txtIdRegistro.TabIndex = 16;
            //
            // label24
            //
            this.label24.Location = new System.Drawing.Point(388, 8);
            this.label24.Size = new System.Drawing.Size(180, 23);
            this.label24.Name = "label24";
            this.label24.TabIndex = 17;
            //
            // txtTokenRaiz
            //
            this.txtTokenRaiz.Location = new System.Drawing.Point(578, 8);
            this.txtTokenRaiz.Size = new System.Drawing.Size(180, 23);
            this.txtTokenRaiz.Name = "txtTokenRaiz";
            this.txtTokenRaiz.TabIndex = 18;
            //
            // txtIdArquivo
            //
            this.txtIdArquivo.Location = new System.Drawing.Point(8, 36);
            this.txtIdArquivo.Size = new System.Drawing.Size(180, 23);
            this.txtIdArquivo.Name = "txtIdArquivo";
            this.txtIdArquivo.TabIndex = 19;
            //
            // txtIdModelo
            //
            this.txtIdModelo.Location = new System.Drawing.Point(198, 36);
            this.txtIdModelo.Size = new System.Drawing.Size(180, 23);
            this.txtIdModelo.Name = "txtIdModelo";
            this.txtIdModelo.TabIndex = 20;
            //
            // txtIdSonda
            //
            this.txtIdSonda.Location = new System.Drawing.Point(388, 36);
            this.txtIdSonda.Size = new System.Drawing.Size(180, 23);
            this.txtIdSonda.Name = "txtIdSonda";
            this.txtIdSonda.TabIndex = 21;
            //
            // txtNomeSonda
            //
            this.txtNomeSonda.Location = new System.Drawing.Point(578, 36);
            this.txtNomeSonda.Size = new System.Drawing.Size(180, 23);
            this.txtNomeSonda.Name = "txtNomeSonda";
            this.txtNomeSonda.TabIndex = 22;
            //
            // txtIdTipoDispositivo
            //
            this.txtIdTipoDispositivo.Location = new System.Drawing.Point(8, 64);
            this.txtIdTipoDispositivo.Size = new System.Drawing.Size(180, 23);
            this.txtIdTipoDispositivo.Name = "txtIdTipoDispositivo";
            this.txtIdTipoDispositivo.TabIndex = 23;
            //
            // txtTipoDispositivo
            //
            this.txtTipoDispositivo.Location = new System.Drawing.Point(198, 64);
            this.txtTipoDispositivo.Size = new System.Drawing.Size(180, 23);
            this.txtTipoDispositivo.Name = "txtTipoDispositivo";
            this.txtTipoDispositivo.TabIndex = 24;
            //
            // btnBuscaTipoDispositivo
            //
            this.btnBuscaTipoDispositivo.Location = new System.Drawing.Point(388, 64);
            this.btnBuscaTipoDispositivo.Size = new System.Drawing.Size(24, 23);
            this.btnBuscaTipoDispositivo.Name = "btnBuscaTipoDispositivo";
            this.btnBuscaTipoDispositivo.TabIndex = 25;
            //
            // txtIdModeloDispositivo
            //
            this.txtIdModeloDispositivo.Location = new System.Drawing.Point(578, 64);
            this.txtIdModeloDispositivo.Size = new System.Drawing.Size(180, 23);
            this.txtIdModeloDispositivo.Name = "txtIdModeloDispositivo";
            this.txtIdModeloDispositivo.TabIndex = 26;
            //
            // txtModeloDispositivo
            //
            this.txtModeloDispositivo.Location = new System.Drawing.Point(8, 92);
            this.txtModeloDispositivo.Size = new System.Drawing.Size(180, 23);
            this.txtModeloDispositivo.Name = "txtModeloDispositivo";
            this.txtModeloDispositivo.TabIndex = 27;
            //
            // button1
            //
            this.button1.Location = new System.Drawing.Point(198, 92);
            this.button1.Size = new System.Drawing.Size(24, 23);
            this.button1.Name = "button1";
            this.button1.TabIndex = 28;
            //
            // txtIdDispositivo
            //
            this.txtIdDispositivo.Location = new System.Drawing.Point(388, 92);
            this.txtIdDispositivo.Size = new System.Drawing.Size(180, 23);
            this.txtIdDispositivo.Name = "txtIdDispositivo";
            this.txtIdDispositivo.TabIndex = 29;
            //
            // btnConectaIdDevice
            //
            this.btnConectaIdDevice.Location = new System.Drawing.Point(578, 92);
            this.btnConectaIdDevice.Size = new System.Drawing.Size(24, 23);
            this.btnConectaIdDevice.Name = "btnConectaIdDevice";
            this.btnConectaIdDevice.TabIndex = 30;
            //
            // txtIdOrdemCompra
            //
            this.txtIdOrdemCompra.Location = new System.Drawing.Point(8, 120);
            this.txtIdOrdemCompra.Size = new System.Drawing.Size(180, 23);
            this.txtIdOrdemCompra.Name = "txtIdOrdemCompra";
            this.txtIdOrdemCompra.TabIndex = 31;
            //
            // txtOrdemCompra
            //
            this.txtOrdemCompra.Location = new System.Drawing.Point(198, 120);
            this.txtOrdemCompra.Size = new System.Drawing.Size(180, 23);
            this.txtOrdemCompra.Name = "txtOrdemCompra";
            this.txtOrdemCompra.TabIndex = 32;
            //
            // btnOpenFrmOrdemCompra
            //
            this.btnOpenFrmOrdemCompra.Location = new System.Drawing.Point(388, 120);
            this.btnOpenFrmOrdemCompra.Size = new System.Drawing.Size(24, 23);
            this.btnOpenFrmOrdemCompra.Name = "btnOpenFrmOrdemCompra";
            this.btnOpenFrmOrdemCompra.TabIndex = 33;
            //
            // txtIdProduto
            //
            this.txtIdProduto.Location = new System.Drawing.Point(578, 120);
            this.txtIdProduto.Size = new System.Drawing.Size(180, 23);
            this.txtIdProduto.Name = "txtIdProduto";
            this.txtIdProduto.TabIndex = 34;
            //
            // txtCodigoProduto
            //
            this.txtCodigoProduto.Location = new System.Drawing.Point(8, 148);
            this.txtCodigoProduto.Size = new System.Drawing.Size(180, 23);
            this.txtCodigoProduto.Name = "txtCodigoProduto";
            this.txtCodigoProduto.TabIndex = 35;
            //
            // btnOpenFrmProdOrdemCompra
            //
            this.btnOpenFrmProdOrdemCompra.Location = new System.Drawing.Point(198, 148);
            this.btnOpenFrmProdOrdemCompra.Size = new System.Drawing.Size(24, 23);
            this.btnOpenFrmProdOrdemCompra.Name = "btnOpenFrmProdOrdemCompra";
            this.btnOpenFrmProdOrdemCompra.TabIndex = 36;
            //
            // txtVersionProducto
            //
            this.txtVersionProducto.Location = new System.Drawing.Point(388, 148);
            this.txtVersionProducto.Size = new System.Drawing.Size(180, 23);
            this.txtVersionProducto.Name = "txtVersionProducto";
            this.txtVersionProducto.TabIndex = 37;
            //
            // txtNumeroSerie
            //
            this.txtNumeroSerie.Location = new System.Drawing.Point(578, 148);
            this.txtNumeroSerie.Size = new System.Drawing.Size(180, 23);
            this.txtNumeroSerie.Name = "txtNumeroSerie";
            this.txtNumeroSerie.TabIndex = 38;
            //
            // txtEspessuraMaxima
            //
            this.txtEspessuraMaxima.Location = new System.Drawing.Point(8, 176);
            this.txtEspessuraMaxima.Size = new System.Drawing.Size(180, 23);
            this.txtEspessuraMaxima.Name = "txtEspessuraMaxima";
            this.txtEspessuraMaxima.TabIndex = 39;
            //
            // txtDegasteMaximoMM
            //
            this.txtDegasteMaximoMM.Location = new System.Drawing.Point(198, 176);
            this.txtDegasteMaximoMM.Size = new System.Drawing.Size(180, 23);
            this.txtDegasteMaximoMM.Name = "txtDegasteMaximoMM";
            this.txtDegasteMaximoMM.TabIndex = 40;
            //
            // txtDegasteMaximoPerc
            //
            this.txtDegasteMaximoPerc.Location = new System.Drawing.Point(388, 176);
            this.txtDegasteMaximoPerc.Size = new System.Drawing.Size(180, 23);
            this.txtDegasteMaximoPerc.Name = "txtDegasteMaximoPerc";
            this.txtDegasteMaximoPerc.TabIndex = 41;
            //
            // txtEspessuraMinima
            //
            this.txtEspessuraMinima.Location = new System.Drawing.Point(578, 176);
            this.txtEspessuraMinima.Size = new System.Drawing.Size(180, 23);
            this.txtEspessuraMinima.Name = "txtEspessuraMinima";
            this.txtEspessuraMinima.TabIndex = 42;
            //
            // txtComentario
            //
            this.txtComentario.Location = new System.Drawing.Point(8, 204);
            this.txtComentario.Size = new System.Drawing.Size(180, 23);
            this.txtComentario.Name = "txtComentario";
            this.txtComentario.TabIndex = 43;
            //
            // btnConectaDispMQTT
            //
            this.btnConectaDispMQTT.Location = new System.Drawing.Point(198, 204);
            this.btnConectaDispMQTT.Size = new System.Drawing.Size(24, 23);
            this.btnConectaDispMQTT.Name = "btnConectaDispMQTT";
            this.btnConectaDispMQTT.TabIndex = 44;
            //
            // pbxStatus
            //
            this.pbxStatus.Location = new System.Drawing.Point(388, 204);
            this.pbxStatus.Size = new System.Drawing.Size(24, 23);
            this.pbxStatus.Name = "pbxStatus";
            this.pbxStatus.TabIndex = 45;
            //
            // groupBox1
            //
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.textBox1);
            this.groupBox1.Controls.Add(this.textBox2);
            this.groupBox1.Controls.Add(this.textBox3);
            this.groupBox1.Controls.Add(this.textBox4);
            this.groupBox1.Location = new System.Drawing.Point(8, 8);
            this.groupBox1.Size = new System.Drawing.Size(360, 140);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabIndex = 46;
            //
            // groupBox2
            //
            this.groupBox2.Controls.Add(this.label13);
            this.groupBox2.Controls.Add(this.label14);
            this.groupBox2.Controls.Add(this.label15);
            this.groupBox2.Controls.Add(this.label16);
            this.groupBox2.Controls.Add(this.textBox5);
            this.groupBox2.Controls.Add(this.textBox6);
            this.groupBox2.Controls.Add(this.textBox7);
            this.groupBox2.Controls.Add(this.textBox8);
            this.groupBox2.Location = new System.Drawing.Point(376, 8);
            this.groupBox2.Size = new System.Drawing.Size(360, 140);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabIndex = 47;
            //
            // label3
            //
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(8, 22);
            this.label3.Size = new System.Drawing.Size(90, 17);
            this.label3.Name = "label3";
            this.label3.TabIndex = 48;
            //
            // label4
            //
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(8, 50);
            this.label4.Size = new System.Drawing.Size(90, 17);
            this.label4.Name = "label4";
            this.label4.TabIndex = 49;
            //
            // label5
            //
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(8, 78);
            this.label5.Size = new System.Drawing.Size(90, 17);
            this.label5.Name = "label5";
            this.label5.TabIndex = 50;
            //
            // label9
            //
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(8, 106);
            this.label9.Size = new System.Drawing.Size(90, 17);
            this.label9.Name = "label9";
            this.label9.TabIndex = 51;
            //
            // textBox1
            //
            this.textBox1.Location = new System.Drawing.Point(104, 20);
            this.textBox1.Size = new System.Drawing.Size(240, 23);
            this.textBox1.Name = "textBox1";
            this.textBox1.TabIndex = 52;
            //
            // textBox2
            //
            this.textBox2.Location = new System.Drawing.Point(104, 48);
            this.textBox2.Size = new System.Drawing.Size(240, 23);
            this.textBox2.Name = "textBox2";
            this.textBox2.TabIndex = 53;
            //
            // textBox3
            //
            this.textBox3.Location = new System.Drawing.Point(104, 76);
            this.textBox3.Size = new System.Drawing.Size(240, 23);
            this.textBox3.Name = "textBox3";
            this.textBox3.TabIndex = 54;
            //
            // textBox4
            //
            this.textBox4.Location = new System.Drawing.Point(104, 104);
            this.textBox4.Size = new System.Drawing.Size(240, 23);
            this.textBox4.Name = "textBox4";
            this.textBox4.TabIndex = 55;
            //
            // label13
            //
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(8, 22);
            this.label13.Size = new System.Drawing.Size(90, 17);
            this.label13.Name = "label13";
            this.label13.TabIndex = 56;
            //
            // label14
            //
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(8, 50);
            this.label14.Size = new System.Drawing.Size(90, 17);
            this.label14.Name = "label14";
            this.label14.TabIndex = 57;
            //
            // label15
            //
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(8, 78);
            this.label15.Size = new System.Drawing.Size(90, 17);
            this.label15.Name = "label15";
            this.label15.TabIndex = 58;
            //
            // label16
            //
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(8, 106);
            this.label16.Size = new System.Drawing.Size(90, 17);
            this.label16.Name = "label16";
            this.label16.TabIndex = 59;
            //
            // textBox5
            //
            this.textBox5.Location = new System.Drawing.Point(104, 20);
            this.textBox5.Size = new System.Drawing.Size(240, 23);
            this.textBox5.Name = "textBox5";
            this.textBox5.TabIndex = 60;
            //
            // textBox6
            //
            this.textBox6.Location = new System.Drawing.Point(104, 48);
            this.textBox6.Size = new System.Drawing.Size(240, 23);
            this.textBox6.Name = "textBox6";
            this.textBox6.TabIndex = 61;
            //
            // textBox7
            //
            this.textBox7.Location = new System.Drawing.Point(104, 76);
            this.textBox7.Size = new System.Drawing.Size(240, 23);
            this.textBox7.Name = "textBox7";
            this.textBox7.TabIndex = 62;
            //
            // textBox8
            //
            this.textBox8.Location = new System.Drawing.Point(104, 104);
            this.textBox8.Size = new System.Drawing.Size(240, 23);
            this.textBox8.Name = "textBox8";
            this.textBox8.TabIndex = 63;
            //
            // label18
            //
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(8, 160);
            this.label18.Size = new System.Drawing.Size(90, 17);
            this.label18.Name = "label18";
            this.label18.TabIndex = 64;
            //
            // label19
            //
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(376, 160);
            this.label19.Size = new System.Drawing.Size(90, 17);
            this.label19.Name = "label19";
            this.label19.TabIndex = 65;
            //
            // textBox9
            //
            this.textBox9.Location = new System.Drawing.Point(8, 180);
            this.textBox9.Size = new System.Drawing.Size(300, 23);
            this.textBox9.Name = "textBox9";
            this.textBox9.TabIndex = 66;
            //
            // textBox10
            //
            this.textBox10.Location = new System.Drawing.Point(376, 180);
            this.textBox10.Size = new System.Drawing.Size(300, 23);
            this.textBox10.Name = "textBox10";
            this.textBox10.TabIndex = 67;
            //
            // textBox11
            //
            this.textBox11.Location = new System.Drawing.Point(8, 208);
            this.textBox11.Size = new System.Drawing.Size(300, 23);
            this.textBox11.Name = "textBox11";
            this.textBox11.TabIndex = 68;
            //
            // textBox12
            //
            this.textBox12.Location = new System.Drawing.Point(376, 208);
            this.textBox12.Size = new System.Drawing.Size(300, 23);
            this.textBox12.Name = "textBox12";
            this.textBox12.TabIndex = 69;
            //
            // button2
            //
            this.button2.Location = new System.Drawing.Point(316, 180);
            this.button2.Size = new System.Drawing.Size(40, 23);
            this.button2.Name = "button2";
            this.button2.TabIndex = 70;
            //
            // button3
            //
            this.button3.Location = new System.Drawing.Point(684, 180);
            this.button3.Size = new System.Drawing.Size(40, 23);
            this.button3.Name = "button3";
            this.button3.TabIndex = 71;
            //
            // dgvDispositivosDisponiveis
            //
            this.dgvDispositivosDisponiveis.RowHeadersVisible = false;
            this.dgvDispositivosDisponiveis.MultiSelect = false;
            this.dgvDispositivosDisponiveis.Location = new System.Drawing.Point(8, 8);
            this.dgvDispositivosDisponiveis.Size = new System.Drawing.Size(720, 120);
            this.dgvDispositivosDisponiveis.Name = "dgvDispositivosDisponiveis";
            this.dgvDispositivosDisponiveis.TabIndex = 72;
            //
            // txtComandoSerial
            //
            this.txtComandoSerial.Location = new System.Drawing.Point(8, 136);
            this.txtComandoSerial.Size = new System.Drawing.Size(560, 23);
            this.txtComandoSerial.Name = "txtComandoSerial";
            this.txtComandoSerial.TabIndex = 73;
            //
            // btnEnviaComandoSerial
            //
            this.btnEnviaComandoSerial.Location = new System.Drawing.Point(576, 135);
            this.btnEnviaComandoSerial.Size = new System.Drawing.Size(40, 25);
            this.btnEnviaComandoSerial.Name = "btnEnviaComandoSerial";
            this.btnEnviaComandoSerial.TabIndex = 74;
            //
            // btnDeviceCodificacao
            //
            this.btnDeviceCodificacao.Location = new System.Drawing.Point(624, 135);
            this.btnDeviceCodificacao.Size = new System.Drawing.Size(40, 25);
            this.btnDeviceCodificacao.Name = "btnDeviceCodificacao";
            this.btnDeviceCodificacao.TabIndex = 75;
            //
            // btnFormataJSON
            //
            this.btnFormataJSON.Location = new System.Drawing.Point(672, 135);
            this.btnFormataJSON.Size = new System.Drawing.Size(40, 25);
            this.btnFormataJSON.Name = "btnFormataJSON";
            this.btnFormataJSON.TabIndex = 76;
            //
            // txtComando
            //
            this.txtComando.Multiline = true;
            this.txtComando.ReadOnly = true;
            this.txtComando.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtComando.Location = new System.Drawing.Point(8, 24);
            this.txtComando.Size = new System.Drawing.Size(360, 84);
            this.txtComando.Name = "txtComando";
            this.txtComando.TabIndex = 77;
            //
            // txtRespostaComando
            //
            this.txtRespostaComando.Multiline = true;
            this.txtRespostaComando.ReadOnly = true;
            this.txtRespostaComando.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtRespostaComando.Location = new System.Drawing.Point(378, 24);
            this.txtRespostaComando.Size = new System.Drawing.Size(360, 84);
            this.txtRespostaComando.Name = "txtRespostaComando";
            this.txtRespostaComando.TabIndex = 78;
            //
            // txtRecebeInfoCOM
            //
            this.txtRecebeInfoCOM.Multiline = true;
            this.txtRecebeInfoCOM.ReadOnly = true;
            this.txtRecebeInfoCOM.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtRecebeInfoCOM.Location = new System.Drawing.Point(8, 134);
            this.txtRecebeInfoCOM.Size = new System.Drawing.Size(360, 84);
            this.txtRecebeInfoCOM.Name = "txtRecebeInfoCOM";
            this.txtRecebeInfoCOM.TabIndex = 79;
            //
            // txtRecebeInfoCOMSecundario
            //
            this.txtRecebeInfoCOMSecundario.Multiline = true;
            this.txtRecebeInfoCOMSecundario.ReadOnly = true;
            this.txtRecebeInfoCOMSecundario.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtRecebeInfoCOMSecundario.Location = new System.Drawing.Point(378, 134);
            this.txtRecebeInfoCOMSecundario.Size = new System.Drawing.Size(360, 84);
            this.txtRecebeInfoCOMSecundario.Name = "txtRecebeInfoCOMSecundario";
            this.txtRecebeInfoCOMSecundario.TabIndex = 80;
            //
            // bntClearAllTxtSerial
            //
            this.bntClearAllTxtSerial.Location = new System.Drawing.Point(8, 248);
            this.bntClearAllTxtSerial.Size = new System.Drawing.Size(100, 25);
            this.bntClearAllTxtSerial.Name = "bntClearAllTxtSerial";
            this.bntClearAllTxtSerial.TabIndex = 81;
            //
            // tsbSair
            //
            this.tsbSair.Name = "tsbSair";
            this.tsbSair.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            //
            // toolStripSeparator1
            //
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            //
            // tsbAdicinar
            //
            this.tsbAdicinar.Name = "tsbAdicinar";
            this.tsbAdicinar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            //
            // tsbAlterar
            //
            this.tsbAlterar.Name = "tsbAlterar";
            this.tsbAlterar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            //
            // tsbExcluir
            //
            this.tsbExcluir.Name = "tsbExcluir";
            this.tsbExcluir.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            //
            // tsbExcluirPerm
            //
            this.tsbExcluirPerm.Name = "tsbExcluirPerm";
            this.tsbExcluirPerm.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            //
            // tsbRecuperarExcluido
            //
            this.tsbRecuperarExcluido.Name = "tsbRecuperarExcluido";
            this.tsbRecuperarExcluido.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            //
            // tsbAtualizaGrid
            //
            this.tsbAtualizaGrid.Name = "tsbAtualizaGrid";
            this.tsbAtualizaGrid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            //
            // tsbClearUpload
            //
            this.tsbClearUpload.Name = "tsbClearUpload";
            this.tsbClearUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            //
            // tsbSendUpload
            //
            this.tsbSendUpload.Name = "tsbSendUpload";
            this.tsbSendUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbSendUpload.Visible = false;
            //
            // tsbGuardar
            //
            this.tsbGuardar.Name = "tsbGuardar";
            this.tsbGuardar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbGuardar.Visible = false;
            //
            // tsbSalvarEnviar
            //
            this.tsbSalvarEnviar.Name = "tsbSalvarEnviar";
            this.tsbSalvarEnviar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbSalvarEnviar.Visible = false;
            //
            // tsbResultados
            //
            this.tsbResultados.Name = "tsbResultados";
            this.tsbResultados.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            //
            // toolStripProgressBar
            //
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            //
            // toolStripLabel
            //
            this.toolStripLabel.Name = "toolStripLabel";
            //
            // tslTotalResultado
            //
            this.tslTotalResultado.Name = "tslTotalResultado";
            //
            // rd_id_registro_dispositivo
            //
            this.rd_id_registro_dispositivo.Name = "rd_id_registro_dispositivo";
            this.rd_id_registro_dispositivo.ReadOnly = true;
            //
            // rd_id_arquivo
            //
            this.rd_id_arquivo.Name = "rd_id_arquivo";
            this.rd_id_arquivo.ReadOnly = true;
            //
            // rd_id_modelo
            //
            this.rd_id_modelo.Name = "rd_id_modelo";
            this.rd_id_modelo.ReadOnly = true;
            //
            // rd_id_sonda
            //
            this.rd_id_sonda.Name = "rd_id_sonda";
            this.rd_id_sonda.ReadOnly = true;
            //
            // rd_nome_sonda
            //
            this.rd_nome_sonda.Name = "rd_nome_sonda";
            this.rd_nome_sonda.ReadOnly = true;
            //
            // rd_id_tipo_sensor
            //
            this.rd_id_tipo_sensor.Name = "rd_id_tipo_sensor";
            this.rd_id_tipo_sensor.ReadOnly = true;
            //
            // rd_id_modelo_sensor
            //
            this.rd_id_modelo_sensor.Name = "rd_id_modelo_sensor";
            this.rd_id_modelo_sensor.ReadOnly = true;
            //
            // rd_id_dispositivo
            //
            this.rd_id_dispositivo.Name = "rd_id_dispositivo";
            this.rd_id_dispositivo.ReadOnly = true;
            //
            // rd_id_ordem_compra
            //
            this.rd_id_ordem_compra.Name = "rd_id_ordem_compra";
            this.rd_id_ordem_compra.ReadOnly = true;
            //
            // rd_id_codigo_produto
            //
            this.rd_id_codigo_produto.Name = "rd_id_codigo_produto";
            this.rd_id_codigo_produto.ReadOnly = true;
            //
            // rd_versao_produto
            //
            this.rd_versao_produto.Name = "rd_versao_produto";
            this.rd_versao_produto.ReadOnly = true;
            //
            // rd_numero_serie
            //
            this.rd_numero_serie.Name = "rd_numero_serie";
            this.rd_numero_serie.ReadOnly = true;
            //
            // rd_espessura_maxima_mm
            //
            this.rd_espessura_maxima_mm.Name = "rd_espessura_maxima_mm";
            this.rd_espessura_maxima_mm.ReadOnly = true;
            //
            // rd_espessura_minima_mm
            //
            this.rd_espessura_minima_mm.Name = "rd_espessura_minima_mm";
            this.rd_espessura_minima_mm.ReadOnly = true;
            //
            // rd_desgaste_maximo_mm
            //
            this.rd_desgaste_maximo_mm.Name = "rd_desgaste_maximo_mm";
            this.rd_desgaste_maximo_mm.ReadOnly = true;
            //
            // rd_desgaste_maximo_percentual
            //
            this.rd_desgaste_maximo_percentual.Name = "rd_desgaste_maximo_percentual";
            this.rd_desgaste_maximo_percentual.ReadOnly = true;
            //
            // rd_comentario
            //
            this.rd_comentario.Name = "rd_comentario";
            this.rd_comentario.ReadOnly = true;
            //
            // rd_timestamp_utc
            //
            this.rd_timestamp_utc.Name = "rd_timestamp_utc";
            this.rd_timestamp_utc.ReadOnly = true;
            //
            // rd_id_empresa
            //
            this.rd_id_empresa.Name = "rd_id_empresa";
            this.rd_id_empresa.ReadOnly = true;
            //
            // rd_id_login
            //
            this.rd_id_login.Name = "rd_id_login";
            this.rd_id_login.ReadOnly = true;
            //
            // rd_ativo
            //
            this.rd_ativo.Name = "rd_ativo";
            this.rd_ativo.ReadOnly = true;
            //
            // rd_excluir
            //
            this.rd_excluir.Name = "rd_excluir";
            this.rd_excluir.ReadOnly = true;
            //
            // frmCadastroNovoDispositivo
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1184, 761);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "frmCadastroNovoDispositivo";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.frmCadastroNovoDispositivo_Load);
            this.tsbSair.Click += new System.EventHandler(this.tsbSair_Click);
            this.tsbAdicinar.Click += new System.EventHandler(this.tsbAdicinar_Click);
            this.tsbAlterar.Click += new System.EventHandler(this.tsbAlterar_Click);
            this.tsbExcluir.Click += new System.EventHandler(this.tsbExcluir_Click);
            this.tsbExcluirPerm.Click += new System.EventHandler(this.tsbExcluirPerm_Click);
            this.tsbRecuperarExcluido.Click += new System.EventHandler(this.tsbRecuperarExcluido_Click);
            this.tsbAtualizaGrid.Click += new System.EventHandler(this.tsbAtualizaGrid_Click);
            this.tsbClearUpload.Click += new System.EventHandler(this.tsbClearUpload_Click);
            this.btnOpenFrmOrdemCompra.Click += new System.EventHandler(this.btnOpenFrmOrdemCompra_Click);
            this.btnOpenFrmProdOrdemCompra.Click += new System.EventHandler(this.btnOpenFrmProdOrdemCompra_Click);
            this.btnConectaDispMQTT.Click += new System.EventHandler(this.btnConectaDispMQTT_Click);
            this.btnDeviceCodificacao.Click += new System.EventHandler(this.btnDeviceCodificacao_Click);
            this.bntClearAllTxtSerial.Click += new System.EventHandler(this.bntClearAllTxtSerial_Click);
            this.txt_frmCadastroNovoDispositivo_buscar.TextChanged += new System.EventHandler(this.txt_frmCadastroNovoDispositivo_buscar_TextChanged);
            this.txt_frmCadastroNovoDispositivo_buscar.VisibleChanged += new System.EventHandler(this.txt_frmCadastroNovoDispositivo_buscar_VisibleChanged);
            this.txtTipoDispositivo.TextChanged += new System.EventHandler(this.txtTipoDispositivo_TextChanged);
            this.txtModeloDispositivo.TextChanged += new System.EventHandler(this.txtModeloDispositivo_TextChanged);
            this.txtNomeSonda.TextChanged += new System.EventHandler(this.Txt_frmCadastroNovoDispositivo_Descricao_TextChanged);
            this.txtComentario.TextChanged += new System.EventHandler(this.TxtfrmCadastroNovoDispositivoComentario_TextChanged);
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDispositivosDisponiveis)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxStatus)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.tabPage5.ResumeLayout(false);
            this.tabPage5.PerformLayout();
            this.tabPage4.ResumeLayout(false);
            this.tabControl2.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.pnl_frmCadastroNovoDispositivo_edt.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
