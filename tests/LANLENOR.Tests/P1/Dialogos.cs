using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace LANLENOR.Tests.P1
{
    /// <summary>
    /// Answers the message boxes that the code under test shows (Mono's MessageBoxForm, found among
    /// the open forms by a timer on the UI thread, which also ticks inside their modal loop) and
    /// keeps their texts.
    /// </summary>
    internal sealed class Dialogos : IDisposable
    {
        private readonly Timer mTimer = new Timer { Interval = 50 };

        public Dialogos(DialogResult resposta = DialogResult.OK)
        {
            mTimer.Tick += (s, e) =>
            {
                foreach (Form caixa in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible).ToList())
                {
                    Textos.Add((string)caixa.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(caixa));
                    caixa.DialogResult = resposta;
                }
            };
            mTimer.Start();
        }

        public List<string> Textos { get; } = new List<string>();

        /// <summary> Pumps the UI thread until the condition holds (false after the time limit). </summary>
        public static bool Esperar(Func<bool> condicao, int segundos = 30)
        {
            DateTime limite = DateTime.Now.AddSeconds(segundos);
            while (!condicao())
            {
                if (DateTime.Now > limite)
                    return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return true;
        }

        public void Dispose() => mTimer.Dispose();
    }
}
