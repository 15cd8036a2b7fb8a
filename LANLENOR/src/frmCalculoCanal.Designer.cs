namespace LANLENOR
{
    partial class frmCalculoCanal
    {
        /// <summary>
        /// Variável de designer necessária.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Limpar os recursos que estão sendo usados.
        /// </summary>
        /// <param name="disposing">true se recursos gerenciados devem ser descartados; caso contrário, false.</param>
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
        /// Método necessário para suporte do Designer - não modifique 
        /// o conteúdo deste método com o editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCalculoCanal));
            this.pnl_toolStrip = new System.Windows.Forms.Panel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbSair = new System.Windows.Forms.ToolStripButton();
            this.tsbInstalAtualizaSoftware = new System.Windows.Forms.ToolStripButton();
            this.tsbGuardar = new System.Windows.Forms.ToolStripButton();
            this.tsbAdicinar = new System.Windows.Forms.ToolStripButton();
            this.tsbAlterar = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluir = new System.Windows.Forms.ToolStripButton();
            this.tsbConectar = new System.Windows.Forms.ToolStripButton();
            this.tsbTestarConexao = new System.Windows.Forms.ToolStripButton();
            this.tsbSendUpload = new System.Windows.Forms.ToolStripButton();
            this.tsbClearUpload = new System.Windows.Forms.ToolStripButton();
            this.tsbImgStatusConexao = new System.Windows.Forms.ToolStripButton();
            this.tslStatusConexao = new System.Windows.Forms.ToolStripLabel();
            this.tsbAtualizarSoftware = new System.Windows.Forms.ToolStripButton();
            this.aux_1 = new System.Windows.Forms.ToolStripButton();
            this.pnl_edt = new System.Windows.Forms.Panel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblQntCanalEntradaTeste = new System.Windows.Forms.Label();
            this.lblDiamAreaTotalCanalDeEntradaCircularizada = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.lblVazaoCanalDescida = new System.Windows.Forms.Label();
            this.lblVazaoVolumetricaUmaEntrada = new System.Windows.Forms.Label();
            this.lblDiametroCanalDescida = new System.Windows.Forms.Label();
            this.lblQntCanalEntrada = new System.Windows.Forms.Label();
            this.lblVazaoMassica = new System.Windows.Forms.Label();
            this.lblVazaoVolumetrica = new System.Windows.Forms.Label();
            this.lblTempoEnchimentoMedio = new System.Windows.Forms.Label();
            this.lblPesoTotal = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label16 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.txtVelocidadeObjetivoCanalEntrada = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txtTempoEnchimento = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtDensidade = new System.Windows.Forms.TextBox();
            this.txtPesoCanal = new System.Windows.Forms.TextBox();
            this.txtPesoPeca = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblDiametroSaidaMetalPanela = new System.Windows.Forms.Label();
            this.lblDiametroCanalDescida_2 = new System.Windows.Forms.Label();
            this.lblVelocidadeFunil = new System.Windows.Forms.Label();
            this.lblVelocidadeMaxCanalDescida = new System.Windows.Forms.Label();
            this.txtAlturaCanalAtaque = new System.Windows.Forms.TextBox();
            this.txtLarguraCanalAtaque = new System.Windows.Forms.TextBox();
            this.txtDiamInternoPanela = new System.Windows.Forms.TextBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.txtDiamInferiorSaidaMetalPanela = new System.Windows.Forms.TextBox();
            this.txtAlturaQuedaMaxCanal = new System.Windows.Forms.TextBox();
            this.txtAlturaQuedaAteFunil = new System.Windows.Forms.TextBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblAreaTotalCanalEntrada = new System.Windows.Forms.Label();
            this.lblAreaCanalAtaque = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.textBox6 = new System.Windows.Forms.TextBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.pnl_toolStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.pnl_edt.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.tabPage2.SuspendLayout();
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
            this.toolStripProgressBar1,
            this.toolStripLabel,
            this.toolStripSeparator1,
            this.tsbSair,
            this.tsbInstalAtualizaSoftware,
            this.tsbGuardar,
            this.tsbAdicinar,
            this.tsbAlterar,
            this.tsbExcluir,
            this.tsbConectar,
            this.tsbTestarConexao,
            this.tsbSendUpload,
            this.tsbClearUpload,
            this.tsbImgStatusConexao,
            this.tslStatusConexao,
            this.tsbAtualizarSoftware,
            this.aux_1});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            resources.ApplyResources(this.toolStripProgressBar1, "toolStripProgressBar1");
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
            // tsbInstalAtualizaSoftware
            // 
            this.tsbInstalAtualizaSoftware.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbInstalAtualizaSoftware.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbInstalAtualizaSoftware.Image = global::LANLENOR.Properties.Resources.salvar_enviar;
            resources.ApplyResources(this.tsbInstalAtualizaSoftware, "tsbInstalAtualizaSoftware");
            this.tsbInstalAtualizaSoftware.Name = "tsbInstalAtualizaSoftware";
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
            // 
            // tsbAlterar
            // 
            this.tsbAlterar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAlterar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAlterar.Image = global::LANLENOR.Properties.Resources.alterar;
            resources.ApplyResources(this.tsbAlterar, "tsbAlterar");
            this.tsbAlterar.Name = "tsbAlterar";
            // 
            // tsbExcluir
            // 
            this.tsbExcluir.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluir.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluir.Image = global::LANLENOR.Properties.Resources.deletar;
            resources.ApplyResources(this.tsbExcluir, "tsbExcluir");
            this.tsbExcluir.Name = "tsbExcluir";
            // 
            // tsbConectar
            // 
            this.tsbConectar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbConectar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbConectar.Image = global::LANLENOR.Properties.Resources.conexao1;
            resources.ApplyResources(this.tsbConectar, "tsbConectar");
            this.tsbConectar.Name = "tsbConectar";
            // 
            // tsbTestarConexao
            // 
            this.tsbTestarConexao.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbTestarConexao.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbTestarConexao.Image = global::LANLENOR.Properties.Resources.testar1;
            resources.ApplyResources(this.tsbTestarConexao, "tsbTestarConexao");
            this.tsbTestarConexao.Name = "tsbTestarConexao";
            this.tsbTestarConexao.Click += new System.EventHandler(this.tsbTestarConexao_Click);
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
            // tsbImgStatusConexao
            // 
            this.tsbImgStatusConexao.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbImgStatusConexao.Image = global::LANLENOR.Properties.Resources.icons8_circulo_25;
            resources.ApplyResources(this.tsbImgStatusConexao, "tsbImgStatusConexao");
            this.tsbImgStatusConexao.Name = "tsbImgStatusConexao";
            // 
            // tslStatusConexao
            // 
            this.tslStatusConexao.Name = "tslStatusConexao";
            resources.ApplyResources(this.tslStatusConexao, "tslStatusConexao");
            // 
            // tsbAtualizarSoftware
            // 
            this.tsbAtualizarSoftware.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAtualizarSoftware.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAtualizarSoftware.Image = global::LANLENOR.Properties.Resources.icons8_instalador_de_software_50;
            resources.ApplyResources(this.tsbAtualizarSoftware, "tsbAtualizarSoftware");
            this.tsbAtualizarSoftware.Name = "tsbAtualizarSoftware";
            this.tsbAtualizarSoftware.Click += new System.EventHandler(this.tsbAtualizarSoftware_Click);
            // 
            // aux_1
            // 
            this.aux_1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.aux_1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.aux_1.Image = global::LANLENOR.Properties.Resources.b1;
            resources.ApplyResources(this.aux_1, "aux_1");
            this.aux_1.Name = "aux_1";
            this.aux_1.Click += new System.EventHandler(this.aux_1_Click);
            // 
            // pnl_edt
            // 
            resources.ApplyResources(this.pnl_edt, "pnl_edt");
            this.pnl_edt.BackColor = System.Drawing.SystemColors.Window;
            this.pnl_edt.Controls.Add(this.tabControl1);
            this.pnl_edt.Name = "pnl_edt";
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBox3);
            this.tabPage1.Controls.Add(this.groupBox2);
            this.tabPage1.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.label15);
            this.groupBox3.Controls.Add(this.label14);
            this.groupBox3.Controls.Add(this.label13);
            this.groupBox3.Controls.Add(this.label18);
            this.groupBox3.Controls.Add(this.label17);
            this.groupBox3.Controls.Add(this.label19);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.lblQntCanalEntradaTeste);
            this.groupBox3.Controls.Add(this.lblDiamAreaTotalCanalDeEntradaCircularizada);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.lblVazaoCanalDescida);
            this.groupBox3.Controls.Add(this.lblVazaoVolumetricaUmaEntrada);
            this.groupBox3.Controls.Add(this.lblDiametroCanalDescida);
            this.groupBox3.Controls.Add(this.lblQntCanalEntrada);
            this.groupBox3.Controls.Add(this.lblVazaoMassica);
            this.groupBox3.Controls.Add(this.lblVazaoVolumetrica);
            this.groupBox3.Controls.Add(this.lblTempoEnchimentoMedio);
            this.groupBox3.Controls.Add(this.lblPesoTotal);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // lblQntCanalEntradaTeste
            // 
            resources.ApplyResources(this.lblQntCanalEntradaTeste, "lblQntCanalEntradaTeste");
            this.lblQntCanalEntradaTeste.Name = "lblQntCanalEntradaTeste";
            // 
            // lblDiamAreaTotalCanalDeEntradaCircularizada
            // 
            resources.ApplyResources(this.lblDiamAreaTotalCanalDeEntradaCircularizada, "lblDiamAreaTotalCanalDeEntradaCircularizada");
            this.lblDiamAreaTotalCanalDeEntradaCircularizada.Name = "lblDiamAreaTotalCanalDeEntradaCircularizada";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // lblVazaoCanalDescida
            // 
            resources.ApplyResources(this.lblVazaoCanalDescida, "lblVazaoCanalDescida");
            this.lblVazaoCanalDescida.Name = "lblVazaoCanalDescida";
            // 
            // lblVazaoVolumetricaUmaEntrada
            // 
            resources.ApplyResources(this.lblVazaoVolumetricaUmaEntrada, "lblVazaoVolumetricaUmaEntrada");
            this.lblVazaoVolumetricaUmaEntrada.Name = "lblVazaoVolumetricaUmaEntrada";
            // 
            // lblDiametroCanalDescida
            // 
            resources.ApplyResources(this.lblDiametroCanalDescida, "lblDiametroCanalDescida");
            this.lblDiametroCanalDescida.Name = "lblDiametroCanalDescida";
            // 
            // lblQntCanalEntrada
            // 
            resources.ApplyResources(this.lblQntCanalEntrada, "lblQntCanalEntrada");
            this.lblQntCanalEntrada.Name = "lblQntCanalEntrada";
            // 
            // lblVazaoMassica
            // 
            resources.ApplyResources(this.lblVazaoMassica, "lblVazaoMassica");
            this.lblVazaoMassica.Name = "lblVazaoMassica";
            this.lblVazaoMassica.Click += new System.EventHandler(this.lblVazaoMassica_Click);
            // 
            // lblVazaoVolumetrica
            // 
            resources.ApplyResources(this.lblVazaoVolumetrica, "lblVazaoVolumetrica");
            this.lblVazaoVolumetrica.Name = "lblVazaoVolumetrica";
            // 
            // lblTempoEnchimentoMedio
            // 
            resources.ApplyResources(this.lblTempoEnchimentoMedio, "lblTempoEnchimentoMedio");
            this.lblTempoEnchimentoMedio.Name = "lblTempoEnchimentoMedio";
            // 
            // lblPesoTotal
            // 
            resources.ApplyResources(this.lblPesoTotal, "lblPesoTotal");
            this.lblPesoTotal.Name = "lblPesoTotal";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.label16);
            this.groupBox2.Controls.Add(this.label11);
            this.groupBox2.Controls.Add(this.label12);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.txtVelocidadeObjetivoCanalEntrada);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.txtTempoEnchimento);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.txtDensidade);
            this.groupBox2.Controls.Add(this.txtPesoCanal);
            this.groupBox2.Controls.Add(this.txtPesoPeca);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // txtVelocidadeObjetivoCanalEntrada
            // 
            resources.ApplyResources(this.txtVelocidadeObjetivoCanalEntrada, "txtVelocidadeObjetivoCanalEntrada");
            this.txtVelocidadeObjetivoCanalEntrada.Name = "txtVelocidadeObjetivoCanalEntrada";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // txtTempoEnchimento
            // 
            resources.ApplyResources(this.txtTempoEnchimento, "txtTempoEnchimento");
            this.txtTempoEnchimento.Name = "txtTempoEnchimento";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // txtDensidade
            // 
            resources.ApplyResources(this.txtDensidade, "txtDensidade");
            this.txtDensidade.Name = "txtDensidade";
            // 
            // txtPesoCanal
            // 
            resources.ApplyResources(this.txtPesoCanal, "txtPesoCanal");
            this.txtPesoCanal.Name = "txtPesoCanal";
            this.txtPesoCanal.TextChanged += new System.EventHandler(this.CalcularPesoTotal);
            // 
            // txtPesoPeca
            // 
            resources.ApplyResources(this.txtPesoPeca, "txtPesoPeca");
            this.txtPesoPeca.Name = "txtPesoPeca";
            this.txtPesoPeca.TextChanged += new System.EventHandler(this.CalcularPesoTotal);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lblDiametroSaidaMetalPanela);
            this.groupBox1.Controls.Add(this.lblDiametroCanalDescida_2);
            this.groupBox1.Controls.Add(this.lblVelocidadeFunil);
            this.groupBox1.Controls.Add(this.lblVelocidadeMaxCanalDescida);
            this.groupBox1.Controls.Add(this.txtAlturaCanalAtaque);
            this.groupBox1.Controls.Add(this.txtLarguraCanalAtaque);
            this.groupBox1.Controls.Add(this.txtDiamInternoPanela);
            this.groupBox1.Controls.Add(this.textBox1);
            this.groupBox1.Controls.Add(this.txtDiamInferiorSaidaMetalPanela);
            this.groupBox1.Controls.Add(this.txtAlturaQuedaMaxCanal);
            this.groupBox1.Controls.Add(this.txtAlturaQuedaAteFunil);
            this.groupBox1.Controls.Add(this.pictureBox2);
            this.groupBox1.Controls.Add(this.pictureBox3);
            this.groupBox1.Controls.Add(this.pictureBox1);
            this.groupBox1.Controls.Add(this.lblAreaTotalCanalEntrada);
            this.groupBox1.Controls.Add(this.lblAreaCanalAtaque);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // lblDiametroSaidaMetalPanela
            // 
            resources.ApplyResources(this.lblDiametroSaidaMetalPanela, "lblDiametroSaidaMetalPanela");
            this.lblDiametroSaidaMetalPanela.Name = "lblDiametroSaidaMetalPanela";
            // 
            // lblDiametroCanalDescida_2
            // 
            resources.ApplyResources(this.lblDiametroCanalDescida_2, "lblDiametroCanalDescida_2");
            this.lblDiametroCanalDescida_2.Name = "lblDiametroCanalDescida_2";
            // 
            // lblVelocidadeFunil
            // 
            resources.ApplyResources(this.lblVelocidadeFunil, "lblVelocidadeFunil");
            this.lblVelocidadeFunil.Name = "lblVelocidadeFunil";
            // 
            // lblVelocidadeMaxCanalDescida
            // 
            resources.ApplyResources(this.lblVelocidadeMaxCanalDescida, "lblVelocidadeMaxCanalDescida");
            this.lblVelocidadeMaxCanalDescida.Name = "lblVelocidadeMaxCanalDescida";
            // 
            // txtAlturaCanalAtaque
            // 
            resources.ApplyResources(this.txtAlturaCanalAtaque, "txtAlturaCanalAtaque");
            this.txtAlturaCanalAtaque.Name = "txtAlturaCanalAtaque";
            // 
            // txtLarguraCanalAtaque
            // 
            resources.ApplyResources(this.txtLarguraCanalAtaque, "txtLarguraCanalAtaque");
            this.txtLarguraCanalAtaque.Name = "txtLarguraCanalAtaque";
            // 
            // txtDiamInternoPanela
            // 
            resources.ApplyResources(this.txtDiamInternoPanela, "txtDiamInternoPanela");
            this.txtDiamInternoPanela.Name = "txtDiamInternoPanela";
            this.txtDiamInternoPanela.Click += new System.EventHandler(this.txtDiamInternoPanela_Click);
            this.txtDiamInternoPanela.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtDiamInternoPanela_KeyPress);
            // 
            // textBox1
            // 
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.Name = "textBox1";
            // 
            // txtDiamInferiorSaidaMetalPanela
            // 
            resources.ApplyResources(this.txtDiamInferiorSaidaMetalPanela, "txtDiamInferiorSaidaMetalPanela");
            this.txtDiamInferiorSaidaMetalPanela.Name = "txtDiamInferiorSaidaMetalPanela";
            this.txtDiamInferiorSaidaMetalPanela.Click += new System.EventHandler(this.txtDiamInferiorSaidaMetalPanela_Click);
            this.txtDiamInferiorSaidaMetalPanela.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtDiamInferiorSaidaMetalPanela_KeyPress);
            // 
            // txtAlturaQuedaMaxCanal
            // 
            resources.ApplyResources(this.txtAlturaQuedaMaxCanal, "txtAlturaQuedaMaxCanal");
            this.txtAlturaQuedaMaxCanal.Name = "txtAlturaQuedaMaxCanal";
            // 
            // txtAlturaQuedaAteFunil
            // 
            resources.ApplyResources(this.txtAlturaQuedaAteFunil, "txtAlturaQuedaAteFunil");
            this.txtAlturaQuedaAteFunil.Name = "txtAlturaQuedaAteFunil";
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = global::LANLENOR.Properties.Resources.Canal;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox3
            // 
            this.pictureBox3.Image = global::LANLENOR.Properties.Resources.Ataque_2;
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::LANLENOR.Properties.Resources.Cucharra_Funil_4;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // lblAreaTotalCanalEntrada
            // 
            resources.ApplyResources(this.lblAreaTotalCanalEntrada, "lblAreaTotalCanalEntrada");
            this.lblAreaTotalCanalEntrada.Name = "lblAreaTotalCanalEntrada";
            // 
            // lblAreaCanalAtaque
            // 
            resources.ApplyResources(this.lblAreaCanalAtaque, "lblAreaCanalAtaque");
            this.lblAreaCanalAtaque.Name = "lblAreaCanalAtaque";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.textBox6);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // textBox6
            // 
            resources.ApplyResources(this.textBox6, "textBox6");
            this.textBox6.Name = "textBox6";
            this.textBox6.ReadOnly = true;
            // 
            // tabPage3
            // 
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // frmCalculoCanal
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnl_toolStrip);
            this.Controls.Add(this.pnl_edt);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmCalculoCanal";
            this.Opacity = 0.98D;
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.frmCalculoCanal_Load);
            this.pnl_toolStrip.ResumeLayout(false);
            this.pnl_toolStrip.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.pnl_edt.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        public static int ROW_HEIGTH = 20;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tsbSair;
        private System.Windows.Forms.ToolStripButton tsbInstalAtualizaSoftware;
        private System.Windows.Forms.ToolStripButton tsbGuardar;
        private System.Windows.Forms.ToolStripButton tsbAdicinar;
        private System.Windows.Forms.ToolStripButton tsbSendUpload;
        private System.Windows.Forms.ToolStripButton tsbClearUpload;
        private System.Windows.Forms.Panel pnl_edt;
        private System.Windows.Forms.Panel pnl_toolStrip;
        private System.Windows.Forms.ToolStripButton tsbAlterar;
        private System.Windows.Forms.ToolStripButton tsbExcluir;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.ToolStripButton tsbConectar;
        private System.Windows.Forms.ToolStripButton tsbTestarConexao;
        private System.Windows.Forms.ToolStripButton tsbImgStatusConexao;
        private System.Windows.Forms.ToolStripLabel tslStatusConexao;
        private System.Windows.Forms.TextBox txtCoefDescarga;
        private System.Windows.Forms.TextBox txtFatorTempoEnchimento;
        private System.Windows.Forms.TextBox txtAlturaPecaAcimaAtaque;
        private System.Windows.Forms.TextBox txtAlturaTotalPeca;
        private System.Windows.Forms.TextBox txtManualUso;
        private System.Windows.Forms.Label lblDiamTopoDescida;
        private System.Windows.Forms.Label lblRelacaoChokeAtaques;
        private System.Windows.Forms.Label lblAlturaMinMetalPanela;
        private System.Windows.Forms.ToolStripButton tsbAtualizarSoftware;
        private System.Windows.Forms.ToolStripButton aux_1;
        private System.Drawing.Color corPadraoResultado;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox txtAlturaQuedaMaxCanal;
        private System.Windows.Forms.TextBox txtAlturaQuedaAteFunil;
        private System.Windows.Forms.TextBox txtAlturaCanalAtaque;
        private System.Windows.Forms.TextBox txtLarguraCanalAtaque;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtPesoPeca;
        private System.Windows.Forms.Label lblPesoTotal;
        private System.Windows.Forms.TextBox txtDensidade;
        private System.Windows.Forms.TextBox txtPesoCanal;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label lblTempoEnchimentoMedio;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TextBox textBox6;
        private System.Windows.Forms.Label lblVazaoVolumetrica;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label lblVazaoMassica;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label lblQntCanalEntrada;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label lblVazaoVolumetricaUmaEntrada;
        private System.Windows.Forms.Label lblAreaCanalAtaque;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label lblDiametroCanalDescida;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtTempoEnchimento;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label lblVazaoCanalDescida;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label lblDiamAreaTotalCanalDeEntradaCircularizada;
        private System.Windows.Forms.Label lblAreaTotalCanalEntrada;
        private System.Windows.Forms.Label lblVelocidadeMaxCanalDescida;
        private System.Windows.Forms.Label lblDiametroCanalDescida_2;
        private System.Windows.Forms.Label lblVelocidadeFunil;
        private System.Windows.Forms.Label lblDiametroSaidaMetalPanela;
        private System.Windows.Forms.TextBox txtDiamInferiorSaidaMetalPanela;
        private System.Windows.Forms.TextBox txtDiamInternoPanela;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox txtVelocidadeObjetivoCanalEntrada;
        private System.Windows.Forms.Label lblQntCanalEntradaTeste;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TabPage tabPage3;
    }
}
