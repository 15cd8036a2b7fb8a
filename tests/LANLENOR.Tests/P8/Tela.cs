using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Npgsql;

namespace LANLENOR.Tests.P8
{
    /// <summary>
    /// Drives a screen as a user does: its fields by name, its buttons, and the message boxes it opens
    /// (answered in order from a queue; one with no answer left is closed with its first button and counted).
    /// </summary>
    internal sealed class Tela : IDisposable
    {
        private const BindingFlags Campos = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        private readonly Form _form;
        private readonly Queue<DialogResult> _respostas = new Queue<DialogResult>();
        private readonly Timer _timer = new Timer { Interval = 50 };

        public int DialogosSemResposta { get; private set; }

        /// <summary>Drives the next modal window that is not a message box (then it is cleared).</summary>
        public Action<Form> Dialogo { get; set; }

        /// <summary>The texts of the message boxes shown, in order.</summary>
        public List<string> Textos { get; } = new List<string>();

        public Tela(Form form)
        {
            _form = form;
            _timer.Tick += Responder;
            _timer.Start();
        }

        public T Campo<T>(string nome) => (T)Membro(_form, nome);

        public static object Membro(object dono, string nome)
        {
            for (Type tipo = dono.GetType(); tipo != null; tipo = tipo.BaseType)
            {
                FieldInfo campo = tipo.GetField(nome, Campos | BindingFlags.DeclaredOnly);
                if (campo != null) return campo.GetValue(dono);
                PropertyInfo propriedade = tipo.GetProperty(nome, Campos | BindingFlags.DeclaredOnly);
                if (propriedade != null) return propriedade.GetValue(dono);
            }
            throw new MissingMemberException(dono.GetType().Name, nome);
        }

        public object Invocar(string metodo, params object[] argumentos)
            => _form.GetType().GetMethod(metodo, Campos).Invoke(_form, argumentos);

        /// <summary>Clicks a toolbar button after queueing the answers to the dialogs it opens.</summary>
        public void Clicar(string botao, params DialogResult[] respostas)
        {
            foreach (DialogResult resposta in respostas) _respostas.Enqueue(resposta);
            Campo<ToolStripItem>(botao).PerformClick();
            Application.DoEvents();
        }

        /// <summary>Pumps the screen's messages until the condition holds (at most 20 s).</summary>
        public void Esperar(Func<bool> condicao, string oQue)
        {
            DateTime limite = DateTime.Now.AddSeconds(20);
            while (!condicao() && DateTime.Now < limite)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            if (!condicao()) throw new TimeoutException(oQue);
        }

        private void Responder(object sender, EventArgs e)
        {
            Form janela = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.GetType().Name != "MessageBoxForm");
            if (janela != null && Dialogo != null)
            {
                Action<Form> acao = Dialogo;
                Dialogo = null;
                acao(janela);
                return;
            }
            Form dialogo = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.GetType().Name == "MessageBoxForm");
            if (dialogo == null) return;
            List<Button> botoes = Todos(dialogo).OfType<Button>().ToList();
            Textos.Add((string)Membro(dialogo, "msgbox_text"));
            Button botao;
            if (_respostas.Count == 0)
            {
                DialogosSemResposta++;
                botao = botoes.First();
            }
            else
            {
                DialogResult resposta = _respostas.Dequeue();
                // Mono's message box buttons carry their result only in their text.
                botao = botoes.First(b => b.Text == resposta.ToString());
            }
            botao.PerformClick();
        }

        private static IEnumerable<Control> Todos(Control pai)
            => pai.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Todos(c)));

        public void Dispose()
        {
            _timer.Stop();
            _timer.Dispose();
            if (!_form.IsDisposed) _form.Close();
            _form.Dispose();
        }

        /// <summary>One value from the main database.</summary>
        public static object Valor(string sql, params (string nome, object valor)[] parametros)
        {
            using (var conexao = new NpgsqlConnection(Infra.SessaoTeste.ConexaoPrincipal))
            {
                conexao.Open();
                using (var comando = new NpgsqlCommand(sql, conexao))
                {
                    foreach (var p in parametros) comando.Parameters.AddWithValue(p.nome, p.valor);
                    return comando.ExecuteScalar();
                }
            }
        }
    }
}
