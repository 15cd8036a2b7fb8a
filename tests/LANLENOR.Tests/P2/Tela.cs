using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Npgsql;

namespace LANLENOR.Tests.P2
{
    /// <summary>
    /// Drives a screen as a user does: reads its controls, clicks its toolbar buttons and answers the
    /// message boxes and input boxes it opens (each answer is a DialogResult, or a string typed into an
    /// input box before OK). A dialog with no answer left is closed with its first button and counted.
    /// </summary>
    internal sealed class Tela : IDisposable
    {
        private readonly Form _form;
        private readonly Queue<object> _respostas = new Queue<object>();
        private readonly Timer _timer = new Timer { Interval = 50 };

        /// <summary>Drives a modal screen that the form opens (a picker), once per screen.</summary>
        public Action<Form> AoAbrirModal { get; set; }
        private readonly HashSet<Form> _modaisVistos = new HashSet<Form>();

        public int DialogosSemResposta { get; private set; }
        public int Dialogos { get; private set; }

        /// <summary>Title bar of each dialog, in order ("SIA" marks ErroHelper's error boxes).</summary>
        public List<string> Titulos { get; } = new List<string>();

        public Tela(Form form, bool responderDialogos = true)
        {
            _form = form;
            _timer.Tick += Responder;
            if (responderDialogos)
                _timer.Start();
        }

        public Tela Mostrar()
        {
            _form.Show();
            Application.DoEvents();
            return this;
        }

        public T Campo<T>(string nome) where T : class
            => (T)_form.GetType().GetField(nome, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(_form);

        public void Escrever(string campo, object valor) => Campo<Control>(campo).Text = Convert.ToString(valor);

        /// <summary>Clicks a toolbar button (or button) after queueing the answers to the dialogs it opens.</summary>
        public void Clicar(string botao, params object[] respostas)
        {
            foreach (object resposta in respostas)
                _respostas.Enqueue(resposta);
            object item = Campo<object>(botao);
            if (item is ToolStripItem ts)
                ts.PerformClick();
            else
                ((Button)item).PerformClick();
            Application.DoEvents();
        }

        /// <summary>Clicks the grid row whose first cell is the id, as the user selects it.</summary>
        public void SelecionarLinha(object id, string grid = "dgvDatos")
        {
            DataGridView dgv = Campo<DataGridView>(grid);
            DataGridViewRow linha = dgv.Rows[Linha(id, grid)];
            dgv.CurrentCell = linha.Cells[0];
            linha.Selected = true;
            Invocar("dgvDatos_CellClick", dgv, new DataGridViewCellEventArgs(0, linha.Index));
        }

        /// <summary>Index of the grid row whose first cell is the id, once the grid shows it.</summary>
        public int Linha(object id, string grid = "dgvDatos")
        {
            for (int i = 0; i < 100 && !TemLinha(id, grid); i++)
            {
                // frmGrupoAcesso loads its pages on a worker and hands them to the grid later.
                System.Threading.Thread.Sleep(50);
                Application.DoEvents();
            }
            return Campo<DataGridView>(grid).Rows.Cast<DataGridViewRow>().First(r => Convert.ToString(r.Cells[0].Value) == Convert.ToString(id)).Index;
        }

        /// <summary>Double-clicks a grid row as the user does (the grid raises CellDoubleClick).</summary>
        public void DuploClique(int linha, string grid = "dgvDatos")
            => typeof(DataGridView).GetMethod("OnCellDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(Campo<DataGridView>(grid), new object[] { new DataGridViewCellEventArgs(0, linha) });

        public bool TemLinha(object id, string grid = "dgvDatos")
            => Campo<DataGridView>(grid).Rows.Cast<DataGridViewRow>().Any(r => Convert.ToString(r.Cells[0].Value) == Convert.ToString(id));

        public object Invocar(string metodo, params object[] argumentos)
            => _form.GetType().GetMethod(metodo, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(_form, argumentos);

        private void Responder(object sender, EventArgs e)
        {
            foreach (Form dialogo in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!dialogo.Modal)
                    continue;
                if (!(dialogo.GetType() == typeof(Form) || dialogo.GetType().Name == "MessageBoxForm"))
                {
                    if (AoAbrirModal != null && _modaisVistos.Add(dialogo))
                        AoAbrirModal(dialogo);
                    continue;
                }
                Dialogos++;
                Titulos.Add(dialogo.Text);
                List<Control> controles = Todos(dialogo).ToList();
                Button botao = null;
                object resposta = _respostas.Count > 0 ? _respostas.Dequeue() : null;
                if (resposta is string texto && controles.OfType<TextBox>().Any())
                {
                    controles.OfType<TextBox>().First().Text = texto;
                    resposta = DialogResult.OK;
                }
                if (resposta is DialogResult esperado)
                    botao = controles.OfType<Button>().FirstOrDefault(b => b.DialogResult == esperado || b.Text.Replace("&", "") == esperado.ToString());
                if (botao == null)
                {
                    // No answer left, or one that does not fit this dialog: its first button.
                    DialogosSemResposta++;
                    botao = controles.OfType<Button>().First();
                }
                botao.PerformClick();
                return;
            }
        }

        private static IEnumerable<Control> Todos(Control pai)
            => pai.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Todos(c)));

        public void Dispose()
        {
            _timer.Stop();
            _timer.Dispose();
            if (!_form.IsDisposed)
                _form.Close();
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
                    foreach (var p in parametros)
                        comando.Parameters.AddWithValue(p.nome, p.valor);
                    return comando.ExecuteScalar();
                }
            }
        }
    }
}
