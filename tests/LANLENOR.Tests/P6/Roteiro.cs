using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace LANLENOR.Tests.P6
{
    /// <summary>
    /// Drives screens the way a user does while the program's own code shows them (modal or not):
    /// each step runs on the UI thread every 50 ms until it returns true; while a step is inside a
    /// dialog it opened, the dialog gets the next queued answer (a DialogResult or a button text).
    /// On a failure or after 30 s the open dialogs are closed and the error is thrown to the test.
    /// </summary>
    internal static class Roteiro
    {
        private static readonly Queue<object> mRespostas = new Queue<object>();

        /// <summary>Dialogs that found no queued answer (closed with their first button).</summary>
        public static int SemResposta;

        public static DateTime Inicio;

        /// <summary>Answers for the dialogs the next steps open, in order (a string is typed into an input box; a Func&lt;Form, bool&gt; drives a picker window until it returns true).</summary>
        public static bool Responder(params object[] respostas)
        {
            foreach (object r in respostas) mRespostas.Enqueue(r);
            return true;
        }

        public static void Rodar(Action abrir, params Func<bool>[] passos)
        {
            int i = 0;
            bool dentro = false;
            Exception erro = null;
            DateTime inicio = DateTime.Now;
            mRespostas.Clear();
            SemResposta = 0;
            // Mono does not fire a timer again while its own Tick runs, so the dialogs a step opens
            // are answered by a second timer.
            using (var relogio = new Timer { Interval = 50 })
            using (var respondedor = new Timer { Interval = 50 })
            {
                respondedor.Tick += (s, e) =>
                {
                    if (!dentro) return;
                    try
                    {
                        ResponderDialogo();
                    }
                    catch (Exception ex)
                    {
                        erro = erro ?? ex;
                        inicio = DateTime.MinValue;
                    }
                    if ((DateTime.Now - inicio).TotalSeconds > 30)
                    {
                        inicio = DateTime.Now;
                        erro = erro ?? new TimeoutException("step " + i + " stuck; open: " + string.Join(", ",
                            Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + (f.Modal ? "(modal)" : ""))));
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).Reverse().ToList()) f.Close();
                    }
                };
                relogio.Tick += (s, e) =>
                {
                    if (dentro || i >= passos.Length) return;
                    dentro = true;
                    try
                    {
                        if (passos[i]()) { i++; inicio = DateTime.Now; }
                        else if ((DateTime.Now - inicio).TotalSeconds > 30) throw new TimeoutException("step " + i);
                    }
                    catch (Exception ex)
                    {
                        erro = erro ?? (ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex);
                    }
                    finally
                    {
                        dentro = false;
                    }
                    if (erro != null)
                    {
                        i = passos.Length;
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).Reverse().ToList()) f.Close();
                    }
                };
                relogio.Start();
                respondedor.Start();
                abrir();
                while (i < passos.Length)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
            }
            if (erro != null) throw new Exception("Roteiro: " + erro.Message, erro);
        }

        private static void ResponderDialogo()
        {
            if (mRespostas.Count > 0 && mRespostas.Peek() is Func<Form, bool> acao)
            {
                // A picker window is driven by the queued action until it says it is done.
                Form janela = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (janela != null && acao(janela)) mRespostas.Dequeue();
                return;
            }
            foreach (Form dialogo in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!dialogo.Modal || !(dialogo.GetType() == typeof(Form) || dialogo.GetType().Name == "MessageBoxForm"))
                    continue;
                List<Button> botoes = Todos(dialogo).OfType<Button>().ToList();
                Button botao;
                if (mRespostas.Count == 0)
                {
                    SemResposta++;
                    botao = botoes.First();
                }
                else
                {
                    object resposta = mRespostas.Dequeue();
                    if (resposta is string texto && Todos(dialogo).OfType<TextBox>().Any())
                    {
                        // A text for an input box is typed in and confirmed.
                        Todos(dialogo).OfType<TextBox>().First().Text = texto;
                        resposta = DialogResult.OK;
                    }
                    botao = botoes.First(b => (resposta is DialogResult d && b.DialogResult == d) || b.Text.Replace("&", "") == resposta.ToString());
                }
                botao.PerformClick();
                return;
            }
        }

        private static IEnumerable<Control> Todos(Control pai)
            => pai.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Todos(c)));

        /// <summary>Waits (without blocking the screen) until the given seconds have passed since Inicio.</summary>
        public static bool Passou(double segundos) => (DateTime.Now - Inicio).TotalSeconds > segundos;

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

        /// <summary>Runs a static member of the program (an internal opener) by its type and name.</summary>
        public static object Estatico(string tipo, string metodo, params object[] args)
        {
            Type t = typeof(frmTipoDispositivo).Assembly.GetType(tipo, true);
            return t.GetMethod(metodo, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, args);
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

        /// <summary>One value from the main database.</summary>
        public static object Valor(string sql, params object[] valores)
        {
            using (var c = new Npgsql.NpgsqlConnection(Infra.SessaoTeste.ConexaoPrincipal))
            {
                c.Open();
                using (var cmd = new Npgsql.NpgsqlCommand(sql, c))
                {
                    for (int i = 0; i < valores.Length; i++) cmd.Parameters.AddWithValue("p" + i, valores[i]);
                    return cmd.ExecuteScalar();
                }
            }
        }
    }
}
