using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using GlobalVariables = gv.GlobalVariables;

namespace LANLENOR
{
    /// <summary>
    /// Listas de arquivos (lista_arquivo e seus itens lista_arquivo_item, classTblListaArquivos): cada lista
    /// pertence a um tipo de arquivo e diz quais arquivos um registro daquele tipo leva (frmListaArquivoEnvio).
    /// </summary>
    public class frmListaArquivos : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        // Arquivos gravados com a lista impedem a exclusão permanente; os itens saem junto com ela.
        internal static readonly VinculoInternoDef[] _mapaVinculosInternosListaArquivos = new VinculoInternoDef[]
        {
            VinculoInternoDef.Direto(LanguageManager.T(""), "arquivo", "arquivo_fk_id_lista_arquivo")
        };
        internal static readonly AssociacaoExclusaoDef[] _associacoesExclusaoListaArquivos = new AssociacaoExclusaoDef[]
        {
            AssociacaoExclusaoDef.Por("lista_arquivo_item", "lai_fk_id_lista_arquivo")
        };

        private const int _posicaoMatrizParteSistemaArquivo = 9; // arquivos (ClienteMovimentoRecente4X.ORDEM_MODULO_ARQUIVO)
        private const int _pageSize = 200;
        public static int ROW_HEIGTH = 20;

        private classTblListaArquivos mclassTblListaArquivos;
        private readonly List<int> _areasPorLinha = new List<int>();

        private ToolStrip toolStrip1;
        private ToolStripLabel tslTotalResultado;
        private ToolStripButton tsbSair, tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido, tsbAtualizar, tsbClearUpload;
        private Panel pnl_toolStrip, pnl_edt, panel1;
        private DataGridView dgvDatos, dgvItens;
        private Label lbl_buscar, lbl_Nome, lbl_Tipo, lbl_Comentario, lbl_Itens;
        private TextBox txt_buscar, txt_Id, txt_Nome, txt_Comentario;
        private ComboBox cboTipoArquivo;

        public frmListaArquivos()
        {
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            mclassTblListaArquivos = new classTblListaArquivos();
        }

        public void AplicarIdioma()
        {
            try
            {
                Text = LanguageManager.T("frmListaArquivos_Form_Text");
                foreach (ToolStripItem item in toolStrip1.Items)
                    if (item is ToolStripButton) item.Text = item.ToolTipText = LanguageManager.T("frmListaArquivos_" + item.Name + "_Text");
                foreach (Label rotulo in new[] { lbl_buscar, lbl_Nome, lbl_Tipo, lbl_Comentario, lbl_Itens })
                    rotulo.Text = LanguageManager.T("frmListaArquivos_" + rotulo.Name + "_Text");
                foreach (DataGridView grade in new[] { dgvDatos, dgvItens })
                    foreach (DataGridViewColumn coluna in grade.Columns)
                        coluna.HeaderText = LanguageManager.T("frmListaArquivos_" + coluna.Name + "_HeaderText");
                complexClass.reemitirTotalResultadoIdioma(tslTotalResultado);
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, "frmListaArquivos.AplicarIdioma"); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }

        private void frmListaArquivos_Load(object sender, EventArgs e)
        {
            AplicarPermissao(GlobalVariables.g_IdAreaAcesso);
            cboTipoArquivo.DisplayMember = "tide_nome";
            cboTipoArquivo.ValueMember = "id_tipo_desenho";
            cboTipoArquivo.DataSource = new mclassTblTipoDesenho().consultaPaginada("", 1000, 0).Where(t => t.tide_excluir == 0).ToList();
            cboTipoArquivo.SelectedIndex = -1;
            cargar();
        }

        private void AplicarPermissao(int idAreaAcesso)
        {
            GetSetGlobal perm = new complexClass().getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaArquivo, 1, 1, idAreaAcesso);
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
                pagina = mclassTblListaArquivos.consultaPaginadaListaArquivos(filtro, _pageSize, offset);
                for (int i = 0; i < pagina.Count; i++)
                {
                    GetSetGlobal lista = pagina[i];
                    if (!ranking.ContainsKey(lista.id_area_acesso))
                        ranking[lista.id_area_acesso] = complex.ObterPosicaoRanking(lista.id_area_acesso);
                    GetSetGlobal linha = complex.getVisibilidadeLinhaDataGrid(offset + i, ranking[lista.id_area_acesso],
                        lista.la_excluir, lista.la_ativar, dgvDatos.Rows.Count, _posicaoMatrizParteSistemaArquivo);
                    if (linha.visibilidadeLinhaDataGrid != 1) continue;
                    dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                    dgvDatos.Rows.Add(lista.id_lista_arquivo, lista.la_nome_lista_arquivo, lista.la_tide_nome, lista.la_comentario);
                    dgvDatos.Rows[dgvDatos.Rows.Count - 1].DefaultCellStyle.BackColor = linha.statusLinhaColor;
                    _areasPorLinha.Add(lista.id_area_acesso);
                }
                offset += pagina.Count;
            }
            while (pagina.Count >= _pageSize);
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + dgvDatos.Rows.Count.ToString();
        }

        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;
            GetSetGlobal lista = mclassTblListaArquivos.consultarListaArquivosPorId(Convert.ToInt32(dgvDatos.Rows[e.RowIndex].Cells["Col1"].Value));
            if (lista == null) return;
            txt_Id.Text = lista.id_lista_arquivo.ToString();
            txt_Nome.Text = lista.la_nome_lista_arquivo;
            txt_Comentario.Text = lista.la_comentario;
            cboTipoArquivo.SelectedValue = lista.la_fk_id_tipo_desenho;
            dgvItens.Rows.Clear();
            foreach (GetSetGlobal item in mclassTblListaArquivos.consultaArquivosDaLista(lista.id_lista_arquivo))
                dgvItens.Rows.Add(item.id_lista_arquivo_item, item.lai_nome_arquivo, item.lai_comentario);
            if (e.RowIndex < _areasPorLinha.Count) AplicarPermissao(_areasPorLinha[e.RowIndex]);
        }

        private int IdSelecionado => int.TryParse(txt_Id.Text.Trim(), out int id) ? id : 0;

        private GetSetGlobal DadosDaLista()
        {
            return new GetSetGlobal
            {
                id_lista_arquivo = IdSelecionado,
                la_nome_lista_arquivo = txt_Nome.Text.Trim(),
                la_comentario = txt_Comentario.Text.Trim(),
                la_fk_id_tipo_desenho = cboTipoArquivo.SelectedValue is int tipo ? tipo : 0
            };
        }

        // Itens na ordem da grade: a sequência é a posição.
        private List<GetSetGlobal> ItensDaLista()
        {
            var itens = new List<GetSetGlobal>();
            foreach (DataGridViewRow linha in dgvItens.Rows)
            {
                string nome = Convert.ToString(linha.Cells["lai_nome_arquivo"].Value).Trim();
                if (linha.IsNewRow || nome == "") continue;
                itens.Add(new GetSetGlobal
                {
                    id_lista_arquivo_item = int.TryParse(Convert.ToString(linha.Cells["id_lista_arquivo_item"].Value), out int id) ? id : 0,
                    lai_sequencia = itens.Count + 1,
                    lai_nome_arquivo = nome,
                    lai_comentario = Convert.ToString(linha.Cells["lai_comentario"].Value)
                });
            }
            return itens;
        }

        private void limparDatos()
        {
            txt_Id.Text = "";
            txt_Nome.Text = "";
            txt_Comentario.Text = "";
            cboTipoArquivo.SelectedIndex = -1;
            dgvItens.Rows.Clear();
        }

        private bool validaDados()
        {
            if (txt_Nome.Text.Trim() != "" && cboTipoArquivo.SelectedValue is int) return true;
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
            GetSetGlobal lista = DadosDaLista();
            if (mclassTblListaArquivos.fa_VerificaDuplicadoListaArquivos(0, lista.la_nome_lista_arquivo))
            {
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.RegistroExistente), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            Gravou(mclassTblListaArquivos.agregarListaArquivos(lista, ItensDaLista()) > 0);
        }

        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (!validaDados() || IdSelecionado == 0) return;
            if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            GetSetGlobal lista = DadosDaLista();
            if (mclassTblListaArquivos.fa_VerificaDuplicadoListaArquivos(lista.id_lista_arquivo, lista.la_nome_lista_arquivo))
            {
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.RegistroExistente), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            Gravou(mclassTblListaArquivos.alterarListaArquivos(lista, ItensDaLista()));
        }

        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (IdSelecionado == 0) return;
            if (MessageBox.Show(mensagens.mensagens.msg11, GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            Gravou(mclassTblListaArquivos.excluirListaArquivos(IdSelecionado));
        }

        /// <summary>Recupera a lista excluída; com o mesmo nome ativo em outra pede um nome novo.</summary>
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            int id = IdSelecionado;
            GetSetGlobal atual = id == 0 ? null : mclassTblListaArquivos.consultarListaArquivosPorId(id);
            if (atual == null || atual.la_excluir != 1)
            {
                MessageBox.Show(mensagens.mensagens.msgRecupExcluidoJaAtivo, GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (!mclassTblListaArquivos.fa_VerificaDuplicadoListaArquivos(id, atual.la_nome_lista_arquivo))
            {
                Gravou(mclassTblListaArquivos.recuperarExcluidoListaArquivos(id));
                return;
            }
            string novoNome;
            while (true)
            {
                novoNome = Microsoft.VisualBasic.Interaction.InputBox(LanguageManager.T(ChaveTraducao.Generico.PedirNovoNome), GlobalVariables.g_TextoGeralMensagem, atual.la_nome_lista_arquivo).Trim();
                if (novoNome == "") return;
                if (!mclassTblListaArquivos.fa_VerificaDuplicadoListaArquivos(id, novoNome)) break;
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Generico.RecuperarNovoNomeInvalido1) + novoNome + LanguageManager.T("mb_121c985456"),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            Gravou(mclassTblListaArquivos.recuperarExcluidoComNovoNomeListaArquivos(id, novoNome));
        }

        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            if (IdSelecionado == 0) return;
            if (MessageBox.Show(mensagens.mensagens.msg12, GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            if (mclassTblListaArquivos.excluirPermanenteListaArquivos(IdSelecionado))
                Gravou(true);
            else
                MessageBox.Show(LanguageManager.T("mb_7110f0372c"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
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

            pnl_edt = new Panel { Dock = DockStyle.Top, Height = 220, Name = "pnl_edt" };
            txt_Id = new TextBox { Name = "txt_Id", Location = new Point(8, 28), Width = 50, ReadOnly = true };
            lbl_Nome = new Label { Name = "lbl_Nome", Location = new Point(66, 8), AutoSize = true };
            txt_Nome = new TextBox { Name = "txt_Nome", Location = new Point(66, 28), Width = 220 };
            lbl_Tipo = new Label { Name = "lbl_Tipo", Location = new Point(294, 8), AutoSize = true };
            cboTipoArquivo = new ComboBox { Name = "cboTipoArquivo", Location = new Point(294, 28), Width = 160, DropDownStyle = ComboBoxStyle.DropDownList };
            lbl_Comentario = new Label { Name = "lbl_Comentario", Location = new Point(462, 8), AutoSize = true };
            txt_Comentario = new TextBox { Name = "txt_Comentario", Location = new Point(462, 28), Width = 200 };
            lbl_Itens = new Label { Name = "lbl_Itens", Location = new Point(8, 56), AutoSize = true };
            dgvItens = new DataGridView
            {
                Name = "dgvItens", Location = new Point(8, 74), Size = new Size(654, 140), RowHeadersVisible = false,
                AllowUserToAddRows = true, BackgroundColor = SystemColors.Window
            };
            dgvItens.Columns.AddRange(new DataGridViewColumn[]
            {
                new DataGridViewTextBoxColumn { Name = "id_lista_arquivo_item", Visible = false },
                new DataGridViewTextBoxColumn { Name = "lai_nome_arquivo", Width = 300 },
                new DataGridViewTextBoxColumn { Name = "lai_comentario", Width = 330 }
            });
            pnl_edt.Controls.AddRange(new Control[] { txt_Id, lbl_Nome, txt_Nome, lbl_Tipo, cboTipoArquivo, lbl_Comentario, txt_Comentario, lbl_Itens, dgvItens });

            panel1 = new Panel { Dock = DockStyle.Fill, BackColor = SystemColors.Window, Name = "panel1" };
            lbl_buscar = new Label { Name = "lbl_buscar", Location = new Point(8, 10), AutoSize = true };
            txt_buscar = new TextBox { Name = "txt_buscar", Location = new Point(80, 6), Width = 300 };
            txt_buscar.TextChanged += (s, e) => cargar(txt_buscar.Text.Trim());
            dgvDatos = new DataGridView
            {
                Name = "dgvDatos", Location = new Point(8, 34), Size = new Size(654, 220), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AllowUserToAddRows = false, AllowUserToDeleteRows = false, ReadOnly = true, RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, BackgroundColor = SystemColors.Window
            };
            dgvDatos.Columns.AddRange(new DataGridViewColumn[]
            {
                new DataGridViewTextBoxColumn { Name = "Col1", Width = 50 },
                new DataGridViewTextBoxColumn { Name = "Col2", Width = 220 },
                new DataGridViewTextBoxColumn { Name = "Col3", Width = 160 },
                new DataGridViewTextBoxColumn { Name = "Col4", Width = 200 }
            });
            dgvDatos.CellClick += dgvDatos_CellClick;
            panel1.Controls.AddRange(new Control[] { lbl_buscar, txt_buscar, dgvDatos });

            ClientSize = new Size(680, 540);
            Controls.Add(panel1);
            Controls.Add(pnl_edt);
            Controls.Add(pnl_toolStrip);
            Name = "frmListaArquivos";
            StartPosition = FormStartPosition.CenterScreen;
            Load += frmListaArquivos_Load;
        }

        private static ToolStripButton Botao(string nome, Image imagem, EventHandler clique)
        {
            var botao = new ToolStripButton { Name = nome, Image = imagem, DisplayStyle = ToolStripItemDisplayStyle.Image, Alignment = ToolStripItemAlignment.Right };
            botao.Click += clique;
            return botao;
        }
    }
}
