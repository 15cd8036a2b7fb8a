using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANLENOR.BD;
using LANLENOR.Class;
using Npgsql;

namespace LANLENOR
{
    /// <summary>
    /// Cadastro de unidades de medida (tabela unidade: símbolo e nome), no molde de frmIncoterm. As linhas da
    /// empresa 0 são o catálogo comum (classTblOrcamentoDados.UnidadeEstaExcluida lê a mesma regra).
    /// Grava pelas operações genéricas de complexClass.
    /// </summary>
    public class frmUnidade : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        private const int _posicaoMatrizParteSistemaUnidade = 35; // GESTAO_PRODUTOS_PLANEJAMENTO_UNIDADE
        public static int ROW_HEIGTH = 20;

        private static readonly VinculoInternoDef[] _mapaVinculosInternosUnidade = new VinculoInternoDef[]
        {
            VinculoInternoDef.Direto(LanguageManager.T("vinculo_orcamentos"), "orcamento_item", "ori_fk_id_unidade")
        };

        private readonly List<bool> _linhaPublica = new List<bool>();

        private ToolStrip toolStrip1;
        private ToolStripLabel tslTotalResultado;
        private ToolStripButton tsbSair, tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido, tsbAtualizar, tsbClearUpload;
        private Panel pnl_toolStrip, panel1, pnlEdicaoUnidade;
        private DataGridView dgvDatos;
        private DataGridViewTextBoxColumn Id, uni_simbolo, uni_nome, uni_excluir, lp_fk_id_area_acesso;
        private Label lblBuscarUnidade, lblIdentificadorUnidade, lblSimbolo, lblNome;
        private TextBox txtBuscarUnidade, txtIdUnidade, txtSimbolo, txtNome;

        public frmUnidade()
        {
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
        }

        public void AplicarIdioma()
        {
            try
            {
                Text = LanguageManager.T("frmUnidade_Form_Text");
                foreach (ToolStripItem item in toolStrip1.Items)
                    if (item is ToolStripButton) item.Text = item.ToolTipText = LanguageManager.T("frmUnidade_" + item.Name + "_Text");
                foreach (Label rotulo in new[] { lblBuscarUnidade, lblIdentificadorUnidade, lblSimbolo, lblNome })
                    rotulo.Text = LanguageManager.T("frmUnidade_" + rotulo.Name + "_Text");
                foreach (DataGridViewColumn coluna in dgvDatos.Columns)
                    coluna.HeaderText = LanguageManager.T("frmUnidade_" + coluna.Name + "_HeaderText");
                complexClass.reemitirTotalResultadoIdioma(tslTotalResultado);
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, "frmUnidade.AplicarIdioma"); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }

        private void frmUnidade_Load(object sender, EventArgs e)
        {
            AplicarPermissao(gv.GlobalVariables.g_IdAreaAcesso);
            cargar("");
        }

        private void AplicarPermissao(int idAreaAcesso)
        {
            GetSetManagement.GetSetGlobal perm = new complexClass().getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaUnidade, 1, 1, idAreaAcesso);
            tsbAdicinar.Visible = perm.visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = perm.visibilidadeTSBAlterar;
            tsbExcluir.Visible = perm.visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = perm.visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = perm.visibilidadeTSBRecuperarExcluido;
        }

        private static object Escalar(string sql, params (string nome, object valor)[] parametros)
        {
            ConexionNpgsqlPostgreSQL conexao = new ConexionNpgsqlPostgreSQL();
            try
            {
                using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conexao.getConexionPostgreSQL()))
                {
                    foreach (var p in parametros) cmd.Parameters.AddWithValue(p.nome, p.valor);
                    return cmd.ExecuteScalar();
                }
            }
            finally
            {
                conexao.closeConexionPostgreSQL();
            }
        }

        private void cargar(string filtro = "")
        {
            dgvDatos.Rows.Clear();
            _linhaPublica.Clear();
            string sql = @"SELECT unidade.id_unidade, unidade.uni_simbolo, unidade.uni_nome, unidade.uni_ativo, unidade.uni_excluir,
                                  COALESCE(unidade.uni_fk_id_empresa, 0) AS uni_fk_id_empresa,
                                  COALESCE(login_password.lp_fk_id_area_acesso, 0) AS id_area_acesso
                             FROM unidade
                             LEFT JOIN login_password ON unidade.uni_fk_id_login_password = login_password.id_login_password
                            WHERE (unidade.uni_fk_id_empresa = @idEmpresa OR unidade.uni_fk_id_empresa = 0)
                              AND (unidade.uni_simbolo ILIKE @filtro OR unidade.uni_nome ILIKE @filtro OR CAST(unidade.id_unidade AS TEXT) LIKE @filtro)
                            ORDER BY unidade.id_unidade";
            complexClass complex = new complexClass();
            var ranking = new Dictionary<int, int>();
            var linhas = new List<object[]>();
            ConexionNpgsqlPostgreSQL conexao = new ConexionNpgsqlPostgreSQL();
            try
            {
                using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conexao.getConexionPostgreSQL()))
                {
                    cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                    cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                    using (NpgsqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            var linha = new object[dr.FieldCount];
                            dr.GetValues(linha);
                            linhas.Add(linha);
                        }
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "frmUnidade.cargar");
            }
            finally
            {
                conexao.closeConexionPostgreSQL();
            }
            foreach (object[] l in linhas)
            {
                int excluir = Convert.ToInt32(l[4] is DBNull ? 0 : l[4]);
                int ativo = Convert.ToInt32(l[3] is DBNull ? 1 : l[3]);
                int area = Convert.ToInt32(l[6]);
                bool publica = Convert.ToInt32(l[5]) <= 0;
                if (!ranking.ContainsKey(area)) ranking[area] = complex.ObterPosicaoRanking(area);
                GetSetManagement.GetSetGlobal visibilidade = complex.getVisibilidadeLinhaDataGrid(dgvDatos.Rows.Count, ranking[area], excluir, ativo, dgvDatos.Rows.Count, _posicaoMatrizParteSistemaUnidade);
                if (!publica && visibilidade.visibilidadeLinhaDataGrid != 1) continue;
                dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                dgvDatos.Rows.Add(l[0], l[1], l[2], excluir, area);
                dgvDatos.Rows[dgvDatos.Rows.Count - 1].DefaultCellStyle.BackColor = excluir == 1
                    ? ColorTranslator.FromHtml("#FFB4B4") : (ativo == 0 ? Color.Yellow : Color.Empty);
                _linhaPublica.Add(publica);
            }
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + dgvDatos.Rows.Count.ToString();
        }

        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;
            DataGridViewRow row = dgvDatos.Rows[e.RowIndex];
            txtIdUnidade.Text = Convert.ToString(row.Cells["Id"].Value);
            txtSimbolo.Text = Convert.ToString(row.Cells["uni_simbolo"].Value);
            txtNome.Text = Convert.ToString(row.Cells["uni_nome"].Value);
            bool publica = e.RowIndex < _linhaPublica.Count && _linhaPublica[e.RowIndex];
            AplicarPermissao(publica ? gv.GlobalVariables.g_IdAreaAcesso : Convert.ToInt32(row.Cells["lp_fk_id_area_acesso"].Value));
            if (publica)
            {
                tsbAlterar.Visible = false;
                tsbExcluir.Visible = false;
                tsbExcluirPerm.Visible = false;
                tsbRecuperarExcluido.Visible = false;
            }
        }

        public void limparDatos()
        {
            txtIdUnidade.Text = "";
            txtSimbolo.Text = "";
            txtNome.Text = "";
        }

        private int IdSelecionado => int.TryParse(txtIdUnidade.Text.Trim(), out int id) ? id : 0;

        private bool validaDados()
        {
            if (txtSimbolo.Text.Trim() != "") return true;
            MessageBox.Show(LanguageManager.T(ChaveTraducao.Generico.InformeDadosObrigatorios), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return false;
        }

        // Símbolo já usado por outra unidade ativa desta empresa.
        private static bool SimboloDuplicado(int idIgnorar, string simbolo)
        {
            return Convert.ToInt32(Escalar(@"SELECT COUNT(*) FROM unidade WHERE f_norm_texto(uni_simbolo) = f_norm_texto(@simbolo)
                AND uni_fk_id_empresa = @idEmpresa AND uni_excluir = 0 AND id_unidade <> @idIgnorar",
                ("@simbolo", simbolo), ("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado), ("@idIgnorar", idIgnorar))) > 0;
        }

        private static List<(string coluna, string operador, object valor)> DaEmpresa(int id)
        {
            return new List<(string, string, object)> { ("id_unidade", "=", id), ("uni_fk_id_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado) };
        }

        private void Gravou(bool gravou)
        {
            if (gravou)
            {
                cargar(txtBuscarUnidade.Text.Trim());
                limparDatos();
            }
            else
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.ErroAplicarAlteracoes), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            if (!validaDados()) return;
            if (MessageBox.Show(LanguageManager.T("mb_19dbfdaab8"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            if (SimboloDuplicado(0, txtSimbolo.Text.Trim()))
            {
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.RegistroExistente), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            Gravou(new complexClass().InserirEntidadeDinamica("unidade", new List<(string, object)>
            {
                ("uni_simbolo", txtSimbolo.Text.Trim()), ("uni_nome", txtNome.Text.Trim()), ("uni_ativo", 1), ("uni_excluir", 0),
                ("uni_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado), ("uni_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado)
            }));
        }

        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (!validaDados() || IdSelecionado == 0) return;
            if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            if (SimboloDuplicado(IdSelecionado, txtSimbolo.Text.Trim()))
            {
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.RegistroExistente), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            Gravou(new complexClass().AtualizarEntidadeDinamica("unidade",
                new List<(string, object)> { ("uni_simbolo", txtSimbolo.Text.Trim()), ("uni_nome", txtNome.Text.Trim()) }, DaEmpresa(IdSelecionado)));
        }

        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (IdSelecionado == 0) return;
            if (MessageBox.Show(mensagens.mensagens.msg11, gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            Gravou(new complexClass().OcultarEntidadeDinamica("unidade", new List<(string, object)> { ("uni_excluir", 1) }, DaEmpresa(IdSelecionado)));
        }

        /// <summary>Recupera a unidade excluída; com o símbolo ativo em outra pede um símbolo novo.</summary>
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            int id = IdSelecionado;
            if (id == 0) return;
            if (Convert.ToInt32(Escalar("SELECT COALESCE(MAX(uni_excluir), 0) FROM unidade WHERE id_unidade = @id AND uni_fk_id_empresa = @idEmpresa",
                    ("@id", id), ("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado))) != 1)
            {
                MessageBox.Show(mensagens.mensagens.msgRecupExcluidoJaAtivo, gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            string simbolo = txtSimbolo.Text.Trim();
            while (SimboloDuplicado(id, simbolo))
            {
                simbolo = Microsoft.VisualBasic.Interaction.InputBox(mensagens.mensagens.msgRecupExcluidoNovaSigla, gv.GlobalVariables.g_TextoGeralMensagem, simbolo).Trim();
                if (simbolo == "") return;
            }
            Gravou(new complexClass().AtualizarEntidadeDinamica("unidade",
                new List<(string, object)> { ("uni_excluir", 0), ("uni_simbolo", simbolo) }, DaEmpresa(id)));
        }

        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            int id = IdSelecionado;
            if (id == 0) return;
            if (MessageBox.Show(mensagens.mensagens.msg12, gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            ResultadoExclusaoPermanente resultado = new complexClass().excluirPermanenteComGuardaVinculos("unidade", "id_unidade", id, _mapaVinculosInternosUnidade);
            if (resultado.Status == StatusExclusaoPermanente.Sucesso)
                Gravou(true);
            else
                MessageBox.Show(LanguageManager.T("mb_7110f0372c") + complexClass.FormatarListaVinculos(resultado.Vinculos),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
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
            tsbAtualizar = Botao("tsbAtualizar", Properties.Resources.atualizar, (s, e) => cargar(txtBuscarUnidade.Text.Trim()));
            tsbClearUpload = Botao("tsbClearUpload", Properties.Resources.clear_upload, (s, e) => limparDatos());
            toolStrip1.Items.AddRange(new ToolStripItem[] { tslTotalResultado, tsbSair, tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido, tsbAtualizar, tsbClearUpload });
            pnl_toolStrip.Controls.Add(toolStrip1);

            pnlEdicaoUnidade = new Panel { Dock = DockStyle.Top, Height = 60, Name = "pnlEdicaoUnidade" };
            lblIdentificadorUnidade = new Label { Name = "lblIdentificadorUnidade", Location = new Point(8, 8), AutoSize = true };
            txtIdUnidade = new TextBox { Name = "txtIdUnidade", Location = new Point(8, 28), Width = 60, ReadOnly = true };
            lblSimbolo = new Label { Name = "lblSimbolo", Location = new Point(76, 8), AutoSize = true };
            txtSimbolo = new TextBox { Name = "txtSimbolo", Location = new Point(76, 28), Width = 90, MaxLength = 10 };
            lblNome = new Label { Name = "lblNome", Location = new Point(174, 8), AutoSize = true };
            txtNome = new TextBox { Name = "txtNome", Location = new Point(174, 28), Width = 300 };
            pnlEdicaoUnidade.Controls.AddRange(new Control[] { lblIdentificadorUnidade, txtIdUnidade, lblSimbolo, txtSimbolo, lblNome, txtNome });

            panel1 = new Panel { Dock = DockStyle.Fill, BackColor = SystemColors.Window, Name = "panel1" };
            lblBuscarUnidade = new Label { Name = "lblBuscarUnidade", Location = new Point(8, 10), AutoSize = true };
            txtBuscarUnidade = new TextBox { Name = "txtBuscarUnidade", Location = new Point(80, 6), Width = 300 };
            txtBuscarUnidade.TextChanged += (s, e) => cargar(txtBuscarUnidade.Text.Trim());
            dgvDatos = new DataGridView
            {
                Name = "dgvDatos", Location = new Point(8, 34), Size = new Size(560, 300), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AllowUserToAddRows = false, AllowUserToDeleteRows = false, ReadOnly = true, RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, BackgroundColor = SystemColors.Window
            };
            Id = new DataGridViewTextBoxColumn { Name = "Id", Width = 60, ReadOnly = true };
            uni_simbolo = new DataGridViewTextBoxColumn { Name = "uni_simbolo", Width = 100, ReadOnly = true };
            uni_nome = new DataGridViewTextBoxColumn { Name = "uni_nome", Width = 300, ReadOnly = true };
            uni_excluir = new DataGridViewTextBoxColumn { Name = "uni_excluir", Visible = false };
            lp_fk_id_area_acesso = new DataGridViewTextBoxColumn { Name = "lp_fk_id_area_acesso", Visible = false };
            dgvDatos.Columns.AddRange(new DataGridViewColumn[] { Id, uni_simbolo, uni_nome, uni_excluir, lp_fk_id_area_acesso });
            dgvDatos.CellClick += dgvDatos_CellClick;
            panel1.Controls.AddRange(new Control[] { lblBuscarUnidade, txtBuscarUnidade, dgvDatos });

            ClientSize = new Size(580, 440);
            Controls.Add(panel1);
            Controls.Add(pnlEdicaoUnidade);
            Controls.Add(pnl_toolStrip);
            Name = "frmUnidade";
            StartPosition = FormStartPosition.CenterScreen;
            Load += frmUnidade_Load;
        }

        private static ToolStripButton Botao(string nome, Image imagem, EventHandler clique)
        {
            var botao = new ToolStripButton { Name = nome, Image = imagem, DisplayStyle = ToolStripItemDisplayStyle.Image, Alignment = ToolStripItemAlignment.Right };
            botao.Click += clique;
            return botao;
        }
    }
}
