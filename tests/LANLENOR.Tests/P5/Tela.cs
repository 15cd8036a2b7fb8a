/*
 * Provides the helpers the P5 tests share: reflection access to a form's fields and methods, a
 * wait that pumps messages, the modal-answering engine Responder with its picker answers, grid row
 * lookup and click, and Npgsql queries plus seed inserts for the session's company. Tests pass
 * Responder an action that clicks a button. A WinForms timer keeps ticking inside the modal loops
 * that action opens and feeds each new modal window the next queued answer. Escolher and
 * ClicarLinha share LinhaDoId and Esperar, and every seed helper goes through Id and Escalar,
 * opening a fresh connection per statement.
 */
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
        /// <summary>
        /// Walks from the runtime type up through each base type, looking only at fields declared
        /// there, because a private field of a base class is not returned otherwise. A wrong T
        /// throws InvalidCastException, and a name absent at every level throws
        /// MissingFieldException.
        /// </summary>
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
            // Looks in the runtime type's public and non-public instance methods, which leaves out
            // private methods of base classes. An unknown name leaves info null and Invoke fails
            // with NullReferenceException, an overloaded name throws AmbiguousMatchException, and
            // exceptions from the method arrive wrapped in TargetInvocationException.
            MethodInfo info = alvo.GetType().GetMethod(metodo, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            return info.Invoke(alvo, argumentos);
        }

        /// <summary>Pumps the message loop until the condition holds (or fails after the timeout).</summary>
        public static void Esperar(Func<bool> condicao, int milissegundos = 15000)
        {
            // The condition is checked before any pumping, so one that already holds returns at
            // once. Between checks, DoEvents lets window messages and timer ticks run and the 10
            // ms sleep keeps the loop from spinning; with the default 15000, the first check after
            // 15 s have passed throws.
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
            // Texts of every modal window handled, in the order they appeared, with "(extra)" on
            // those that got no answer.
            var vistas = new List<string>();
            var fila = new Queue<object>(respostas);
            // Windows already answered; Add returns false for a window still open on a later tick,
            // so it never gets a second answer.
            var atendidas = new HashSet<Form>();
            // Re-entry guard: an Action<Form> answer can pump messages through Esperar or a nested
            // dialog, which fires Tick again, and that inner tick must return at once.
            bool ocupado = false;
            // A WinForms timer ticks on the UI thread from within any message loop, including the
            // modal loop that acao enters when it opens a dialog; that is how answers reach
            // windows opened by a blocking call.
            var relogio = new Timer { Interval = 30 };
            relogio.Tick += (s, e) =>
            {
                if (ocupado)
                    return;
                ocupado = true;
                try
                {
                    // Copies OpenForms first, since answering a window can close it or open
                    // another and change the collection during enumeration.
                    foreach (Form janela in new List<Form>(OpenForms()))
                    {
                        // Only visible modal windows not seen before take an answer; forms opened
                        // with Show, such as the screen under test, are skipped.
                        if (!janela.Modal || !janela.Visible || !atendidas.Add(janela))
                            continue;
                        // Answers are used strictly in the order windows appear; once the queue is
                        // empty the answer is null.
                        object resposta = fila.Count > 0 ? fila.Dequeue() : null;
                        vistas.Add(TextoDa(janela) + (resposta == null ? " (extra)" : ""));
                        if (resposta is Action<Form> conduzir)
                        {
                            conduzir(janela);
                        }
                        else if (resposta is string texto)
                        {
                            // Every text box in the window, at any depth, gets the same text.
                            foreach (TextBox caixaTexto in Controles<TextBox>(janela))
                                caixaTexto.Text = texto;
                            janela.DialogResult = DialogResult.OK;
                        }
                        else
                        {
                            // A null answer cancels. Any other object is cast to DialogResult, so
                            // a value of another type throws InvalidCastException; setting
                            // DialogResult on a modal form closes it with that result.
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
                // acao usually blocks inside a modal loop while the timer answers; after it
                // returns, one more DoEvents lets the form process what closing the windows
                // queued.
                acao();
                Application.DoEvents();
            }
            finally
            {
                // Stopped and disposed even when acao throws, so this timer cannot answer windows
                // during a later call.
                relogio.Stop();
                relogio.Dispose();
            }
            return vistas;
        }

        /// <summary>A picker answer: waits for the grid to show the row whose id column holds the id, then double-clicks it.</summary>
        public static Action<Form> Escolher(string grade, string colunaId, int id)
        {
            // The row index is captured by the wait condition and used once it succeeds; the
            // handler gets column 0 of that row instead of a real mouse double-click.
            return janela =>
            {
                DataGridView dgv = Campo<DataGridView>(janela, grade);
                int linha = -1;
                Esperar(() => (linha = LinhaDoId(dgv, colunaId, id)) >= 0);
                // The handler name is built as the grid name plus "_CellDoubleClick", so the
                // picker form must have a method with that name.
                Chamar(janela, grade + "_CellDoubleClick", dgv, new DataGridViewCellEventArgs(0, linha));
            };
        }

        /// <summary>An OpenFileDialog answer (Mono's own dialog form): types the path as the file name and opens it.</summary>
        public static Action<Form> EscolherArquivo(string caminho)
        {
            return janela =>
            {
                // Only plain ComboBox instances with editable text get the path, because the exact
                // type check excludes derived types; then the dialog's accept button is clicked,
                // and nothing is clicked if it has none.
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
            // Clears any other selection, so only the wanted row is selected when the form's
            // _CellClick handler runs.
            dgv.ClearSelection();
            dgv.Rows[linha].Selected = true;
            Chamar(form, grade + "_CellClick", dgv, new DataGridViewCellEventArgs(0, linha));
        }

        private static int LinhaDoId(DataGridView dgv, string colunaId, int id)
        {
            // Compares as strings, so a cell holding 12 as int, long or text matches id 12. A null
            // cell becomes "" and never matches, and a missing column name throws.
            for (int i = 0; i < dgv.RowCount; i++)
                if (Convert.ToString(dgv.Rows[i].Cells[colunaId].Value) == id.ToString())
                    return i;
            return -1;
        }

        private static IEnumerable<Form> OpenForms()
        {
            // Application.OpenForms is non-generic; this wraps it as IEnumerable<Form> so it can
            // be copied into a List.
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
            // Depth first: a match is yielded before its own descendants, and children of
            // non-matching controls are searched too.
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
            // A new connection per call means each statement runs and commits on its own, outside
            // any transaction.
            using (var conexao = new NpgsqlConnection(SessaoTeste.ConexaoPrincipal))
            {
                conexao.Open();
                using (var comando = new NpgsqlCommand(sql, conexao))
                {
                    foreach (var (nome, valor) in parametros)
                        comando.Parameters.AddWithValue(nome, valor ?? DBNull.Value);
                    // Returns the first column of the first row, or null when the statement yields
                    // no rows, as an INSERT without RETURNING does.
                    return comando.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Convert.ToInt32 turns a null scalar into 0 and narrows a long, throwing
        /// OverflowException outside the int range.
        /// </summary>
        public static int Id(string sql, params (string, object)[] parametros) => Convert.ToInt32(Escalar(sql, parametros));

        /// <summary>
        /// First eight hex digits of a new Guid, uppercased: keeps names apart between runs, though
        /// uniqueness is not guaranteed.
        /// </summary>
        public static string Marca() => Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();

        /// <summary>Rows of the session's company, as its registry screens write them.</summary>
        public static int Cliente(SessaoTeste sessao) => Id("INSERT INTO client (cli_nome, cli_unidade, cli_ativo, cli_excluir, cli_fk_empresa, " +
            "cli_fk_id_login_password) VALUES (@n, 'U', 1, 0, @e, @u) RETURNING cli_id_client", ("@n", "CLIENTE " + Marca()), ("@e", sessao.IdEmpresa), ("@u", sessao.IdLoginPassword));

        /// <summary>
        /// codigo defaults to "OC-" plus a random mark and excluir to 0; passing excluir seeds an
        /// order already marked deleted.
        /// </summary>
        public static int Ordem(SessaoTeste sessao, int cliente, string codigo = null, int excluir = 0) => Id("INSERT INTO ordem_compra (oc_codigo, oc_id_cliente, " +
            "oc_excluir, oc_fk_id_empresa, oc_id_login_password) VALUES (@c, @cli, @x, @e, @u) RETURNING id_ordem_compra",
            ("@c", codigo ?? "OC-" + Marca()), ("@cli", cliente), ("@x", excluir), ("@e", sessao.IdEmpresa), ("@u", sessao.IdLoginPassword));

        /// <summary>
        /// Seeds an active code with a random first code field; nome is the name the screens show
        /// and the tests compare.
        /// </summary>
        public static int Codigo(SessaoTeste sessao, string nome) => Id("INSERT INTO codigo_produto (cp_codigo_produto_1, cp_nome_produto, cp_ativo, cp_excluir, " +
            "cp_fk_id_company, cp_fk_id_login_password) VALUES (@c, @n, 1, 0, @e, @u) RETURNING cp_id_codigo_produto",
            ("@c", "P-" + Marca()), ("@n", nome), ("@e", sessao.IdEmpresa), ("@u", sessao.IdLoginPassword));

        /// <summary>
        /// Creates a new product code through Codigo on every call and stores quantity 3 and 0 in
        /// poc_id_arquivo_individual; the edit test expects that 3 to change to 7.
        /// </summary>
        public static int Produto(SessaoTeste sessao, int ordem, string nome) => Id("INSERT INTO produto_ordem_compra (poc_fk_id_ordem_compra, " +
            "poc_fk_id_codigo_produto, poc_quantidade_produto, poc_id_arquivo_individual, poc_fk_id_company, poc_fk_id_login_password) " +
            "VALUES (@o, @c, 3, 0, @e, @u) RETURNING id_produto_ordem_compra", ("@o", ordem), ("@c", Codigo(sessao, nome)), ("@e", sessao.IdEmpresa), ("@u", sessao.IdLoginPassword));

        /// <summary>
        /// Seeds an active, not-deleted file with revision "A" and a random DOC code; nome is
        /// stored as its file name.
        /// </summary>
        public static int Arquivo(SessaoTeste sessao, string nome) => Id("INSERT INTO arquivo (arquivo_codigo_arquivo, arquivo_revisao, arquivo_nome_arquivo, " +
            "arquivo_ativo, arquivo_excluir, arquivo_stop_download, arquivo_fk_id_company, arquivo_fk_id_login_senha) VALUES (@c, 'A', @n, 1, 0, 0, @e, @u) " +
            "RETURNING id_arquivo", ("@c", "DOC-" + Marca()), ("@n", nome), ("@e", sessao.IdEmpresa), ("@u", sessao.IdLoginPassword));

        /// <summary>
        /// Empty stage and comment; excluir lets a test seed a task already marked deleted.
        /// </summary>
        public static int Tarefa(SessaoTeste sessao, string nome, int excluir = 0) => Id("INSERT INTO tarefa_cronograma (tcr_nome, tcr_etapa, tcr_comentario, " +
            "tcr_ativo, tcr_excluir, tcr_fk_id_empresa, tcr_fk_id_login_password) VALUES (@n, '', '', 1, @x, @e, @u) RETURNING id_tarefa_cronograma",
            ("@n", nome), ("@x", excluir), ("@e", sessao.IdEmpresa), ("@u", sessao.IdLoginPassword));
    }
}
