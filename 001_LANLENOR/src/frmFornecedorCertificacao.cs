using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;

namespace LANLENOR
{
    /// <summary>
    /// Certificações de um fornecedor (tabela fornecedor_certificacao, classTblFornecedorCertificacaoCad),
    /// aberto por frmFornecedor sobre o fornecedor do painel, como frmFornecedorEndereco.
    /// </summary>
    public class frmFornecedorCertificacao : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        private static readonly VinculoInternoDef[] _mapaVinculosInternosFornecedorCertificacao = new VinculoInternoDef[0];
        // Sem linha própria na matriz: as certificações seguem o módulo de fornecedores.
        private const int _posicaoMatrizParteSistemaFornecedor = 39;
        private const int _pageSize = 200;
        public static int ROW_HEIGTH = 20;

        private readonly int _idFornecedor;
        private readonly string _rotuloFornecedor;
        private int _idPais;
        private classTblFornecedorCertificacaoCad mclassTblFornecedorCertificacao;
        private GetSetGlobal elementList;

        private ToolStrip toolStrip1;
        private ToolStripLabel tslTotalResultado;
        private ToolStripButton tsbSair, tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido, tsbAtualizar, tsbClearUpload;
        private Panel pnl_toolStrip, panel1, pnlEdicaoFornecedorCertificacao;
        private DataGridView dgvDatos;
        private DataGridViewTextBoxColumn Id, fce_tipo, fce_numero, fce_entidade_emissora, fce_pais_nome, fce_data_validade, fce_estado_validade, fce_situacao, lp_fk_id_area_acesso;
        private Label lblBuscar, lblTipo, lblNumero, lblEntidade, lblPais, lblEmissao, lblValidade, lblSituacao, lblObservacao;
        private TextBox txtBuscar, txtIdFornecedorCertificacao, txtTipo, txtNumero, txtEntidade, txtPais, txtSituacao, txtObservacao;
        private Button btnPais;
        private DateTimePicker dtpEmissao, dtpValidade;

        public bool HouveAlteracao { get; private set; }

        public frmFornecedorCertificacao(int idFornecedor, string razaoSocial)
        {
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            _idFornecedor = idFornecedor;
            _rotuloFornecedor = razaoSocial ?? string.Empty;
            mclassTblFornecedorCertificacao = new classTblFornecedorCertificacaoCad();
            mclassTblFornecedorCertificacao._idFornecedorDono = idFornecedor;
            elementList = new GetSetGlobal();
        }

        /// <summary>Texto do estado de validade calculado pela consulta (sem_validade, vencida, a_vencer, vigente).</summary>
        public static string RotuloEstadoValidade(string estado)
        {
            return string.IsNullOrEmpty(estado) ? "" : LanguageManager.T("frmFornecedorCertificacao_validade_" + estado);
        }

        public void AplicarIdioma()
        {
            try
            {
                Text = LanguageManager.T("frmFornecedorCertificacao_Form_Text") + (_rotuloFornecedor == "" ? "" : "  —  " + _rotuloFornecedor);
                foreach (ToolStripItem item in toolStrip1.Items)
                    if (item is ToolStripButton) item.Text = item.ToolTipText = LanguageManager.T("frmFornecedorCertificacao_" + item.Name + "_Text");
                foreach (Label rotulo in new[] { lblBuscar, lblTipo, lblNumero, lblEntidade, lblPais, lblEmissao, lblValidade, lblSituacao, lblObservacao })
                    rotulo.Text = LanguageManager.T("frmFornecedorCertificacao_" + rotulo.Name + "_Text");
                foreach (DataGridViewColumn coluna in dgvDatos.Columns)
                    coluna.HeaderText = LanguageManager.T("frmFornecedorCertificacao_" + coluna.Name + "_HeaderText");
                complexClass.reemitirTotalResultadoIdioma(tslTotalResultado);
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, "frmFornecedorCertificacao.AplicarIdioma"); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }

        private void frmFornecedorCertificacao_Load(object sender, EventArgs e)
        {
            if (_idFornecedor <= 0)
            {
                MessageBox.Show(LanguageManager.T("frmFornecedor_msg_selecione_fornecedor"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                BeginInvoke((Action)Close);
                return;
            }
            AplicarPermissao(gv.GlobalVariables.g_IdAreaAcesso);
            cargar("");
        }

        private void AplicarPermissao(int idAreaAcesso)
        {
            GetSetGlobal perm = new complexClass().getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaFornecedor, 1, 1, idAreaAcesso);
            tsbAdicinar.Visible = perm.visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = perm.visibilidadeTSBAlterar;
            tsbExcluir.Visible = perm.visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = perm.visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = perm.visibilidadeTSBRecuperarExcluido;
        }

        private void cargar(string filtro = "")
        {
            dgvDatos.Rows.Clear();
            complexClass complex = new complexClass();
            var ranking = new Dictionary<int, int>();
            int offset = 0;
            List<GetSetGlobal> pagina;
            do
            {
                pagina = mclassTblFornecedorCertificacao.consultaGetSetGlobalPaginado(filtro, _pageSize, offset);
                for (int i = 0; i < pagina.Count; i++)
                {
                    GetSetGlobal c = pagina[i];
                    if (!ranking.ContainsKey(c.id_area_acesso))
                        ranking[c.id_area_acesso] = complex.ObterPosicaoRanking(c.id_area_acesso);
                    GetSetGlobal visibilidade = complex.getVisibilidadeLinhaDataGrid(offset + i, ranking[c.id_area_acesso],
                        c.fce_excluir, c.fce_ativo, dgvDatos.Rows.Count, _posicaoMatrizParteSistemaFornecedor);
                    if (visibilidade.visibilidadeLinhaDataGrid != 1) continue;
                    dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                    dgvDatos.Rows.Add(c.id_fornecedor_certificacao, c.fce_tipo, c.fce_numero, c.fce_entidade_emissora, c.fce_pais_nome,
                        c.fce_data_validade.HasValue ? c.fce_data_validade.Value.ToShortDateString() : "",
                        RotuloEstadoValidade(c.fce_estado_validade), c.fce_situacao, c.id_area_acesso);
                    dgvDatos.Rows[dgvDatos.Rows.Count - 1].DefaultCellStyle.BackColor = c.fce_excluir == 1
                        ? ColorTranslator.FromHtml("#FFB4B4") : (c.fce_ativo == 0 ? Color.Yellow : Color.Empty);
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
            PreencherPainelDetalhe(mclassTblFornecedorCertificacao.consultarFornecedorCertificacaoPorId(Convert.ToInt32(row.Cells["Id"].Value)));
            AplicarPermissao(Convert.ToInt32(row.Cells["lp_fk_id_area_acesso"].Value));
        }

        private void PreencherPainelDetalhe(GetSetGlobal c)
        {
            if (c == null)
            {
                limparDatos();
                return;
            }
            txtIdFornecedorCertificacao.Text = c.id_fornecedor_certificacao.ToString();
            txtTipo.Text = c.fce_tipo ?? "";
            txtNumero.Text = c.fce_numero ?? "";
            txtEntidade.Text = c.fce_entidade_emissora ?? "";
            _idPais = c.fce_fk_id_pais_emissao ?? 0;
            txtPais.Text = c.fce_pais_nome ?? "";
            Data(dtpEmissao, c.fce_data_emissao);
            Data(dtpValidade, c.fce_data_validade);
            txtSituacao.Text = c.fce_situacao ?? "";
            txtObservacao.Text = c.fce_observacao ?? "";
        }

        private static void Data(DateTimePicker campo, DateTime? valor)
        {
            campo.Checked = valor.HasValue;
            if (valor.HasValue) campo.Value = valor.Value;
        }

        private void CargarDatosFornecedorCertificacao()
        {
            if (txtIdFornecedorCertificacao.Text.Trim() != "")
                elementList.id_fornecedor_certificacao = int.Parse(txtIdFornecedorCertificacao.Text.Trim());
            elementList.fce_fk_id_fornecedor = _idFornecedor;
            elementList.fce_tipo = txtTipo.Text.Trim();
            elementList.fce_numero = txtNumero.Text.Trim();
            elementList.fce_entidade_emissora = txtEntidade.Text.Trim();
            elementList.fce_fk_id_pais_emissao = _idPais > 0 ? (int?)_idPais : null;
            elementList.fce_data_emissao = dtpEmissao.Checked ? (DateTime?)dtpEmissao.Value.Date : null;
            elementList.fce_data_validade = dtpValidade.Checked ? (DateTime?)dtpValidade.Value.Date : null;
            elementList.fce_situacao = txtSituacao.Text.Trim();
            elementList.fce_observacao = txtObservacao.Text.Trim();
        }

        public void limparDatos()
        {
            foreach (TextBox campo in new[] { txtIdFornecedorCertificacao, txtTipo, txtNumero, txtEntidade, txtPais, txtSituacao, txtObservacao })
                campo.Text = "";
            dtpEmissao.Checked = false;
            dtpValidade.Checked = false;
            _idPais = 0;
        }

        private bool validaDados()
        {
            if (txtTipo.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Generico.InformeDadosObrigatorios), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }

        private void btnPais_Click(object sender, EventArgs e)
        {
            frmPais f = new frmPais { ChildFormOpacity = 0.90, PanelEditVisible = false, PanelToolStripVisible = true, OcultarBotoesAcao = true };
            frmPais.ClientSelectedEventHandler handler = (s, ev) =>
            {
                if (int.TryParse(ev.ClientId, out int idPais)) _idPais = idPais;
                txtPais.Text = ev.ClientName;
            };
            f.ClientSelected += handler;
            f.ShowDialog(this);
            f.ClientSelected -= handler;
        }

        private void Gravou(bool gravou)
        {
            if (gravou)
            {
                HouveAlteracao = true;
                cargar(txtBuscar.Text.Trim());
                limparDatos();
            }
            else
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.ErroAplicarAlteracoes), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            if (!validaDados()) return;
            if (MessageBox.Show(LanguageManager.T("mb_19dbfdaab8"), LanguageManager.T(ChaveTraducao.Comum.TituloMensagemPadrao),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            CargarDatosFornecedorCertificacao();
            if (mclassTblFornecedorCertificacao.fa_VerificaDuplicadoFornecedorCertificacaoAtivo(0, elementList.fce_tipo))
            {
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.RegistroExistente), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            Gravou(mclassTblFornecedorCertificacao.agregarFornecedorCertificacao(elementList));
        }

        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (!validaDados() || txtIdFornecedorCertificacao.Text.Trim() == "") return;
            if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), LanguageManager.T(ChaveTraducao.Comum.TituloMensagemPadrao),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            CargarDatosFornecedorCertificacao();
            if (mclassTblFornecedorCertificacao.fa_VerificaDuplicadoFornecedorCertificacaoAtivo(elementList.id_fornecedor_certificacao, elementList.fce_tipo))
            {
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.RegistroExistente), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            Gravou(mclassTblFornecedorCertificacao.alteraFornecedorCertificacao(elementList));
        }

        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (txtIdFornecedorCertificacao.Text.Trim() == "") return;
            if (MessageBox.Show(LanguageManager.T(ChaveTraducao.Fornecedor.PerguntaExcluir), gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            CargarDatosFornecedorCertificacao();
            Gravou(mclassTblFornecedorCertificacao.excluirFornecedorCertificacao(elementList));
        }

        /// <summary>Recupera a certificação excluída; com o mesmo tipo ativo pede outro tipo ou exclui de vez.</summary>
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            if (txtIdFornecedorCertificacao.Text.Trim() == "") return;
            CargarDatosFornecedorCertificacao();
            int id = elementList.id_fornecedor_certificacao;
            GetSetGlobal atual = mclassTblFornecedorCertificacao.consultarFornecedorCertificacaoPorId(id);
            if (atual == null || atual.fce_excluir != 1) return;
            if (!mclassTblFornecedorCertificacao.fa_VerificaDuplicadoFornecedorCertificacaoAtivo(id, atual.fce_tipo))
            {
                Gravou(mclassTblFornecedorCertificacao.recuperarExcluidoFornecedorCertificacao(id));
                return;
            }
            DialogResult resultado = MessageBox.Show(
                LanguageManager.T(ChaveTraducao.Generico.ConflitoRecuperar) + atual.fce_tipo + "'.\n"
                    + LanguageManager.T("mb_ebe060e3fe")
                    + LanguageManager.T(ChaveTraducao.Generico.RecuperarAlterarNomeFazer)
                    + LanguageManager.T(ChaveTraducao.Generico.RecuperarDeletarRegistro)
                    + LanguageManager.T(ChaveTraducao.Generico.RecuperarCancelarOperacao),
                gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3);
            if (resultado == DialogResult.Yes)
            {
                string novoTipo;
                while (true)
                {
                    novoTipo = Microsoft.VisualBasic.Interaction.InputBox(LanguageManager.T(ChaveTraducao.Generico.PedirNovoNome),
                        gv.GlobalVariables.g_TextoGeralMensagem, atual.fce_tipo).Trim();
                    if (novoTipo == "") return;
                    if (!mclassTblFornecedorCertificacao.fa_VerificaDuplicadoFornecedorCertificacaoAtivo(id, novoTipo)) break;
                    MessageBox.Show(LanguageManager.T(ChaveTraducao.Generico.RecuperarNovoNomeInvalido1) + novoTipo + LanguageManager.T("mb_121c985456"),
                        gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                Gravou(mclassTblFornecedorCertificacao.recuperarExcluidoComNovoNomeFornecedorCertificacao(id, novoTipo));
            }
            else if (resultado == DialogResult.No)
                ExcluirPermanente(id);
        }

        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            if (txtIdFornecedorCertificacao.Text.Trim() == "") return;
            CargarDatosFornecedorCertificacao();
            if (MessageBox.Show(LanguageManager.T("mb_bb9ba22983"), gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            ExcluirPermanente(elementList.id_fornecedor_certificacao);
        }

        private void ExcluirPermanente(int id)
        {
            ResultadoExclusaoPermanente resultado = new complexClass().excluirPermanenteComGuardaVinculos(
                "fornecedor_certificacao", "id_fornecedor_certificacao", id, _mapaVinculosInternosFornecedorCertificacao);
            if (resultado.Status == StatusExclusaoPermanente.Sucesso)
                Gravou(true);
            else
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.RegistroNaoExcluido), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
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
            tsbAtualizar = Botao("tsbAtualizar", Properties.Resources.atualizar, (s, e) => cargar(txtBuscar.Text.Trim()));
            tsbClearUpload = Botao("tsbClearUpload", Properties.Resources.clear_upload, (s, e) => limparDatos());
            toolStrip1.Items.AddRange(new ToolStripItem[] { tslTotalResultado, tsbSair, tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido, tsbAtualizar, tsbClearUpload });
            pnl_toolStrip.Controls.Add(toolStrip1);

            pnlEdicaoFornecedorCertificacao = new Panel { Dock = DockStyle.Top, Height = 150, Name = "pnlEdicaoFornecedorCertificacao" };
            txtIdFornecedorCertificacao = new TextBox { Name = "txtIdFornecedorCertificacao", Location = new Point(8, 28), Width = 50, ReadOnly = true };
            lblTipo = Rotulo("lblTipo", 66, 8);
            txtTipo = new TextBox { Name = "txtTipo", Location = new Point(66, 28), Width = 160, CharacterCasing = CharacterCasing.Upper };
            lblNumero = Rotulo("lblNumero", 234, 8);
            txtNumero = new TextBox { Name = "txtNumero", Location = new Point(234, 28), Width = 140 };
            lblEntidade = Rotulo("lblEntidade", 382, 8);
            txtEntidade = new TextBox { Name = "txtEntidade", Location = new Point(382, 28), Width = 200 };
            lblPais = Rotulo("lblPais", 8, 56);
            txtPais = new TextBox { Name = "txtPais", Location = new Point(8, 76), Width = 180, ReadOnly = true };
            btnPais = new Button { Name = "btnPais", Location = new Point(192, 75), Size = new Size(30, 23), Text = "..." };
            btnPais.Click += btnPais_Click;
            lblEmissao = Rotulo("lblEmissao", 230, 56);
            dtpEmissao = new DateTimePicker { Name = "dtpEmissao", Location = new Point(230, 76), Width = 140, Format = DateTimePickerFormat.Short, ShowCheckBox = true, Checked = false };
            lblValidade = Rotulo("lblValidade", 378, 56);
            dtpValidade = new DateTimePicker { Name = "dtpValidade", Location = new Point(378, 76), Width = 140, Format = DateTimePickerFormat.Short, ShowCheckBox = true, Checked = false };
            lblSituacao = Rotulo("lblSituacao", 526, 56);
            txtSituacao = new TextBox { Name = "txtSituacao", Location = new Point(526, 76), Width = 100 };
            lblObservacao = Rotulo("lblObservacao", 8, 104);
            txtObservacao = new TextBox { Name = "txtObservacao", Location = new Point(8, 122), Width = 618 };
            pnlEdicaoFornecedorCertificacao.Controls.AddRange(new Control[] { txtIdFornecedorCertificacao, lblTipo, txtTipo, lblNumero, txtNumero, lblEntidade, txtEntidade,
                lblPais, txtPais, btnPais, lblEmissao, dtpEmissao, lblValidade, dtpValidade, lblSituacao, txtSituacao, lblObservacao, txtObservacao });

            panel1 = new Panel { Dock = DockStyle.Fill, BackColor = SystemColors.Window, Name = "panel1" };
            lblBuscar = Rotulo("lblBuscar", 8, 10);
            txtBuscar = new TextBox { Name = "txtBuscar", Location = new Point(80, 6), Width = 300 };
            txtBuscar.TextChanged += (s, e) => cargar(txtBuscar.Text.Trim());
            dgvDatos = new DataGridView
            {
                Name = "dgvDatos", Location = new Point(8, 34), Size = new Size(620, 240), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AllowUserToAddRows = false, AllowUserToDeleteRows = false, ReadOnly = true, RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, BackgroundColor = SystemColors.Window
            };
            Id = Coluna("Id", 50, true);
            fce_tipo = Coluna("fce_tipo", 110, true);
            fce_numero = Coluna("fce_numero", 90, true);
            fce_entidade_emissora = Coluna("fce_entidade_emissora", 110, true);
            fce_pais_nome = Coluna("fce_pais_nome", 80, true);
            fce_data_validade = Coluna("fce_data_validade", 80, true);
            fce_estado_validade = Coluna("fce_estado_validade", 80, true);
            fce_situacao = Coluna("fce_situacao", 70, true);
            lp_fk_id_area_acesso = Coluna("lp_fk_id_area_acesso", 0, false);
            dgvDatos.Columns.AddRange(new DataGridViewColumn[] { Id, fce_tipo, fce_numero, fce_entidade_emissora, fce_pais_nome, fce_data_validade, fce_estado_validade, fce_situacao, lp_fk_id_area_acesso });
            dgvDatos.CellClick += dgvDatos_CellClick;
            panel1.Controls.AddRange(new Control[] { lblBuscar, txtBuscar, dgvDatos });

            ClientSize = new Size(640, 480);
            Controls.Add(panel1);
            Controls.Add(pnlEdicaoFornecedorCertificacao);
            Controls.Add(pnl_toolStrip);
            Name = "frmFornecedorCertificacao";
            StartPosition = FormStartPosition.CenterParent;
            Load += frmFornecedorCertificacao_Load;
        }

        private static Label Rotulo(string nome, int x, int y)
        {
            return new Label { Name = nome, Location = new Point(x, y), AutoSize = true };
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
