/*
 * Provides the shared shell for simple catalogue forms built in code: a toolbar docked on top, a
 * search box and a read-only grid filling the rest, and an edit panel that a subclass passes to
 * Montar. The constructor builds the toolbar and grid and wires their events to abstract members,
 * so a subclass constructor must create its controls and then call Montar. On load, permissions
 * set button visibility, cargar fills the grid (usually through Listar, which pages through data
 * and keeps _linhas aligned with grid rows), and texts are translated by control name. The
 * confirmation, save, recovery and permanent-delete helpers end in Gravou, which reloads the grid
 * and clears the fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using GlobalVariables = gv.GlobalVariables;

namespace LANLENOR
{
    /// <summary>
    /// Parte comum dos cadastros sem Designer (frmMoeda, frmUnidade, frmFamiliaMaquina, frmTipoDesenho, frmListaArquivos,
    /// frmFornecedorCertificacao, frmCodigoProduto_2): barra de botões, busca e grade, botões pela permissão do módulo,
    /// textos pelas chaves "form_controle_Text", carga paginada com a visibilidade das linhas e exclusão definitiva guardada.
    /// </summary>
    public abstract class frmCadastroSimples4X<TLinha> : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Row height set on the grid's row template before each row is added in Listar. It is
        /// static in a generic class, so one value is shared by all forms with the same TLinha.
        /// </summary>
        public static int ROW_HEIGTH = 20;
        /// <summary>
        /// Listar keeps requesting pages while a page returns at least this many items, so a reader
        /// that returns fewer than 200 ends the loop.
        /// </summary>
        protected const int _pageSize = 200;
        /// <summary>
        /// Position in the permission matrix, passed both to the button-visibility query and to the
        /// per-row visibility query.
        /// </summary>
        private readonly int _posicaoMatrizParteSistema;

        protected ToolStrip toolStrip1;
        protected ToolStripLabel tslTotalResultado;
        /// <summary>
        /// AplicarIdioma translates each button by its Name, so renaming a button changes its
        /// translation key.
        /// </summary>
        protected ToolStripButton tsbSair, tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido, tsbAtualizar, tsbClearUpload;
        protected Panel pnl_toolStrip, panel1;
        protected Label lbl_buscar;
        protected TextBox txt_buscar;
        protected DataGridView dgvDatos;
        // Itens das linhas mostradas, na ordem da grade.
        protected readonly List<TLinha> _linhas = new List<TLinha>();

        /// <summary>
        /// Builds every shared control but adds none to the form; Montar does that, so the form
        /// stays empty until the subclass calls it.
        /// </summary>
        protected frmCadastroSimples4X(int posicaoMatrizParteSistema)
        {
            _posicaoMatrizParteSistema = posicaoMatrizParteSistema;
            pnl_toolStrip = new Panel { Dock = DockStyle.Top, Height = 32, BackColor = SystemColors.Window, Name = "pnl_toolStrip" };
            toolStrip1 = new ToolStrip { Name = "toolStrip1", GripStyle = ToolStripGripStyle.Hidden };
            tslTotalResultado = new ToolStripLabel { Name = "tslTotalResultado" };
            tsbSair = Botao("tsbSair", Properties.Resources.Sair_cancelar, (s, e) => Close());
            tsbAdicinar = Botao("tsbAdicinar", Properties.Resources.agregar, tsbAdicinar_Click);
            tsbAlterar = Botao("tsbAlterar", Properties.Resources.alterar, tsbAlterar_Click);
            tsbExcluir = Botao("tsbExcluir", Properties.Resources.deletar, tsbExcluir_Click);
            tsbExcluirPerm = Botao("tsbExcluirPerm", Properties.Resources.deletar_permanente, tsbExcluirPerm_Click);
            tsbRecuperarExcluido = Botao("tsbRecuperarExcluido", Properties.Resources.icons8_reestablecer_las_bases_de_datos_30, tsbRecuperarExcluido_Click);
            // Refresh and each keystroke in the search box both reload with the trimmed filter, so
            // every typed character runs a full paged query.
            tsbAtualizar = Botao("tsbAtualizar", Properties.Resources.atualizar, (s, e) => cargar(txt_buscar.Text.Trim()));
            tsbClearUpload = Botao("tsbClearUpload", Properties.Resources.clear_upload, (s, e) => limparDatos());
            // Buttons made by Botao are right-aligned, so tsbSair sits at the right edge and the
            // following buttons line up to its left; the total label keeps the default left
            // alignment.
            toolStrip1.Items.AddRange(new ToolStripItem[] { tslTotalResultado, tsbSair, tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido, tsbAtualizar, tsbClearUpload });
            pnl_toolStrip.Controls.Add(toolStrip1);

            panel1 = new Panel { Dock = DockStyle.Fill, BackColor = SystemColors.Window, Name = "panel1" };
            lbl_buscar = new Label { Name = "lbl_buscar", Location = new Point(8, 10), AutoSize = true };
            txt_buscar = new TextBox { Name = "txt_buscar", Location = new Point(80, 6), Width = 300 };
            txt_buscar.TextChanged += (s, e) => cargar(txt_buscar.Text.Trim());
            dgvDatos = new DataGridView
            {
                Name = "dgvDatos", Location = new Point(8, 34), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AllowUserToAddRows = false, AllowUserToDeleteRows = false, ReadOnly = true, RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, BackgroundColor = SystemColors.Window
            };
            // Header clicks give RowIndex -1 and are ignored. The grid index passed on matches
            // _linhas only because Listar adds to both together.
            dgvDatos.CellClick += (s, e) => { if (e.RowIndex >= 0) dgvDatos_CellClick(e.RowIndex); };
            panel1.Controls.AddRange(new Control[] { lbl_buscar, txt_buscar, dgvDatos });
        }

        /// <summary>Põe o painel de edição entre a barra e a grade e dá à janela o seu tamanho.</summary>
        protected void Montar(Panel pnlEdicao, Size tamanho, params string[] colunas)
        {
            // Columns are named after the item fields; AplicarIdioma builds header keys from these
            // names, and subclasses look columns up by them.
            foreach (string coluna in colunas)
                dgvDatos.Columns.Add(new DataGridViewTextBoxColumn { Name = coluna, Width = 90, ReadOnly = true });
            // A grade se ancora ao painel já no tamanho final, senão cresce com ele ao entrar na janela.
            panel1.Size = new Size(tamanho.Width, tamanho.Height - pnl_toolStrip.Height - pnlEdicao.Height);
            // The 16 and 42 leave 8-pixel side margins and the 34-pixel top offset plus an 8-pixel
            // bottom margin. Example: an 830x520 window with a 32-high toolbar and a 160-high edit
            // panel gives panel1 830x328 and the grid 814x286.
            dgvDatos.Size = new Size(panel1.Width - 16, panel1.Height - 42);
            ClientSize = tamanho;
            // Docking starts with the last control added, so the toolbar ends up on top, a
            // top-docked edit panel goes below it and panel1 fills the rest; changing this order
            // changes the layout.
            Controls.Add(panel1);
            Controls.Add(pnlEdicao);
            Controls.Add(pnl_toolStrip);
            // The concrete type name prefixes every translation key, so it must be set before
            // AplicarIdioma runs.
            Name = GetType().Name;
            StartPosition = FormStartPosition.CenterScreen;
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
        }

        protected abstract void cargar(string filtro = "");
        protected abstract void dgvDatos_CellClick(int linha);
        protected abstract void limparDatos();
        protected abstract void tsbAdicinar_Click(object sender, EventArgs e);
        protected abstract void tsbAlterar_Click(object sender, EventArgs e);
        protected abstract void tsbExcluir_Click(object sender, EventArgs e);
        protected abstract void tsbExcluirPerm_Click(object sender, EventArgs e);
        protected abstract void tsbRecuperarExcluido_Click(object sender, EventArgs e);

        public virtual void AplicarIdioma()
        {
            // Any exception stops the remaining steps and is only logged, leaving the other texts
            // as they were.
            try
            {
                Text = LanguageManager.T(Name + "_Form_Text");
                foreach (ToolStripItem item in toolStrip1.Items)
                    if (item is ToolStripButton) item.Text = item.ToolTipText = LanguageManager.T(Name + "_" + item.Name + "_Text");
                AplicarIdioma(Controls);
                complexClass.reemitirTotalResultadoIdioma(tslTotalResultado);
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, Name + ".AplicarIdioma"); }
        }

        /// <summary>
        /// Walks the control tree recursively so that labels and grid headers inside nested panels
        /// are reached. Only Label and DataGridView texts change; text boxes keep their contents.
        /// </summary>
        private void AplicarIdioma(Control.ControlCollection controles)
        {
            foreach (Control controle in controles)
            {
                if (controle is Label) controle.Text = LanguageManager.T(Name + "_" + controle.Name + "_Text");
                if (controle is DataGridView grade)
                    foreach (DataGridViewColumn coluna in grade.Columns)
                        coluna.HeaderText = LanguageManager.T(Name + "_" + coluna.Name + "_HeaderText");
                AplicarIdioma(controle.Controls);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Permissions come first, so buttons are hidden before data appears. base.OnLoad
            // raises Load, so subclass Load handlers run before cargar. AplicarIdioma runs last
            // and passes the total label that Listar has already filled.
            AplicarPermissao(GlobalVariables.g_IdAreaAcesso);
            base.OnLoad(e);
            cargar(txt_buscar.Text.Trim());
            AplicarIdioma();
        }

        protected virtual GetSetGlobal AplicarPermissao(int idAreaAcesso)
        {
            // The returned object lets overrides read the same flags. Subclasses call this again
            // with a row's area when a row is selected, so button visibility can change per row.
            GetSetGlobal perm = new complexClass().getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistema, 1, 1, idAreaAcesso);
            tsbAdicinar.Visible = perm.visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = perm.visibilidadeTSBAlterar;
            tsbExcluir.Visible = perm.visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = perm.visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = perm.visibilidadeTSBRecuperarExcluido;
            return perm;
        }

        // Linhas do catálogo comum (empresa 0): só consulta.
        protected void SomenteConsulta()
        {
            tsbAlterar.Visible = tsbExcluir.Visible = tsbExcluirPerm.Visible = tsbRecuperarExcluido.Visible = false;
        }

        /// <summary>Lê as páginas e mostra as linhas que a matriz deixa ver (as do catálogo comum sempre).</summary>
        protected void Listar(Func<int, List<TLinha>> pagina, Func<TLinha, int> area, Func<TLinha, int> excluir, Func<TLinha, int> ativo,
            Func<TLinha, object[]> celulas, Func<TLinha, bool> publica = null)
        {
            dgvDatos.Rows.Clear();
            _linhas.Clear();
            complexClass complex = new complexClass();
            // Caches the ranking position per access area, so ObterPosicaoRanking runs once for
            // each distinct area across all pages.
            var ranking = new Dictionary<int, int>();
            // Running count of items read. It is the start of the next page and, plus i, the
            // item's absolute index.
            int offset = 0;
            List<TLinha> itens;
            do
            {
                itens = pagina(offset);
                for (int i = 0; i < itens.Count; i++)
                {
                    TLinha item = itens[i];
                    if (!ranking.ContainsKey(area(item)))
                        ranking[area(item)] = complex.ObterPosicaoRanking(area(item));
                    // The visibility query gets the absolute item index, the area's ranking, the
                    // deleted and active flags, and the number of rows already shown.
                    GetSetGlobal linha = complex.getVisibilidadeLinhaDataGrid(offset + i, ranking[area(item)],
                        excluir(item), ativo(item), dgvDatos.Rows.Count, _posicaoMatrizParteSistema);
                    // A row is kept when visibility is 1 or publica returns true; a null publica
                    // counts as false. Skipped items get no _linhas entry either.
                    if (linha.visibilidadeLinhaDataGrid != 1 && !(publica?.Invoke(item) ?? false)) continue;
                    dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                    dgvDatos.Rows.Add(celulas(item));
                    dgvDatos.Rows[dgvDatos.Rows.Count - 1].DefaultCellStyle.BackColor = linha.statusLinhaColor;
                    _linhas.Add(item);
                }
                // Example: 450 items come in pages of 200, 200 and 50, and the loop stops after
                // the third. With exactly 400 items, a fourth, empty page is read.
                offset += itens.Count;
            }
            while (itens.Count >= _pageSize);
            // The total counts the rows shown, not the items read.
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + dgvDatos.Rows.Count.ToString();
        }

        protected static bool Confirmar(string pergunta)
        {
            // Button2 (No) is the default, so pressing Enter declines.
            return MessageBox.Show(pergunta, GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }

        protected static void Avisar(string texto, MessageBoxIcon icone = MessageBoxIcon.Information)
        {
            MessageBox.Show(texto, GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, icone);
        }

        protected static bool DadosInformados(bool informados)
        {
            // Returns its argument unchanged and warns only when it is false, so it can sit inside
            // a condition chain.
            if (!informados) Avisar(LanguageManager.T(ChaveTraducao.Generico.InformeDadosObrigatorios));
            return informados;
        }

        // Recusa o registro cujo nome já está em uso.
        protected static bool Repetido(bool repetido)
        {
            if (repetido) Avisar(LanguageManager.T(ChaveTraducao.Comum.RegistroExistente));
            return repetido;
        }

        protected virtual void Gravou(bool gravou)
        {
            // On failure the fields keep their values, so the user can try again.
            if (gravou)
            {
                cargar(txt_buscar.Text.Trim());
                limparDatos();
            }
            else
                Avisar(LanguageManager.T(ChaveTraducao.Comum.ErroAplicarAlteracoes), MessageBoxIcon.Error);
        }

        /// <summary>
        /// Recupera o excluído; com o nome já em uso por outro ativo a pergunta deixa trocar o nome (Sim),
        /// excluir de vez (Não) ou cancelar.
        /// </summary>
        protected void Recuperar(string nomeAtual, string pergunta, Func<string, bool> emUso, Func<bool> recuperar,
            Func<string, bool> recuperarComNome, Action excluirDeVez)
        {
            // The current name is checked as given; when no active record uses it, recovery only
            // asks for confirmation.
            if (!emUso(nomeAtual))
            {
                if (Confirmar(LanguageManager.T("mb_a324da4876"))) Gravou(recuperar());
                return;
            }
            DialogResult resposta = MessageBox.Show(pergunta, GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3);
            // No runs the permanent delete and then returns, because only Yes goes on; Cancel, the
            // default button, just returns.
            if (resposta == DialogResult.No) excluirDeVez();
            if (resposta != DialogResult.Yes) return;
            string novoNome;
            while (true)
            {
                // The answer is trimmed and upper-cased. An empty answer, which is also what the
                // dialog's Cancel returns, ends without saving.
                novoNome = Microsoft.VisualBasic.Interaction.InputBox(LanguageManager.T(ChaveTraducao.Generico.PedirNovoNome), GlobalVariables.g_TextoGeralMensagem, nomeAtual).Trim().ToUpper();
                if (novoNome == "") return;
                // The loop repeats the prompt until a free name or an empty answer is given.
                if (!emUso(novoNome)) break;
                Avisar(LanguageManager.T(ChaveTraducao.Generico.RecuperarNovoNomeInvalido1) + novoNome + LanguageManager.T("mb_121c985456"), MessageBoxIcon.Warning);
            }
            Gravou(recuperarComNome(novoNome));
        }

        /// <summary>DELETE do registro, só quando nenhuma tabela vinculada aponta para ele.</summary>
        protected void ExcluirDeVez(string tabela, string colunaId, int id, VinculoInternoDef[] vinculos)
        {
            complexClass complex = new complexClass();
            ResultadoConsultaVinculos consulta = complex.consultarVinculosInternos(vinculos, id);
            // A failed query is treated like existing links, so nothing is deleted and the link
            // list (possibly empty) is shown.
            if (consulta.Status != StatusConsultaVinculos.Sucesso || consulta.Vinculos.Count > 0)
            {
                Avisar(LanguageManager.T("mb_7110f0372c") + complexClass.FormatarListaVinculos(consulta.Vinculos), MessageBoxIcon.Warning);
                return;
            }
            if (!Confirmar(mensagens.mensagens.msg12)) return;
            // The delete call checks the links again; a result other than success shows the links
            // it reports.
            ResultadoExclusaoPermanente resultado = complex.excluirPermanenteComGuardaVinculos(tabela, colunaId, id, vinculos);
            if (resultado.Status == StatusExclusaoPermanente.Sucesso)
                Gravou(true);
            else
                Avisar(LanguageManager.T("mb_7110f0372c") + complexClass.FormatarListaVinculos(resultado.Vinculos), MessageBoxIcon.Warning);
        }

        protected static ToolStripButton Botao(string nome, Image imagem, EventHandler clique)
        {
            // Buttons show only the image, and the handler is attached here, once, at
            // construction.
            var botao = new ToolStripButton { Name = nome, Image = imagem, DisplayStyle = ToolStripItemDisplayStyle.Image, Alignment = ToolStripItemAlignment.Right };
            botao.Click += clique;
            return botao;
        }

        protected static Label Rotulo(string nome, int x, int y) => new Label { Name = nome, Location = new Point(x, y), AutoSize = true };
    }
}
