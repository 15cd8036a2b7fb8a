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
    /// Cadastro de famílias de máquina (tabela familia_maquina, classTblFamiliaMaquina), no molde de frmTipoMaquina.
    /// </summary>
    public class frmFamiliaMaquina : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        private const int _posicaoMatrizParteSistemaFamiliaMaquina = 3; // GESTAO_PRODUTOS_CADASTRO_FAMILIA_MAQUINAS
        private const int _pageSize = 200;
        public static int ROW_HEIGTH = 20;

        // Tabelas que referenciam a família de máquina e bloqueiam a exclusão permanente.
        private static readonly VinculoInternoDef[] _mapaVinculosInternosFamiliaMaquina = new VinculoInternoDef[]
        {
            VinculoInternoDef.Direto(LanguageManager.T(""), "codigo_produto", "cp_fk_id_familia_maquina"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "arquivo", "arquivo_fk_id_familia_maquina"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "desenho_tecnico", "desenho_fk_id_familia_maquina")
        };

        private classTblFamiliaMaquina mclassTbl;
        private GetSetGlobal elementList;
        private readonly List<int> _areasPorLinha = new List<int>();

        private ToolStrip toolStrip1;
        private ToolStripLabel tslTotalResultado;
        private ToolStripButton tsbSair, tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido, tsbAtualizar, tsbClearUpload;
        private Panel pnl_toolStrip, pnl_edt, panel1;
        private DataGridView dgvDatos;
        private DataGridViewTextBoxColumn Col1, Col2, Col3;
        private Label lbl_buscar, lbl_Identificador, lbl_Descripcion, label1;
        private TextBox txt_buscar, txt_Id, txt_Descricao, txt_Comentario;

        public bool SendCellValuesToParent { get; set; } = true;
        public bool ExecuteCellDoubleClick { get; set; } = true;
        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }
        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);
        public event ClientSelectedEventHandler rowSelected;

        public class ClientSelectedEventArgs : EventArgs
        {
            public string dgvCell_0 { get; set; }
            public string dgvCell_1 { get; set; }
            public string dgvCell_2 { get; set; }
        }

        public frmFamiliaMaquina()
        {
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            mclassTbl = new classTblFamiliaMaquina();
            elementList = new GetSetGlobal();
        }

        public void AplicarIdioma()
        {
            try
            {
                Text = LanguageManager.T("frmFamiliaMaquina_Form_Text");
                foreach (ToolStripItem item in toolStrip1.Items)
                    if (item is ToolStripButton) item.Text = item.ToolTipText = LanguageManager.T("frmFamiliaMaquina_" + item.Name + "_Text");
                foreach (Label rotulo in new[] { lbl_buscar, lbl_Identificador, lbl_Descripcion, label1 })
                    rotulo.Text = LanguageManager.T("frmFamiliaMaquina_" + rotulo.Name + "_Text");
                foreach (DataGridViewColumn coluna in dgvDatos.Columns)
                    coluna.HeaderText = LanguageManager.T("frmFamiliaMaquina_" + coluna.Name + "_HeaderText");
                complexClass.reemitirTotalResultadoIdioma(tslTotalResultado);
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, "frmFamiliaMaquina.AplicarIdioma"); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }

        private void frmFamiliaMaquina_Load(object sender, EventArgs e)
        {
            AplicarPermissao(GlobalVariables.g_IdAreaAcesso);
            cargar();
            if (ChildFormOpacity > 0)
            {
                Opacity = ChildFormOpacity;
                pnl_edt.Visible = PanelEditVisible;
                pnl_toolStrip.Visible = PanelToolStripVisible;
                foreach (ToolStripItem item in new ToolStripItem[] { tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido })
                    toolStrip1.Items.Remove(item);
            }
        }

        private void AplicarPermissao(int idAreaAcesso)
        {
            GetSetGlobal perm = new complexClass().getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaFamiliaMaquina, 1, 1, idAreaAcesso);
            tsbAdicinar.Visible = perm.visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = perm.visibilidadeTSBAlterar;
            tsbExcluir.Visible = perm.visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = perm.visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = perm.visibilidadeTSBRecuperarExcluido;
        }

        private void cargar(string filtro = "")
        {
            dgvDatos.Rows.Clear();
            _areasPorLinha.Clear();
            complexClass complex = new complexClass();
            var ranking = new Dictionary<int, int>();
            int offset = 0;
            List<GetSetGlobal> pagina;
            do
            {
                pagina = mclassTbl.consultaPaginada(filtro, _pageSize, offset);
                for (int i = 0; i < pagina.Count; i++)
                {
                    GetSetGlobal item = pagina[i];
                    if (!ranking.ContainsKey(item.id_area_acesso))
                        ranking[item.id_area_acesso] = complex.ObterPosicaoRanking(item.id_area_acesso);
                    GetSetGlobal linha = complex.getVisibilidadeLinhaDataGrid(offset + i, ranking[item.id_area_acesso],
                        item.fmaq_excluir, item.fmaq_ativo, dgvDatos.Rows.Count, _posicaoMatrizParteSistemaFamiliaMaquina);
                    if (linha.visibilidadeLinhaDataGrid != 1) continue;
                    dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                    dgvDatos.Rows.Add(item.id_familia_maquina, item.fmaq_nome, item.fmaq_comentario);
                    dgvDatos.Rows[dgvDatos.Rows.Count - 1].DefaultCellStyle.BackColor = linha.statusLinhaColor;
                    _areasPorLinha.Add(item.id_area_acesso);
                }
                offset += pagina.Count;
            }
            while (pagina.Count >= _pageSize);
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + dgvDatos.Rows.Count.ToString();
        }

        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;
            DataGridViewRow row = dgvDatos.Rows[e.RowIndex];
            txt_Id.Text = Convert.ToString(row.Cells["Col1"].Value);
            txt_Descricao.Text = Convert.ToString(row.Cells["Col2"].Value);
            txt_Comentario.Text = Convert.ToString(row.Cells["Col3"].Value);
            if (e.RowIndex < _areasPorLinha.Count) AplicarPermissao(_areasPorLinha[e.RowIndex]);
        }

        private void dgvDatos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (!ExecuteCellDoubleClick || e.RowIndex < 0 || !SendCellValuesToParent) return;
            DataGridViewRow row = dgvDatos.Rows[e.RowIndex];
            rowSelected?.Invoke(this, new ClientSelectedEventArgs
            {
                dgvCell_0 = Convert.ToString(row.Cells[0].Value),
                dgvCell_1 = Convert.ToString(row.Cells[1].Value),
                dgvCell_2 = Convert.ToString(row.Cells[2].Value)
            });
            Close();
        }

        private void cargarDatos()
        {
            if (txt_Id.Text.Trim() != "") elementList.id_familia_maquina = int.Parse(txt_Id.Text.Trim());
            elementList.fmaq_nome = txt_Descricao.Text.Trim();
            elementList.fmaq_comentario = txt_Comentario.Text.Trim();
        }

        private void limparDatos()
        {
            txt_Id.Text = "";
            txt_Descricao.Text = "";
            txt_Comentario.Text = "";
        }

        private bool validaDados()
        {
            if (txt_Descricao.Text.Trim() != "") return true;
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
            cargarDatos();
            if (mclassTbl.fa_VerificaDuplicadoFamiliaMaquinaAtivo(0, elementList.fmaq_nome))
            {
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.RegistroExistente), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            Gravou(mclassTbl.agregar(elementList));
        }

        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (!validaDados() || txt_Id.Text.Trim() == "") return;
            if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            cargarDatos();
            if (mclassTbl.fa_VerificaDuplicadoFamiliaMaquinaAtivo(elementList.id_familia_maquina, elementList.fmaq_nome))
            {
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.RegistroExistente), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            Gravou(mclassTbl.alterar(elementList));
        }

        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (!validaDados() || txt_Id.Text.Trim() == "") return;
            if (MessageBox.Show(mensagens.mensagens.msg11, GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            cargarDatos();
            Gravou(mclassTbl.excluir(elementList));
        }

        /// <summary>Recupera o registro excluído; com o mesmo nome ativo pede outro nome ou exclui de vez.</summary>
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            if (txt_Id.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T("mb_11286bc617"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            cargarDatos();
            int id = elementList.id_familia_maquina;
            GetSetGlobal atual = mclassTbl.consultarFamiliaMaquinaPorId(id);
            if (atual == null || atual.fmaq_excluir != 1)
            {
                MessageBox.Show(mensagens.mensagens.msgRecupExcluidoJaAtivo, GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (!mclassTbl.fa_VerificaDuplicadoFamiliaMaquinaAtivo(id, atual.fmaq_nome))
            {
                if (MessageBox.Show(LanguageManager.T("mb_a324da4876"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    Gravou(mclassTbl.recuperarExcluidoFamiliaMaquina(id));
                return;
            }
            DialogResult resposta = MessageBox.Show(LanguageManager.T("mb_a0578b28ae") + atual.fmaq_nome + "'.\n"
                + LanguageManager.T(ChaveTraducao.Generico.RecuperarAlterarNomeFazer) + LanguageManager.T(ChaveTraducao.Generico.RecuperarDeletarRegistro)
                + LanguageManager.T(ChaveTraducao.Generico.RecuperarCancelarOperacao),
                GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3);
            if (resposta == DialogResult.Yes)
            {
                string novoNome;
                while (true)
                {
                    novoNome = Microsoft.VisualBasic.Interaction.InputBox(LanguageManager.T("mb_e80cf7991e"), GlobalVariables.g_TextoGeralMensagem, atual.fmaq_nome).Trim().ToUpper();
                    if (novoNome == "") return;
                    if (!mclassTbl.fa_VerificaDuplicadoFamiliaMaquinaAtivo(id, novoNome)) break;
                    MessageBox.Show(LanguageManager.T(ChaveTraducao.Generico.RecuperarNovoNomeInvalido1) + novoNome + LanguageManager.T("mb_121c985456"),
                        GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                Gravou(mclassTbl.recuperarExcluidoComNovoNomeFamiliaMaquina(id, novoNome));
            }
            else if (resposta == DialogResult.No)
                ExcluirPermanente(id);
        }

        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            if (txt_Id.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T("mb_11286bc617"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            cargarDatos();
            ExcluirPermanente(elementList.id_familia_maquina);
        }

        /// <summary>DELETE da família, só quando nenhuma tabela vinculada aponta para ela.</summary>
        private void ExcluirPermanente(int id)
        {
            complexClass complex = new complexClass();
            ResultadoConsultaVinculos consulta = complex.consultarVinculosInternos(_mapaVinculosInternosFamiliaMaquina, id);
            if (consulta.Status != StatusConsultaVinculos.Sucesso || consulta.Vinculos.Count > 0)
            {
                MessageBox.Show(LanguageManager.T("mb_7110f0372c") + complexClass.FormatarListaVinculos(consulta.Vinculos),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (MessageBox.Show(mensagens.mensagens.msg12, GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            ResultadoExclusaoPermanente resultado = complex.excluirPermanenteComGuardaVinculos("familia_maquina", "id_familia_maquina", id, _mapaVinculosInternosFamiliaMaquina);
            if (resultado.Status == StatusExclusaoPermanente.Sucesso)
                Gravou(true);
            else
                MessageBox.Show(LanguageManager.T("mb_7110f0372c") + complexClass.FormatarListaVinculos(resultado.Vinculos),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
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
            toolStrip1.Items.AddRange(new ToolStripItem[] { tslTotalResultado, tsbSair, tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido, tsbAtualizar, tsbClearUpload });
            pnl_toolStrip.Controls.Add(toolStrip1);

            pnl_edt = new Panel { Dock = DockStyle.Top, Height = 60, Name = "pnl_edt" };
            lbl_Identificador = new Label { Name = "lbl_Identificador", Location = new Point(8, 8), AutoSize = true };
            txt_Id = new TextBox { Name = "txt_Id", Location = new Point(8, 28), Width = 60, ReadOnly = true };
            lbl_Descripcion = new Label { Name = "lbl_Descripcion", Location = new Point(76, 8), AutoSize = true };
            txt_Descricao = new TextBox { Name = "txt_Descricao", Location = new Point(76, 28), Width = 220, CharacterCasing = CharacterCasing.Upper };
            label1 = new Label { Name = "label1", Location = new Point(304, 8), AutoSize = true };
            txt_Comentario = new TextBox { Name = "txt_Comentario", Location = new Point(304, 28), Width = 260 };
            pnl_edt.Controls.AddRange(new Control[] { lbl_Identificador, txt_Id, lbl_Descripcion, txt_Descricao, label1, txt_Comentario });

            panel1 = new Panel { Dock = DockStyle.Fill, BackColor = SystemColors.Window, Name = "panel1" };
            lbl_buscar = new Label { Name = "lbl_buscar", Location = new Point(8, 10), AutoSize = true };
            txt_buscar = new TextBox { Name = "txt_buscar", Location = new Point(80, 6), Width = 300 };
            txt_buscar.TextChanged += (s, e) => cargar(txt_buscar.Text.Trim());
            dgvDatos = new DataGridView
            {
                Name = "dgvDatos", Location = new Point(8, 34), Size = new Size(560, 300), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AllowUserToAddRows = false, AllowUserToDeleteRows = false, ReadOnly = true, RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, BackgroundColor = SystemColors.Window
            };
            Col1 = new DataGridViewTextBoxColumn { Name = "Col1", Width = 60, ReadOnly = true };
            Col2 = new DataGridViewTextBoxColumn { Name = "Col2", Width = 220, ReadOnly = true };
            Col3 = new DataGridViewTextBoxColumn { Name = "Col3", Width = 260, ReadOnly = true };
            dgvDatos.Columns.AddRange(new DataGridViewColumn[] { Col1, Col2, Col3 });
            dgvDatos.CellClick += dgvDatos_CellClick;
            dgvDatos.CellDoubleClick += dgvDatos_CellDoubleClick;
            panel1.Controls.AddRange(new Control[] { lbl_buscar, txt_buscar, dgvDatos });

            ClientSize = new Size(580, 440);
            Controls.Add(panel1);
            Controls.Add(pnl_edt);
            Controls.Add(pnl_toolStrip);
            Name = "frmFamiliaMaquina";
            StartPosition = FormStartPosition.CenterScreen;
            Load += frmFamiliaMaquina_Load;
        }

        private static ToolStripButton Botao(string nome, Image imagem, EventHandler clique)
        {
            var botao = new ToolStripButton { Name = nome, Image = imagem, DisplayStyle = ToolStripItemDisplayStyle.Image, Alignment = ToolStripItemAlignment.Right };
            botao.Click += clique;
            return botao;
        }
    }
}
