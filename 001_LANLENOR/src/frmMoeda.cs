using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;

namespace LANLENOR
{
    /// <summary>
    /// Cadastro de moedas (tabela moeda, classTblMoedaCad). Também é o seletor de moeda de
    /// frmFornecedor e frmFornecedorBanco (ChildFormOpacity, OcultarBotoesAcao, ClientSelected).
    /// </summary>
    public class frmMoeda : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        private classTblMoedaCad mclassTblMoeda;
        private GetSetGlobal elementList;
        private List<bool> _linhaPublica = new List<bool>();
        private const int _pageSize = 200;
        private const int _posicaoMatrizParteSistemaMoeda = 33; // GESTAO_PRODUTOS_PLANEJAMENTO_MOEDA
        public static int ROW_HEIGTH = 20;

        // Tabelas que apontam para a moeda e bloqueiam a exclusão permanente.
        private static readonly VinculoInternoDef[] _mapaVinculosInternosMoeda = new VinculoInternoDef[]
        {
            VinculoInternoDef.Direto(LanguageManager.T("vinculo_orcamentos"), "orcamento", "orc_fk_id_moeda"),
            VinculoInternoDef.Direto(LanguageManager.T("vinculo_info_cliente"), "cliente_info_auxiliar", "cia_fk_id_moeda"),
            VinculoInternoDef.Direto(LanguageManager.T("vinculo_fornecedores"), "fornecedor", "for_fk_id_moeda"),
            VinculoInternoDef.Direto(LanguageManager.T("vinculo_fornecedores_banco"), "fornecedor_banco", "fba_fk_id_moeda")
        };

        private ToolStrip toolStrip1;
        private ToolStripLabel tslTotalResultado;
        private ToolStripButton tsbSair, tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido, tsbAtualizar, tsbClearUpload;
        private Panel pnl_toolStrip, panel1, pnlEdicaoMoeda;
        private DataGridView dgvDatos;
        private DataGridViewTextBoxColumn Id, mo_codigo, mo_nome, lp_fk_id_area_acesso, lp_fk_id_posto_acesso, lp_fk_id_grupo_acesso;
        private Label lblBuscarMoeda, lblIdentificadorMoeda, lblCodigoMoeda, lblNomeMoeda;
        private TextBox txtBuscarMoeda, txtIdMoeda, txtCodigo, txtNome;

        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);
        public event ClientSelectedEventHandler ClientSelected;
        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }
        public bool OcultarBotoesAcao { get; set; } = false;

        public class ClientSelectedEventArgs : EventArgs
        {
            public string ClientName { get; set; }
            public string ClientId { get; set; }
        }

        public frmMoeda()
        {
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            mclassTblMoeda = new classTblMoedaCad();
            elementList = new GetSetGlobal();
            txtCodigo.TextChanged += (s, e) => { txtCodigo.Text = txtCodigo.Text.ToUpper(); txtCodigo.SelectionStart = txtCodigo.Text.Length; };
        }

        public void AplicarIdioma()
        {
            try
            {
                tsbSair.Text = LanguageManager.T("frmMoeda_tsbSair_Text");
                tsbAdicinar.Text = LanguageManager.T("frmMoeda_tsbAdicinar_Text");
                tsbAlterar.Text = LanguageManager.T("frmMoeda_tsbAlterar_Text");
                tsbExcluir.Text = LanguageManager.T("frmMoeda_tsbExcluir_Text");
                tsbExcluirPerm.Text = LanguageManager.T("frmMoeda_tsbExcluirPerm_Text");
                tsbRecuperarExcluido.Text = LanguageManager.T("frmMoeda_tsbRecuperarExcluido_Text");
                tsbAtualizar.Text = LanguageManager.T("frmMoeda_tsbAtualizar_Text");
                tsbClearUpload.Text = LanguageManager.T("frmMoeda_tsbClearUpload_Text");
                Id.HeaderText = LanguageManager.T("frmMoeda_Id_HeaderText");
                mo_codigo.HeaderText = LanguageManager.T("frmMoeda_mo_codigo_HeaderText");
                mo_nome.HeaderText = LanguageManager.T("frmMoeda_mo_nome_HeaderText");
                lblBuscarMoeda.Text = LanguageManager.T("frmMoeda_lblBuscarMoeda_Text");
                lblIdentificadorMoeda.Text = LanguageManager.T("frmMoeda_lblIdentificadorMoeda_Text");
                lblCodigoMoeda.Text = LanguageManager.T("frmMoeda_lblCodigoMoeda_Text");
                lblNomeMoeda.Text = LanguageManager.T("frmMoeda_lblNomeMoeda_Text");
                this.Text = LanguageManager.T("frmMoeda_Form_Text");
                complexClass.reemitirTotalResultadoIdioma(tslTotalResultado);
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, nameof(frmMoeda) + "." + nameof(AplicarIdioma)); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }

        private void frmMoeda_Load(object sender, EventArgs e)
        {
            cargarBotao();
            cargar("");
            if (ChildFormOpacity > 0)
            {
                Opacity = ChildFormOpacity;
                pnlEdicaoMoeda.Visible = PanelEditVisible;
                pnl_toolStrip.Visible = PanelToolStripVisible;
                // No seletor só ficam consultar, atualizar e sair.
                foreach (ToolStripItem item in new ToolStripItem[] { tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido })
                    toolStrip1.Items.Remove(item);
            }
            if (OcultarBotoesAcao)
            {
                for (int i = toolStrip1.Items.Count - 1; i >= 0; i--)
                    if (toolStrip1.Items[i] is ToolStripButton) toolStrip1.Items.RemoveAt(i);
            }
        }

        private void cargarBotao()
        {
            GetSetGlobal perm = new complexClass().getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaMoeda, 1, 1, gv.GlobalVariables.g_IdAreaAcesso);
            AplicarPermissao(perm);
        }

        private void AplicarPermissao(GetSetGlobal perm)
        {
            tsbAdicinar.Visible = perm.visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = perm.visibilidadeTSBAlterar;
            tsbExcluir.Visible = perm.visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = perm.visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = perm.visibilidadeTSBRecuperarExcluido;
        }

        // Linhas da empresa 0 são o catálogo público: só consulta.
        private static bool EhLinhaPublicaDoSistema(int idEmpresaDaLinha)
        {
            return idEmpresaDaLinha <= 0;
        }

        private void cargar(string filtro = "")
        {
            dgvDatos.Rows.Clear();
            _linhaPublica.Clear();
            complexClass complex = new complexClass();
            var ranking = new Dictionary<int, int>();
            int offset = 0;
            List<GetSetGlobal> pagina;
            do
            {
                pagina = mclassTblMoeda.consultaGetSetGlobalPaginado(filtro, _pageSize, offset);
                for (int i = 0; i < pagina.Count; i++)
                {
                    GetSetGlobal item = pagina[i];
                    bool publica = EhLinhaPublicaDoSistema(item.mo_fk_id_empresa);
                    if (!ranking.ContainsKey(item.id_area_acesso))
                        ranking[item.id_area_acesso] = complex.ObterPosicaoRanking(item.id_area_acesso);
                    GetSetGlobal visibilidade = complex.getVisibilidadeLinhaDataGrid(offset + i, ranking[item.id_area_acesso],
                        item.mo_excluir, item.mo_ativo, dgvDatos.Rows.Count, _posicaoMatrizParteSistemaMoeda);
                    if (publica || visibilidade.visibilidadeLinhaDataGrid == 1)
                    {
                        dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                        mclassTblMoeda.AdicionarLinhaAoDataGridView(dgvDatos, item);
                        dgvDatos.Rows[dgvDatos.Rows.Count - 1].DefaultCellStyle.BackColor = item.mo_excluir == 1
                            ? ColorTranslator.FromHtml("#FFB4B4") : (item.mo_ativo == 0 ? Color.Yellow : Color.Empty);
                        _linhaPublica.Add(publica);
                    }
                }
                offset += pagina.Count;
            }
            while (pagina.Count >= _pageSize);
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + dgvDatos.Rows.Count.ToString();
        }

        private void txtBuscarMoeda_TextChanged(object sender, EventArgs e)
        {
            cargar(txtBuscarMoeda.Text.Trim());
        }

        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;
            DataGridViewRow row = dgvDatos.Rows[e.RowIndex];
            txtIdMoeda.Text = Convert.ToString(row.Cells["Id"].Value);
            txtCodigo.Text = Convert.ToString(row.Cells["mo_codigo"].Value);
            txtNome.Text = Convert.ToString(row.Cells["mo_nome"].Value);
            bool publica = e.RowIndex < _linhaPublica.Count && _linhaPublica[e.RowIndex];
            int areaLinha = publica ? gv.GlobalVariables.g_IdAreaAcesso : Convert.ToInt32(row.Cells["lp_fk_id_area_acesso"].Value);
            AplicarPermissao(new complexClass().getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaMoeda, 1, 1, areaLinha));
            if (publica)
            {
                tsbAlterar.Visible = false;
                tsbExcluir.Visible = false;
                tsbExcluirPerm.Visible = false;
                tsbRecuperarExcluido.Visible = false;
            }
        }

        // Duplo clique devolve a moeda ao chamador (seletor).
        private void dgvDatos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;
            ClientSelected?.Invoke(this, new ClientSelectedEventArgs
            {
                ClientId = Convert.ToString(dgvDatos.Rows[e.RowIndex].Cells[0].Value),
                ClientName = Convert.ToString(dgvDatos.Rows[e.RowIndex].Cells[1].Value)
            });
            Close();
        }

        private void CargarDatosMoeda()
        {
            if (txtIdMoeda.Text.Trim() != "")
                elementList.id_moeda = int.Parse(txtIdMoeda.Text.Trim());
            elementList.mo_codigo = txtCodigo.Text.Trim();
            elementList.mo_nome = txtNome.Text.Trim();
        }

        public void limparDatos()
        {
            txtIdMoeda.Text = "";
            txtCodigo.Text = "";
            txtNome.Text = "";
        }

        private bool validaDados()
        {
            if (txtCodigo.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T("mb_11286bc617"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }

        // Duplicidade do código (e do nome) na empresa, excluindo a própria linha na alteração.
        private bool MoedaDuplicada(bool alteracao)
        {
            complexClass complex = new complexClass();
            var porCodigo = new List<Tuple<string, string, string>> { Tuple.Create("mo_codigo", "=", elementList.mo_codigo) };
            var porNome = new List<Tuple<string, string, string>> { Tuple.Create("mo_nome", "=", elementList.mo_nome) };
            foreach (var condicoes in new[] { porCodigo, porNome })
            {
                if (alteracao) condicoes.Add(Tuple.Create("id_moeda", "!=", elementList.id_moeda.ToString()));
                condicoes.Add(Tuple.Create("mo_fk_id_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString()));
            }
            bool codigoExiste = complex.fa_EntidadeExiste("moeda", porCodigo);
            bool nomeExiste = elementList.mo_nome != "" && complex.fa_EntidadeExiste("moeda", porNome);
            return codigoExiste || nomeExiste;
        }

        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            if (!validaDados()) return;
            if (MessageBox.Show(LanguageManager.T("mb_19dbfdaab8"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            CargarDatosMoeda();
            if (MoedaDuplicada(false))
            {
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.RegistroExistente), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (mclassTblMoeda.agregarMoeda(elementList))
            {
                cargar();
                limparDatos();
            }
            else
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.ErroAplicarAlteracoes), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (!validaDados() || txtIdMoeda.Text.Trim() == "") return;
            if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            CargarDatosMoeda();
            if (MoedaDuplicada(true))
            {
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.RegistroExistente), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (mclassTblMoeda.alteraMoeda(elementList))
            {
                cargar();
                limparDatos();
            }
            else
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.ErroAplicarAlteracoes), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (!validaDados() || txtIdMoeda.Text.Trim() == "") return;
            if (MessageBox.Show(mensagens.mensagens.msg11, gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            CargarDatosMoeda();
            if (mclassTblMoeda.excluirMoeda(elementList))
            {
                cargar();
                limparDatos();
            }
            else
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.ErroAplicarAlteracoes), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>Recupera moeda excluída logicamente; com código ativo repetido pede novo código ou exclui de vez.</summary>
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            if (txtIdMoeda.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T("mb_11286bc617"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            CargarDatosMoeda();
            int idMoeda = elementList.id_moeda;
            GetSetGlobal atual = mclassTblMoeda.consultarMoedaPorId(idMoeda);
            if (atual == null)
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (atual.mo_excluir != 1)
            {
                MessageBox.Show(mensagens.mensagens.msgRecupExcluidoJaAtivo, gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (!mclassTblMoeda.fa_VerificaDuplicadoMoedaAtivo(idMoeda, atual.mo_codigo))
            {
                if (MessageBox.Show(LanguageManager.T("mb_a324da4876"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                    return;
                if (mclassTblMoeda.recuperarExcluidoMoeda(idMoeda))
                {
                    cargar();
                    limparDatos();
                }
                else
                    MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            DialogResult resposta = MessageBox.Show(
                mensagens.mensagens.msgRecupExcluidoDuplicadoAtivo1 + atual.mo_codigo + "'.\n" +
                LanguageManager.T("mb_ebe060e3fe") + mensagens.mensagens.msgRecupExcluidoDuplicadoAtivo2 + mensagens.mensagens.msgRecupExcluidoDuplicadoAtivo3,
                gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3);
            if (resposta == DialogResult.Yes)
                RenomearERecuperarMoeda(idMoeda, atual.mo_codigo);
            else if (resposta == DialogResult.No)
                ExcluirPermanenteMoeda();
        }

        private void RenomearERecuperarMoeda(int idMoeda, string codigoAtual)
        {
            string entrada;
            while (true)
            {
                entrada = Microsoft.VisualBasic.Interaction.InputBox(mensagens.mensagens.msgRecupExcluidoNovaSigla,
                    gv.GlobalVariables.g_TextoGeralMensagem, codigoAtual).Trim().ToUpper();
                if (entrada == "") return;
                if (!mclassTblMoeda.fa_VerificaDuplicadoMoedaAtivo(idMoeda, entrada)) break;
                MessageBox.Show(mensagens.mensagens.msgRecupExcluidoNomeEmUso1 + entrada + LanguageManager.T("mb_121c985456"),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            if (mclassTblMoeda.recuperarExcluidoComNovoNomeMoeda(idMoeda, entrada))
            {
                cargar();
                limparDatos();
            }
            else
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            if (!validaDados() || txtIdMoeda.Text.Trim() == "") return;
            CargarDatosMoeda();
            ExcluirPermanenteMoeda();
        }

        /// <summary>DELETE da moeda, só quando nenhuma tabela vinculada aponta para ela.</summary>
        private void ExcluirPermanenteMoeda()
        {
            complexClass complex = new complexClass();
            ResultadoConsultaVinculos consulta = complex.consultarVinculosInternos(_mapaVinculosInternosMoeda, elementList.id_moeda);
            if (consulta.Status != StatusConsultaVinculos.Sucesso)
            {
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.ErroAplicarAlteracoes), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (consulta.Vinculos.Count > 0)
            {
                MessageBox.Show(LanguageManager.T("mb_7110f0372c") + complexClass.FormatarListaVinculos(consulta.Vinculos),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (MessageBox.Show(mensagens.mensagens.msg12, gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            ResultadoExclusaoPermanente resultado = complex.excluirPermanenteComGuardaVinculos("moeda", "id_moeda", elementList.id_moeda, _mapaVinculosInternosMoeda);
            if (resultado.Status == StatusExclusaoPermanente.Sucesso)
            {
                cargar();
                limparDatos();
            }
            else if (resultado.Status == StatusExclusaoPermanente.BloqueadoPorVinculos)
                MessageBox.Show(LanguageManager.T("mb_7110f0372c") + complexClass.FormatarListaVinculos(resultado.Vinculos),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            else if (resultado.Status == StatusExclusaoPermanente.NadaExcluido)
                MessageBox.Show(LanguageManager.T("mb_ed286ddc2c"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.RegistroNaoExcluido), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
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
            tsbAtualizar = Botao("tsbAtualizar", Properties.Resources.atualizar, (s, e) => cargar(txtBuscarMoeda.Text.Trim()));
            tsbClearUpload = Botao("tsbClearUpload", Properties.Resources.clear_upload, (s, e) => limparDatos());
            toolStrip1.Items.AddRange(new ToolStripItem[] { tslTotalResultado, tsbSair, tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido, tsbAtualizar, tsbClearUpload });
            pnl_toolStrip.Controls.Add(toolStrip1);

            pnlEdicaoMoeda = new Panel { Dock = DockStyle.Top, Height = 60, Name = "pnlEdicaoMoeda" };
            lblIdentificadorMoeda = new Label { Name = "lblIdentificadorMoeda", Location = new Point(8, 8), AutoSize = true };
            txtIdMoeda = new TextBox { Name = "txtIdMoeda", Location = new Point(8, 28), Width = 60, ReadOnly = true };
            lblCodigoMoeda = new Label { Name = "lblCodigoMoeda", Location = new Point(76, 8), AutoSize = true };
            txtCodigo = new TextBox { Name = "txtCodigo", Location = new Point(76, 28), Width = 90, MaxLength = 10 };
            lblNomeMoeda = new Label { Name = "lblNomeMoeda", Location = new Point(174, 8), AutoSize = true };
            txtNome = new TextBox { Name = "txtNome", Location = new Point(174, 28), Width = 300 };
            pnlEdicaoMoeda.Controls.AddRange(new Control[] { lblIdentificadorMoeda, txtIdMoeda, lblCodigoMoeda, txtCodigo, lblNomeMoeda, txtNome });

            panel1 = new Panel { Dock = DockStyle.Fill, BackColor = SystemColors.Window, Name = "panel1" };
            lblBuscarMoeda = new Label { Name = "lblBuscarMoeda", Location = new Point(8, 10), AutoSize = true };
            txtBuscarMoeda = new TextBox { Name = "txtBuscarMoeda", Location = new Point(80, 6), Width = 300 };
            txtBuscarMoeda.TextChanged += txtBuscarMoeda_TextChanged;
            dgvDatos = new DataGridView
            {
                Name = "dgvDatos", Location = new Point(8, 34), Size = new Size(560, 300), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AllowUserToAddRows = false, AllowUserToDeleteRows = false, ReadOnly = true, RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, BackgroundColor = SystemColors.Window
            };
            Id = Coluna("Id", 60, true);
            mo_codigo = Coluna("mo_codigo", 100, true);
            mo_nome = Coluna("mo_nome", 300, true);
            lp_fk_id_area_acesso = Coluna("lp_fk_id_area_acesso", 0, false);
            lp_fk_id_posto_acesso = Coluna("lp_fk_id_posto_acesso", 0, false);
            lp_fk_id_grupo_acesso = Coluna("lp_fk_id_grupo_acesso", 0, false);
            dgvDatos.Columns.AddRange(new DataGridViewColumn[] { Id, mo_codigo, mo_nome, lp_fk_id_area_acesso, lp_fk_id_posto_acesso, lp_fk_id_grupo_acesso });
            dgvDatos.CellClick += dgvDatos_CellClick;
            dgvDatos.CellDoubleClick += dgvDatos_CellDoubleClick;
            panel1.Controls.AddRange(new Control[] { lblBuscarMoeda, txtBuscarMoeda, dgvDatos });

            ClientSize = new Size(580, 440);
            Controls.Add(panel1);
            Controls.Add(pnlEdicaoMoeda);
            Controls.Add(pnl_toolStrip);
            Name = "frmMoeda";
            StartPosition = FormStartPosition.CenterScreen;
            Load += frmMoeda_Load;
        }

        private static ToolStripButton Botao(string nome, Image imagem, EventHandler clique)
        {
            var botao = new ToolStripButton { Name = nome, Image = imagem, DisplayStyle = ToolStripItemDisplayStyle.Image, Alignment = ToolStripItemAlignment.Right };
            botao.Click += clique;
            return botao;
        }

        private static DataGridViewTextBoxColumn Coluna(string nome, int largura, bool visivel)
        {
            return new DataGridViewTextBoxColumn { Name = nome, Width = Math.Max(largura, 5), Visible = visivel, ReadOnly = true };
        }
    }
}
