namespace LANLENOR
{
    partial class frmFamiliaProduto
    {
        /// <summary>
        /// Variavel de designer necessária.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Limpar os recursos que estão sendo usados.
        /// </summary>
        /// <param name="disposing">true se for necessário descartar os recursos gerenciados; caso contrário, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // Componentes visuais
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
        private System.Windows.Forms.ToolStripButton tsbSendUpload;
        private System.Windows.Forms.ToolStripButton tsbClearUpload;
        private System.Windows.Forms.Panel pnl_busca;
        private System.Windows.Forms.DataGridView dgvDatos;
        private System.Windows.Forms.Label lbl_buscar;
        private System.Windows.Forms.TextBox txt_buscar;
        private System.Windows.Forms.Panel pnl_edt;
        private System.Windows.Forms.Label lbl_Descripcion;
        private System.Windows.Forms.TextBox txt_Id;
        private System.Windows.Forms.TextBox txt_Descricao;
        private System.Windows.Forms.Label lbl_Identificador;
        private System.Windows.Forms.DataGridViewTextBoxColumn Id;
        private System.Windows.Forms.DataGridViewTextBoxColumn familiaProduto;
        private System.Windows.Forms.DataGridViewTextBoxColumn id_area_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn id_posto_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn id_grupo_acesso;
        private System.Windows.Forms.Panel pnl_toolStrip;
        private System.Windows.Forms.ToolStripButton tsbAlterar;
        private System.Windows.Forms.ToolStripButton tsbExcluir;
        private System.Windows.Forms.ToolStripButton tsbExcluirPerm;
        private System.Windows.Forms.ToolStripButton tsbRecuperarExcluido;
        private System.Windows.Forms.ToolStripButton tsbAtualizar;
        // ----------------------------------------
        // Sistema de tradução
        // ----------------------------------------

        public void AplicarIdioma()
        {
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (System.Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmFamiliaProduto.AplicarIdioma");
            }
        }

        private void Idioma_AtualizarTextos()
        {
            tsbSair.Text = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_tsbSair_Text");
            tsbSalvarEnviar.Text = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_tsbSalvarEnviar_Text");
            tsbGuardar.Text = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_tsbGuardar_Text");
            tsbAdicinar.Text = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_tsbAdicinar_Text");
            tsbAlterar.Text = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_tsbAlterar_Text");
            tsbAlterar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_tsbAlterar_ToolTipText");
            tsbExcluir.Text = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_tsbExcluir_Text");
            tsbExcluir.ToolTipText = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_tsbExcluir_ToolTipText");
            tsbSendUpload.Text = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_tsbSendUpload_Text");
            tsbClearUpload.Text = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_tsbClearUpload_Text");
            Id.HeaderText = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_Id_HeaderText");
            familiaProduto.HeaderText = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_familiaProduto_HeaderText");
            lbl_buscar.Text = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_lbl_buscar_Text");
            lbl_Descripcion.Text = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_lbl_Descripcion_Text");
            lbl_Identificador.Text = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_lbl_Identificador_Text");
            this.Text = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_Form_Text");
            tsbRecuperarExcluido.Text = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_tsbRecuperarExcluido_Text");
            tsbAtualizar.Text = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_tsbAtualizar_Text");
            tsbAtualizar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_tsbAtualizar_ToolTipText");
            tsbRecuperarExcluido.ToolTipText = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_tsbRecuperarExcluido_ToolTipText");
            tsbExcluirPerm.ToolTipText = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_tsbExcluirPerm_ToolTipText");
            tsbClearUpload.ToolTipText = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_tsbClearUpload_ToolTipText");
            tsbAdicinar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmFamiliaProduto_tsbAdicinar_ToolTipText");
            LANLENOR.Class.complexClass.reemitirTotalResultadoIdioma(tslTotalResultado);
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }


        
        #region InitializeComponent

        /// <summary>
        /// Método necessário para suporte do Designer - não modifique 
        /// o conteúdo deste método com o editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(frmFamiliaProduto));
            pnl_toolStrip = new System.Windows.Forms.Panel();
            toolStrip1 = new System.Windows.Forms.ToolStrip();
            tslTotalResultado = new System.Windows.Forms.ToolStripLabel();
            tssTotalResultado = new System.Windows.Forms.ToolStripSeparator();
            toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            tsbSair = new System.Windows.Forms.ToolStripButton();
            tsbSalvarEnviar = new System.Windows.Forms.ToolStripButton();
            tsbGuardar = new System.Windows.Forms.ToolStripButton();
            tsbAdicinar = new System.Windows.Forms.ToolStripButton();
            tsbAlterar = new System.Windows.Forms.ToolStripButton();
            tsbExcluirPerm = new System.Windows.Forms.ToolStripButton();
            tsbRecuperarExcluido = new System.Windows.Forms.ToolStripButton();
            tsbAtualizar = new System.Windows.Forms.ToolStripButton();
            tsbExcluir = new System.Windows.Forms.ToolStripButton();
            tsbSendUpload = new System.Windows.Forms.ToolStripButton();
            tsbClearUpload = new System.Windows.Forms.ToolStripButton();
            pnl_busca = new System.Windows.Forms.Panel();
            dgvDatos = new System.Windows.Forms.DataGridView();
            Id = new System.Windows.Forms.DataGridViewTextBoxColumn();
            familiaProduto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            id_area_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            id_posto_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            id_grupo_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            lbl_buscar = new System.Windows.Forms.Label();
            txt_buscar = new System.Windows.Forms.TextBox();
            pnl_edt = new System.Windows.Forms.Panel();
            lbl_Descripcion = new System.Windows.Forms.Label();
            txt_Id = new System.Windows.Forms.TextBox();
            txt_Descricao = new System.Windows.Forms.TextBox();
            lbl_Identificador = new System.Windows.Forms.Label();
            pnl_toolStrip.SuspendLayout();
            toolStrip1.SuspendLayout();
            pnl_busca.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvDatos).BeginInit();
            pnl_edt.SuspendLayout();
            SuspendLayout();
            // 
            // pnl_toolStrip
            // 
            pnl_toolStrip.BackColor = System.Drawing.SystemColors.Window;
            pnl_toolStrip.Controls.Add(toolStrip1);
            resources.ApplyResources(pnl_toolStrip, "pnl_toolStrip");
            pnl_toolStrip.Name = "pnl_toolStrip";
            // 
            // toolStrip1
            // 
            resources.ApplyResources(toolStrip1, "toolStrip1");
            toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripProgressBar, toolStripLabel, tssTotalResultado, tslTotalResultado, toolStripSeparator1, tsbSair, tsbSalvarEnviar, tsbGuardar, tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido, tsbAtualizar, tsbClearUpload, tsbSendUpload });
            toolStrip1.Name = "toolStrip1";
            // 
            // tslTotalResultado
            // 
            tslTotalResultado.Name = "tslTotalResultado";
            resources.ApplyResources(tslTotalResultado, "tslTotalResultado");
            // 
            // tssTotalResultado
            // 
            tssTotalResultado.Name = "tssTotalResultado";
            resources.ApplyResources(tssTotalResultado, "tssTotalResultado");
            // 
            // toolStripProgressBar
            // 
            toolStripProgressBar.Name = "toolStripProgressBar";
            resources.ApplyResources(toolStripProgressBar, "toolStripProgressBar");
            // 
            // toolStripLabel
            // 
            toolStripLabel.Name = "toolStripLabel";
            resources.ApplyResources(toolStripLabel, "toolStripLabel");
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // tsbSair
            // 
            tsbSair.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbSair.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbSair.Image = LANLENOR.Properties.Resources.Sair_cancelar;
            resources.ApplyResources(tsbSair, "tsbSair");
            tsbSair.Name = "tsbSair";
            tsbSair.Click += tsbSair_Click;
            // 
            // tsbSalvarEnviar
            // 
            tsbSalvarEnviar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbSalvarEnviar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbSalvarEnviar.Image = LANLENOR.Properties.Resources.salvar_enviar;
            resources.ApplyResources(tsbSalvarEnviar, "tsbSalvarEnviar");
            tsbSalvarEnviar.Name = "tsbSalvarEnviar";
            // 
            // tsbGuardar
            // 
            tsbGuardar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbGuardar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbGuardar.Image = LANLENOR.Properties.Resources.salvar;
            resources.ApplyResources(tsbGuardar, "tsbGuardar");
            tsbGuardar.Name = "tsbGuardar";
            // 
            // tsbAdicinar
            // 
            tsbAdicinar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbAdicinar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbAdicinar.Image = LANLENOR.Properties.Resources.agregar;
            resources.ApplyResources(tsbAdicinar, "tsbAdicinar");
            tsbAdicinar.Name = "tsbAdicinar";
            tsbAdicinar.Click += tsbAdicinar_Click;
            // 
            // tsbAlterar
            // 
            tsbAlterar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbAlterar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbAlterar.Image = LANLENOR.Properties.Resources.alterar;
            resources.ApplyResources(tsbAlterar, "tsbAlterar");
            tsbAlterar.Name = "tsbAlterar";
            tsbAlterar.Click += tsbAlterar_Click;
            // 
            // tsbRecuperarExcluido
            // 
            tsbRecuperarExcluido.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbRecuperarExcluido.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbRecuperarExcluido.Image = LANLENOR.Properties.Resources.icons8_reestablecer_las_bases_de_datos_30;
            resources.ApplyResources(tsbRecuperarExcluido, "tsbRecuperarExcluido");
            tsbRecuperarExcluido.Name = "tsbRecuperarExcluido";
            tsbRecuperarExcluido.Click += tsbRecuperarExcluido_Click;
            // 
            // tsbAtualizar
            // 
            tsbAtualizar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbAtualizar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbAtualizar.Image = LANLENOR.Properties.Resources.atualizar;
            resources.ApplyResources(tsbAtualizar, "tsbAtualizar");
            tsbAtualizar.Name = "tsbAtualizar";
            tsbAtualizar.Click += tsbAtualizar_Click;
            // 
            // tsbExcluirPerm
            // 
            tsbExcluirPerm.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbExcluirPerm.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbExcluirPerm.Image = LANLENOR.Properties.Resources.deletar_permanente;
            resources.ApplyResources(tsbExcluirPerm, "tsbExcluirPerm");
            tsbExcluirPerm.Name = "tsbExcluirPerm";
            tsbExcluirPerm.Click += tsbExcluirPerm_Click;
            // 
            // tsbExcluir
            // 
            tsbExcluir.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbExcluir.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbExcluir.Image = LANLENOR.Properties.Resources.deletar;
            resources.ApplyResources(tsbExcluir, "tsbExcluir");
            tsbExcluir.Name = "tsbExcluir";
            tsbExcluir.Click += tsbExcluir_Click;
            // 
            // tsbSendUpload
            // 
            tsbSendUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbSendUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbSendUpload.Image = LANLENOR.Properties.Resources.send_upload;
            resources.ApplyResources(tsbSendUpload, "tsbSendUpload");
            tsbSendUpload.Name = "tsbSendUpload";
            // 
            // tsbClearUpload
            // 
            tsbClearUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            tsbClearUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsbClearUpload.Image = LANLENOR.Properties.Resources.clear_upload;
            resources.ApplyResources(tsbClearUpload, "tsbClearUpload");
            tsbClearUpload.Name = "tsbClearUpload";
            tsbClearUpload.Click += tsbClearUpload_Click;
            // 
            // pnl_busca
            // 
            pnl_busca.BackColor = System.Drawing.SystemColors.Window;
            pnl_busca.Controls.Add(dgvDatos);
            pnl_busca.Controls.Add(lbl_buscar);
            pnl_busca.Controls.Add(txt_buscar);
            resources.ApplyResources(pnl_busca, "pnl_busca");
            pnl_busca.Name = "pnl_busca";
            // 
            // dgvDatos
            // 
            dgvDatos.AllowUserToAddRows = false;
            dgvDatos.AllowUserToDeleteRows = false;
            resources.ApplyResources(dgvDatos, "dgvDatos");
            dgvDatos.BackgroundColor = System.Drawing.SystemColors.Window;
            dgvDatos.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvDatos.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { Id, familiaProduto, id_area_acesso, id_posto_acesso, id_grupo_acesso });
            dgvDatos.Name = "dgvDatos";
            dgvDatos.ReadOnly = true;
            dgvDatos.CellClick += dgvDatos_CellClick;
            // 
            // Id
            // 
            resources.ApplyResources(Id, "Id");
            Id.Name = "Id";
            Id.ReadOnly = true;
            // 
            // familiaProduto
            // 
            resources.ApplyResources(familiaProduto, "familiaProduto");
            familiaProduto.Name = "familiaProduto";
            familiaProduto.ReadOnly = true;
            // 
            // id_area_acesso
            // 
            resources.ApplyResources(id_area_acesso, "id_area_acesso");
            id_area_acesso.Name = "id_area_acesso";
            id_area_acesso.ReadOnly = true;
            // 
            // id_posto_acesso
            // 
            resources.ApplyResources(id_posto_acesso, "id_posto_acesso");
            id_posto_acesso.Name = "id_posto_acesso";
            id_posto_acesso.ReadOnly = true;
            // 
            // id_grupo_acesso
            // 
            resources.ApplyResources(id_grupo_acesso, "id_grupo_acesso");
            id_grupo_acesso.Name = "id_grupo_acesso";
            id_grupo_acesso.ReadOnly = true;
            // 
            // lbl_buscar
            // 
            resources.ApplyResources(lbl_buscar, "lbl_buscar");
            lbl_buscar.Name = "lbl_buscar";
            // 
            // txt_buscar
            // 
            resources.ApplyResources(txt_buscar, "txt_buscar");
            txt_buscar.Name = "txt_buscar";
            txt_buscar.TextChanged += txt_buscar_TextChanged;
            // 
            // pnl_edt
            // 
            pnl_edt.BackColor = System.Drawing.SystemColors.Window;
            pnl_edt.Controls.Add(lbl_Descripcion);
            pnl_edt.Controls.Add(txt_Id);
            pnl_edt.Controls.Add(txt_Descricao);
            pnl_edt.Controls.Add(lbl_Identificador);
            resources.ApplyResources(pnl_edt, "pnl_edt");
            pnl_edt.Name = "pnl_edt";
            // 
            // lbl_Descripcion
            // 
            resources.ApplyResources(lbl_Descripcion, "lbl_Descripcion");
            lbl_Descripcion.Name = "lbl_Descripcion";
            // 
            // txt_Id
            // 
            resources.ApplyResources(txt_Id, "txt_Id");
            txt_Id.Name = "txt_Id";
            txt_Id.ReadOnly = true;
            // 
            // txt_Descricao
            // 
            resources.ApplyResources(txt_Descricao, "txt_Descricao");
            txt_Descricao.Name = "txt_Descricao";
            // 
            // lbl_Identificador
            // 
            resources.ApplyResources(lbl_Identificador, "lbl_Identificador");
            lbl_Identificador.Name = "lbl_Identificador";
            // 
            // frmFamiliaProduto
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(pnl_toolStrip);
            Controls.Add(pnl_busca);
            Controls.Add(pnl_edt);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "frmFamiliaProduto";
            Opacity = 0.95D;
            ShowIcon = false;
            Load += frmFamiliaProduto_Load;
            pnl_toolStrip.ResumeLayout(false);
            pnl_toolStrip.PerformLayout();
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            pnl_busca.ResumeLayout(false);
            pnl_busca.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dgvDatos).EndInit();
            pnl_edt.ResumeLayout(false);
            pnl_edt.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
