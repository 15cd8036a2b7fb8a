/*
 * Manages product codes on the shared catalogue form: five code fields, name, quantity per
 * machine, service life, comment and four combo boxes for related records, with a grid listing the
 * codes. The constructor adds an import button, builds the edit panel and calls Montar. On load,
 * the Load handler fills the combos before the base reads the grid and translates, and the five
 * code labels and headers then take the global code names. Selecting a row copies it into the
 * fields and re-applies permissions for that row's area; each action builds a record from the
 * fields and passes the result to Gravou. A double click can instead raise CodigoSelecionado and
 * close.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using OfficeOpenXml;
using GlobalVariables = gv.GlobalVariables;

namespace LANLENOR
{
    /// <summary>
    /// Códigos de produto (tabela codigo_produto, classTblCodProd): os cinco códigos com os nomes que a
    /// empresa lhes dá (nome_label_codigo), nome, quantidade por máquina, vida útil, cliente, famílias e
    /// tipo de máquina; importação de planilha Excel. Também é o seletor de código (CodigoSelecionado).
    /// </summary>
    public class frmCodigoProduto_2 : frmCadastroSimples4X<GetSetGlobal>
    {
        // Colunas da planilha de importação (classTblCodProd.InsertExcelDataToDB).
        private static readonly string[] ColunasPlanilha =
        {
            "codigo_produto_fabricante", "codigo_produto_fab_secundario", "codigo_produto_sap", "codigo_produto_antigo",
            "codigo_produto_cliente", "nome_produto", "qnt_produto_maquina", "vida_util_hora", "comentario",
            "id_cliente", "id_familia_produto", "id_tipo_maquina", "id_familia_maquina"
        };

        /// <summary>
        /// Tables and foreign-key columns checked before a permanent delete; any row pointing at
        /// the code blocks it.
        /// </summary>
        private static readonly VinculoInternoDef[] _mapaVinculosInternosCodigoProduto = new VinculoInternoDef[]
        {
            VinculoInternoDef.Direto(LanguageManager.T(""), "arquivo", "arquivo_fk_id_codigo_produto"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "desenho_tecnico", "desenho_fk_id_codigo_produto"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "produto_ordem_compra", "poc_fk_id_codigo_produto"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "registro_dispositivo", "rd_id_codigo_produto")
        };

        private readonly classTblCodProd mclassTblCodProd = new classTblCodProd();
        private ToolStripButton tsbImportar;
        private Panel pnl_frmCliente_edt;
        /// <summary>
        /// Index i holds code i+1, matching the columns cp_codigo_produto_1 to cp_codigo_produto_5.
        /// </summary>
        private readonly TextBox[] txtCodigos = new TextBox[5];
        private readonly Label[] lblCodigos = new Label[5];
        private TextBox txtId, txtNome, txtVidaUtil, txtComentario;
        private NumericUpDown nudQnt;
        private ComboBox cboCliente, cboFamiliaProduto, cboTipoMaquina, cboFamiliaMaquina;

        /// <summary>
        /// Both this flag and ExecuteCellDoubleClick must be true for a double click to send the
        /// selection and close the form.
        /// </summary>
        public bool SendCellValuesToParent { get; set; } = true;
        public bool ExecuteCellDoubleClick { get; set; } = true;
        /// <summary>Painel de edição visível (falso no seletor de frmProdutoOrdemCompra).</summary>
        public bool PnlFrmClienteEdt { get; set; } = true;

        public delegate void CodigoSelecionadoEventHandler(int idCodigo, string codigo_1, string codigo_2, string codigo_3, string codigo_4, string codigo_5);
        public event CodigoSelecionadoEventHandler CodigoSelecionado;

        /// <summary>
        /// Passes the permission-matrix position to the base; the import button is added after the
        /// base buttons.
        /// </summary>
        public frmCodigoProduto_2() : base(8) // GESTAO_PRODUTOS_CADASTRO_PROJETO_CODIGO_PRODUTO
        {
            tsbImportar = Botao("tsbImportar", Properties.Resources.send_upload, tsbImportar_Click);
            toolStrip1.Items.Add(tsbImportar);
            // Docked Top, and with Montar's add order it lands between the toolbar and the grid.
            pnl_frmCliente_edt = new Panel { Dock = DockStyle.Top, Height = 160, Name = "pnl_frmCliente_edt" };
            txtId = new TextBox { Name = "txtId", Location = new Point(8, 28), Width = 50, ReadOnly = true };
            pnl_frmCliente_edt.Controls.Add(txtId);
            for (int i = 0; i < txtCodigos.Length; i++)
            {
                // Code fields are 150 pixels apart from x=66: code 1 at 66 and code 5 at 666,
                // ending at 808 with width 142.
                lblCodigos[i] = Rotulo("lblCodigo" + (i + 1), 66 + i * 150, 8);
                txtCodigos[i] = new TextBox { Name = "txtCodigo" + (i + 1), Location = new Point(66 + i * 150, 28), Width = 142 };
                pnl_frmCliente_edt.Controls.Add(lblCodigos[i]);
                pnl_frmCliente_edt.Controls.Add(txtCodigos[i]);
            }
            txtNome = new TextBox { Name = "txtNome", Location = new Point(8, 76), Width = 300 };
            // The range is 0 to 100000 (default minimum); a cell click clamps stored values into
            // it.
            nudQnt = new NumericUpDown { Name = "nudQnt", Location = new Point(316, 76), Width = 80, Maximum = 100000 };
            txtVidaUtil = new TextBox { Name = "txtVidaUtil", Location = new Point(404, 76), Width = 100 };
            txtComentario = new TextBox { Name = "txtComentario", Location = new Point(512, 76), Width = 304 };
            cboCliente = Combo("cboCliente", 8);
            cboFamiliaProduto = Combo("cboFamiliaProduto", 212);
            cboTipoMaquina = Combo("cboTipoMaquina", 416);
            cboFamiliaMaquina = Combo("cboFamiliaMaquina", 620);
            pnl_frmCliente_edt.Controls.AddRange(new Control[] { Rotulo("lblNome", 8, 56), txtNome, Rotulo("lblQnt", 316, 56), nudQnt, Rotulo("lblVidaUtil", 404, 56), txtVidaUtil,
                Rotulo("lblComentario", 512, 56), txtComentario, Rotulo("lblCliente", 8, 104), cboCliente, Rotulo("lblFamiliaProduto", 212, 104), cboFamiliaProduto,
                Rotulo("lblTipoMaquina", 416, 104), cboTipoMaquina, Rotulo("lblFamiliaMaquina", 620, 104), cboFamiliaMaquina });
            // Column names are the item field names; AplicarIdioma and the grid lookups depend on
            // them.
            Montar(pnl_frmCliente_edt, new Size(830, 520), "cp_id_codigo_produto", "cp_codigo_produto_1", "cp_codigo_produto_2", "cp_codigo_produto_3",
                "cp_codigo_produto_4", "cp_codigo_produto_5", "cp_nome_produto", "cli_nome", "fprod_nome", "tima_nome", "fmaq_nome", "cp_data_criacao");
            dgvDatos.CellDoubleClick += dgvDatos_CellDoubleClick;
            Load += frmCodigoProduto_2_Load;
        }

        // Os rótulos e cabeçalhos dos cinco códigos são os nomes que a empresa lhes dá (frmConfiguraNomeLableCodProd).
        public override void AplicarIdioma()
        {
            // Base translation runs first; its label and header texts for the codes are then
            // overwritten, and a null global name gives an empty text.
            base.AplicarIdioma();
            string[] nomesCodigos = { GlobalVariables.g_nlcNome_1, GlobalVariables.g_nlcNome_2, GlobalVariables.g_nlcNome_3, GlobalVariables.g_nlcNome_4, GlobalVariables.g_nlcNome_5 };
            for (int i = 0; i < nomesCodigos.Length; i++)
                lblCodigos[i].Text = dgvDatos.Columns["cp_codigo_produto_" + (i + 1)].HeaderText = nomesCodigos[i] ?? "";
        }

        private void frmCodigoProduto_2_Load(object sender, EventArgs e)
        {
            // Visibility is applied at load, so a caller can set PnlFrmClienteEdt after
            // construction.
            pnl_frmCliente_edt.Visible = PnlFrmClienteEdt;
            // Each combo offers only records whose deleted flag is 0, taken from a single query
            // limited to 1000.
            Opcoes(cboCliente, new classTblCliente().consultaGetSetGlobalPaginado("", 1000, 0).Where(c => c.cli_excluir == 0), c => c.cli_id_client, c => c.cli_nome);
            Opcoes(cboFamiliaProduto, new classTablesFamiliaProduto().consultaGetSetGlobalPaginadoStr(0, 1000, "").Where(f => f.fprod_excluir == 0), f => f.id_familia_produto, f => f.fprod_nome);
            Opcoes(cboTipoMaquina, new classTbl().consultaPaginada("", 1000, 0).Where(t => t.tima_excluir == 0), t => t.id_tipo_maquina, t => t.tima_nome);
            Opcoes(cboFamiliaMaquina, new classTblFamiliaMaquina().consultaPaginada("", 1000, 0).Where(f => f.fmaq_excluir == 0), f => f.id_familia_maquina, f => f.fmaq_nome);
        }

        // Opções de um cadastro relacionado; a primeira (id 0) é "nenhum" (também em frmAddArquivo).
        internal static void Opcoes(ComboBox combo, IEnumerable<GetSetGlobal> itens, Func<GetSetGlobal, int> id, Func<GetSetGlobal, string> nome)
        {
            // Key 0 with an empty caption comes first, so value 0 means none and clearing selects
            // index 0.
            var opcoes = new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(0, "") };
            opcoes.AddRange(itens.Select(i => new KeyValuePair<int, string>(id(i), nome(i))));
            // Display and value members are set before DataSource so that the bound list uses them
            // at once.
            combo.DisplayMember = "Value";
            combo.ValueMember = "Key";
            combo.DataSource = opcoes;
        }

        /// <summary>
        /// Gives 0 when nothing is selected or the value is not an int.
        /// </summary>
        internal static int Selecionado(ComboBox combo) => combo.SelectedValue is int id ? id : 0;

        private static ComboBox Combo(string nome, int x) =>
            new ComboBox { Name = nome, Location = new Point(x, 124), Width = 196, DropDownStyle = ComboBoxStyle.DropDownList };

        protected override GetSetGlobal AplicarPermissao(int idAreaAcesso)
        {
            GetSetGlobal perm = base.AplicarPermissao(idAreaAcesso);
            // Import follows the add permission.
            tsbImportar.Visible = perm.visibilidadeTSBbAdicinar;
            return perm;
        }

        protected override void cargar(string filtro = "")
        {
            // No publica predicate is given, so a row is shown only when the visibility query
            // returns 1.
            Listar(offset => mclassTblCodProd.consultaGetSetGlobalPaginadoStr(offset, _pageSize, filtro), cp => cp.id_area_acesso, cp => cp.cp_excluir, cp => cp.cp_ativo,
                cp => new object[] { cp.cp_id_codigo_produto, cp.cp_codigo_produto_1, cp.cp_codigo_produto_2, cp.cp_codigo_produto_3, cp.cp_codigo_produto_4,
                    cp.cp_codigo_produto_5, cp.cp_nome_produto, cp.cli_nome, cp.fprod_nome, cp.tima_nome, cp.fmaq_nome, cp.cp_data_criacao });
        }

        protected override void dgvDatos_CellClick(int linha)
        {
            GetSetGlobal cp = _linhas[linha];
            txtId.Text = cp.cp_id_codigo_produto.ToString();
            string[] codigos = { cp.cp_codigo_produto_1, cp.cp_codigo_produto_2, cp.cp_codigo_produto_3, cp.cp_codigo_produto_4, cp.cp_codigo_produto_5 };
            for (int i = 0; i < codigos.Length; i++) txtCodigos[i].Text = codigos[i];
            txtNome.Text = cp.cp_nome_produto;
            // Clamps the stored quantity into the control's range: 150000 shows as 100000 and -3
            // as 0.
            nudQnt.Value = Math.Max(nudQnt.Minimum, Math.Min(nudQnt.Maximum, cp.cp_qnt_produto_maquina));
            txtVidaUtil.Text = cp.cp_vida_util_hora;
            txtComentario.Text = cp.cp_comentario;
            cboCliente.SelectedValue = cp.cp_fk_id_cliente;
            cboFamiliaProduto.SelectedValue = cp.cp_fk_id_familia_produto;
            cboTipoMaquina.SelectedValue = cp.cp_fk_id_tipo_maquina;
            cboFamiliaMaquina.SelectedValue = cp.cp_fk_id_familia_maquina;
            // Re-evaluates buttons for the row's access area, which can hide buttons that were
            // shown at load for the user's own area.
            AplicarPermissao(cp.id_area_acesso);
        }

        // Duplo clique devolve o código ao chamador (seletor de frmProdutoOrdemCompra).
        private void dgvDatos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header double clicks (RowIndex -1) are ignored.
            if (!ExecuteCellDoubleClick || !SendCellValuesToParent || e.RowIndex < 0) return;
            GetSetGlobal cp = _linhas[e.RowIndex];
            CodigoSelecionado?.Invoke(cp.cp_id_codigo_produto, cp.cp_codigo_produto_1, cp.cp_codigo_produto_2, cp.cp_codigo_produto_3, cp.cp_codigo_produto_4, cp.cp_codigo_produto_5);
            // The form closes right after the handlers return.
            Close();
        }

        /// <summary>
        /// An empty or non-numeric id text gives 0, which the actions treat as no row selected.
        /// </summary>
        private int IdSelecionado => int.TryParse(txtId.Text.Trim(), out int id) ? id : 0;

        private GetSetGlobal DadosDoCodigo()
        {
            // Every text is trimmed, and the id decides which row alter and delete target.
            return new GetSetGlobal
            {
                cp_id_codigo_produto = IdSelecionado,
                cp_codigo_produto_1 = txtCodigos[0].Text.Trim(),
                cp_codigo_produto_2 = txtCodigos[1].Text.Trim(),
                cp_codigo_produto_3 = txtCodigos[2].Text.Trim(),
                cp_codigo_produto_4 = txtCodigos[3].Text.Trim(),
                cp_codigo_produto_5 = txtCodigos[4].Text.Trim(),
                cp_nome_produto = txtNome.Text.Trim(),
                cp_qnt_produto_maquina = (int)nudQnt.Value,
                cp_vida_util_hora = txtVidaUtil.Text.Trim(),
                cp_comentario = txtComentario.Text.Trim(),
                cp_fk_id_cliente = Selecionado(cboCliente),
                cp_fk_id_familia_produto = Selecionado(cboFamiliaProduto),
                cp_fk_id_tipo_maquina = Selecionado(cboTipoMaquina),
                cp_fk_id_familia_maquina = Selecionado(cboFamiliaMaquina)
            };
        }

        protected override void limparDatos()
        {
            txtId.Text = "";
            foreach (TextBox campo in txtCodigos.Concat(new[] { txtNome, txtVidaUtil, txtComentario })) campo.Text = "";
            nudQnt.Value = 0;
            foreach (ComboBox combo in new[] { cboCliente, cboFamiliaProduto, cboTipoMaquina, cboFamiliaMaquina })
                if (combo.Items.Count > 0) combo.SelectedIndex = 0;
        }

        /// <summary>
        /// Only the first code and the name are required.
        /// </summary>
        private bool validaDados() => DadosInformados(txtCodigos[0].Text.Trim() != "" && txtNome.Text.Trim() != "");

        protected override void tsbAdicinar_Click(object sender, EventArgs e)
        {
            if (validaDados() && Confirmar(LanguageManager.T("mb_19dbfdaab8")))
                Gravou(mclassTblCodProd.agregar(DadosDoCodigo()));
        }

        protected override void tsbAlterar_Click(object sender, EventArgs e)
        {
            // Alter and delete need a selected id; add does not check it.
            if (IdSelecionado != 0 && validaDados() && Confirmar(LanguageManager.T("mb_6682612c56")))
                Gravou(mclassTblCodProd.alteraGetSetGlobal(DadosDoCodigo()));
        }

        protected override void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (IdSelecionado != 0 && Confirmar(mensagens.mensagens.msg11))
                Gravou(mclassTblCodProd.excluirGetSetGlobal(DadosDoCodigo()));
        }

        protected override void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            // Reads the stored record; a zero id, a record not found, or one whose cp_excluir is
            // not 1 only shows a notice.
            GetSetGlobal atual = IdSelecionado == 0 ? null : mclassTblCodProd.consultarCodigoProdutoPorId(IdSelecionado);
            if (atual == null || atual.cp_excluir != 1)
                Avisar(mensagens.mensagens.msgRecupExcluidoJaAtivo);
            else if (Confirmar(LanguageManager.T("mb_a324da4876")))
                Gravou(mclassTblCodProd.recuperarExcluidoCodigoProduto(atual.cp_id_codigo_produto));
        }

        /// <summary>DELETE do código, só quando nenhuma tabela vinculada aponta para ele.</summary>
        protected override void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            int id = IdSelecionado;
            if (id == 0) return;
            // Same link check as ExcluirDeVez: a failed query or any link stops the delete.
            ResultadoConsultaVinculos consulta = new complexClass().consultarVinculosInternos(_mapaVinculosInternosCodigoProduto, id);
            if (consulta.Status != StatusConsultaVinculos.Sucesso || consulta.Vinculos.Count > 0)
                Avisar(LanguageManager.T("mb_7110f0372c") + complexClass.FormatarListaVinculos(consulta.Vinculos), MessageBoxIcon.Warning);
            else if (Confirmar(mensagens.mensagens.msg12))
                Gravou(mclassTblCodProd.excluirPermanenteCodigoProduto(id));
        }

        private void tsbImportar_Click(object sender, EventArgs e)
        {
            // Only .xlsx files are offered; cancelling the dialog does nothing.
            using (OpenFileDialog dialogo = new OpenFileDialog { Filter = "Excel (*.xlsx)|*.xlsx" })
            {
                if (dialogo.ShowDialog(this) == DialogResult.OK)
                    ImportarPlanilha(dialogo.FileName);
            }
        }

        /// <summary>
        /// Lê a primeira planilha (cabeçalho na linha 1 com os nomes de ColunasPlanilha) e grava todas as linhas
        /// numa transação; com código repetido na planilha ou no banco nada é gravado.
        /// </summary>
        private void ImportarPlanilha(string caminho)
        {
            var tabela = new DataTable();
            // Columns added by name only are string columns, so every cell value is stored as
            // text.
            foreach (string coluna in ColunasPlanilha) tabela.Columns.Add(coluna);
            using (var pacote = new ExcelPackage(new FileInfo(caminho)))
            {
                ExcelWorksheet planilha = pacote.Workbook.Worksheets.First();
                // A sheet with no cells has no Dimension, giving 0, so no header or data rows are
                // read.
                int ultimaColuna = planilha.Dimension?.End.Column ?? 0;
                int ultimaLinha = planilha.Dimension?.End.Row ?? 0;
                var posicao = new Dictionary<string, int>();
                for (int c = 1; c <= ultimaColuna; c++)
                    posicao[Convert.ToString(planilha.Cells[1, c].Value ?? "").Trim().ToLowerInvariant()] = c;
                // If any required column is absent, a warning is shown and no data is read.
                if (ColunasPlanilha.Any(coluna => !posicao.ContainsKey(coluna)))
                {
                    MessageBox.Show(LanguageManager.T("frmCodigoProduto_2_msg_planilha_invalida"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // Data starts on row 2; blank rows become rows of empty strings.
                for (int l = 2; l <= ultimaLinha; l++)
                {
                    DataRow linha = tabela.NewRow();
                    foreach (string coluna in ColunasPlanilha)
                        linha[coluna] = Convert.ToString(planilha.Cells[l, posicao[coluna]].Value ?? "");
                    tabela.Rows.Add(linha);
                }
            }
            try
            {
                // A false result shows the duplicate-record message. cargar() reloads without the
                // current search filter.
                if (mclassTblCodProd.InsertExcelDataToDB(tabela))
                    cargar();
                else
                    MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.RegistroExistente), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (classTblCodProd.DataUploadException ex)
            {
                // An upload error is shown to the user, and nothing is reloaded.
                ErroHelper.Mostrar(ex, "frmCodigoProduto_2.ImportarPlanilha");
            }
        }
    }
}
