/*
 * A dialog that edits six names and a comment stored in one row per company for the logged-in
 * user's company. On Load it sets whether the save button shows from the access rights, then fills
 * the boxes from the company's first row and keeps that row's id. Saving updates that row when an
 * id was found and otherwise inserts a new one. After a successful write it copies the trimmed
 * names into the session globals and closes. Texts are translated after the Load handler has run,
 * because base.OnLoad raises Load before AplicarIdioma is called.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;

namespace LANLENOR
{
    /// <summary>
    /// Nomes que a empresa dá aos seis códigos de produto (tabela nome_label_codigo, uma linha por empresa).
    /// O login os lê para gv.GlobalVariables.g_nlcNome_1..6; gravar aqui também os atualiza na sessão.
    /// </summary>
    public class frmConfiguraNomeLableCodProd : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        private const int _posicaoMatrizParteSistemaCodigoProduto = 8; // GESTAO_PRODUTOS_CADASTRO_PROJETO_CODIGO_PRODUTO

        /// <summary>
        /// Stays 0 until Load finds an existing row, and on save it picks update (above 0) or
        /// insert (0).
        /// </summary>
        private int _idNomeLabelCodigo;
        /// <summary>
        /// Filled by InitializeComponent, where index i matches column nlc_nome_{i+1} and the
        /// control names txtNome{i+1} and lblNome{i+1}.
        /// </summary>
        private readonly TextBox[] txtNomes = new TextBox[6];
        private readonly Label[] lblNomes = new Label[6];
        private Label lblComentario;
        private TextBox txtComentario;
        private ToolStrip toolStrip1;
        private ToolStripButton tsbSair, tsbGuardar;

        public bool SendCellValuesToParent { get; set; } = true;
        public bool ExecuteCellDoubleClick { get; set; } = true;

        public frmConfiguraNomeLableCodProd()
        {
            InitializeComponent();
        }

        public void AplicarIdioma()
        {
            try
            {
                Text = LanguageManager.T("frmConfiguraNomeLableCodProd_Form_Text");
                tsbSair.Text = LanguageManager.T("frmConfiguraNomeLableCodProd_tsbSair_Text");
                tsbGuardar.Text = LanguageManager.T("frmConfiguraNomeLableCodProd_tsbGuardar_Text");
                for (int i = 0; i < lblNomes.Length; i++)
                    lblNomes[i].Text = LanguageManager.T("frmConfiguraNomeLableCodProd_" + lblNomes[i].Name + "_Text");
                lblComentario.Text = LanguageManager.T("frmConfiguraNomeLableCodProd_lblComentario_Text");
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, "frmConfiguraNomeLableCodProd.AplicarIdioma"); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // base.OnLoad raises the Load event, so frmConfiguraNomeLableCodProd_Load has already
            // filled the fields when the texts are applied.
            AplicarIdioma();
        }

        private void frmConfiguraNomeLableCodProd_Load(object sender, EventArgs e)
        {
            GetSetGlobal perm = new complexClass().getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaCodigoProduto, 1, 1, gv.GlobalVariables.g_IdAreaAcesso);
            // One button serves both update and insert, so either right is enough to show it.
            tsbGuardar.Visible = perm.visibilidadeTSBAlterar || perm.visibilidadeTSBbAdicinar;
            List<GetSetGlobal> atual = new complexClass().f_BuscaConfiguraNomeLableCodProd(gv.GlobalVariables.id_empresaUsuarioLogado);
            // With no row the boxes stay empty and the id stays 0, so the next save inserts.
            if (atual.Count == 0) return;
            _idNomeLabelCodigo = atual[0].id_nome_label_codigo;
            string[] nomes = { atual[0].nlc_nome_1, atual[0].nlc_nome_2, atual[0].nlc_nome_3, atual[0].nlc_nome_4, atual[0].nlc_nome_5, atual[0].nlc_nome_6 };
            // Only the first returned row is used, and null columns are shown as empty text.
            for (int i = 0; i < nomes.Length; i++) txtNomes[i].Text = nomes[i] ?? "";
            txtComentario.Text = atual[0].nlc_comentario ?? "";
        }

        private void tsbGuardar_Click(object sender, EventArgs e)
        {
            // The default button is No (Button2), and any answer other than Yes leaves everything
            // unchanged.
            if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            var valores = new List<(string coluna, object valor)>();
            // Column names come from the index, so i = 0 gives nlc_nome_1 and i = 5 gives
            // nlc_nome_6. Values are trimmed.
            for (int i = 0; i < txtNomes.Length; i++) valores.Add(("nlc_nome_" + (i + 1), txtNomes[i].Text.Trim()));
            valores.Add(("nlc_comentario", txtComentario.Text.Trim()));
            complexClass complex = new complexClass();
            bool gravou;
            // The update filter matches both the row id and the logged-in company, so only that
            // company's row can change.
            if (_idNomeLabelCodigo > 0)
                gravou = complex.AtualizarEntidadeDinamica("nome_label_codigo", valores, new List<(string, string, object)>
                    { ("id_nome_label_codigo", "=", _idNomeLabelCodigo), ("nlc_fk_id_company", "=", gv.GlobalVariables.id_empresaUsuarioLogado) });
            else
            {
                // An insert also needs the active and excluded flags and the user and company
                // keys, which an update leaves alone.
                valores.AddRange(new (string, object)[] { ("nlc_ativo", 1), ("nlc_excluir", 0),
                    ("nlc_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado), ("nlc_fk_id_company", gv.GlobalVariables.id_empresaUsuarioLogado) });
                gravou = complex.InserirEntidadeDinamica("nome_label_codigo", valores);
            }
            // On failure the session globals keep their old names and the form stays open.
            if (!gravou)
            {
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.ErroAplicarAlteracoes), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The session takes the same trimmed text that was just written, so it matches the
            // table without reading it again.
            gv.GlobalVariables.g_nlcNome_1 = txtNomes[0].Text.Trim();
            gv.GlobalVariables.g_nlcNome_2 = txtNomes[1].Text.Trim();
            gv.GlobalVariables.g_nlcNome_3 = txtNomes[2].Text.Trim();
            gv.GlobalVariables.g_nlcNome_4 = txtNomes[3].Text.Trim();
            gv.GlobalVariables.g_nlcNome_5 = txtNomes[4].Text.Trim();
            gv.GlobalVariables.g_nlcNome_6 = txtNomes[5].Text.Trim();
            Close();
        }

        /// <summary>
        /// Builds the controls in code. Row i puts the label at y = 40 + i*30 and the box 4 px
        /// higher, so i = 5 gives 190 and 186, just above the comment row at 220 and 216.
        /// </summary>
        private void InitializeComponent()
        {
            toolStrip1 = new ToolStrip { Name = "toolStrip1", GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.Top };
            tsbSair = new ToolStripButton { Name = "tsbSair", Image = Properties.Resources.Sair_cancelar, DisplayStyle = ToolStripItemDisplayStyle.Image, Alignment = ToolStripItemAlignment.Right };
            tsbSair.Click += (s, e) => Close();
            tsbGuardar = new ToolStripButton { Name = "tsbGuardar", Image = Properties.Resources.salvar, DisplayStyle = ToolStripItemDisplayStyle.Image, Alignment = ToolStripItemAlignment.Right };
            tsbGuardar.Click += tsbGuardar_Click;
            toolStrip1.Items.AddRange(new ToolStripItem[] { tsbSair, tsbGuardar });
            for (int i = 0; i < txtNomes.Length; i++)
            {
                lblNomes[i] = new Label { Name = "lblNome" + (i + 1), Location = new Point(12, 40 + i * 30), AutoSize = true };
                txtNomes[i] = new TextBox { Name = "txtNome" + (i + 1), Location = new Point(160, 36 + i * 30), Width = 260 };
                Controls.Add(lblNomes[i]);
                Controls.Add(txtNomes[i]);
            }
            lblComentario = new Label { Name = "lblComentario", Location = new Point(12, 220), AutoSize = true };
            txtComentario = new TextBox { Name = "txtComentario", Location = new Point(160, 216), Width = 260 };
            Controls.AddRange(new Control[] { lblComentario, txtComentario, toolStrip1 });
            ClientSize = new Size(440, 256);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "frmConfiguraNomeLableCodProd";
            StartPosition = FormStartPosition.CenterScreen;
            Load += frmConfiguraNomeLableCodProd_Load;
        }
    }
}
