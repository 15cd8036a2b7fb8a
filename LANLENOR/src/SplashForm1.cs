using System;
using LANLENOR.Class;
using LANLENOR.Properties;
using System.Windows.Forms;

namespace LANLENOR
{
    public partial class SplashForm1 : Form
    {
        /// <summary>
        /// Borderless, fixed-size, topmost splash window; the picture fills the client area and the
        /// status label and progress bar are layered over it.
        /// </summary>
        public SplashForm1()
        {
            InitializeComponent();
            // Scaling is disabled again so the hard-coded pixel positions below stay aligned with
            // the 800x450 image.
            AutoScaleMode = AutoScaleMode.None;

            this.FormBorderStyle = FormBorderStyle.None;
       
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;

            // Defina manualmente o tamanho FINAL que você quer:
            this.ClientSize = new System.Drawing.Size(800, 450);
            // Min and max equal the current size, so the window can never be resized; ClientSize
            // must be set first or the wrong size is frozen.
            this.MinimumSize = this.Size;
            this.MaximumSize = this.Size;

         

            // Label de Status
            statusLabel = new System.Windows.Forms.Label();
            statusLabel.Text = LanguageManager.T("tx_a4dbf6ecec"); // Iniciando...
            statusLabel.BackColor = System.Drawing.Color.Transparent;
          
            statusLabel.ForeColor = System.Drawing.Color.White;
            statusLabel.Font = new System.Drawing.Font("Arial", 8, System.Drawing.FontStyle.Bold);
            statusLabel.AutoSize = true;
            // Parenting to the picture box makes the transparent background show the image rather
            // than the form colour.
            statusLabel.Parent = pictureBox;
            // With a client height of 450 the label sits at y = 425, below the progress bar at y =
            // 410.
            statusLabel.Location = new System.Drawing.Point(450, this.ClientSize.Height - 25); // Próximo à barra inferior

            // Adicione o Label ao pictureBox (não ao formulário diretamente)
            this.pictureBox.Controls.Add(statusLabel);

            // ProgressBar
            progressBar = new System.Windows.Forms.ProgressBar();
            progressBar.Minimum = 0;
            progressBar.Maximum = 100;
            progressBar.Value = 0;
            // Step only matters for PerformStep; UpdateProgress sets Value directly.
            progressBar.Step = 25;

            // Posicione no rodapé, preenchendo toda a largura
            progressBar.Width = this.ClientSize.Width - 20; // 10px de margem de cada lado
            progressBar.Location = new System.Drawing.Point(10, this.ClientSize.Height - 40);

            // Adicione a barra de progresso ao formulário (não ao pictureBox)
            this.Controls.Add(progressBar);
            progressBar.BringToFront();
        }

        /// <summary>
        /// Atualiza a mensagem de carregamento.
        /// </summary>
        public void UpdateStatus(string message)
        {
            // Startup work may report from a worker thread, so the update is marshalled to the UI
            // thread.
            if (statusLabel.InvokeRequired)
            {
                statusLabel.Invoke(new Action(() => { statusLabel.Text = message; }));
            }
            else
            {
                statusLabel.Text = message;
            }
        }

        /// <summary>
        /// Atualiza a barra de progresso.
        /// </summary>
        public void UpdateProgress(int progress)
        {
            if (progressBar.InvokeRequired)
            {
                // Value must stay within 0 to 100; anything outside that range makes the
                // ProgressBar throw.
                progressBar.Invoke(new Action(() => { progressBar.Value = progress; }));
            }
            else
            {
                progressBar.Value = progress;
            }
        }
    }
}
