using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace LANLENOR.Tests.P4
{
    /// <summary>Drives the approval screen as a user does: open, tabs, row selection, buttons.</summary>
    internal static class TelaAprovacao
    {
        /// <summary>Opens the approval screen as frmPrincipal does (new frmAprovacao().Show()).</summary>
        public static frmAprovacao Abrir()
        {
            var tela = new frmAprovacao();
            tela.Show();
            Bombear(() => tela.IsHandleCreated);
            return tela;
        }

        public static T Controle<T>(Form tela, string nome) where T : Control
        {
            return (T)tela.Controls.Find(nome, true).Single();
        }

        public static void Aba(frmAprovacao tela, string nomeAba)
        {
            var abas = Controle<TabControl>(tela, "tabControlAprovacao");
            abas.SelectedTab = abas.TabPages.Cast<TabPage>().Single(p => p.Name == nomeAba);
            Bombear(() => false, 200);
        }

        /// <summary>Moves the grid's current row to the process's row (the detail loads on selection).</summary>
        public static bool Selecionar(frmAprovacao tela, int idProcesso)
        {
            var grade = Controle<DataGridView>(tela, "dgvAprovacoes");
            int coluna = grade.Columns["colIdProceso"].Index;
            int visivel = grade.Columns.Cast<DataGridViewColumn>().First(c => c.Visible).Index;
            for (int linha = 0; linha < grade.RowCount; linha++)
            {
                if (Convert.ToString(grade.Rows[linha].Cells[coluna].Value) == idProcesso.ToString())
                {
                    grade.CurrentCell = grade.Rows[linha].Cells[visivel];
                    Bombear(() => false, 200);
                    return true;
                }
            }
            return false;
        }

        public static void Clicar(frmAprovacao tela, string botao)
        {
            Controle<Button>(tela, botao).PerformClick();
            Bombear(() => false, 200);
        }

        /// <summary>Runs the message loop until the condition holds or the time is up.</summary>
        public static bool Bombear(Func<bool> condicao, int milissegundos = 10000)
        {
            DateTime fim = DateTime.Now.AddMilliseconds(milissegundos);
            while (DateTime.Now < fim)
            {
                Application.DoEvents();
                if (condicao()) return true;
                System.Threading.Thread.Sleep(10);
            }
            return condicao();
        }
    }

    /// <summary>
    /// Answers the modal boxes that the screen opens while a test drives it: message boxes get
    /// "Yes" (their texts are kept), input boxes get the queued texts in order, any other window is
    /// handed to AoAbrirJanela and then cancelled.
    /// </summary>
    internal sealed class Dialogos : IDisposable
    {
        public readonly List<string> Mensagens = new List<string>();
        public Action<Form> AoAbrirJanela;
        private readonly Queue<string> mTextos;
        private readonly Timer mTimer = new Timer { Interval = 50 };

        public Dialogos(params string[] textos)
        {
            mTextos = new Queue<string>(textos);
            mTimer.Tick += Responder;
            mTimer.Start();
        }

        private void Responder(object sender, EventArgs e)
        {
            foreach (Form caixa in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                if (caixa.GetType().Name == "MessageBoxForm")
                {
                    Mensagens.Add(Convert.ToString(caixa.GetType().GetField("msgbox_text",
                        System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(caixa)));
                    caixa.DialogResult = DialogResult.Yes;
                }
                else if (caixa.GetType() == typeof(Form) && mTextos.Count > 0)
                {
                    Todos(caixa).OfType<TextBox>().First().Text = mTextos.Dequeue();
                    ((Button)caixa.AcceptButton).PerformClick();
                }
                else
                {
                    AoAbrirJanela?.Invoke(caixa);
                    caixa.DialogResult = DialogResult.Cancel;
                }
            }
        }

        private static IEnumerable<Control> Todos(Control pai)
        {
            foreach (Control filho in pai.Controls)
            {
                yield return filho;
                foreach (Control neto in Todos(filho))
                    yield return neto;
            }
        }

        public void Dispose()
        {
            mTimer.Stop();
            mTimer.Dispose();
        }
    }
}
