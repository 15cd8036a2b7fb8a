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
        /// Runs the action; each modal box opened meanwhile gets the next answer: a DialogResult for a
        /// MessageBox, a string typed into an InputBox (then OK). Returns the texts of the boxes seen.
        /// A box with no answer left is closed with Cancel/No and noted as "(extra)".
        /// </summary>
        public static List<string> Responder(Action acao, params object[] respostas)
        {
            var vistas = new List<string>();
            var fila = new Queue<object>(respostas);
            var relogio = new Timer { Interval = 30 };
            relogio.Tick += (s, e) =>
            {
                foreach (Form caixa in new List<Form>(OpenForms()))
                {
                    if (!caixa.Modal || !caixa.Visible || caixa.Tag as string == "respondida")
                        continue;
                    // Mono's MessageBox is its own Form class; Interaction.InputBox is a plain Form.
                    if (!caixa.GetType().FullName.Contains("MessageBox") && caixa.GetType() != typeof(Form))
                        continue;
                    caixa.Tag = "respondida";
                    object resposta = fila.Count > 0 ? fila.Dequeue() : null;
                    vistas.Add(TextoDa(caixa) + (resposta == null ? " (extra)" : ""));
                    if (resposta is string texto)
                    {
                        foreach (TextBox caixaTexto in Controles<TextBox>(caixa))
                            caixaTexto.Text = texto;
                        caixa.DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        caixa.DialogResult = resposta == null ? DialogResult.Cancel : (DialogResult)resposta;
                    }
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

        public static string Marca() => Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
    }
}
