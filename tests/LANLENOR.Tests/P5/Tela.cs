using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using Npgsql;
using LANLENOR.Tests.Infra;

namespace LANLENOR.Tests.P5
{
    /// <summary>
    /// Drives a screen as a user does: reaches its controls by name, clicks its buttons and answers
    /// the modal boxes (MessageBox, InputBox) it opens, in order, with the answers given.
    /// </summary>
    internal static class Tela
    {
        public static T Campo<T>(object alvo, string nome)
        {
            for (Type tipo = alvo.GetType(); tipo != null; tipo = tipo.BaseType)
            {
                FieldInfo campo = tipo.GetField(nome, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (campo != null)
                    return (T)campo.GetValue(alvo);
            }
            throw new MissingFieldException(alvo.GetType().Name, nome);
        }

        public static object Chamar(object alvo, string metodo, params object[] argumentos)
        {
            MethodInfo info = alvo.GetType().GetMethod(metodo, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            return info.Invoke(alvo, argumentos);
        }

        /// <summary>Pumps the message loop until the condition holds (or fails after the timeout).</summary>
        public static void Esperar(Func<bool> condicao, int milissegundos = 15000)
        {
            var relogio = Stopwatch.StartNew();
            while (!condicao())
            {
                if (relogio.ElapsedMilliseconds > milissegundos)
                    throw new TimeoutException("condition not reached");
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Runs the action; each modal window opened meanwhile gets the next answer: a DialogResult
        /// closes it with that result (MessageBox), a string is typed into its text boxes then OK
        /// (InputBox), an Action&lt;Form&gt; drives it (a picker: choose a row). A window with no answer
        /// left is cancelled and noted "(extra)". Returns the texts of the windows seen.
        /// </summary>
        public static List<string> Responder(Action acao, params object[] respostas)
        {
            var vistas = new List<string>();
            var fila = new Queue<object>(respostas);
            var atendidas = new HashSet<Form>();
            bool ocupado = false;
            var relogio = new Timer { Interval = 30 };
            relogio.Tick += (s, e) =>
            {
                if (ocupado)
                    return;
                ocupado = true;
                try
                {
                    foreach (Form janela in new List<Form>(OpenForms()))
                    {
                        if (!janela.Modal || !janela.Visible || !atendidas.Add(janela))
                            continue;
                        object resposta = fila.Count > 0 ? fila.Dequeue() : null;
                        vistas.Add(TextoDa(janela) + (resposta == null ? " (extra)" : ""));
                        if (resposta is Action<Form> conduzir)
                        {
                            conduzir(janela);
                        }
                        else if (resposta is string texto)
                        {
                            foreach (TextBox caixaTexto in Controles<TextBox>(janela))
                                caixaTexto.Text = texto;
                            janela.DialogResult = DialogResult.OK;
                        }
                        else
                        {
                            janela.DialogResult = resposta == null ? DialogResult.Cancel : (DialogResult)resposta;
                        }
                    }
                }
                finally
                {
                    ocupado = false;
                }
            };
            relogio.Start();
            try
            {
                acao();
                Application.DoEvents();
            }
            finally
            {
                relogio.Stop();
                relogio.Dispose();
            }
            return vistas;
        }

        /// <summary>A picker answer: waits for the grid to show the row whose id column holds the id, then double-clicks it.</summary>
        public static Action<Form> Escolher(string grade, string colunaId, int id)
        {
            return janela =>
            {
                DataGridView dgv = Campo<DataGridView>(janela, grade);
                int linha = -1;
                Esperar(() => (linha = LinhaDoId(dgv, colunaId, id)) >= 0);
                Chamar(janela, grade + "_CellDoubleClick", dgv, new DataGridViewCellEventArgs(0, linha));
            };
        }

        /// <summary>An OpenFileDialog answer (Mono's own dialog form): types the path as the file name and opens it.</summary>
        public static Action<Form> EscolherArquivo(string caminho)
        {
            return janela =>
            {
                foreach (ComboBox nome in Controles<ComboBox>(janela))
                    if (nome.DropDownStyle == ComboBoxStyle.DropDown && nome.GetType() == typeof(ComboBox))
                        nome.Text = caminho;
                foreach (Button botao in Controles<Button>(janela))
                    if (botao == janela.AcceptButton)
                        botao.PerformClick();
            };
        }

        /// <summary>Waits for the grid row whose id column holds the id and clicks it as the user does.</summary>
        public static void ClicarLinha(Form form, string grade, string colunaId, int id)
        {
            DataGridView dgv = Campo<DataGridView>(form, grade);
            int linha = -1;
            Esperar(() => (linha = LinhaDoId(dgv, colunaId, id)) >= 0);
            dgv.ClearSelection();
            dgv.Rows[linha].Selected = true;
            Chamar(form, grade + "_CellClick", dgv, new DataGridViewCellEventArgs(0, linha));
        }

        private static int LinhaDoId(DataGridView dgv, string colunaId, int id)
        {
            for (int i = 0; i < dgv.RowCount; i++)
                if (Convert.ToString(dgv.Rows[i].Cells[colunaId].Value) == id.ToString())
                    return i;
            return -1;
        }

        private static IEnumerable<Form> OpenForms()
        {
            foreach (Form form in Application.OpenForms)
                yield return form;
        }

        private static string TextoDa(Control controle)
        {
            string texto = controle.Text;
            foreach (Control filho in controle.Controls)
                texto += "|" + TextoDa(filho);
            return texto;
        }

        public static IEnumerable<T> Controles<T>(Control pai) where T : Control
        {
            foreach (Control filho in pai.Controls)
            {
                if (filho is T achado)
                    yield return achado;
                foreach (T neto in Controles<T>(filho))
                    yield return neto;
            }
        }

        public static object Escalar(string sql, params (string, object)[] parametros)
        {
            using (var conexao = new NpgsqlConnection(SessaoTeste.ConexaoPrincipal))
            {
                conexao.Open();
                using (var comando = new NpgsqlCommand(sql, conexao))
                {
                    foreach (var (nome, valor) in parametros)
                        comando.Parameters.AddWithValue(nome, valor ?? DBNull.Value);
                    return comando.ExecuteScalar();
                }
            }
        }

        public static int Id(string sql, params (string, object)[] parametros) => Convert.ToInt32(Escalar(sql, parametros));

        public static string Marca() => Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
    }
}
