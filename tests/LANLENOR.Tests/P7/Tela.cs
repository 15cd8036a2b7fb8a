using System.Reflection;
using System.Windows.Forms;

namespace LANLENOR.Tests.P7
{
    /// <summary>Reaches a screen's private controls and handlers, as the designer wires them.</summary>
    internal static class Tela
    {
        private const BindingFlags Todos = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public static T Campo<T>(object tela, string nome)
        {
            return (T)tela.GetType().GetField(nome, Todos).GetValue(tela);
        }

        public static object Chamar(object tela, string metodo, params object[] argumentos)
        {
            return tela.GetType().GetMethod(metodo, Todos).Invoke(tela, argumentos);
        }

        /// <summary>Runs the message loop until the condition holds or the time runs out.</summary>
        public static bool Esperar(System.Func<bool> condicao, int ms)
        {
            var relogio = System.Diagnostics.Stopwatch.StartNew();
            while (!condicao())
            {
                if (relogio.ElapsedMilliseconds > ms) return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return true;
        }
    }
}
