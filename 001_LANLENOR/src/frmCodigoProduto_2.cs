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
    public class frmCodigoProduto_2 : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        private const int _posicaoMatrizParteSistemaCodigoProduto = 8; // GESTAO_PRODUTOS_CADASTRO_PROJETO_CODIGO_PRODUTO
        private const int _pageSize = 200;
        public static int ROW_HEIGTH = 20;

        // Colunas da planilha de importação (classTblCodProd.InsertExcelDataToDB).
        private static readonly string[] ColunasPlanilha =
        {
            "codigo_produto_fabricante", "codigo_produto_fab_secundario", "codigo_produto_sap", "codigo_produto_antigo",
            "codigo_produto_cliente", "nome_produto", "qnt_produto_maquina", "vida_util_hora", "comentario",
            "id_cliente", "id_familia_produto", "id_tipo_maquina", "id_familia_maquina"
        };

        private static readonly VinculoInternoDef[] _mapaVinculosInternosCodigoProduto = new VinculoInternoDef[]
        {
            VinculoInternoDef.Direto(LanguageManager.T(""), "arquivo", "arquivo_fk_id_codigo_produto"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "desenho_tecnico", "desenho_fk_id_codigo_produto"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "produto_ordem_compra", "poc_fk_id_codigo_produto"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "registro_dispositivo", "rd_id_codigo_produto")
        };

        private classTblCodProd mclassTblCodProd;
        private readonly List<GetSetGlobal> _linhas = new List<GetSetGlobal>();

        private ToolStrip toolStrip1;
        private ToolStripLabel tslTotalResultado;
        private ToolStripButton tsbSair, tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido, tsbAtualizar, tsbClearUpload, tsbImportar;
        private Panel pnl_toolStrip, pnl_frmCliente_edt, panel1;
        private DataGridView dgvDatos;
        private readonly TextBox[] txtCodigos = new TextBox[5];
        private readonly Label[] lblCodigos = new Label[5];
        private Label lbl_buscar, lblNome, lblQnt, lblVidaUtil, lblComentario, lblCliente, lblFamiliaProduto, lblTipoMaquina, lblFamiliaMaquina;
        private TextBox txt_buscar, txtId, txtNome, txtVidaUtil, txtComentario;
        private NumericUpDown nudQnt;
        private ComboBox cboCliente, cboFamiliaProduto, cboTipoMaquina, cboFamiliaMaquina;

        public bool SendCellValuesToParent { get; set; } = true;
        public bool ExecuteCellDoubleClick { get; set; } = true;
        /// <summary>Painel de edição visível (falso no seletor de frmProdutoOrdemCompra).</summary>
        public bool PnlFrmClienteEdt { get; set; } = true;

        public delegate void CodigoSelecionadoEventHandler(int idCodigo, string codigo_1, string codigo_2, string codigo_3, string codigo_4, string codigo_5);
        public event CodigoSelecionadoEventHandler CodigoSelecionado;

        public frmCodigoProduto_2()
        {
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            mclassTblCodProd = new classTblCodProd();
        }

        public void AplicarIdioma()
        {
            try
            {
                Text = LanguageManager.T("frmCodigoProduto_2_Form_Text");
                foreach (ToolStripItem item in toolStrip1.Items)
                    if (item is ToolStripButton) item.Text = item.ToolTipText = LanguageManager.T("frmCodigoProduto_2_" + item.Name + "_Text");
                foreach (Label rotulo in new[] { lbl_buscar, lblNome, lblQnt, lblVidaUtil, lblComentario, lblCliente, lblFamiliaProduto, lblTipoMaquina, lblFamiliaMaquina })
                    rotulo.Text = LanguageManager.T("frmCodigoProduto_2_" + rotulo.Name + "_Text");
                string[] nomesCodigos = { GlobalVariables.g_nlcNome_1, GlobalVariables.g_nlcNome_2, GlobalVariables.g_nlcNome_3, GlobalVariables.g_nlcNome_4, GlobalVariables.g_nlcNome_5 };
                for (int i = 0; i < nomesCodigos.Length; i++)
                {
                    lblCodigos[i].Text = nomesCodigos[i] ?? "";
                    dgvDatos.Columns["cp_codigo_produto_" + (i + 1)].HeaderText = nomesCodigos[i] ?? "";
                }
                foreach (DataGridViewColumn coluna in dgvDatos.Columns)
                    if (!coluna.Name.StartsWith("cp_codigo_produto_"))
                        coluna.HeaderText = LanguageManager.T("frmCodigoProduto_2_" + coluna.Name + "_HeaderText");
                complexClass.reemitirTotalResultadoIdioma(tslTotalResultado);
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, "frmCodigoProduto_2.AplicarIdioma"); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }

        private void frmCodigoProduto_2_Load(object sender, EventArgs e)
        {
            AplicarPermissao(GlobalVariables.g_IdAreaAcesso);
            pnl_frmCliente_edt.Visible = PnlFrmClienteEdt;
            Opcoes(cboCliente, new classTblCliente().consultaGetSetGlobalPaginado("", 1000, 0).Where(c => c.cli_excluir == 0), c => c.cli_id_client, c => c.cli_nome);
            Opcoes(cboFamiliaProduto, new classTablesFamiliaProduto().consultaGetSetGlobalPaginadoStr(0, 1000, "").Where(f => f.fprod_excluir == 0), f => f.id_familia_produto, f => f.fprod_nome);
            Opcoes(cboTipoMaquina, new classTbl().consultaPaginada("", 1000, 0).Where(t => t.tima_excluir == 0), t => t.id_tipo_maquina, t => t.tima_nome);
            Opcoes(cboFamiliaMaquina, new classTblFamiliaMaquina().consultaPaginada("", 1000, 0).Where(f => f.fmaq_excluir == 0), f => f.id_familia_maquina, f => f.fmaq_nome);
            cargar();
        }

        // Opções de um cadastro relacionado; a primeira (id 0) é "nenhum".
        private static void Opcoes(ComboBox combo, IEnumerable<GetSetGlobal> itens, Func<GetSetGlobal, int> id, Func<GetSetGlobal, string> nome)
        {
            var opcoes = new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(0, "") };
            opcoes.AddRange(itens.Select(i => new KeyValuePair<int, string>(id(i), nome(i))));
            combo.DisplayMember = "Value";
            combo.ValueMember = "Key";
            combo.DataSource = opcoes;
        }

        private static int Selecionado(ComboBox combo) => combo.SelectedValue is int id ? id : 0;

        private void AplicarPermissao(int idAreaAcesso)
        {
            GetSetGlobal perm = new complexClass().getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaCodigoProduto, 1, 1, idAreaAcesso);
            tsbAdicinar.Visible = tsbImportar.Visible = perm.visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = perm.visibilidadeTSBAlterar;
            tsbExcluir.Visible = perm.visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = perm.visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = perm.visibilidadeTSBRecuperarExcluido;
        }

        private void cargar(string filtro = "")
        {
            dgvDatos.Rows.Clear();
            _linhas.Clear();
            complexClass complex = new complexClass();
            var ranking = new Dictionary<int, int>();
            int offset = 0;
            List<GetSetGlobal> pagina;
            do
            {
                pagina = mclassTblCodProd.consultaGetSetGlobalPaginadoStr(offset, _pageSize, filtro);
                for (int i = 0; i < pagina.Count; i++)
                {
                    GetSetGlobal cp = pagina[i];
                    if (!ranking.ContainsKey(cp.id_area_acesso))
                        ranking[cp.id_area_acesso] = complex.ObterPosicaoRanking(cp.id_area_acesso);
                    GetSetGlobal linha = complex.getVisibilidadeLinhaDataGrid(offset + i, ranking[cp.id_area_acesso],
                        cp.cp_excluir, cp.cp_ativo, dgvDatos.Rows.Count, _posicaoMatrizParteSistemaCodigoProduto);
                    if (linha.visibilidadeLinhaDataGrid != 1) continue;
                    dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                    dgvDatos.Rows.Add(cp.cp_id_codigo_produto, cp.cp_codigo_produto_1, cp.cp_codigo_produto_2, cp.cp_codigo_produto_3, cp.cp_codigo_produto_4,
                        cp.cp_codigo_produto_5, cp.cp_nome_produto, cp.cli_nome, cp.fprod_nome, cp.tima_nome, cp.fmaq_nome, cp.cp_data_criacao);
                    dgvDatos.Rows[dgvDatos.Rows.Count - 1].DefaultCellStyle.BackColor = linha.statusLinhaColor;
                    _linhas.Add(cp);
                }
                offset += pagina.Count;
            }
            while (pagina.Count >= _pageSize);
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + dgvDatos.Rows.Count.ToString();
        }

        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= _linhas.Count) return;
            GetSetGlobal cp = _linhas[e.RowIndex];
            txtId.Text = cp.cp_id_codigo_produto.ToString();
            string[] codigos = { cp.cp_codigo_produto_1, cp.cp_codigo_produto_2, cp.cp_codigo_produto_3, cp.cp_codigo_produto_4, cp.cp_codigo_produto_5 };
            for (int i = 0; i < codigos.Length; i++) txtCodigos[i].Text = codigos[i];
            txtNome.Text = cp.cp_nome_produto;
            nudQnt.Value = Math.Max(nudQnt.Minimum, Math.Min(nudQnt.Maximum, cp.cp_qnt_produto_maquina));
            txtVidaUtil.Text = cp.cp_vida_util_hora;
            txtComentario.Text = cp.cp_comentario;
            cboCliente.SelectedValue = cp.cp_fk_id_cliente;
            cboFamiliaProduto.SelectedValue = cp.cp_fk_id_familia_produto;
            cboTipoMaquina.SelectedValue = cp.cp_fk_id_tipo_maquina;
            cboFamiliaMaquina.SelectedValue = cp.cp_fk_id_familia_maquina;
            AplicarPermissao(cp.id_area_acesso);
        }

        // Duplo clique devolve o código ao chamador (seletor de frmProdutoOrdemCompra).
        private void dgvDatos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (!ExecuteCellDoubleClick || !SendCellValuesToParent || e.RowIndex < 0 || e.RowIndex >= _linhas.Count) return;
            GetSetGlobal cp = _linhas[e.RowIndex];
            CodigoSelecionado?.Invoke(cp.cp_id_codigo_produto, cp.cp_codigo_produto_1, cp.cp_codigo_produto_2, cp.cp_codigo_produto_3, cp.cp_codigo_produto_4, cp.cp_codigo_produto_5);
            Close();
        }

        private int IdSelecionado => int.TryParse(txtId.Text.Trim(), out int id) ? id : 0;

        private GetSetGlobal DadosDoCodigo()
        {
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

        private void limparDatos()
        {
            txtId.Text = "";
            foreach (TextBox campo in txtCodigos.Concat(new[] { txtNome, txtVidaUtil, txtComentario })) campo.Text = "";
            nudQnt.Value = 0;
            foreach (ComboBox combo in new[] { cboCliente, cboFamiliaProduto, cboTipoMaquina, cboFamiliaMaquina })
                if (combo.Items.Count > 0) combo.SelectedIndex = 0;
        }

        private bool validaDados()
        {
            if (txtCodigos[0].Text.Trim() != "" && txtNome.Text.Trim() != "") return true;
            MessageBox.Show(LanguageManager.T(ChaveTraducao.Generico.InformeDadosObrigatorios), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return false;
        }

        private void Gravou(bool gravou)
        {
            if (gravou)
            {
                cargar(txt_buscar.Text.Trim());
                limparDatos();
            }
            else
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.ErroAplicarAlteracoes), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            if (!validaDados()) return;
            if (MessageBox.Show(LanguageManager.T("mb_19dbfdaab8"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            Gravou(mclassTblCodProd.agregar(DadosDoCodigo()));
        }

        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (!validaDados() || IdSelecionado == 0) return;
            if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            Gravou(mclassTblCodProd.alteraGetSetGlobal(DadosDoCodigo()));
        }

        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (IdSelecionado == 0) return;
            if (MessageBox.Show(mensagens.mensagens.msg11, GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            Gravou(mclassTblCodProd.excluirGetSetGlobal(DadosDoCodigo()));
        }

        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            GetSetGlobal atual = IdSelecionado == 0 ? null : mclassTblCodProd.consultarCodigoProdutoPorId(IdSelecionado);
            if (atual == null || atual.cp_excluir != 1)
            {
                MessageBox.Show(mensagens.mensagens.msgRecupExcluidoJaAtivo, GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (MessageBox.Show(LanguageManager.T("mb_a324da4876"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                Gravou(mclassTblCodProd.recuperarExcluidoCodigoProduto(atual.cp_id_codigo_produto));
        }

        /// <summary>DELETE do código, só quando nenhuma tabela vinculada aponta para ele.</summary>
        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            int id = IdSelecionado;
            if (id == 0) return;
            ResultadoConsultaVinculos consulta = new complexClass().consultarVinculosInternos(_mapaVinculosInternosCodigoProduto, id);
            if (consulta.Status != StatusConsultaVinculos.Sucesso || consulta.Vinculos.Count > 0)
            {
                MessageBox.Show(LanguageManager.T("mb_7110f0372c") + complexClass.FormatarListaVinculos(consulta.Vinculos),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (MessageBox.Show(mensagens.mensagens.msg12, GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                Gravou(mclassTblCodProd.excluirPermanenteCodigoProduto(id));
        }

        private void tsbImportar_Click(object sender, EventArgs e)
        {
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
            foreach (string coluna in ColunasPlanilha) tabela.Columns.Add(coluna);
            using (var pacote = new ExcelPackage(new FileInfo(caminho)))
            {
                ExcelWorksheet planilha = pacote.Workbook.Worksheets.First();
                int ultimaColuna = planilha.Dimension?.End.Column ?? 0;
                int ultimaLinha = planilha.Dimension?.End.Row ?? 0;
                var posicao = new Dictionary<string, int>();
                for (int c = 1; c <= ultimaColuna; c++)
                    posicao[Convert.ToString(planilha.Cells[1, c].Value ?? "").Trim().ToLowerInvariant()] = c;
                if (ColunasPlanilha.Any(coluna => !posicao.ContainsKey(coluna)))
                {
                    MessageBox.Show(LanguageManager.T("frmCodigoProduto_2_msg_planilha_invalida"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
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
                if (mclassTblCodProd.InsertExcelDataToDB(tabela))
                    cargar();
                else
                    MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.RegistroExistente), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (classTblCodProd.DataUploadException ex)
            {
                ErroHelper.Mostrar(ex, "frmCodigoProduto_2.ImportarPlanilha");
            }
        }

        private void InitializeComponent()
        {
            pnl_toolStrip = new Panel { Dock = DockStyle.Top, Height = 32, BackColor = SystemColors.Window, Name = "pnl_toolStrip" };
            toolStrip1 = new ToolStrip { Name = "toolStrip1", GripStyle = ToolStripGripStyle.Hidden };
            tslTotalResultado = new ToolStripLabel { Name = "tslTotalResultado" };
            tsbSair = Botao("tsbSair", Properties.Resources.Sair_cancelar, (s, e) => Close());
            tsbAdicinar = Botao("tsbAdicinar", Properties.Resources.agregar, tsbAdicinar_Click);
            tsbAlterar = Botao("tsbAlterar", Properties.Resources.alterar, tsbAlterar_Click);
            tsbExcluir = Botao("tsbExcluir", Properties.Resources.deletar, tsbExcluir_Click);
            tsbExcluirPerm = Botao("tsbExcluirPerm", Properties.Resources.deletar_permanente, tsbExcluirPerm_Click);
            tsbRecuperarExcluido = Botao("tsbRecuperarExcluido", Properties.Resources.icons8_reestablecer_las_bases_de_datos_30, tsbRecuperarExcluido_Click);
            tsbAtualizar = Botao("tsbAtualizar", Properties.Resources.atualizar, (s, e) => cargar(txt_buscar.Text.Trim()));
            tsbClearUpload = Botao("tsbClearUpload", Properties.Resources.clear_upload, (s, e) => limparDatos());
            tsbImportar = Botao("tsbImportar", Properties.Resources.send_upload, tsbImportar_Click);
            toolStrip1.Items.AddRange(new ToolStripItem[] { tslTotalResultado, tsbSair, tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido, tsbAtualizar, tsbClearUpload, tsbImportar });
            pnl_toolStrip.Controls.Add(toolStrip1);

            pnl_frmCliente_edt = new Panel { Dock = DockStyle.Top, Height = 160, Name = "pnl_frmCliente_edt" };
            txtId = new TextBox { Name = "txtId", Location = new Point(8, 28), Width = 50, ReadOnly = true };
            pnl_frmCliente_edt.Controls.Add(txtId);
            for (int i = 0; i < txtCodigos.Length; i++)
            {
                lblCodigos[i] = new Label { Name = "lblCodigo" + (i + 1), Location = new Point(66 + i * 150, 8), AutoSize = true };
                txtCodigos[i] = new TextBox { Name = "txtCodigo" + (i + 1), Location = new Point(66 + i * 150, 28), Width = 142 };
                pnl_frmCliente_edt.Controls.Add(lblCodigos[i]);
                pnl_frmCliente_edt.Controls.Add(txtCodigos[i]);
            }
            lblNome = Rotulo("lblNome", 8, 56);
            txtNome = new TextBox { Name = "txtNome", Location = new Point(8, 76), Width = 300 };
            lblQnt = Rotulo("lblQnt", 316, 56);
            nudQnt = new NumericUpDown { Name = "nudQnt", Location = new Point(316, 76), Width = 80, Maximum = 100000 };
            lblVidaUtil = Rotulo("lblVidaUtil", 404, 56);
            txtVidaUtil = new TextBox { Name = "txtVidaUtil", Location = new Point(404, 76), Width = 100 };
            lblComentario = Rotulo("lblComentario", 512, 56);
            txtComentario = new TextBox { Name = "txtComentario", Location = new Point(512, 76), Width = 304 };
            lblCliente = Rotulo("lblCliente", 8, 104);
            cboCliente = Combo("cboCliente", 8);
            lblFamiliaProduto = Rotulo("lblFamiliaProduto", 212, 104);
            cboFamiliaProduto = Combo("cboFamiliaProduto", 212);
            lblTipoMaquina = Rotulo("lblTipoMaquina", 416, 104);
            cboTipoMaquina = Combo("cboTipoMaquina", 416);
            lblFamiliaMaquina = Rotulo("lblFamiliaMaquina", 620, 104);
            cboFamiliaMaquina = Combo("cboFamiliaMaquina", 620);
            pnl_frmCliente_edt.Controls.AddRange(new Control[] { lblNome, txtNome, lblQnt, nudQnt, lblVidaUtil, txtVidaUtil, lblComentario, txtComentario,
                lblCliente, cboCliente, lblFamiliaProduto, cboFamiliaProduto, lblTipoMaquina, cboTipoMaquina, lblFamiliaMaquina, cboFamiliaMaquina });

            panel1 = new Panel { Dock = DockStyle.Fill, BackColor = SystemColors.Window, Name = "panel1" };
            lbl_buscar = Rotulo("lbl_buscar", 8, 10);
            txt_buscar = new TextBox { Name = "txt_buscar", Location = new Point(80, 6), Width = 300 };
            txt_buscar.TextChanged += (s, e) => cargar(txt_buscar.Text.Trim());
            dgvDatos = new DataGridView
            {
                Name = "dgvDatos", Location = new Point(8, 34), Size = new Size(810, 280), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AllowUserToAddRows = false, AllowUserToDeleteRows = false, ReadOnly = true, RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, BackgroundColor = SystemColors.Window
            };
            foreach (string coluna in new[] { "cp_id_codigo_produto", "cp_codigo_produto_1", "cp_codigo_produto_2", "cp_codigo_produto_3", "cp_codigo_produto_4",
                "cp_codigo_produto_5", "cp_nome_produto", "cli_nome", "fprod_nome", "tima_nome", "fmaq_nome", "cp_data_criacao" })
                dgvDatos.Columns.Add(new DataGridViewTextBoxColumn { Name = coluna, Width = 90, ReadOnly = true });
            dgvDatos.CellClick += dgvDatos_CellClick;
            dgvDatos.CellDoubleClick += dgvDatos_CellDoubleClick;
            panel1.Controls.AddRange(new Control[] { lbl_buscar, txt_buscar, dgvDatos });

            ClientSize = new Size(830, 520);
            Controls.Add(panel1);
            Controls.Add(pnl_frmCliente_edt);
            Controls.Add(pnl_toolStrip);
            Name = "frmCodigoProduto_2";
            StartPosition = FormStartPosition.CenterScreen;
            Load += frmCodigoProduto_2_Load;
        }

        private static Label Rotulo(string nome, int x, int y) => new Label { Name = nome, Location = new Point(x, y), AutoSize = true };

        private static ComboBox Combo(string nome, int x) =>
            new ComboBox { Name = nome, Location = new Point(x, 124), Width = 196, DropDownStyle = ComboBoxStyle.DropDownList };

        private static ToolStripButton Botao(string nome, Image imagem, EventHandler clique)
        {
            var botao = new ToolStripButton { Name = nome, Image = imagem, DisplayStyle = ToolStripItemDisplayStyle.Image, Alignment = ToolStripItemAlignment.Right };
            botao.Click += clique;
            return botao;
        }
    }
}
