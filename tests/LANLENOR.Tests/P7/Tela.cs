using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace LANLENOR.Tests.P7
{
    /// <summary>Reaches a screen's private controls, waits on it, and answers the dialogs it opens.</summary>
    internal static class Tela
    {
        private const BindingFlags Todos = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public static T Campo<T>(object tela, string nome)
        {
            Type tipo = tela.GetType();
            while (tipo.GetField(nome, Todos) == null) tipo = tipo.BaseType;
            return (T)tipo.GetField(nome, Todos).GetValue(tela);
        }

        /// <summary>Runs a handler of the screen (a double click, a key) as the control would.</summary>
        public static void Chamar(object tela, string metodo, params object[] argumentos)
        {
            Type tipo = tela.GetType();
            while (tipo.GetMethod(metodo, Todos) == null) tipo = tipo.BaseType;
            tipo.GetMethod(metodo, Todos).Invoke(tela, argumentos);
        }

        /// <summary>Runs the message loop until the condition holds or the time runs out.</summary>
        public static bool Esperar(Func<bool> condicao, int ms = 20000)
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

        private static readonly System.Collections.Generic.Queue<object> sRespostas = new System.Collections.Generic.Queue<object>();
        private static Timer sRelogio;
        private static Form sAtual;
        private static bool sFeito;

        /// <summary>
        /// Answers, in order, the next modal windows the screen's own code opens while a user would be
        /// at it: a DialogResult for a message box, a full path (string) for an open/save file dialog,
        /// or steps on the window (a picker: a Func that returns true once done, tried on every tick).
        /// One timer, never stopped: Mono fires a disposed timer once more.
        /// </summary>
        public static void Responder(params object[] respostas)
        {
            foreach (object resposta in respostas) sRespostas.Enqueue(resposta);
            if (sRelogio != null) return;
            sRelogio = new Timer { Interval = 100 };
            // A failure here must not reach the screen's handlers, whose nested dialog loop runs this.
            sRelogio.Tick += (s, e) =>
            {
                try { Responder(); }
                catch (Exception erro) { Console.Error.WriteLine("Tela.Responder: " + erro); }
            };
            sRelogio.Start();
        }

        private static void Responder()
        {
            if (sAtual == null || !sAtual.Visible || sAtual.IsDisposed)
            {
                if (sAtual != null)
                {
                    sRespostas.Dequeue();
                    sAtual = null;
                }
                if (sRespostas.Count == 0) return;
                sAtual = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                sFeito = false;
                if (sAtual == null) return;
            }
            if (sFeito) return;
            object resposta = sRespostas.Peek();
            if (resposta is DialogResult resultado)
            {
                // What the box's own buttons do.
                sAtual.DialogResult = resultado;
                sAtual.Close();
                sFeito = true;
            }
            else if (resposta is string caminho)
            {
                // The file type the user picks is the one of the file's extension.
                ComboBox tipo = Descendentes(sAtual).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDownList && c.GetType() == typeof(ComboBox));
                int indice = tipo.FindString(tipo.Items.Cast<object>().Select(o => o.ToString())
                    .FirstOrDefault(t => t.EndsWith("(*" + System.IO.Path.GetExtension(caminho) + ")")) ?? string.Empty);
                if (indice >= 0) tipo.SelectedIndex = indice;
                Descendentes(sAtual).OfType<ComboBox>()
                    .First(c => c.DropDownStyle == ComboBoxStyle.DropDown && c.GetType() == typeof(ComboBox)).Text = caminho;
                sAtual.AcceptButton.PerformClick();
                sFeito = true;
            }
            else
            {
                sFeito = ((Func<Form, bool>)resposta)(sAtual);
            }
            // Mono's dialog loop looks at a closed window only after some message; timer ticks are none.
            if (sFeito) Application.OpenForms[0].BeginInvoke((Action)(() => { }));
        }

        private static System.Collections.Generic.IEnumerable<Control> Descendentes(Control c)
        {
            foreach (Control filho in c.Controls)
            {
                yield return filho;
                foreach (Control neto in Descendentes(filho)) yield return neto;
            }
        }
    }
}
