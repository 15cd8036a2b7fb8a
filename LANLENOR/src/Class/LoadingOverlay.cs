using System;
using System.Windows.Forms;

namespace LANLENOR.Class
{
    /// <summary>
    /// Abre um formulário seletor (modal) que demora a carregar: enquanto ele não aparece, o dono fica
    /// com o cursor de espera e o botão que o pediu mostra o texto de carregamento e fica desligado.
    /// </summary>
    internal static class LoadingOverlay
    {
        public static void OpenFormComCarregamento<T>(Form dono, Control perto, Func<T> criar, Action<T> configurar, string texto)
            where T : Form
        {
            ToolTip dica = new ToolTip();
            bool pertoLigado = perto != null && perto.Enabled;
            Action liberar = () =>
            {
                dono.UseWaitCursor = false;
                if (perto != null && !perto.IsDisposed)
                {
                    dica.Hide(perto);
                    perto.Enabled = pertoLigado;
                }
            };
            try
            {
                dono.UseWaitCursor = true;
                if (perto != null)
                {
                    perto.Enabled = false;
                    dica.Show(texto, perto, 0, perto.Height);
                }
                using (T form = criar())
                {
                    configurar?.Invoke(form);
                    form.Shown += (s, e) => liberar();
                    form.ShowDialog(dono);
                }
            }
            finally
            {
                liberar();
                dica.Dispose();
            }
        }
    }
}
