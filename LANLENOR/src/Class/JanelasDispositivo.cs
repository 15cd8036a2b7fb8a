using System;
using System.Windows.Forms;
using System.Globalization;

namespace LANLENOR.Class
{
    // Mantem uma unica janela de registro de dispositivo aberta: quem abre usa TrazerParaFrente,
    // que foca a janela existente, ou cria e mostra uma nova quando nao ha nenhuma.
    internal static class JanelasDispositivo
    {
        private const int SW_RESTORE = 9;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr janela);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr janela, int comando);

        // Procura a janela do registro entre as janelas abertas deste processo.
        public static frmCadastroNovoDispositivo RegistroAberto(frmCadastroNovoDispositivo ignorar)
        {
            foreach (Form janela in Application.OpenForms)
            {
                frmCadastroNovoDispositivo registro = janela as frmCadastroNovoDispositivo;
                if (registro != null && !Object.ReferenceEquals(registro, ignorar) && !registro.IsDisposed)
                {
                    return registro;
                }
            }

            return null;
        }

        // Abre o registro de uma sonda: foca o que ja esta aberto (avisando se for de outra sonda)
        // ou cria o registro pedido pela fabrica e traz para frente.
        public static void AbrirRegistro(string idSonda, Func<frmCadastroNovoDispositivo> criar)
        {
            frmCadastroNovoDispositivo aberto = RegistroAberto(null);
            if (aberto != null)
            {
                bool eDaMesmaSonda = string.Equals(aberto.IdSondaDaAbertura, idSonda ?? string.Empty, StringComparison.Ordinal);
                if (!eDaMesmaSonda)
                {
                    AvisarRegistroAberto(aberto);
                }

                TrazerParaFrente(aberto);
                return;
            }

            // The factory runs only here, so no form is built when one is already open.
            frmCadastroNovoDispositivo registro = criar();
            registro.Show();
            TrazerParaFrente(registro);
        }

        // Traz a tela aberta para frente e avisa que ela ja esta aberta.
        public static void AvisarRegistroAberto(frmCadastroNovoDispositivo aberto)
        {
            string nomeSonda = aberto.NomeSondaDaAbertura;
            string mensagem = nomeSonda.Length > 0
                ? string.Format(CultureInfo.CurrentCulture, LanguageManager.T("JanelasDispositivo_RegistroAbertoSonda"), nomeSonda)
                : LanguageManager.T("JanelasDispositivo_RegistroAberto");
            TrazerParaFrente(aberto);
            MessageBox.Show(aberto, mensagem, gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void TrazerParaFrente(Form tela)
        {
            if (tela == null || tela.IsDisposed)
            {
                return;
            }

            try
            {
                // A minimized form is restored first, because activating it would otherwise leave
                // it minimized.
                if (tela.WindowState == FormWindowState.Minimized)
                {
                    ShowWindow(tela.Handle, SW_RESTORE);
                }

                tela.BringToFront();
                tela.Activate();
                SetForegroundWindow(tela.Handle);
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "JanelasDispositivo.TrazerParaFrente");
            }
        }

        // Fecha o registro aberto; devolve true so se nao sobrar nenhum aberto
        public static bool FecharTudo()
        {
            frmCadastroNovoDispositivo aberto = RegistroAberto(null);
            if (aberto == null)
            {
                return true;
            }

            // Close can be cancelled by the form itself, so the check is repeated instead of
            // assuming it closed.
            aberto.Close();

            return RegistroAberto(null) == null;
        }
    }
}
