namespace LANLENOR.Visual
{
    partial class FormLogin4
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblIdiomaLogin;
        private System.Windows.Forms.TextBox txtuser;
        private System.Windows.Forms.TextBox txtpass;
        private System.Windows.Forms.ProgressBar pgbLogin;
        private System.Windows.Forms.Label lblIp;
        private System.Windows.Forms.PictureBox btnminimizar;
        private System.Windows.Forms.PictureBox btncerrar;
        private System.Windows.Forms.LinkLabel lblFazerCadastro;
        private System.Windows.Forms.LinkLabel lblRecuperarSenha;

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblIdiomaLogin = new System.Windows.Forms.Label();
            this.txtuser = new System.Windows.Forms.TextBox();
            this.txtpass = new System.Windows.Forms.TextBox();
            this.pgbLogin = new System.Windows.Forms.ProgressBar();
            this.lblIp = new System.Windows.Forms.Label();
            this.btnminimizar = new System.Windows.Forms.PictureBox();
            this.btncerrar = new System.Windows.Forms.PictureBox();
            this.lblFazerCadastro = new System.Windows.Forms.LinkLabel();
            this.lblRecuperarSenha = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.btnminimizar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btncerrar)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1 (marca 4X, desenhada em DesenharPainelMarca4X)
            // 
            this.panel1.Location = new System.Drawing.Point(1, V4X_ALTURA_TITULO);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(280, 376 - V4X_ALTURA_TITULO);
            // 
            // lblIdiomaLogin
            // 
            this.lblIdiomaLogin.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblIdiomaLogin.Location = new System.Drawing.Point(V4X_X_CAMPO + 8, V4X_Y_IDIOMA + 4);
            this.lblIdiomaLogin.Name = "lblIdiomaLogin";
            this.lblIdiomaLogin.Size = new System.Drawing.Size(380, V4X_ALTURA_LINHA - 9);
            this.lblIdiomaLogin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblIdiomaLogin.Click += new System.EventHandler(this.lblIdiomaLogin_Click);
            // 
            // txtuser
            // 
            this.txtuser.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtuser.Location = new System.Drawing.Point(V4X_X_CAMPO + 10, V4X_Y_USUARIO + 8);
            this.txtuser.Name = "txtuser";
            this.txtuser.Size = new System.Drawing.Size(380, 16);
            this.txtuser.TabIndex = 0;
            // 
            // txtpass
            // 
            this.txtpass.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtpass.Location = new System.Drawing.Point(V4X_X_CAMPO + 10, V4X_Y_SENHA + 8);
            this.txtpass.Name = "txtpass";
            this.txtpass.Size = new System.Drawing.Size(350, 16);
            this.txtpass.TabIndex = 1;
            this.txtpass.UseSystemPasswordChar = true;
            this.txtpass.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtpass_KeyDown);
            // 
            // pgbLogin (só o valor e a visibilidade: a barra é desenhada em DesenharProgresso4X)
            // 
            this.pgbLogin.Location = new System.Drawing.Point(1, 373);
            this.pgbLogin.Name = "pgbLogin";
            this.pgbLogin.Size = new System.Drawing.Size(0, 0);
            this.pgbLogin.Visible = false;
            // 
            // lblIp (o texto é desenhado na barra de status)
            // 
            this.lblIp.Name = "lblIp";
            this.lblIp.Text = "ip...";
            this.lblIp.Visible = false;
            // 
            // btnminimizar
            // 
            this.btnminimizar.Location = new System.Drawing.Point(V4X_LARGURA_JANELA - 93, 1);
            this.btnminimizar.Name = "btnminimizar";
            this.btnminimizar.Size = new System.Drawing.Size(46, V4X_ALTURA_TITULO - 2);
            this.btnminimizar.Click += new System.EventHandler(this.btnminimizar_Click);
            // 
            // btncerrar
            // 
            this.btncerrar.Location = new System.Drawing.Point(V4X_LARGURA_JANELA - 47, 1);
            this.btncerrar.Name = "btncerrar";
            this.btncerrar.Size = new System.Drawing.Size(46, V4X_ALTURA_TITULO - 2);
            this.btncerrar.Click += new System.EventHandler(this.btncerrar_Click);
            // 
            // lblFazerCadastro
            // 
            this.lblFazerCadastro.AutoSize = true;
            this.lblFazerCadastro.Location = new System.Drawing.Point(V4X_X_ROTULO, V4X_Y_DICA + 38);
            this.lblFazerCadastro.Name = "lblFazerCadastro";
            this.lblFazerCadastro.TabIndex = 2;
            this.lblFazerCadastro.Click += new System.EventHandler(this.lblFazerCadastro_Click);
            // 
            // lblRecuperarSenha
            // 
            this.lblRecuperarSenha.AutoSize = true;
            this.lblRecuperarSenha.Location = new System.Drawing.Point(V4X_X_ROTULO, V4X_Y_DICA + 60);
            this.lblRecuperarSenha.Name = "lblRecuperarSenha";
            this.lblRecuperarSenha.TabIndex = 3;
            this.lblRecuperarSenha.Click += new System.EventHandler(this.lblRecuperarSenha_Click);
            // 
            // FormLogin4
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(V4X_LARGURA_JANELA, 400);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lblIdiomaLogin);
            this.Controls.Add(this.txtuser);
            this.Controls.Add(this.txtpass);
            this.Controls.Add(this.pgbLogin);
            this.Controls.Add(this.lblIp);
            this.Controls.Add(this.btnminimizar);
            this.Controls.Add(this.btncerrar);
            this.Controls.Add(this.lblFazerCadastro);
            this.Controls.Add(this.lblRecuperarSenha);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "FormLogin4";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Shown += new System.EventHandler(this.FormLogin4_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.btnminimizar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btncerrar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
