namespace LANLENOR.Visual.graficoSensor
{
    partial class graficoSensor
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(graficoSensor));
            this.gspDesgasteTempo = new ScottPlot.WinForms.FormsPlot();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabControl2 = new System.Windows.Forms.TabControl();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.dgvDatosDesgasteTempo = new System.Windows.Forms.DataGridView();
            this.colPidTimestampUtc = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidDadoAtual = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidWearRateMmH = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidVidaBateria = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidBatteryVoltage = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidRssiIntensidadeSinalRecebido = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidContadorNumeroPacote = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidPacketLossPct = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidLatencyMs = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidTemperatureSensor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidAlertFlag = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidCodigoProduto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidRevisaoProduto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidNomeSensorSoftware = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidNumeroOrdemCompra = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidIdArquivoProjetoSoftware = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidIdModelo3dSoftware = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidIdSensorSoftware = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidIdDispositivoHardware = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidDesvioDesgasteVsEsperadoPct = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidQuantidadeMedicoesSugeridaRestante = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidIntervaloMedicaoSugeridoHoras = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidModoOtimizacaoBateria = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPidRawPayloadJson = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.tabPage6 = new System.Windows.Forms.TabPage();
            this.tabPage7 = new System.Windows.Forms.TabPage();
            this.tabPage8 = new System.Windows.Forms.TabPage();
            this.tabPage9 = new System.Windows.Forms.TabPage();
            this.tabPage10 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbSair = new System.Windows.Forms.ToolStripButton();
            this.tsbSalvarEnviar = new System.Windows.Forms.ToolStripButton();
            this.tsbGuardar = new System.Windows.Forms.ToolStripButton();
            this.tsbAdicinar = new System.Windows.Forms.ToolStripButton();
            this.tsbAlterar = new System.Windows.Forms.ToolStripButton();
            this.tsbClearUpload = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluirPerm = new System.Windows.Forms.ToolStripButton();
            this.tsbRecuperarExcluido = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluir = new System.Windows.Forms.ToolStripButton();
            this.tsbSendUpload = new System.Windows.Forms.ToolStripButton();
            this.tslTotalResultado = new System.Windows.Forms.ToolStripLabel();
            this.tsbAtualizaGrid = new System.Windows.Forms.ToolStripButton();
            this.tsbFiltro = new System.Windows.Forms.ToolStripButton();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabControl2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatosDesgasteTempo)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // gspDesgasteTempo
            // 
            this.gspDesgasteTempo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gspDesgasteTempo.BackColor = System.Drawing.SystemColors.Window;
            this.gspDesgasteTempo.Location = new System.Drawing.Point(7, 7);
            this.gspDesgasteTempo.Margin = new System.Windows.Forms.Padding(4);
            this.gspDesgasteTempo.Name = "gspDesgasteTempo";
            this.gspDesgasteTempo.Size = new System.Drawing.Size(1202, 447);
            this.gspDesgasteTempo.TabIndex = 0;
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new System.Drawing.Point(10, 10);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(1);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(1245, 910);
            this.tabControl1.TabIndex = 1;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.tabControl2);
            this.tabPage1.Location = new System.Drawing.Point(4, 24);
            this.tabPage1.Margin = new System.Windows.Forms.Padding(4);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(4);
            this.tabPage1.Size = new System.Drawing.Size(1237, 882);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Desgaste";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabControl2
            // 
            this.tabControl2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl2.Controls.Add(this.tabPage3);
            this.tabControl2.Controls.Add(this.tabPage4);
            this.tabControl2.Controls.Add(this.tabPage5);
            this.tabControl2.Controls.Add(this.tabPage6);
            this.tabControl2.Controls.Add(this.tabPage7);
            this.tabControl2.Controls.Add(this.tabPage8);
            this.tabControl2.Controls.Add(this.tabPage9);
            this.tabControl2.Controls.Add(this.tabPage10);
            this.tabControl2.Location = new System.Drawing.Point(7, 7);
            this.tabControl2.Name = "tabControl2";
            this.tabControl2.SelectedIndex = 0;
            this.tabControl2.Size = new System.Drawing.Size(1223, 866);
            this.tabControl2.TabIndex = 2;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.dgvDatosDesgasteTempo);
            this.tabPage3.Controls.Add(this.gspDesgasteTempo);
            this.tabPage3.Location = new System.Drawing.Point(4, 24);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(1215, 838);
            this.tabPage3.TabIndex = 0;
            this.tabPage3.Text = "Desgaste vs Tempo";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // dgvDatosDesgasteTempo
            // 
            this.dgvDatosDesgasteTempo.AllowUserToAddRows = false;
            this.dgvDatosDesgasteTempo.AllowUserToDeleteRows = false;
            this.dgvDatosDesgasteTempo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvDatosDesgasteTempo.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvDatosDesgasteTempo.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDatosDesgasteTempo.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colPidTimestampUtc,
            this.colPidStatus,
            this.colPidDadoAtual,
            this.colPidWearRateMmH,
            this.colPidVidaBateria,
            this.colPidBatteryVoltage,
            this.colPidRssiIntensidadeSinalRecebido,
            this.colPidContadorNumeroPacote,
            this.colPidPacketLossPct,
            this.colPidLatencyMs,
            this.colPidTemperatureSensor,
            this.colPidAlertFlag,
            this.colPidCodigoProduto,
            this.colPidRevisaoProduto,
            this.colPidNomeSensorSoftware,
            this.colPidNumeroOrdemCompra,
            this.colPidIdArquivoProjetoSoftware,
            this.colPidIdModelo3dSoftware,
            this.colPidIdSensorSoftware,
            this.colPidIdDispositivoHardware,
            this.colPidDesvioDesgasteVsEsperadoPct,
            this.colPidQuantidadeMedicoesSugeridaRestante,
            this.colPidIntervaloMedicaoSugeridoHoras,
            this.colPidModoOtimizacaoBateria,
            this.colPidRawPayloadJson});
            this.dgvDatosDesgasteTempo.Location = new System.Drawing.Point(7, 461);
            this.dgvDatosDesgasteTempo.Name = "dgvDatosDesgasteTempo";
            this.dgvDatosDesgasteTempo.ReadOnly = true;
            this.dgvDatosDesgasteTempo.RowTemplate.Height = 23;
            this.dgvDatosDesgasteTempo.Size = new System.Drawing.Size(1202, 375);
            this.dgvDatosDesgasteTempo.TabIndex = 1;
            // 
            // colPidTimestampUtc
            // 
            this.colPidTimestampUtc.HeaderText = "Timestamp UTC";
            this.colPidTimestampUtc.Name = "colPidTimestampUtc";
            this.colPidTimestampUtc.ReadOnly = true;
            this.colPidTimestampUtc.Width = 150;
            // 
            // colPidStatus
            // 
            this.colPidStatus.HeaderText = "Status";
            this.colPidStatus.Name = "colPidStatus";
            this.colPidStatus.ReadOnly = true;
            this.colPidStatus.Width = 150;
            // 
            // colPidDadoAtual
            // 
            this.colPidDadoAtual.HeaderText = "Dado Atual";
            this.colPidDadoAtual.Name = "colPidDadoAtual";
            this.colPidDadoAtual.ReadOnly = true;
            this.colPidDadoAtual.Width = 150;
            // 
            // colPidWearRateMmH
            // 
            this.colPidWearRateMmH.HeaderText = "Taxa Desgaste (mm/h)";
            this.colPidWearRateMmH.Name = "colPidWearRateMmH";
            this.colPidWearRateMmH.ReadOnly = true;
            this.colPidWearRateMmH.Width = 165;
            // 
            // colPidVidaBateria
            // 
            this.colPidVidaBateria.HeaderText = "Vida Bateria";
            this.colPidVidaBateria.Name = "colPidVidaBateria";
            this.colPidVidaBateria.ReadOnly = true;
            this.colPidVidaBateria.Width = 120;
            // 
            // colPidBatteryVoltage
            // 
            this.colPidBatteryVoltage.HeaderText = "Voltagem Bateria";
            this.colPidBatteryVoltage.Name = "colPidBatteryVoltage";
            this.colPidBatteryVoltage.ReadOnly = true;
            this.colPidBatteryVoltage.Width = 150;
            // 
            // colPidRssiIntensidadeSinalRecebido
            // 
            this.colPidRssiIntensidadeSinalRecebido.HeaderText = "RSSI (Sinal Recebido)";
            this.colPidRssiIntensidadeSinalRecebido.Name = "colPidRssiIntensidadeSinalRecebido";
            this.colPidRssiIntensidadeSinalRecebido.ReadOnly = true;
            this.colPidRssiIntensidadeSinalRecebido.Width = 150;
            // 
            // colPidContadorNumeroPacote
            // 
            this.colPidContadorNumeroPacote.HeaderText = "Contador Pacote";
            this.colPidContadorNumeroPacote.Name = "colPidContadorNumeroPacote";
            this.colPidContadorNumeroPacote.ReadOnly = true;
            this.colPidContadorNumeroPacote.Width = 150;
            // 
            // colPidPacketLossPct
            // 
            this.colPidPacketLossPct.HeaderText = "Perda de Pacotes (%)";
            this.colPidPacketLossPct.Name = "colPidPacketLossPct";
            this.colPidPacketLossPct.ReadOnly = true;
            this.colPidPacketLossPct.Width = 150;
            // 
            // colPidLatencyMs
            // 
            this.colPidLatencyMs.HeaderText = "Latência (ms)";
            this.colPidLatencyMs.Name = "colPidLatencyMs";
            this.colPidLatencyMs.ReadOnly = true;
            this.colPidLatencyMs.Width = 150;
            // 
            // colPidTemperatureSensor
            // 
            this.colPidTemperatureSensor.HeaderText = "Temp. Sensor";
            this.colPidTemperatureSensor.Name = "colPidTemperatureSensor";
            this.colPidTemperatureSensor.ReadOnly = true;
            this.colPidTemperatureSensor.Width = 150;
            // 
            // colPidAlertFlag
            // 
            this.colPidAlertFlag.HeaderText = "Flag de Alerta";
            this.colPidAlertFlag.Name = "colPidAlertFlag";
            this.colPidAlertFlag.ReadOnly = true;
            this.colPidAlertFlag.Width = 150;
            // 
            // colPidCodigoProduto
            // 
            this.colPidCodigoProduto.HeaderText = "Código Produto";
            this.colPidCodigoProduto.Name = "colPidCodigoProduto";
            this.colPidCodigoProduto.ReadOnly = true;
            this.colPidCodigoProduto.Width = 130;
            // 
            // colPidRevisaoProduto
            // 
            this.colPidRevisaoProduto.HeaderText = "Revisão Produto";
            this.colPidRevisaoProduto.Name = "colPidRevisaoProduto";
            this.colPidRevisaoProduto.ReadOnly = true;
            this.colPidRevisaoProduto.Width = 130;
            // 
            // colPidNomeSensorSoftware
            // 
            this.colPidNomeSensorSoftware.HeaderText = "Nome Sensor";
            this.colPidNomeSensorSoftware.Name = "colPidNomeSensorSoftware";
            this.colPidNomeSensorSoftware.ReadOnly = true;
            this.colPidNomeSensorSoftware.Width = 280;
            // 
            // colPidNumeroOrdemCompra
            // 
            this.colPidNumeroOrdemCompra.HeaderText = "Número OC";
            this.colPidNumeroOrdemCompra.Name = "colPidNumeroOrdemCompra";
            this.colPidNumeroOrdemCompra.ReadOnly = true;
            this.colPidNumeroOrdemCompra.Width = 130;
            // 
            // colPidIdArquivoProjetoSoftware
            // 
            this.colPidIdArquivoProjetoSoftware.HeaderText = "ID Arquivo";
            this.colPidIdArquivoProjetoSoftware.Name = "colPidIdArquivoProjetoSoftware";
            this.colPidIdArquivoProjetoSoftware.ReadOnly = true;
            this.colPidIdArquivoProjetoSoftware.Width = 300;
            // 
            // colPidIdModelo3dSoftware
            // 
            this.colPidIdModelo3dSoftware.HeaderText = "ID Modelo 3D";
            this.colPidIdModelo3dSoftware.Name = "colPidIdModelo3dSoftware";
            this.colPidIdModelo3dSoftware.ReadOnly = true;
            this.colPidIdModelo3dSoftware.Width = 300;
            // 
            // colPidIdSensorSoftware
            // 
            this.colPidIdSensorSoftware.HeaderText = "ID Sensor";
            this.colPidIdSensorSoftware.Name = "colPidIdSensorSoftware";
            this.colPidIdSensorSoftware.ReadOnly = true;
            this.colPidIdSensorSoftware.Width = 240;
            // 
            // colPidIdDispositivoHardware
            // 
            this.colPidIdDispositivoHardware.HeaderText = "ID Dispositivo";
            this.colPidIdDispositivoHardware.Name = "colPidIdDispositivoHardware";
            this.colPidIdDispositivoHardware.ReadOnly = true;
            this.colPidIdDispositivoHardware.Width = 300;
            // 
            // colPidDesvioDesgasteVsEsperadoPct
            // 
            this.colPidDesvioDesgasteVsEsperadoPct.HeaderText = "Desvio Desgaste Esperado (%)";
            this.colPidDesvioDesgasteVsEsperadoPct.Name = "colPidDesvioDesgasteVsEsperadoPct";
            this.colPidDesvioDesgasteVsEsperadoPct.ReadOnly = true;
            this.colPidDesvioDesgasteVsEsperadoPct.Width = 230;
            // 
            // colPidQuantidadeMedicoesSugeridaRestante
            // 
            this.colPidQuantidadeMedicoesSugeridaRestante.HeaderText = "Qtd. Medições Sugeridas Restante";
            this.colPidQuantidadeMedicoesSugeridaRestante.Name = "colPidQuantidadeMedicoesSugeridaRestante";
            this.colPidQuantidadeMedicoesSugeridaRestante.ReadOnly = true;
            this.colPidQuantidadeMedicoesSugeridaRestante.Width = 230;
            // 
            // colPidIntervaloMedicaoSugeridoHoras
            // 
            this.colPidIntervaloMedicaoSugeridoHoras.HeaderText = "Intervalo Medição Sugerido (h)";
            this.colPidIntervaloMedicaoSugeridoHoras.Name = "colPidIntervaloMedicaoSugeridoHoras";
            this.colPidIntervaloMedicaoSugeridoHoras.ReadOnly = true;
            this.colPidIntervaloMedicaoSugeridoHoras.Width = 230;
            // 
            // colPidModoOtimizacaoBateria
            // 
            this.colPidModoOtimizacaoBateria.HeaderText = "Modo Otimização Bateria";
            this.colPidModoOtimizacaoBateria.Name = "colPidModoOtimizacaoBateria";
            this.colPidModoOtimizacaoBateria.ReadOnly = true;
            this.colPidModoOtimizacaoBateria.Width = 230;
            // 
            // colPidRawPayloadJson
            // 
            this.colPidRawPayloadJson.HeaderText = "Payload Raw (JSON)";
            this.colPidRawPayloadJson.Name = "colPidRawPayloadJson";
            this.colPidRawPayloadJson.ReadOnly = true;
            this.colPidRawPayloadJson.Width = 350;
            // 
            // tabPage4
            // 
            this.tabPage4.Location = new System.Drawing.Point(4, 24);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage4.Size = new System.Drawing.Size(1215, 838);
            this.tabPage4.TabIndex = 1;
            this.tabPage4.Text = "Taxa de desgaste vs Tempo";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // tabPage5
            // 
            this.tabPage5.Location = new System.Drawing.Point(4, 24);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage5.Size = new System.Drawing.Size(1215, 838);
            this.tabPage5.TabIndex = 2;
            this.tabPage5.Text = "Aceleração do desgaste";
            this.tabPage5.UseVisualStyleBackColor = true;
            // 
            // tabPage6
            // 
            this.tabPage6.Location = new System.Drawing.Point(4, 24);
            this.tabPage6.Name = "tabPage6";
            this.tabPage6.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage6.Size = new System.Drawing.Size(1215, 838);
            this.tabPage6.TabIndex = 3;
            this.tabPage6.Text = "Desgaste acumulado";
            this.tabPage6.UseVisualStyleBackColor = true;
            // 
            // tabPage7
            // 
            this.tabPage7.Location = new System.Drawing.Point(4, 24);
            this.tabPage7.Name = "tabPage7";
            this.tabPage7.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage7.Size = new System.Drawing.Size(1215, 838);
            this.tabPage7.TabIndex = 4;
            this.tabPage7.Text = "Comparação entre sensores";
            this.tabPage7.UseVisualStyleBackColor = true;
            // 
            // tabPage8
            // 
            this.tabPage8.Location = new System.Drawing.Point(4, 24);
            this.tabPage8.Name = "tabPage8";
            this.tabPage8.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage8.Size = new System.Drawing.Size(1215, 838);
            this.tabPage8.TabIndex = 5;
            this.tabPage8.Text = "Desgaste vs temperatura";
            this.tabPage8.UseVisualStyleBackColor = true;
            // 
            // tabPage9
            // 
            this.tabPage9.Location = new System.Drawing.Point(4, 24);
            this.tabPage9.Name = "tabPage9";
            this.tabPage9.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage9.Size = new System.Drawing.Size(1215, 838);
            this.tabPage9.TabIndex = 6;
            this.tabPage9.Text = "Desgaste vs eventos";
            this.tabPage9.UseVisualStyleBackColor = true;
            // 
            // tabPage10
            // 
            this.tabPage10.Location = new System.Drawing.Point(4, 24);
            this.tabPage10.Name = "tabPage10";
            this.tabPage10.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage10.Size = new System.Drawing.Size(1215, 838);
            this.tabPage10.TabIndex = 7;
            this.tabPage10.Text = "Projeção de falha";
            this.tabPage10.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Location = new System.Drawing.Point(4, 24);
            this.tabPage2.Margin = new System.Windows.Forms.Padding(4);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(4);
            this.tabPage2.Size = new System.Drawing.Size(1237, 882);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Bateria";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbProgressBar,
            this.toolStripLabel,
            this.toolStripSeparator1,
            this.tsbSair,
            this.tsbSalvarEnviar,
            this.tsbGuardar,
            this.tsbAdicinar,
            this.tsbAlterar,
            this.tsbClearUpload,
            this.tsbExcluirPerm,
            this.tsbRecuperarExcluido,
            this.tsbExcluir,
            this.tsbSendUpload,
            this.tslTotalResultado,
            this.tsbAtualizaGrid,
            this.tsbFiltro});
            this.toolStrip1.Location = new System.Drawing.Point(0, 928);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1265, 31);
            this.toolStrip1.TabIndex = 14;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsbProgressBar
            // 
            this.tsbProgressBar.Name = "tsbProgressBar";
            this.tsbProgressBar.Size = new System.Drawing.Size(117, 28);
            // 
            // toolStripLabel
            // 
            this.toolStripLabel.Name = "toolStripLabel";
            this.toolStripLabel.Size = new System.Drawing.Size(17, 28);
            this.toolStripLabel.Text = "%";
            this.toolStripLabel.Visible = false;
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
            this.toolStripSeparator1.Visible = false;
            // 
            // tsbSair
            // 
            this.tsbSair.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSair.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSair.Image = global::LANLENOR.Properties.Resources.Sair_cancelar;
            this.tsbSair.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSair.Name = "tsbSair";
            this.tsbSair.Size = new System.Drawing.Size(23, 28);
            this.tsbSair.Text = "Cerrar";
            // 
            // tsbSalvarEnviar
            // 
            this.tsbSalvarEnviar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSalvarEnviar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSalvarEnviar.Image = global::LANLENOR.Properties.Resources.salvar_enviar;
            this.tsbSalvarEnviar.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSalvarEnviar.Name = "tsbSalvarEnviar";
            this.tsbSalvarEnviar.Size = new System.Drawing.Size(23, 28);
            this.tsbSalvarEnviar.Text = "Guardar y Enviar";
            this.tsbSalvarEnviar.Visible = false;
            // 
            // tsbGuardar
            // 
            this.tsbGuardar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbGuardar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbGuardar.Image = global::LANLENOR.Properties.Resources.salvar;
            this.tsbGuardar.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbGuardar.Name = "tsbGuardar";
            this.tsbGuardar.Size = new System.Drawing.Size(23, 28);
            this.tsbGuardar.Text = "Guardar";
            this.tsbGuardar.Visible = false;
            // 
            // tsbAdicinar
            // 
            this.tsbAdicinar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAdicinar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAdicinar.Image = global::LANLENOR.Properties.Resources.agregar;
            this.tsbAdicinar.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbAdicinar.Name = "tsbAdicinar";
            this.tsbAdicinar.Size = new System.Drawing.Size(23, 28);
            this.tsbAdicinar.Text = "Agregar";
            this.tsbAdicinar.Visible = false;
            // 
            // tsbAlterar
            // 
            this.tsbAlterar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAlterar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAlterar.Image = global::LANLENOR.Properties.Resources.alterar;
            this.tsbAlterar.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbAlterar.Name = "tsbAlterar";
            this.tsbAlterar.Size = new System.Drawing.Size(23, 28);
            this.tsbAlterar.Text = "Alterar";
            this.tsbAlterar.ToolTipText = "Alterar";
            this.tsbAlterar.Visible = false;
            // 
            // tsbClearUpload
            // 
            this.tsbClearUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbClearUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbClearUpload.Image = global::LANLENOR.Properties.Resources.clear_upload;
            this.tsbClearUpload.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbClearUpload.Name = "tsbClearUpload";
            this.tsbClearUpload.Size = new System.Drawing.Size(23, 28);
            this.tsbClearUpload.Text = "Limpiar Memoria";
            this.tsbClearUpload.Visible = false;
            // 
            // tsbRecuperarExcluido
            // 
            this.tsbRecuperarExcluido.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbRecuperarExcluido.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRecuperarExcluido.Image = global::LANLENOR.Properties.Resources.icons8_reestablecer_las_bases_de_datos_30;
            resources.ApplyResources(this.tsbRecuperarExcluido, "tsbRecuperarExcluido");
            this.tsbRecuperarExcluido.Name = "tsbRecuperarExcluido";
            // 
            // tsbExcluirPerm
            // 
            this.tsbExcluirPerm.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluirPerm.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluirPerm.Image = global::LANLENOR.Properties.Resources.deletar_permanente;
            this.tsbExcluirPerm.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbExcluirPerm.Name = "tsbExcluirPerm";
            this.tsbExcluirPerm.Size = new System.Drawing.Size(23, 28);
            this.tsbExcluirPerm.Text = "toolStripButton1";
            this.tsbExcluirPerm.Visible = false;
            // 
            // tsbExcluir
            // 
            this.tsbExcluir.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluir.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluir.Image = global::LANLENOR.Properties.Resources.deletar;
            this.tsbExcluir.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbExcluir.Name = "tsbExcluir";
            this.tsbExcluir.Size = new System.Drawing.Size(23, 28);
            this.tsbExcluir.Text = "Excluir";
            this.tsbExcluir.ToolTipText = "Excluir";
            this.tsbExcluir.Visible = false;
            // 
            // tsbSendUpload
            // 
            this.tsbSendUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSendUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSendUpload.Image = global::LANLENOR.Properties.Resources.send_upload;
            this.tsbSendUpload.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSendUpload.Name = "tsbSendUpload";
            this.tsbSendUpload.Size = new System.Drawing.Size(23, 28);
            this.tsbSendUpload.Text = "Upload";
            this.tsbSendUpload.Click += new System.EventHandler(this.tsbSendUpload_Click);
            // 
            // tslTotalResultado
            // 
            this.tslTotalResultado.Name = "tslTotalResultado";
            this.tslTotalResultado.Size = new System.Drawing.Size(96, 28);
            this.tslTotalResultado.Text = "tslTotalResultado";
            this.tslTotalResultado.Visible = false;
            // 
            // tsbAtualizaGrid
            // 
            this.tsbAtualizaGrid.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAtualizaGrid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAtualizaGrid.Image = global::LANLENOR.Properties.Resources.atualizar;
            this.tsbAtualizaGrid.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbAtualizaGrid.Name = "tsbAtualizaGrid";
            this.tsbAtualizaGrid.Size = new System.Drawing.Size(23, 28);
            this.tsbAtualizaGrid.Text = "toolStripButton1";
            this.tsbAtualizaGrid.Visible = false;
            // 
            // tsbFiltro
            // 
            this.tsbFiltro.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbFiltro.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbFiltro.Image = global::LANLENOR.Properties.Resources.filtrar;
            this.tsbFiltro.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbFiltro.Name = "tsbFiltro";
            this.tsbFiltro.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tsbFiltro.Size = new System.Drawing.Size(23, 28);
            this.tsbFiltro.Text = "Filtro";
            this.tsbFiltro.Click += new System.EventHandler(this.tsbFiltro_Click);
            // 
            // graficoSensor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(1265, 959);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.tabControl1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "graficoSensor";
            this.Opacity = 0.95D;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Graficos de Controle";
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabControl2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatosDesgasteTempo)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private ScottPlot.WinForms.FormsPlot gspDesgasteTempo;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.DataGridView dgvDatosDesgasteTempo;
        private System.Windows.Forms.TabControl tabControl2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.TabPage tabPage5;
        private System.Windows.Forms.TabPage tabPage6;
        private System.Windows.Forms.TabPage tabPage7;
        private System.Windows.Forms.TabPage tabPage8;
        private System.Windows.Forms.TabPage tabPage9;
        private System.Windows.Forms.TabPage tabPage10;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripProgressBar tsbProgressBar;
        private System.Windows.Forms.ToolStripLabel toolStripLabel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tsbSair;
        private System.Windows.Forms.ToolStripButton tsbSalvarEnviar;
        private System.Windows.Forms.ToolStripButton tsbGuardar;
        private System.Windows.Forms.ToolStripButton tsbAdicinar;
        private System.Windows.Forms.ToolStripButton tsbAlterar;
        private System.Windows.Forms.ToolStripButton tsbClearUpload;
        private System.Windows.Forms.ToolStripButton tsbExcluirPerm;
        private System.Windows.Forms.ToolStripButton tsbRecuperarExcluido;
        private System.Windows.Forms.ToolStripButton tsbExcluir;
        private System.Windows.Forms.ToolStripButton tsbSendUpload;
        private System.Windows.Forms.ToolStripLabel tslTotalResultado;
        private System.Windows.Forms.ToolStripButton tsbAtualizaGrid;
        private System.Windows.Forms.ToolStripButton tsbFiltro;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidTimestampUtc;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidStatus;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidDadoAtual;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidWearRateMmH;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidVidaBateria;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidBatteryVoltage;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidRssiIntensidadeSinalRecebido;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidContadorNumeroPacote;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidPacketLossPct;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidLatencyMs;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidTemperatureSensor;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidAlertFlag;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidCodigoProduto;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidRevisaoProduto;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidNomeSensorSoftware;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidNumeroOrdemCompra;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidIdArquivoProjetoSoftware;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidIdModelo3dSoftware;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidIdSensorSoftware;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidIdDispositivoHardware;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidDesvioDesgasteVsEsperadoPct;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidQuantidadeMedicoesSugeridaRestante;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidIntervaloMedicaoSugeridoHoras;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidModoOtimizacaoBateria;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPidRawPayloadJson;
    }
}
