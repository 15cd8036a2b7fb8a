using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Npgsql;

namespace LANLENOR.Tests.P3
{
    /// <summary>
    /// Drives a screen as a user does: reads its private controls, clicks its buttons and answers the
    /// message boxes and input boxes it opens (in order), recording their texts.
    /// </summary>
    public sealed class Tela : IDisposable
    {
        private readonly Queue<object> mRespostas = new Queue<object>();
        private readonly Timer mTimer = new Timer { Interval = 40 };
        public readonly List<string> Mensagens = new List<string>();
        private Exception mFalha;
        private readonly List<KeyValuePair<Type, Action<Form>>> mAoAbrir = new List<KeyValuePair<Type, Action<Form>>>();

        public Tela()
        {
            mTimer.Tick += (s, e) => ResponderDialogos();
            mTimer.Start();
        }

        /// <summary>Next answers: a DialogResult for a message box, a string for an input box.</summary>
        public Tela Responder(params object[] respostas)
        {
            foreach (object r in respostas) mRespostas.Enqueue(r);
            return this;
        }

        /// <summary>Runs the action once, on the UI thread, when a form of type T is shown modally (a picker opened with ShowDialog).</summary>
        public Tela AoAbrir<T>(Action<T> acao) where T : Form
        {
            mAoAbrir.Add(new KeyValuePair<Type, Action<Form>>(typeof(T), f => acao((T)f)));
            return this;
        }

        private void ResponderDialogos()
        {
            foreach (Form dialogo in Application.OpenForms.Cast<Form>().ToList())
            {
                int i = mAoAbrir.FindIndex(a => a.Key == dialogo.GetType());
                if (i >= 0 && dialogo.Visible && dialogo.Modal)
                {
                    Action<Form> acao = mAoAbrir[i].Value;
                    mAoAbrir.RemoveAt(i);
                    // Outside the tick, so the dialogs the action opens are answered by later ticks.
                    dialogo.BeginInvoke((Action)(() =>
                    {
                        try { acao(dialogo); }
                        catch (Exception ex) { mFalha = mFalha ?? ex; dialogo.Close(); }
                    }));
                    continue;
                }
                if (!dialogo.Modal || dialogo.IsDisposed || !dialogo.Visible) continue;
                string tipo = dialogo.GetType().Name;
                if (tipo == "MessageBoxForm")
                {
                    Mensagens.Add(Campo<string>(dialogo, "msgbox_text"));
                    object r = mRespostas.Count > 0 ? mRespostas.Dequeue() : DialogResult.OK;
                    dialogo.DialogResult = r is DialogResult d ? d : DialogResult.OK;
                }
                // Mono's Interaction.InputBox is a plain Form with a TextBox.
                else if (dialogo.GetType() == typeof(Form) && dialogo.Controls.OfType<TextBox>().Any())
                {
                    object r = mRespostas.Count > 0 ? mRespostas.Dequeue() : "";
                    dialogo.Controls.OfType<TextBox>().First().Text = r as string ?? "";
                    dialogo.DialogResult = DialogResult.OK;
                }
            }
        }

        public static T Campo<T>(object alvo, string nome)
        {
            for (Type t = alvo.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(nome, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return (T)f.GetValue(alvo);
            }
            throw new MissingFieldException(alvo.GetType().Name, nome);
        }

        public static object Chamar(object alvo, string metodo, params object[] argumentos)
        {
            MethodInfo m = alvo.GetType().GetMethod(metodo, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            return m.Invoke(alvo, argumentos);
        }

        /// <summary>Pumps the UI until the condition holds (or fails after the timeout).</summary>
        public static void Esperar(Func<bool> condicao, int milissegundos = 15000)
        {
            DateTime limite = DateTime.Now.AddMilliseconds(milissegundos);
            while (!condicao())
            {
                if (DateTime.Now > limite) throw new TimeoutException("Condition not reached in time.");
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        public static void Processar(int milissegundos = 300)
        {
            DateTime limite = DateTime.Now.AddMilliseconds(milissegundos);
            while (DateTime.Now < limite) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
        }

        /// <summary>Index of the first row that matches, waiting for the grid to load it (rows are read by index: virtual grids share rows).</summary>
        public static int Linha(DataGridView grade, Func<DataGridViewRow, bool> escolha)
        {
            int indice = -1;
            Esperar(() => (indice = Enumerable.Range(0, grade.Rows.Count).Where(i => escolha(grade.Rows[i])).DefaultIfEmpty(-1).First()) >= 0);
            return indice;
        }

        /// <summary>Clicks a grid row as the user does (the form's CellClick handler).</summary>
        public static void ClicarLinha(DataGridView grade, Func<DataGridViewRow, bool> escolha)
        {
            int indice = Linha(grade, escolha);
            grade.CurrentCell = grade.Rows[indice].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
            MethodInfo m = typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.Instance | BindingFlags.NonPublic);
            m.Invoke(grade, new object[] { new DataGridViewCellEventArgs(grade.CurrentCell.ColumnIndex, indice) });
        }

        public static void DuploClique(DataGridView grade, Func<DataGridViewRow, bool> escolha)
        {
            int indice = Linha(grade, escolha);
            MethodInfo m = typeof(DataGridView).GetMethod("OnCellDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic);
            m.Invoke(grade, new object[] { new DataGridViewCellEventArgs(0, indice) });
        }

        public static object Escalar(string sql, params (string Nome, object Valor)[] parametros)
        {
            using (var conexao = new NpgsqlConnection(SessaoTeste.ConexaoPrincipal))
            {
                conexao.Open();
                using (var comando = new NpgsqlCommand(sql, conexao))
                {
                    foreach (var p in parametros) comando.Parameters.AddWithValue(p.Nome, p.Valor);
                    return comando.ExecuteScalar();
                }
            }
        }

        public static string Unico(string prefixo) => prefixo + " " + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant();

        /// <summary>Closes every form; rethrows what failed inside an AoAbrir action.</summary>
        public void Dispose()
        {
            mTimer.Stop();
            mTimer.Dispose();
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Dispose();
            if (mFalha != null) throw new Exception("Failed inside a dialog: " + mFalha.Message, mFalha);
        }
    }
}
