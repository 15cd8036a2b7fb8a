using System.ComponentModel;
using System.Windows.Forms;

namespace LANLENOR
{
    partial class frmListaArquivoEnvio
    {
        private IContainer components = null;
        private Panel pnlTopo;
        private Label lblLista;
        private Panel pnlRodape;
        private Label lblResumo;
        private Button btnSelecionar;
        private Button btnQuitar;
        private Button btnConfirmar;
        private Button btnCancelar;
        private DataGridView dgvItens;
        private DataGridViewTextBoxColumn id_lista_arquivo_item_env;
        private DataGridViewTextBoxColumn sequencia_env;
        private DataGridViewTextBoxColumn item_env;
        private DataGridViewTextBoxColumn arquivo_env;
        private DataGridViewTextBoxColumn situacao_env;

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
            this.pnlTopo = new Panel();
            this.lblLista = new Label();
            this.pnlRodape = new Panel();
            this.lblResumo = new Label();
            this.btnSelecionar = new Button();
            this.btnQuitar = new Button();
            this.btnConfirmar = new Button();
            this.btnCancelar = new Button();
            this.dgvItens = new DataGridView();
            this.id_lista_arquivo_item_env = new DataGridViewTextBoxColumn();
            this.sequencia_env = new DataGridViewTextBoxColumn();
            this.item_env = new DataGridViewTextBoxColumn();
            this.arquivo_env = new DataGridViewTextBoxColumn();
            this.situacao_env = new DataGridViewTextBoxColumn();
            this.pnlTopo.SuspendLayout();
            this.pnlRodape.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvItens)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlTopo
            // 
            this.pnlTopo.Controls.Add(this.lblLista);
            this.pnlTopo.Dock = DockStyle.Top;
            this.pnlTopo.Location = new System.Drawing.Point(0, 0);
            this.pnlTopo.Name = "pnlTopo";
            this.pnlTopo.Size = new System.Drawing.Size(904, 40);
            this.pnlTopo.TabIndex = 0;
            // 
            // lblLista
            // 
            this.lblLista.AutoSize = true;
            this.lblLista.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblLista.Location = new System.Drawing.Point(12, 12);
            this.lblLista.Name = "lblLista";
            this.lblLista.Size = new System.Drawing.Size(40, 16);
            this.lblLista.TabIndex = 0;
            this.lblLista.Text = "Lista";
            // 
            // pnlRodape
            // 
            this.pnlRodape.Controls.Add(this.lblResumo);
            this.pnlRodape.Controls.Add(this.btnSelecionar);
            this.pnlRodape.Controls.Add(this.btnQuitar);
            this.pnlRodape.Controls.Add(this.btnConfirmar);
            this.pnlRodape.Controls.Add(this.btnCancelar);
            this.pnlRodape.Dock = DockStyle.Bottom;
            this.pnlRodape.Location = new System.Drawing.Point(0, 441);
            this.pnlRodape.Name = "pnlRodape";
            this.pnlRodape.Size = new System.Drawing.Size(904, 44);
            this.pnlRodape.TabIndex = 2;
            // 
            // lblResumo
            // 
            this.lblResumo.AutoSize = true;
            this.lblResumo.Location = new System.Drawing.Point(12, 15);
            this.lblResumo.Name = "lblResumo";
            this.lblResumo.Size = new System.Drawing.Size(0, 13);
            this.lblResumo.TabIndex = 0;
            // 
            // btnSelecionar
            // 
            this.btnSelecionar.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnSelecionar.Location = new System.Drawing.Point(392, 10);
            this.btnSelecionar.Name = "btnSelecionar";
            this.btnSelecionar.Size = new System.Drawing.Size(150, 25);
            this.btnSelecionar.TabIndex = 1;
            this.btnSelecionar.Text = "Seleccionar archivo";
            this.btnSelecionar.UseVisualStyleBackColor = true;
            this.btnSelecionar.Click += new System.EventHandler(this.btnSelecionar_Click);
            // 
            // btnQuitar
            // 
            this.btnQuitar.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnQuitar.Location = new System.Drawing.Point(548, 10);
            this.btnQuitar.Name = "btnQuitar";
            this.btnQuitar.Size = new System.Drawing.Size(100, 25);
            this.btnQuitar.TabIndex = 2;
            this.btnQuitar.Text = "Quitar";
            this.btnQuitar.UseVisualStyleBackColor = true;
            this.btnQuitar.Click += new System.EventHandler(this.btnQuitar_Click);
            // 
            // btnConfirmar
            // 
            this.btnConfirmar.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnConfirmar.Location = new System.Drawing.Point(670, 10);
            this.btnConfirmar.Name = "btnConfirmar";
            this.btnConfirmar.Size = new System.Drawing.Size(110, 25);
            this.btnConfirmar.TabIndex = 3;
            this.btnConfirmar.Text = "Confirmar";
            this.btnConfirmar.UseVisualStyleBackColor = true;
            this.btnConfirmar.Click += new System.EventHandler(this.btnConfirmar_Click);
            // 
            // btnCancelar
            // 
            this.btnCancelar.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnCancelar.Location = new System.Drawing.Point(786, 10);
            this.btnCancelar.Name = "btnCancelar";
            this.btnCancelar.Size = new System.Drawing.Size(100, 25);
            this.btnCancelar.TabIndex = 4;
            this.btnCancelar.Text = "Cancelar";
            this.btnCancelar.UseVisualStyleBackColor = true;
            this.btnCancelar.Click += new System.EventHandler(this.btnCancelar_Click);
            // 
            // dgvItens
            // 
            this.dgvItens.AllowUserToAddRows = false;
            this.dgvItens.AllowUserToDeleteRows = false;
            this.dgvItens.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvItens.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvItens.Columns.AddRange(new DataGridViewColumn[] {
                this.id_lista_arquivo_item_env,
                this.sequencia_env,
                this.item_env,
                this.arquivo_env,
                this.situacao_env});
            this.dgvItens.Dock = DockStyle.Fill;
            this.dgvItens.Location = new System.Drawing.Point(0, 40);
            this.dgvItens.MultiSelect = false;
            this.dgvItens.Name = "dgvItens";
            this.dgvItens.ReadOnly = true;
            this.dgvItens.RowHeadersVisible = false;
            this.dgvItens.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvItens.Size = new System.Drawing.Size(904, 401);
            this.dgvItens.TabIndex = 1;
            this.dgvItens.CellDoubleClick += new DataGridViewCellEventHandler(this.dgvItens_CellDoubleClick);
            // 
            // id_lista_arquivo_item_env
            // 
            this.id_lista_arquivo_item_env.HeaderText = "id Item";
            this.id_lista_arquivo_item_env.Name = "id_lista_arquivo_item_env";
            this.id_lista_arquivo_item_env.ReadOnly = true;
            this.id_lista_arquivo_item_env.Visible = false;
            // 
            // sequencia_env
            // 
            this.sequencia_env.HeaderText = "#";
            this.sequencia_env.Name = "sequencia_env";
            this.sequencia_env.ReadOnly = true;
            this.sequencia_env.Width = 45;
            // 
            // item_env
            // 
            this.item_env.HeaderText = "Archivo requerido";
            this.item_env.Name = "item_env";
            this.item_env.ReadOnly = true;
            this.item_env.Width = 320;
            // 
            // arquivo_env
            // 
            this.arquivo_env.HeaderText = "Archivo seleccionado";
            this.arquivo_env.Name = "arquivo_env";
            this.arquivo_env.ReadOnly = true;
            this.arquivo_env.Width = 320;
            // 
            // situacao_env
            // 
            this.situacao_env.HeaderText = "Situacion";
            this.situacao_env.Name = "situacao_env";
            this.situacao_env.ReadOnly = true;
            this.situacao_env.Width = 130;
            // 
            // frmListaArquivoEnvio
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(904, 485);
            this.Controls.Add(this.dgvItens);
            this.Controls.Add(this.pnlRodape);
            this.Controls.Add(this.pnlTopo);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmListaArquivoEnvio";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Envio de archivos de la lista";
            this.Load += new System.EventHandler(this.frmListaArquivoEnvio_Load);
            this.pnlTopo.ResumeLayout(false);
            this.pnlTopo.PerformLayout();
            this.pnlRodape.ResumeLayout(false);
            this.pnlRodape.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvItens)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
