using System;
using System.Windows.Forms;

namespace LANLENOR.Class
{
    /// <summary>
    /// Faz o fechamento de janelas do SIA por duplo toque no Esc: o primeiro Esc segue
    /// normalmente e só arma a espera; se o operador tocar Esc de novo dentro do
    /// intervalo, o formulario ativo fecha (exceto os tipos excluídos).
    /// </summary>
    public static class FecharFormEscDuplo
    {
        /// <summary>Ativa o fechamento por duplo toque no Esc na aplicação inteira (1x, no início do Main).</summary>
        public static void Registrar(params Type[] formsExcluidos)
        {
            // A second call is ignored, including its list of excluded types.
            if (_filtroRegistrado != null) return;
            _filtroRegistrado = new FiltroEscDuplo(formsExcluidos);
            Application.AddMessageFilter(_filtroRegistrado);
        }

        private class FiltroEscDuplo : IMessageFilter
        {
            private readonly Type[] _formsExcluidos;
            private int _tickUltimoEsc;
            private bool _aguardandoSegundoToque;

            public FiltroEscDuplo(Type[] formsExcluidos)
            {
                _formsExcluidos = formsExcluidos ?? new Type[0];
            }

            public bool PreFilterMessage(ref Message m)
            {
                try
                {
                    // Every path returns false, so Esc always still reaches the form; the second
                    // press both closes and is delivered.
                    if (m.Msg != WM_KEYDOWN || m.WParam.ToInt64() != VK_ESCAPE) return false;
                    // Bit 30 = tecla já estava pressionada (autorepeat ao segurar Esc).
                    if ((m.LParam.ToInt64() & KF_REPEAT) != 0) return false;

                    int agora = Environment.TickCount;
                    // Subtraction in int stays correct when TickCount wraps around; a negative
                    // delta is treated as not armed.
                    int delta = agora - _tickUltimoEsc;
                    bool armado = _aguardandoSegundoToque
                                  && delta >= 0 && delta <= INTERVALO_MS;
                    // Every non-repeat Esc restarts the window, so three quick presses close once
                    // and then arm again.
                    _tickUltimoEsc = agora;
                    _aguardandoSegundoToque = true;

                    if (!armado) return false;

                    _aguardandoSegundoToque = false;
                    FecharFormularioAtivo();
                }
                catch (Exception ex)
                {
                    ErroHelper.Registrar(ex, "Falha no fechamento por Esc duplo");
                }
                return false;
            }

            private void FecharFormularioAtivo()
            {
                Form form = Form.ActiveForm;
                if (form == null || form.IsDisposed) return;
                if (FormularioImune(form)) return;

                // Only the active form is closed; modal dialogs and MDI parents follow the normal
                // Close rules, including FormClosing cancel.
                form.Close();
            }

            private bool FormularioImune(Form formulario)
            {
                for (int i = 0; i < _formsExcluidos.Length; i++)
                {
                    Type tipoExcluido = _formsExcluidos[i];
                    // IsInstanceOfType also excludes subclasses of the listed types.
                    if (tipoExcluido != null && tipoExcluido.IsInstanceOfType(formulario))
                        return true;
                }
                return false;
            }
        }

        private const int WM_KEYDOWN = 0x0100;
        private const int VK_ESCAPE = 0x1B;
        private const long KF_REPEAT = 0x40000000;
        /// <summary>Tempo máximo entre os dois toques para contar como duplo.</summary>
        private const int INTERVALO_MS = 500;

        private static FiltroEscDuplo _filtroRegistrado;
    }
}
