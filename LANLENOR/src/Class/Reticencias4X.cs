using System;
using System.Windows.Forms;

namespace LANLENOR.Class
{
    /// <summary>
    /// Caixa de texto cujo conteúdo não cabe: a dica mostra o texto inteiro. Sai com Dispose
    /// (Estilo4X.Guardar), que solta a caixa.
    /// </summary>
    internal sealed class Reticencias4X : IDisposable
    {
        private readonly TextBox mCaixa;
        private readonly ToolTip mDica;

        public Reticencias4X(TextBox caixa, ToolTip dica)
        {
            mCaixa = caixa;
            mDica = dica;
            caixa.TextChanged += AoMudar;
            caixa.SizeChanged += AoMudar;
            Atualizar();
        }

        private void AoMudar(object sender, EventArgs e)
        {
            Atualizar();
        }

        private void Atualizar()
        {
            if (mDica == null || mCaixa.IsDisposed) return;
            bool naoCabe = TextRenderer.MeasureText(mCaixa.Text, mCaixa.Font).Width > mCaixa.ClientSize.Width;
            mDica.SetToolTip(mCaixa, naoCabe ? mCaixa.Text : null);
        }

        public void Dispose()
        {
            mCaixa.TextChanged -= AoMudar;
            mCaixa.SizeChanged -= AoMudar;
        }
    }
}
