using System.Windows.Forms;
using System.Drawing;

namespace LANLENOR
{
    public partial class frmAprovacao : Form, Class.IFormularioTraduzivel
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmAprovacao));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.pnl_toolStrip = new System.Windows.Forms.Panel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.tssTotalResultado = new System.Windows.Forms.ToolStripSeparator();
            this.tslTotalResultado = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbSair = new System.Windows.Forms.ToolStripButton();
            this.tsbAtualizar = new System.Windows.Forms.ToolStripButton();
            this.tsbAdicionarAnexo = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluirAnexo = new System.Windows.Forms.ToolStripButton();
            this.tsbLimpar = new System.Windows.Forms.ToolStripButton();
            this.pnl_filtros = new System.Windows.Forms.Panel();
            this.btnOpenFrmGrupoFuncional = new System.Windows.Forms.Button();
            this.txtGrupo = new System.Windows.Forms.TextBox();
            this.dtpPeriodoFim = new System.Windows.Forms.DateTimePicker();
            this.lbl_periodo_hasta = new System.Windows.Forms.Label();
            this.dtpPeriodoInicio = new System.Windows.Forms.DateTimePicker();
            this.chkFiltroPeriodo = new System.Windows.Forms.CheckBox();
            this.lbl_grupo = new System.Windows.Forms.Label();
            this.txt_buscar = new System.Windows.Forms.TextBox();
            this.lbl_buscar = new System.Windows.Forms.Label();
            this.lbl_situacion = new System.Windows.Forms.Label();
            this.cmbSituacion = new System.Windows.Forms.ComboBox();
            this.timerBuscaAprovacao = new System.Windows.Forms.Timer(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.pnl_acciones = new System.Windows.Forms.Panel();
            this.btnRechazar = new System.Windows.Forms.Button();
            this.btnAprobar = new System.Windows.Forms.Button();
            this.btnVerArchivo = new System.Windows.Forms.Button();
            this.btnIniciarCorrecao = new System.Windows.Forms.Button();
            this.btnCrearNuevaRevision = new System.Windows.Forms.Button();
            this.btnEnviarCorreccion = new System.Windows.Forms.Button();
            this.btnCancelarProceso = new System.Windows.Forms.Button();
            this.btnSustituirAprobador = new System.Windows.Forms.Button();
            this.btnRecuperarPreparacion = new System.Windows.Forms.Button();
            this.pnl_detalle = new System.Windows.Forms.Panel();
            this.pnlSplitterAprovacao = new System.Windows.Forms.Panel();
            this.pnl_adjuntos = new System.Windows.Forms.Panel();
            this.tabTextosDetalle = new System.Windows.Forms.TabControl();
            this.tabPagAnexo = new System.Windows.Forms.TabPage();
            this.dgvAdjuntos = new System.Windows.Forms.DataGridView();
            this.colAdjOrden = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAdjNombre = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAdjTamano = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAdjFecha = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAdjAutor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAdjEstado = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAdjRevision = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAdjId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAdjNota = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAdjCiclo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabPagHistorial = new System.Windows.Forms.TabPage();
            this.dgvDetHistorial = new System.Windows.Forms.DataGridView();
            this.colHisFecha = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colHisTexto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.txtDetHistorial = new System.Windows.Forms.TextBox();
            this.tabPagObservaciones = new System.Windows.Forms.TabPage();
            this.dgvDetObservaciones = new System.Windows.Forms.DataGridView();
            this.colObsFecha = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colObsTexto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.txtDetObservaciones = new System.Windows.Forms.TextBox();
            this.tabRespuestas = new System.Windows.Forms.TabControl();
            this.tabPagRespuestaEvaluador = new System.Windows.Forms.TabPage();
            this.txtObservacionRevisor = new System.Windows.Forms.TextBox();
            this.tabPagRespuestaSolicitante = new System.Windows.Forms.TabPage();
            this.txtRespuestaSolicitante = new System.Windows.Forms.TextBox();
            this.tabControlAprovacao = new System.Windows.Forms.TabControl();
            this.tabPendientes = new System.Windows.Forms.TabPage();
            this.dgvAprovacoes = new System.Windows.Forms.DataGridView();
            this.colIdResponsabilidade = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colIdArchivo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colNombreArchivo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDescripcion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colGrupo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colNivel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSolicitante = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFechaSolicitud = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPlazo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSituacion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colIdProceso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colIdCiclo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colTipoArchivo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colEmailSolicitante = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDescripcionRevision = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDataRevision = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colCodigoArchivo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colCiclo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cmsAcciones = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiVerArchivo = new System.Windows.Forms.ToolStripMenuItem();
            this.tssMenu1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiAprobar = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiObservar = new System.Windows.Forms.ToolStripMenuItem();
            this.tssMenu2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiIniciarCorreccion = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiCrearNuevaRevision = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiEnviarCorreccion = new System.Windows.Forms.ToolStripMenuItem();
            this.tssMenu3 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiCancelarProceso = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSustituirAprobador = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiRecuperarPreparacion = new System.Windows.Forms.ToolStripMenuItem();
            this.tssMenu4 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiCompensarAdjuntos = new System.Windows.Forms.ToolStripMenuItem();
            this.txtDetDescripcionRevision = new System.Windows.Forms.TextBox();
            this.lbl_det_descripcion_revision = new System.Windows.Forms.Label();
            this.tabAprobadas = new System.Windows.Forms.TabPage();
            this.tabRechazadas = new System.Windows.Forms.TabPage();
            this.tabHistorial = new System.Windows.Forms.TabPage();
            this.chkTodosLosProcesos = new System.Windows.Forms.CheckBox();
            this.pnl_toolStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.pnl_filtros.SuspendLayout();
            this.panel1.SuspendLayout();
            this.pnl_acciones.SuspendLayout();
            this.pnl_detalle.SuspendLayout();
            this.pnl_adjuntos.SuspendLayout();
            this.tabTextosDetalle.SuspendLayout();
            this.tabPagAnexo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvAdjuntos)).BeginInit();
            this.tabPagHistorial.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDetHistorial)).BeginInit();
            this.tabPagObservaciones.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDetObservaciones)).BeginInit();
            this.tabRespuestas.SuspendLayout();
            this.tabPagRespuestaEvaluador.SuspendLayout();
            this.tabPagRespuestaSolicitante.SuspendLayout();
            this.tabControlAprovacao.SuspendLayout();
            this.tabPendientes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvAprovacoes)).BeginInit();
            this.cmsAcciones.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnl_toolStrip
            // 
            this.pnl_toolStrip.BackColor = System.Drawing.SystemColors.Window;
            this.pnl_toolStrip.Controls.Add(this.toolStrip1);
            this.pnl_toolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnl_toolStrip.Location = new System.Drawing.Point(0, 755);
            this.pnl_toolStrip.Name = "pnl_toolStrip";
            this.pnl_toolStrip.Size = new System.Drawing.Size(1239, 29);
            this.pnl_toolStrip.TabIndex = 2;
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
            this.tsbAtualizar,
            this.tsbAdicionarAnexo,
            this.tsbExcluirAnexo,
            this.tsbLimpar});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1239, 29);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Size = new System.Drawing.Size(100, 26);
            // 
            // toolStripLabel
            // 
            this.toolStripLabel.Name = "toolStripLabel";
            this.toolStripLabel.Size = new System.Drawing.Size(17, 26);
            this.toolStripLabel.Text = "%";
            // 
            // tssTotalResultado
            // 
            this.tssTotalResultado.Name = "tssTotalResultado";
            this.tssTotalResultado.Size = new System.Drawing.Size(6, 29);
            // 
            // tslTotalResultado
            // 
            this.tslTotalResultado.Name = "tslTotalResultado";
            this.tslTotalResultado.Size = new System.Drawing.Size(45, 26);
            this.tslTotalResultado.Text = "Total: 0";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 29);
            // 
            // tsbSair
            // 
            this.tsbSair.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSair.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSair.Image = global::LANLENOR.Properties.Resources.Sair_cancelar;
            this.tsbSair.Name = "tsbSair";
            this.tsbSair.Size = new System.Drawing.Size(23, 26);
            this.tsbSair.Text = "Salir";
            this.tsbSair.ToolTipText = "Salir";
            this.tsbSair.Click += new System.EventHandler(this.tsbSair_Click);
            // 
            // tsbAtualizar
            // 
            this.tsbAtualizar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAtualizar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAtualizar.Image = global::LANLENOR.Properties.Resources.atualizar;
            this.tsbAtualizar.Name = "tsbAtualizar";
            this.tsbAtualizar.Size = new System.Drawing.Size(23, 26);
            this.tsbAtualizar.Text = "Actualizar";
            this.tsbAtualizar.ToolTipText = "Actualizar";
            this.tsbAtualizar.Click += new System.EventHandler(this.tsbAtualizar_Click);
            // 
            // tsbAdicionarAnexo
            // 
            this.tsbAdicionarAnexo.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAdicionarAnexo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAdicionarAnexo.Image = ((System.Drawing.Image)(resources.GetObject("tsbAdicionarAnexo.Image")));
            this.tsbAdicionarAnexo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbAdicionarAnexo.Name = "tsbAdicionarAnexo";
            this.tsbAdicionarAnexo.Size = new System.Drawing.Size(23, 26);
            this.tsbAdicionarAnexo.Text = "Adjuntar archivo…";
            this.tsbAdicionarAnexo.ToolTipText = "Adjuntar archivo…";
            // 
            // tsbExcluirAnexo
            // 
            this.tsbExcluirAnexo.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluirAnexo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluirAnexo.Image = ((System.Drawing.Image)(resources.GetObject("tsbExcluirAnexo.Image")));
            this.tsbExcluirAnexo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbExcluirAnexo.Name = "tsbExcluirAnexo";
            this.tsbExcluirAnexo.Size = new System.Drawing.Size(23, 26);
            this.tsbExcluirAnexo.Text = "Eliminar seleccionado";
            this.tsbExcluirAnexo.ToolTipText = "Eliminar seleccionado";
            // 
            // tsbLimpar
            // 
            this.tsbLimpar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbLimpar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbLimpar.Image = global::LANLENOR.Properties.Resources.clear_upload;
            this.tsbLimpar.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbLimpar.Name = "tsbLimpar";
            this.tsbLimpar.Size = new System.Drawing.Size(23, 26);
            this.tsbLimpar.Text = "Limpiar filtros y selección";
            this.tsbLimpar.ToolTipText = "Limpiar filtros y selección";
            this.tsbLimpar.Click += new System.EventHandler(this.tsbLimpar_Click);
            // 
            // pnl_filtros
            // 
            this.pnl_filtros.BackColor = System.Drawing.SystemColors.Window;
            this.pnl_filtros.Controls.Add(this.btnOpenFrmGrupoFuncional);
            this.pnl_filtros.Controls.Add(this.txtGrupo);
            this.pnl_filtros.Controls.Add(this.dtpPeriodoFim);
            this.pnl_filtros.Controls.Add(this.lbl_periodo_hasta);
            this.pnl_filtros.Controls.Add(this.dtpPeriodoInicio);
            this.pnl_filtros.Controls.Add(this.chkFiltroPeriodo);
            this.pnl_filtros.Controls.Add(this.lbl_grupo);
            this.pnl_filtros.Controls.Add(this.txt_buscar);
            this.pnl_filtros.Controls.Add(this.lbl_buscar);
            this.pnl_filtros.Controls.Add(this.lbl_situacion);
            this.pnl_filtros.Controls.Add(this.cmbSituacion);
            this.pnl_filtros.Controls.Add(this.chkTodosLosProcesos);
            this.pnl_filtros.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnl_filtros.Location = new System.Drawing.Point(0, 0);
            this.pnl_filtros.Name = "pnl_filtros";
            this.pnl_filtros.Size = new System.Drawing.Size(1239, 62);
            this.pnl_filtros.TabIndex = 0;
            // 
            // btnOpenFrmGrupoFuncional
            // 
            this.btnOpenFrmGrupoFuncional.Image = ((System.Drawing.Image)(resources.GetObject("btnOpenFrmGrupoFuncional.Image")));
            this.btnOpenFrmGrupoFuncional.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnOpenFrmGrupoFuncional.Location = new System.Drawing.Point(599, 24);
            this.btnOpenFrmGrupoFuncional.Margin = new System.Windows.Forms.Padding(4);
            this.btnOpenFrmGrupoFuncional.Name = "btnOpenFrmGrupoFuncional";
            this.btnOpenFrmGrupoFuncional.Size = new System.Drawing.Size(30, 24);
            this.btnOpenFrmGrupoFuncional.TabIndex = 13;
            this.btnOpenFrmGrupoFuncional.UseVisualStyleBackColor = true;
            // 
            // txtGrupo
            // 
            this.txtGrupo.BackColor = System.Drawing.SystemColors.Window;
            this.txtGrupo.Location = new System.Drawing.Point(326, 26);
            this.txtGrupo.Name = "txtGrupo";
            this.txtGrupo.ReadOnly = true;
            this.txtGrupo.Size = new System.Drawing.Size(266, 20);
            this.txtGrupo.TabIndex = 3;
            // 
            // dtpPeriodoFim
            // 
            this.dtpPeriodoFim.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.dtpPeriodoFim.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpPeriodoFim.Location = new System.Drawing.Point(1011, 27);
            this.dtpPeriodoFim.Name = "dtpPeriodoFim";
            this.dtpPeriodoFim.Size = new System.Drawing.Size(110, 20);
            this.dtpPeriodoFim.TabIndex = 9;
            // 
            // lbl_periodo_hasta
            // 
            this.lbl_periodo_hasta.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbl_periodo_hasta.AutoSize = true;
            this.lbl_periodo_hasta.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lbl_periodo_hasta.Location = new System.Drawing.Point(995, 30);
            this.lbl_periodo_hasta.Name = "lbl_periodo_hasta";
            this.lbl_periodo_hasta.Size = new System.Drawing.Size(13, 13);
            this.lbl_periodo_hasta.TabIndex = 8;
            this.lbl_periodo_hasta.Text = "a";
            // 
            // dtpPeriodoInicio
            // 
            this.dtpPeriodoInicio.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.dtpPeriodoInicio.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpPeriodoInicio.Location = new System.Drawing.Point(879, 27);
            this.dtpPeriodoInicio.Name = "dtpPeriodoInicio";
            this.dtpPeriodoInicio.Size = new System.Drawing.Size(110, 20);
            this.dtpPeriodoInicio.TabIndex = 7;
            // 
            // chkFiltroPeriodo
            // 
            this.chkFiltroPeriodo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkFiltroPeriodo.AutoSize = true;
            this.chkFiltroPeriodo.Location = new System.Drawing.Point(1130, 28);
            this.chkFiltroPeriodo.Name = "chkFiltroPeriodo";
            this.chkFiltroPeriodo.Size = new System.Drawing.Size(98, 17);
            this.chkFiltroPeriodo.TabIndex = 6;
            this.chkFiltroPeriodo.Text = "Aplicar período";
            this.chkFiltroPeriodo.UseVisualStyleBackColor = true;
            // 
            // lbl_grupo
            // 
            this.lbl_grupo.AutoSize = true;
            this.lbl_grupo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lbl_grupo.Location = new System.Drawing.Point(323, 10);
            this.lbl_grupo.Name = "lbl_grupo";
            this.lbl_grupo.Size = new System.Drawing.Size(36, 13);
            this.lbl_grupo.TabIndex = 2;
            this.lbl_grupo.Text = "Grupo";
            // 
            // txt_buscar
            // 
            this.txt_buscar.Location = new System.Drawing.Point(13, 26);
            this.txt_buscar.Name = "txt_buscar";
            this.txt_buscar.Size = new System.Drawing.Size(307, 20);
            this.txt_buscar.TabIndex = 1;
            // 
            // lbl_buscar
            // 
            this.lbl_buscar.AutoSize = true;
            this.lbl_buscar.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lbl_buscar.Location = new System.Drawing.Point(10, 10);
            this.lbl_buscar.Name = "lbl_buscar";
            this.lbl_buscar.Size = new System.Drawing.Size(40, 13);
            this.lbl_buscar.TabIndex = 0;
            this.lbl_buscar.Text = "Buscar";
            // 
            // lbl_situacion
            // 
            this.lbl_situacion.AutoSize = true;
            this.lbl_situacion.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lbl_situacion.Location = new System.Drawing.Point(644, 10);
            this.lbl_situacion.Name = "lbl_situacion";
            this.lbl_situacion.Size = new System.Drawing.Size(51, 13);
            this.lbl_situacion.TabIndex = 11;
            this.lbl_situacion.Text = "Situación";
            // 
            // cmbSituacion
            // 
            this.cmbSituacion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSituacion.FormattingEnabled = true;
            this.cmbSituacion.Location = new System.Drawing.Point(647, 26);
            this.cmbSituacion.Name = "cmbSituacion";
            this.cmbSituacion.Size = new System.Drawing.Size(215, 21);
            this.cmbSituacion.TabIndex = 12;
            // 
            // timerBuscaAprovacao
            // 
            this.timerBuscaAprovacao.Interval = 1000;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.Controls.Add(this.pnl_acciones);
            this.panel1.Controls.Add(this.pnl_detalle);
            this.panel1.Controls.Add(this.tabControlAprovacao);
            this.panel1.Controls.Add(this.pnlSplitterAprovacao);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 62);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1239, 693);
            this.panel1.TabIndex = 1;
            // 
            // pnl_acciones
            // 
            this.pnl_acciones.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.pnl_acciones.BackColor = System.Drawing.SystemColors.Window;
            this.pnl_acciones.Controls.Add(this.btnRechazar);
            this.pnl_acciones.Controls.Add(this.btnAprobar);
            this.pnl_acciones.Controls.Add(this.btnVerArchivo);
            this.pnl_acciones.Controls.Add(this.btnIniciarCorrecao);
            this.pnl_acciones.Controls.Add(this.btnCrearNuevaRevision);
            this.pnl_acciones.Controls.Add(this.btnEnviarCorreccion);
            this.pnl_acciones.Controls.Add(this.btnCancelarProceso);
            this.pnl_acciones.Controls.Add(this.btnSustituirAprobador);
            this.pnl_acciones.Controls.Add(this.btnRecuperarPreparacion);
            this.pnl_acciones.Location = new System.Drawing.Point(11, 645);
            this.pnl_acciones.Name = "pnl_acciones";
            this.pnl_acciones.Size = new System.Drawing.Size(1217, 40);
            this.pnl_acciones.TabIndex = 2;
            // 
            // btnRechazar
            // 
            this.btnRechazar.Location = new System.Drawing.Point(1099, 8);
            this.btnRechazar.Name = "btnRechazar";
            this.btnRechazar.Size = new System.Drawing.Size(100, 25);
            this.btnRechazar.TabIndex = 2;
            this.btnRechazar.Text = "Observar";
            this.btnRechazar.UseVisualStyleBackColor = true;
            this.btnRechazar.Click += new System.EventHandler(this.btnRechazar_Click);
            // 
            // btnAprobar
            // 
            this.btnAprobar.Location = new System.Drawing.Point(993, 8);
            this.btnAprobar.Name = "btnAprobar";
            this.btnAprobar.Size = new System.Drawing.Size(100, 25);
            this.btnAprobar.TabIndex = 1;
            this.btnAprobar.Text = "Aprobar";
            this.btnAprobar.UseVisualStyleBackColor = true;
            this.btnAprobar.Click += new System.EventHandler(this.btnAprobar_Click);
            // 
            // btnVerArchivo
            // 
            this.btnVerArchivo.Location = new System.Drawing.Point(877, 8);
            this.btnVerArchivo.Name = "btnVerArchivo";
            this.btnVerArchivo.Size = new System.Drawing.Size(110, 25);
            this.btnVerArchivo.TabIndex = 0;
            this.btnVerArchivo.Text = "Ver archivo";
            this.btnVerArchivo.UseVisualStyleBackColor = true;
            this.btnVerArchivo.Click += new System.EventHandler(this.btnVerArchivo_Click);
            // 
            // btnIniciarCorrecao
            // 
            this.btnIniciarCorrecao.Location = new System.Drawing.Point(8, 8);
            this.btnIniciarCorrecao.Name = "btnIniciarCorrecao";
            this.btnIniciarCorrecao.Size = new System.Drawing.Size(120, 25);
            this.btnIniciarCorrecao.TabIndex = 3;
            this.btnIniciarCorrecao.Text = "Iniciar corrección";
            this.btnIniciarCorrecao.UseVisualStyleBackColor = true;
            this.btnIniciarCorrecao.Click += new System.EventHandler(this.btnIniciarCorrecao_Click);
            // 
            // btnCrearNuevaRevision
            // 
            this.btnCrearNuevaRevision.Location = new System.Drawing.Point(134, 8);
            this.btnCrearNuevaRevision.Name = "btnCrearNuevaRevision";
            this.btnCrearNuevaRevision.Size = new System.Drawing.Size(140, 25);
            this.btnCrearNuevaRevision.TabIndex = 4;
            this.btnCrearNuevaRevision.Text = "Crear nueva revisión";
            this.btnCrearNuevaRevision.UseVisualStyleBackColor = true;
            this.btnCrearNuevaRevision.Click += new System.EventHandler(this.btnCrearNuevaRevision_Click);
            // 
            // btnEnviarCorreccion
            // 
            this.btnEnviarCorreccion.Location = new System.Drawing.Point(280, 8);
            this.btnEnviarCorreccion.Name = "btnEnviarCorreccion";
            this.btnEnviarCorreccion.Size = new System.Drawing.Size(150, 25);
            this.btnEnviarCorreccion.TabIndex = 5;
            this.btnEnviarCorreccion.Text = "Enviar para revisión";
            this.btnEnviarCorreccion.UseVisualStyleBackColor = true;
            this.btnEnviarCorreccion.Click += new System.EventHandler(this.btnEnviarCorreccion_Click);
            // 
            // btnCancelarProceso
            // 
            this.btnCancelarProceso.Location = new System.Drawing.Point(436, 8);
            this.btnCancelarProceso.Name = "btnCancelarProceso";
            this.btnCancelarProceso.Size = new System.Drawing.Size(130, 25);
            this.btnCancelarProceso.TabIndex = 6;
            this.btnCancelarProceso.Text = "Cancelar proceso";
            this.btnCancelarProceso.UseVisualStyleBackColor = true;
            this.btnCancelarProceso.Click += new System.EventHandler(this.btnCancelarProceso_Click);
            // 
            // btnSustituirAprobador
            // 
            this.btnSustituirAprobador.Location = new System.Drawing.Point(572, 8);
            this.btnSustituirAprobador.Name = "btnSustituirAprobador";
            this.btnSustituirAprobador.Size = new System.Drawing.Size(140, 25);
            this.btnSustituirAprobador.TabIndex = 7;
            this.btnSustituirAprobador.Text = "Sustituir aprobador";
            this.btnSustituirAprobador.UseVisualStyleBackColor = true;
            this.btnSustituirAprobador.Click += new System.EventHandler(this.btnSustituirAprobador_Click);
            // 
            // btnRecuperarPreparacion
            // 
            this.btnRecuperarPreparacion.Location = new System.Drawing.Point(718, 8);
            this.btnRecuperarPreparacion.Name = "btnRecuperarPreparacion";
            this.btnRecuperarPreparacion.Size = new System.Drawing.Size(150, 25);
            this.btnRecuperarPreparacion.TabIndex = 8;
            this.btnRecuperarPreparacion.Text = "Recuperar preparación";
            this.btnRecuperarPreparacion.UseVisualStyleBackColor = true;
            this.btnRecuperarPreparacion.Click += new System.EventHandler(this.btnRecuperarPreparacion_Click);
            // 
            // pnl_detalle
            // 
            this.pnl_detalle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.pnl_detalle.AutoScroll = true;
            this.pnl_detalle.BackColor = System.Drawing.SystemColors.Window;
            this.pnl_detalle.Controls.Add(this.pnl_adjuntos);
            this.pnl_detalle.Controls.Add(this.tabRespuestas);
            this.pnl_detalle.Location = new System.Drawing.Point(11, 310);
            this.pnl_detalle.Name = "pnl_detalle";
            this.pnl_detalle.Size = new System.Drawing.Size(1217, 329);
            this.pnl_detalle.TabIndex = 1;
            // 
            // pnlSplitterAprovacao
            // 
            this.pnlSplitterAprovacao.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlSplitterAprovacao.BackColor = System.Drawing.SystemColors.Control;
            this.pnlSplitterAprovacao.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.pnlSplitterAprovacao.Location = new System.Drawing.Point(11, 304);
            this.pnlSplitterAprovacao.Name = "pnlSplitterAprovacao";
            this.pnlSplitterAprovacao.Size = new System.Drawing.Size(1217, 6);
            this.pnlSplitterAprovacao.TabIndex = 3;
            // 
            // pnl_adjuntos
            // 
            this.pnl_adjuntos.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnl_adjuntos.Controls.Add(this.tabTextosDetalle);
            this.pnl_adjuntos.Location = new System.Drawing.Point(4, 3);
            this.pnl_adjuntos.Name = "pnl_adjuntos";
            this.pnl_adjuntos.Size = new System.Drawing.Size(1209, 239);
            this.pnl_adjuntos.TabIndex = 24;
            // 
            // tabTextosDetalle
            // 
            this.tabTextosDetalle.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabTextosDetalle.Controls.Add(this.tabPagAnexo);
            this.tabTextosDetalle.Controls.Add(this.tabPagHistorial);
            this.tabTextosDetalle.Controls.Add(this.tabPagObservaciones);
            this.tabTextosDetalle.Location = new System.Drawing.Point(3, 3);
            this.tabTextosDetalle.Name = "tabTextosDetalle";
            this.tabTextosDetalle.SelectedIndex = 0;
            this.tabTextosDetalle.Size = new System.Drawing.Size(1210, 233);
            this.tabTextosDetalle.TabIndex = 10;
            // 
            // tabPagAnexo
            // 
            this.tabPagAnexo.Controls.Add(this.dgvAdjuntos);
            this.tabPagAnexo.Location = new System.Drawing.Point(4, 22);
            this.tabPagAnexo.Name = "tabPagAnexo";
            this.tabPagAnexo.Padding = new System.Windows.Forms.Padding(3);
            this.tabPagAnexo.Size = new System.Drawing.Size(1202, 207);
            this.tabPagAnexo.TabIndex = 2;
            this.tabPagAnexo.Text = "Adjuntos";
            this.tabPagAnexo.UseVisualStyleBackColor = true;
            // 
            // dgvAdjuntos
            // 
            this.dgvAdjuntos.AllowDrop = true;
            this.dgvAdjuntos.AllowUserToAddRows = false;
            this.dgvAdjuntos.AllowUserToDeleteRows = false;
            this.dgvAdjuntos.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvAdjuntos.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvAdjuntos.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvAdjuntos.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colAdjOrden,
            this.colAdjNombre,
            this.colAdjTamano,
            this.colAdjFecha,
            this.colAdjAutor,
            this.colAdjEstado,
            this.colAdjRevision,
            this.colAdjId,
            this.colAdjNota,
            this.colAdjCiclo});
            this.dgvAdjuntos.Location = new System.Drawing.Point(3, 3);
            this.dgvAdjuntos.Name = "dgvAdjuntos";
            this.dgvAdjuntos.RowHeadersVisible = false;
            this.dgvAdjuntos.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvAdjuntos.Size = new System.Drawing.Size(1196, 201);
            this.dgvAdjuntos.TabIndex = 3;
            // 
            // colAdjOrden
            // 
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.colAdjOrden.DefaultCellStyle = dataGridViewCellStyle1;
            this.colAdjOrden.HeaderText = "#";
            this.colAdjOrden.Name = "colAdjOrden";
            this.colAdjOrden.ReadOnly = true;
            this.colAdjOrden.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colAdjOrden.Width = 45;
            // 
            // colAdjNombre
            // 
            this.colAdjNombre.HeaderText = "Archivo";
            this.colAdjNombre.Name = "colAdjNombre";
            this.colAdjNombre.ReadOnly = true;
            this.colAdjNombre.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colAdjNombre.Width = 280;
            // 
            // colAdjTamano
            // 
            this.colAdjTamano.HeaderText = "Tamaño";
            this.colAdjTamano.Name = "colAdjTamano";
            this.colAdjTamano.ReadOnly = true;
            this.colAdjTamano.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colAdjTamano.Width = 80;
            // 
            // colAdjFecha
            // 
            this.colAdjFecha.HeaderText = "Fecha";
            this.colAdjFecha.Name = "colAdjFecha";
            this.colAdjFecha.ReadOnly = true;
            this.colAdjFecha.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colAdjFecha.Width = 110;
            // 
            // colAdjAutor
            // 
            this.colAdjAutor.HeaderText = "Autor";
            this.colAdjAutor.Name = "colAdjAutor";
            this.colAdjAutor.ReadOnly = true;
            this.colAdjAutor.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colAdjAutor.Width = 140;
            // 
            // colAdjEstado
            // 
            this.colAdjEstado.HeaderText = "Estado";
            this.colAdjEstado.Name = "colAdjEstado";
            this.colAdjEstado.ReadOnly = true;
            this.colAdjEstado.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colAdjEstado.Width = 105;
            // 
            // colAdjRevision
            // 
            this.colAdjRevision.HeaderText = "Revisión";
            this.colAdjRevision.Name = "colAdjRevision";
            this.colAdjRevision.ReadOnly = true;
            this.colAdjRevision.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colAdjRevision.Width = 95;
            // 
            // colAdjId
            // 
            this.colAdjId.HeaderText = "ID";
            this.colAdjId.Name = "colAdjId";
            this.colAdjId.ReadOnly = true;
            this.colAdjId.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colAdjId.Visible = false;
            // 
            // colAdjNota
            // 
            this.colAdjNota.HeaderText = "Nota";
            this.colAdjNota.MaxInputLength = 300;
            this.colAdjNota.Name = "colAdjNota";
            this.colAdjNota.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colAdjNota.Width = 500;
            // 
            // colAdjCiclo
            // 
            this.colAdjCiclo.HeaderText = "Ciclo";
            this.colAdjCiclo.Name = "colAdjCiclo";
            this.colAdjCiclo.ReadOnly = true;
            this.colAdjCiclo.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colAdjCiclo.Width = 70;
            // 
            // tabPagHistorial
            // 
            this.tabPagHistorial.Controls.Add(this.dgvDetHistorial);
            this.tabPagHistorial.Controls.Add(this.txtDetHistorial);
            this.tabPagHistorial.Location = new System.Drawing.Point(4, 22);
            this.tabPagHistorial.Name = "tabPagHistorial";
            this.tabPagHistorial.Padding = new System.Windows.Forms.Padding(3);
            this.tabPagHistorial.Size = new System.Drawing.Size(1198, 207);
            this.tabPagHistorial.TabIndex = 1;
            this.tabPagHistorial.Text = "Historial";
            this.tabPagHistorial.UseVisualStyleBackColor = true;
            // 
            // dgvDetHistorial
            // 
            this.dgvDetHistorial.AllowUserToAddRows = false;
            this.dgvDetHistorial.AllowUserToDeleteRows = false;
            this.dgvDetHistorial.AllowUserToResizeRows = false;
            this.dgvDetHistorial.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvDetHistorial.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDetHistorial.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colHisFecha,
            this.colHisTexto});
            this.dgvDetHistorial.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvDetHistorial.Location = new System.Drawing.Point(3, 3);
            this.dgvDetHistorial.Name = "dgvDetHistorial";
            this.dgvDetHistorial.ReadOnly = true;
            this.dgvDetHistorial.RowHeadersVisible = false;
            this.dgvDetHistorial.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvDetHistorial.Size = new System.Drawing.Size(1192, 201);
            this.dgvDetHistorial.TabIndex = 28;
            // 
            // colHisFecha
            // 
            this.colHisFecha.HeaderText = "Fecha y hora";
            this.colHisFecha.Name = "colHisFecha";
            this.colHisFecha.ReadOnly = true;
            this.colHisFecha.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colHisFecha.Width = 130;
            // 
            // colHisTexto
            // 
            this.colHisTexto.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colHisTexto.HeaderText = "Evento";
            this.colHisTexto.Name = "colHisTexto";
            this.colHisTexto.ReadOnly = true;
            this.colHisTexto.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // txtDetHistorial
            // 
            this.txtDetHistorial.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDetHistorial.Location = new System.Drawing.Point(3, 3);
            this.txtDetHistorial.Multiline = true;
            this.txtDetHistorial.Name = "txtDetHistorial";
            this.txtDetHistorial.ReadOnly = true;
            this.txtDetHistorial.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDetHistorial.Size = new System.Drawing.Size(1192, 201);
            this.txtDetHistorial.TabIndex = 19;
            this.txtDetHistorial.Visible = false;
            // 
            // tabPagObservaciones
            // 
            this.tabPagObservaciones.Controls.Add(this.dgvDetObservaciones);
            this.tabPagObservaciones.Controls.Add(this.txtDetObservaciones);
            this.tabPagObservaciones.Location = new System.Drawing.Point(4, 22);
            this.tabPagObservaciones.Name = "tabPagObservaciones";
            this.tabPagObservaciones.Padding = new System.Windows.Forms.Padding(3);
            this.tabPagObservaciones.Size = new System.Drawing.Size(1198, 207);
            this.tabPagObservaciones.TabIndex = 0;
            this.tabPagObservaciones.Text = "Observaciones";
            this.tabPagObservaciones.UseVisualStyleBackColor = true;
            // 
            // dgvDetObservaciones
            // 
            this.dgvDetObservaciones.AllowUserToAddRows = false;
            this.dgvDetObservaciones.AllowUserToDeleteRows = false;
            this.dgvDetObservaciones.AllowUserToResizeRows = false;
            this.dgvDetObservaciones.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvDetObservaciones.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDetObservaciones.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colObsFecha,
            this.colObsTexto});
            this.dgvDetObservaciones.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvDetObservaciones.Location = new System.Drawing.Point(3, 3);
            this.dgvDetObservaciones.Name = "dgvDetObservaciones";
            this.dgvDetObservaciones.ReadOnly = true;
            this.dgvDetObservaciones.RowHeadersVisible = false;
            this.dgvDetObservaciones.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvDetObservaciones.Size = new System.Drawing.Size(1192, 201);
            this.dgvDetObservaciones.TabIndex = 27;
            // 
            // colObsFecha
            // 
            this.colObsFecha.HeaderText = "Fecha y hora";
            this.colObsFecha.Name = "colObsFecha";
            this.colObsFecha.ReadOnly = true;
            this.colObsFecha.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colObsFecha.Width = 130;
            // 
            // colObsTexto
            // 
            this.colObsTexto.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colObsTexto.HeaderText = "Detalle";
            this.colObsTexto.Name = "colObsTexto";
            this.colObsTexto.ReadOnly = true;
            this.colObsTexto.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // txtDetObservaciones
            // 
            this.txtDetObservaciones.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDetObservaciones.Location = new System.Drawing.Point(3, 3);
            this.txtDetObservaciones.Multiline = true;
            this.txtDetObservaciones.Name = "txtDetObservaciones";
            this.txtDetObservaciones.ReadOnly = true;
            this.txtDetObservaciones.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDetObservaciones.Size = new System.Drawing.Size(1192, 201);
            this.txtDetObservaciones.TabIndex = 17;
            this.txtDetObservaciones.Visible = false;
            // 
            // tabRespuestas
            // 
            this.tabRespuestas.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabRespuestas.Controls.Add(this.tabPagRespuestaEvaluador);
            this.tabRespuestas.Controls.Add(this.tabPagRespuestaSolicitante);
            this.tabRespuestas.Location = new System.Drawing.Point(4, 248);
            this.tabRespuestas.Name = "tabRespuestas";
            this.tabRespuestas.SelectedIndex = 0;
            this.tabRespuestas.Size = new System.Drawing.Size(1212, 78);
            this.tabRespuestas.TabIndex = 25;
            this.tabRespuestas.Visible = false;
            // 
            // tabPagRespuestaEvaluador
            // 
            this.tabPagRespuestaEvaluador.Controls.Add(this.txtObservacionRevisor);
            this.tabPagRespuestaEvaluador.Location = new System.Drawing.Point(4, 22);
            this.tabPagRespuestaEvaluador.Name = "tabPagRespuestaEvaluador";
            this.tabPagRespuestaEvaluador.Padding = new System.Windows.Forms.Padding(3);
            this.tabPagRespuestaEvaluador.Size = new System.Drawing.Size(1204, 52);
            this.tabPagRespuestaEvaluador.TabIndex = 0;
            this.tabPagRespuestaEvaluador.Text = "Observación del evaluador";
            this.tabPagRespuestaEvaluador.UseVisualStyleBackColor = true;
            // 
            // txtObservacionRevisor
            // 
            this.txtObservacionRevisor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtObservacionRevisor.Location = new System.Drawing.Point(3, 3);
            this.txtObservacionRevisor.Multiline = true;
            this.txtObservacionRevisor.Name = "txtObservacionRevisor";
            this.txtObservacionRevisor.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtObservacionRevisor.Size = new System.Drawing.Size(1198, 46);
            this.txtObservacionRevisor.TabIndex = 20;
            this.txtObservacionRevisor.Visible = false;
            // 
            // tabPagRespuestaSolicitante
            // 
            this.tabPagRespuestaSolicitante.Controls.Add(this.txtRespuestaSolicitante);
            this.tabPagRespuestaSolicitante.Location = new System.Drawing.Point(4, 22);
            this.tabPagRespuestaSolicitante.Name = "tabPagRespuestaSolicitante";
            this.tabPagRespuestaSolicitante.Padding = new System.Windows.Forms.Padding(3);
            this.tabPagRespuestaSolicitante.Size = new System.Drawing.Size(1198, 52);
            this.tabPagRespuestaSolicitante.TabIndex = 1;
            this.tabPagRespuestaSolicitante.Text = "Respuesta del solicitante";
            this.tabPagRespuestaSolicitante.UseVisualStyleBackColor = true;
            // 
            // txtRespuestaSolicitante
            // 
            this.txtRespuestaSolicitante.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtRespuestaSolicitante.Location = new System.Drawing.Point(3, 3);
            this.txtRespuestaSolicitante.Multiline = true;
            this.txtRespuestaSolicitante.Name = "txtRespuestaSolicitante";
            this.txtRespuestaSolicitante.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtRespuestaSolicitante.Size = new System.Drawing.Size(1192, 46);
            this.txtRespuestaSolicitante.TabIndex = 22;
            this.txtRespuestaSolicitante.Visible = false;
            // 
            // tabControlAprovacao
            // 
            this.tabControlAprovacao.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControlAprovacao.Controls.Add(this.tabPendientes);
            this.tabControlAprovacao.Controls.Add(this.tabAprobadas);
            this.tabControlAprovacao.Controls.Add(this.tabRechazadas);
            this.tabControlAprovacao.Controls.Add(this.tabHistorial);
            this.tabControlAprovacao.Location = new System.Drawing.Point(11, 6);
            this.tabControlAprovacao.Name = "tabControlAprovacao";
            this.tabControlAprovacao.SelectedIndex = 0;
            this.tabControlAprovacao.Size = new System.Drawing.Size(1217, 298);
            this.tabControlAprovacao.TabIndex = 0;
            // 
            // tabPendientes
            // 
            this.tabPendientes.Controls.Add(this.dgvAprovacoes);
            this.tabPendientes.Controls.Add(this.txtDetDescripcionRevision);
            this.tabPendientes.Controls.Add(this.lbl_det_descripcion_revision);
            this.tabPendientes.Location = new System.Drawing.Point(4, 22);
            this.tabPendientes.Name = "tabPendientes";
            this.tabPendientes.Padding = new System.Windows.Forms.Padding(3);
            this.tabPendientes.Size = new System.Drawing.Size(1209, 272);
            this.tabPendientes.TabIndex = 0;
            this.tabPendientes.Text = "Pendientes para mí";
            this.tabPendientes.UseVisualStyleBackColor = true;
            // 
            // dgvAprovacoes
            // 
            this.dgvAprovacoes.AllowUserToAddRows = false;
            this.dgvAprovacoes.AllowUserToDeleteRows = false;
            this.dgvAprovacoes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvAprovacoes.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvAprovacoes.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvAprovacoes.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colIdResponsabilidade,
            this.colIdArchivo,
            this.colNombreArchivo,
            this.colVersion,
            this.colDescripcion,
            this.colGrupo,
            this.colNivel,
            this.colSolicitante,
            this.colFechaSolicitud,
            this.colPlazo,
            this.colSituacion,
            this.colIdProceso,
            this.colIdCiclo,
            this.colTipoArchivo,
            this.colEmailSolicitante,
            this.colDescripcionRevision,
            this.colDataRevision,
            this.colCodigoArchivo,
            this.colCiclo});
            this.dgvAprovacoes.ContextMenuStrip = this.cmsAcciones;
            this.dgvAprovacoes.Location = new System.Drawing.Point(3, 3);
            this.dgvAprovacoes.Name = "dgvAprovacoes";
            this.dgvAprovacoes.ReadOnly = true;
            this.dgvAprovacoes.Size = new System.Drawing.Size(1203, 185);
            this.dgvAprovacoes.TabIndex = 0;
            // 
            // colIdResponsabilidade
            // 
            this.colIdResponsabilidade.HeaderText = "ID Responsabilidad";
            this.colIdResponsabilidade.Name = "colIdResponsabilidade";
            this.colIdResponsabilidade.ReadOnly = true;
            this.colIdResponsabilidade.Visible = false;
            // 
            // colIdArchivo
            // 
            this.colIdArchivo.HeaderText = "ID Archivo";
            this.colIdArchivo.Name = "colIdArchivo";
            this.colIdArchivo.ReadOnly = true;
            // 
            // colNombreArchivo
            // 
            this.colNombreArchivo.HeaderText = "Nombre del archivo";
            this.colNombreArchivo.Name = "colNombreArchivo";
            this.colNombreArchivo.ReadOnly = true;
            this.colNombreArchivo.Width = 220;
            // 
            // colVersion
            // 
            this.colVersion.HeaderText = "Versión";
            this.colVersion.Name = "colVersion";
            this.colVersion.ReadOnly = true;
            // 
            // colDescripcion
            // 
            this.colDescripcion.HeaderText = "Descripción del archivo";
            this.colDescripcion.Name = "colDescripcion";
            this.colDescripcion.ReadOnly = true;
            this.colDescripcion.Width = 210;
            // 
            // colGrupo
            // 
            this.colGrupo.HeaderText = "Grupo responsable";
            this.colGrupo.Name = "colGrupo";
            this.colGrupo.ReadOnly = true;
            this.colGrupo.Width = 150;
            // 
            // colNivel
            // 
            this.colNivel.HeaderText = "Nivel";
            this.colNivel.Name = "colNivel";
            this.colNivel.ReadOnly = true;
            this.colNivel.Width = 90;
            // 
            // colSolicitante
            // 
            this.colSolicitante.HeaderText = "Solicitante";
            this.colSolicitante.Name = "colSolicitante";
            this.colSolicitante.ReadOnly = true;
            this.colSolicitante.Width = 150;
            // 
            // colFechaSolicitud
            // 
            this.colFechaSolicitud.HeaderText = "Fecha de solicitud";
            this.colFechaSolicitud.Name = "colFechaSolicitud";
            this.colFechaSolicitud.ReadOnly = true;
            this.colFechaSolicitud.Width = 200;
            // 
            // colPlazo
            // 
            this.colPlazo.HeaderText = "Plazo";
            this.colPlazo.Name = "colPlazo";
            this.colPlazo.ReadOnly = true;
            this.colPlazo.Width = 110;
            // 
            // colSituacion
            // 
            this.colSituacion.HeaderText = "Situación";
            this.colSituacion.Name = "colSituacion";
            this.colSituacion.ReadOnly = true;
            this.colSituacion.Width = 300;
            // 
            // colIdProceso
            // 
            this.colIdProceso.HeaderText = "ID Proceso";
            this.colIdProceso.Name = "colIdProceso";
            this.colIdProceso.ReadOnly = true;
            this.colIdProceso.Visible = false;
            // 
            // colIdCiclo
            // 
            this.colIdCiclo.HeaderText = "ID Ciclo";
            this.colIdCiclo.Name = "colIdCiclo";
            this.colIdCiclo.ReadOnly = true;
            this.colIdCiclo.Visible = false;
            // 
            // colTipoArchivo
            // 
            this.colTipoArchivo.HeaderText = "Tipo de archivo";
            this.colTipoArchivo.Name = "colTipoArchivo";
            this.colTipoArchivo.ReadOnly = true;
            this.colTipoArchivo.Visible = false;
            this.colTipoArchivo.Width = 450;
            // 
            // colEmailSolicitante
            // 
            this.colEmailSolicitante.HeaderText = "Email del solicitante";
            this.colEmailSolicitante.Name = "colEmailSolicitante";
            this.colEmailSolicitante.ReadOnly = true;
            this.colEmailSolicitante.Visible = false;
            this.colEmailSolicitante.Width = 200;
            // 
            // colDescripcionRevision
            // 
            this.colDescripcionRevision.HeaderText = "Descripción de la revisión";
            this.colDescripcionRevision.Name = "colDescripcionRevision";
            this.colDescripcionRevision.ReadOnly = true;
            this.colDescripcionRevision.Visible = false;
            this.colDescripcionRevision.Width = 250;
            // 
            // colDataRevision
            // 
            this.colDataRevision.HeaderText = "Fecha de la revisión";
            this.colDataRevision.Name = "colDataRevision";
            this.colDataRevision.ReadOnly = true;
            this.colDataRevision.Visible = false;
            this.colDataRevision.Width = 200;
            // 
            // colCodigoArchivo
            // 
            this.colCodigoArchivo.HeaderText = "Código del archivo";
            this.colCodigoArchivo.Name = "colCodigoArchivo";
            this.colCodigoArchivo.ReadOnly = true;
            this.colCodigoArchivo.Visible = false;
            this.colCodigoArchivo.Width = 140;
            // 
            // colCiclo
            // 
            this.colCiclo.HeaderText = "Ciclo";
            this.colCiclo.Name = "colCiclo";
            this.colCiclo.ReadOnly = true;
            this.colCiclo.Visible = false;
            this.colCiclo.Width = 70;
            // 
            // cmsAcciones
            // 
            this.cmsAcciones.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiVerArchivo,
            this.tssMenu1,
            this.tsmiAprobar,
            this.tsmiObservar,
            this.tssMenu2,
            this.tsmiIniciarCorreccion,
            this.tsmiCrearNuevaRevision,
            this.tsmiEnviarCorreccion,
            this.tssMenu3,
            this.tsmiCancelarProceso,
            this.tsmiSustituirAprobador,
            this.tsmiRecuperarPreparacion,
            this.tssMenu4,
            this.tsmiCompensarAdjuntos});
            this.cmsAcciones.Name = "cmsAcciones";
            this.cmsAcciones.Size = new System.Drawing.Size(246, 248);
            // 
            // tsmiVerArchivo
            // 
            this.tsmiVerArchivo.Name = "tsmiVerArchivo";
            this.tsmiVerArchivo.Size = new System.Drawing.Size(245, 22);
            this.tsmiVerArchivo.Text = "Ver archivo";
            // 
            // tssMenu1
            // 
            this.tssMenu1.Name = "tssMenu1";
            this.tssMenu1.Size = new System.Drawing.Size(242, 6);
            // 
            // tsmiAprobar
            // 
            this.tsmiAprobar.Name = "tsmiAprobar";
            this.tsmiAprobar.Size = new System.Drawing.Size(245, 22);
            this.tsmiAprobar.Text = "Aprobar";
            // 
            // tsmiObservar
            // 
            this.tsmiObservar.Name = "tsmiObservar";
            this.tsmiObservar.Size = new System.Drawing.Size(245, 22);
            this.tsmiObservar.Text = "Observar";
            // 
            // tssMenu2
            // 
            this.tssMenu2.Name = "tssMenu2";
            this.tssMenu2.Size = new System.Drawing.Size(242, 6);
            // 
            // tsmiIniciarCorreccion
            // 
            this.tsmiIniciarCorreccion.Name = "tsmiIniciarCorreccion";
            this.tsmiIniciarCorreccion.Size = new System.Drawing.Size(245, 22);
            this.tsmiIniciarCorreccion.Text = "Iniciar corrección";
            // 
            // tsmiCrearNuevaRevision
            // 
            this.tsmiCrearNuevaRevision.Name = "tsmiCrearNuevaRevision";
            this.tsmiCrearNuevaRevision.Size = new System.Drawing.Size(245, 22);
            this.tsmiCrearNuevaRevision.Text = "Crear nueva revisión";
            // 
            // tsmiEnviarCorreccion
            // 
            this.tsmiEnviarCorreccion.Name = "tsmiEnviarCorreccion";
            this.tsmiEnviarCorreccion.Size = new System.Drawing.Size(245, 22);
            this.tsmiEnviarCorreccion.Text = "Enviar para revisión";
            // 
            // tssMenu3
            // 
            this.tssMenu3.Name = "tssMenu3";
            this.tssMenu3.Size = new System.Drawing.Size(242, 6);
            // 
            // tsmiCancelarProceso
            // 
            this.tsmiCancelarProceso.Name = "tsmiCancelarProceso";
            this.tsmiCancelarProceso.Size = new System.Drawing.Size(245, 22);
            this.tsmiCancelarProceso.Text = "Cancelar proceso";
            // 
            // tsmiSustituirAprobador
            // 
            this.tsmiSustituirAprobador.Name = "tsmiSustituirAprobador";
            this.tsmiSustituirAprobador.Size = new System.Drawing.Size(245, 22);
            this.tsmiSustituirAprobador.Text = "Sustituir aprobador";
            // 
            // tsmiRecuperarPreparacion
            // 
            this.tsmiRecuperarPreparacion.Name = "tsmiRecuperarPreparacion";
            this.tsmiRecuperarPreparacion.Size = new System.Drawing.Size(245, 22);
            this.tsmiRecuperarPreparacion.Text = "Recuperar preparación";
            // 
            // tssMenu4
            // 
            this.tssMenu4.Name = "tssMenu4";
            this.tssMenu4.Size = new System.Drawing.Size(242, 6);
            // 
            // tsmiCompensarAdjuntos
            // 
            this.tsmiCompensarAdjuntos.Name = "tsmiCompensarAdjuntos";
            this.tsmiCompensarAdjuntos.Size = new System.Drawing.Size(245, 22);
            this.tsmiCompensarAdjuntos.Text = "Compensar adjuntos pendientes";
            // 
            // txtDetDescripcionRevision
            // 
            this.txtDetDescripcionRevision.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDetDescripcionRevision.Location = new System.Drawing.Point(3, 207);
            this.txtDetDescripcionRevision.Multiline = true;
            this.txtDetDescripcionRevision.Name = "txtDetDescripcionRevision";
            this.txtDetDescripcionRevision.ReadOnly = true;
            this.txtDetDescripcionRevision.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDetDescripcionRevision.Size = new System.Drawing.Size(1203, 59);
            this.txtDetDescripcionRevision.TabIndex = 1;
            // 
            // lbl_det_descripcion_revision
            // 
            this.lbl_det_descripcion_revision.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbl_det_descripcion_revision.AutoSize = true;
            this.lbl_det_descripcion_revision.Location = new System.Drawing.Point(3, 191);
            this.lbl_det_descripcion_revision.Name = "lbl_det_descripcion_revision";
            this.lbl_det_descripcion_revision.Size = new System.Drawing.Size(128, 13);
            this.lbl_det_descripcion_revision.TabIndex = 0;
            this.lbl_det_descripcion_revision.Text = "Descripción de la revisión";
            // 
            // tabAprobadas
            // 
            this.tabAprobadas.Location = new System.Drawing.Point(4, 22);
            this.tabAprobadas.Name = "tabAprobadas";
            this.tabAprobadas.Padding = new System.Windows.Forms.Padding(3);
            this.tabAprobadas.Size = new System.Drawing.Size(1209, 272);
            this.tabAprobadas.TabIndex = 1;
            this.tabAprobadas.Text = "Aprobadas por mí";
            this.tabAprobadas.UseVisualStyleBackColor = true;
            // 
            // tabRechazadas
            // 
            this.tabRechazadas.Location = new System.Drawing.Point(4, 22);
            this.tabRechazadas.Name = "tabRechazadas";
            this.tabRechazadas.Padding = new System.Windows.Forms.Padding(3);
            this.tabRechazadas.Size = new System.Drawing.Size(1209, 272);
            this.tabRechazadas.TabIndex = 2;
            this.tabRechazadas.Text = "Observadas por mí";
            this.tabRechazadas.UseVisualStyleBackColor = true;
            // 
            // tabHistorial
            // 
            this.tabHistorial.Location = new System.Drawing.Point(4, 22);
            this.tabHistorial.Name = "tabHistorial";
            this.tabHistorial.Padding = new System.Windows.Forms.Padding(3);
            this.tabHistorial.Size = new System.Drawing.Size(1209, 272);
            this.tabHistorial.TabIndex = 3;
            this.tabHistorial.Text = "Mis solicitudes";
            this.tabHistorial.UseVisualStyleBackColor = true;
            // 
            // chkTodosLosProcesos
            // 
            this.chkTodosLosProcesos.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkTodosLosProcesos.AutoSize = true;
            this.chkTodosLosProcesos.Location = new System.Drawing.Point(1011, 6);
            this.chkTodosLosProcesos.Name = "chkTodosLosProcesos";
            this.chkTodosLosProcesos.Size = new System.Drawing.Size(110, 17);
            this.chkTodosLosProcesos.TabIndex = 14;
            this.chkTodosLosProcesos.Text = "Todos los procesos";
            this.chkTodosLosProcesos.UseVisualStyleBackColor = true;
            this.chkTodosLosProcesos.Visible = false;
            // 
            // frmAprovacao
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1239, 784);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnl_toolStrip);
            this.Controls.Add(this.pnl_filtros);
            this.MinimumSize = new System.Drawing.Size(1000, 660);
            this.Name = "frmAprovacao";
            this.Opacity = 0.95;
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Central de Aprobación de Archivos";
            this.Load += new System.EventHandler(this.frmAprovacao_Load);
            this.pnl_toolStrip.ResumeLayout(false);
            this.pnl_toolStrip.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.pnl_filtros.ResumeLayout(false);
            this.pnl_filtros.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.pnl_acciones.ResumeLayout(false);
            this.pnl_detalle.ResumeLayout(false);
            this.pnl_adjuntos.ResumeLayout(false);
            this.tabTextosDetalle.ResumeLayout(false);
            this.tabPagAnexo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvAdjuntos)).EndInit();
            this.tabPagHistorial.ResumeLayout(false);
            this.tabPagHistorial.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDetHistorial)).EndInit();
            this.tabPagObservaciones.ResumeLayout(false);
            this.tabPagObservaciones.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDetObservaciones)).EndInit();
            this.tabRespuestas.ResumeLayout(false);
            this.tabPagRespuestaEvaluador.ResumeLayout(false);
            this.tabPagRespuestaEvaluador.PerformLayout();
            this.tabPagRespuestaSolicitante.ResumeLayout(false);
            this.tabPagRespuestaSolicitante.PerformLayout();
            this.tabControlAprovacao.ResumeLayout(false);
            this.tabPendientes.ResumeLayout(false);
            this.tabPendientes.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvAprovacoes)).EndInit();
            this.cmsAcciones.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
