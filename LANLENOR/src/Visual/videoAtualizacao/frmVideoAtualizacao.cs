using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR.Visual.videoAtualizacao
{
    /// <summary>
    /// Vídeo da versão: mostra o endereço do vídeo publicado em sia_controle_versao.scv_url_video
    /// (lido no login em g_URLVideo) e o abre no navegador padrão ao clicar no link.
    /// </summary>
    public class frmVideoAtualizacao : Form
    {
        private LinkLabel lnkVideo;

        public frmVideoAtualizacao()
        {
            InitializeComponent();
            Text = LanguageManager.T(Name + "_Form_Text");
            lnkVideo.Text = gv.GlobalVariables.g_URLVideo ?? string.Empty;
        }

        private void InitializeComponent()
        {
            this.lnkVideo = new LinkLabel();
            this.SuspendLayout();
            // 
            // lnkVideo
            // 
            this.lnkVideo.Dock = DockStyle.Fill;
            this.lnkVideo.Font = new Font("Segoe UI", 10F);
            this.lnkVideo.LinkColor = Tema4X.Acento;
            this.lnkVideo.Name = "lnkVideo";
            this.lnkVideo.TextAlign = ContentAlignment.MiddleCenter;
            this.lnkVideo.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkVideo_LinkClicked);
            // 
            // frmVideoAtualizacao
            // 
            this.BackColor = Tema4X.Fundo;
            this.ClientSize = new Size(560, 120);
            this.Controls.Add(this.lnkVideo);
            this.Name = "frmVideoAtualizacao";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }

        private void lnkVideo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Process.Start(lnkVideo.Text);
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, Name + ".lnkVideo_LinkClicked", this);
            }
        }
    }
}
