using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace LANLENOR.Tests.P6
{
    /// <summary>
    /// Drives screens the way a user does while the program's own code shows them (modal or not):
    /// each step runs on the UI thread every 50 ms until it returns true; on a failure or after 30 s
    /// the open dialogs are closed and the error is thrown to the test.
    /// </summary>
    internal static class Roteiro
    {
        public static void Rodar(Action abrir, params Func<bool>[] passos)
        {
            int i = 0;
            Exception erro = null;
            DateTime inicio = DateTime.Now;
            using (var relogio = new System.Windows.Forms.Timer { Interval = 50 })
            {
                relogio.Tick += (s, e) =>
                {
                    if (i >= passos.Length) return;
                    try
                    {
                        if (passos[i]()) { i++; inicio = DateTime.Now; }
                        else if ((DateTime.Now - inicio).TotalSeconds > 30) throw new TimeoutException("step " + i);
                    }
                    catch (Exception ex)
                    {
                        erro = ex;
                        i = passos.Length;
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).Reverse().ToList()) f.Close();
                    }
                };
                relogio.Start();
                abrir();
                while (i < passos.Length)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }
            if (erro != null) throw new Exception("Roteiro: " + erro.Message, erro);
        }

        /// <summary>The open window of type T, or null.</summary>
        public static T Janela<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().LastOrDefault();
        }

        /// <summary>A field or control of a screen, by its name in the code.</summary>
        public static T Campo<T>(object dono, string nome)
        {
            for (Type t = dono.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(nome, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return (T)f.GetValue(dono);
            }
            throw new MissingFieldException(dono.GetType().Name, nome);
        }

        /// <summary>Runs a handler of a screen (a click, a key) by its name in the code.</summary>
        public static object Chamar(object dono, string metodo, params object[] args)
        {
            for (Type t = dono.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                    .FirstOrDefault(x => x.Name == metodo && x.GetParameters().Length == args.Length);
                if (m != null) return m.Invoke(m.IsStatic ? null : dono, args);
            }
            throw new MissingMethodException(dono.GetType().Name, metodo);
        }
    }
}
