using System.Windows.Forms;

namespace LANLENOR.Visual._1_testevalidacao
{
    // Janela de teste da lista oculta "LISTA DE TESTES" do menu principal, como a formTeste_2.
    public partial class formTeste_1 : Form
    {
        public formTeste_1()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // formTeste_1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1101, 708);
            this.Name = "formTeste_1";
            this.Text = "formTeste_1";
            this.ResumeLayout(false);
        }
    }
}
