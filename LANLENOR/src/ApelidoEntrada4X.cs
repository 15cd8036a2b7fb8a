using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    /// <summary>
    /// O apelido de uma entrada do aparelho (dispositivo_entrada), pedido e gravado fora do cadastro
    /// de dispositivo com a caixa e o upsert do cadastro (PedirTexto4X, GravarApelido4X).
    /// </summary>
    internal static class ApelidoEntrada4X
    {
        /// <summary>O texto digitado, ou null se o usuário cancelou.</summary>
        public static string Pedir(Control dono, string titulo, string pergunta, string valor, string ok, string cancelar)
        {
            using (Estilo4X estilo = new Estilo4X(Estilo4X.EscalaDe(dono)))
            {
                return frmCadastroNovoDispositivo.PedirTexto4X(dono, estilo, titulo, pergunta, valor, 40, ok, cancelar);
            }
        }

        /// <summary>Só para o aparelho da empresa logada: 3 quando ela não o tem, -1 se a leitura falha.</summary>
        public static int Gravar(string chip, short numero, string apelido)
        {
            var aparelho = frmCadastroNovoDispositivo.LerAparelho4X(chip);
            return aparelho == null ? -1 : !aparelho.Existe ? 3 : frmCadastroNovoDispositivo.GravarApelido4X(chip, numero, apelido);
        }
    }
}
