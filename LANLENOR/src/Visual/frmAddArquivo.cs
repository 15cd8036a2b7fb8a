/*
 * Manages file records: the form pages through classTblAddArquivo results into dgvDatos and a
 * parallel _linhas list, and a row click copies one record into the edit panel. After that,
 * txtIdArquivo identifies the selected record for the alter, delete, recover and download buttons.
 * Adding builds a record from the panel and checks for duplicates and for storage quota. It then
 * either writes through classTblAprovacaoArquivo when approval applies, or writes directly,
 * uploads the main file and list items by FTP under a per-save code, calls a compensating delete
 * if the upload fails, and sends a release e-mail. Callers set the revision or process mode before
 * showing the form, and double-clicking a row raises ArquivoSelecionado and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Forms;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using static LANLENOR.frmCodigoProduto_2;

namespace LANLENOR.Visual
{
    /// <summary>
    /// Arquivos (tabela arquivo, classTblAddArquivo): busca, registro de um arquivo com seus dados de produto,
    /// grupos funcionais e os arquivos da lista do tipo (frmListaArquivoEnvio), envio ao FTP da empresa e aviso
    /// de liberação por e-mail aos grupos; alteração, exclusão, recuperação e download. Gravado com aprovação
    /// (classTblAprovacaoArquivo) quando pedido, e nos modos de nova revisão corretiva e de novo processo abertos
    /// por frmAprovacao. Também é o seletor de arquivo (ArquivoSelecionado).
    /// </summary>
    public class frmAddArquivo : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Passed to getVisibilidadeBotoesCRUDSistema in frmAddArquivo_Load to pick this module's
        /// toolbar permissions.
        /// </summary>
        private const int _posicaoMatrizParteSistemaArquivo = 9; // ClienteMovimentoRecente4X.ORDEM_MODULO_ARQUIVO
        /// <summary>
        /// cargar asks for pages of this size and stops on a short page; for example, 450 rows
        /// arrive as 200, 200 and 50.
        /// </summary>
        private const int _pageSize = 200;
        /// <summary>
        /// Static, so every instance shares one row height; cargar applies it to the row template
        /// before each Add.
        /// </summary>
        public static int ROW_HEIGTH = 20;

        /// <summary>
        /// One data-access instance is reused for loading, groups, saving and notifications;
        /// PrepararModoNovaRevisao hands it the corrective chain before Load runs cargar.
        /// </summary>
        private readonly classTblAddArquivo mclassTblAddArquivo = new classTblAddArquivo();
        /// <summary>
        /// Mirrors dgvDatos row by row, so grid index i is list index i; CellClick and
        /// CellDoubleClick rely on this, and cargar clears both together.
        /// </summary>
        private readonly List<GetSetGlobal> _linhas = new List<GetSetGlobal>();
        /// <summary>
        /// Set only by the Preparar modes; either one being non-null forces the approval path
        /// through EmAprovacao and makes Concluir close the form with DialogResult.OK.
        /// </summary>
        private AprovacaoNovaRevisaoContexto _contextoRevisao;
        private AprovacaoNovoProcessoContexto _contextoProcesso;
        /// <summary>
        /// Read from the database on a row click, replaced when the list dialog returns OK, reset
        /// to 0 by limparDatos, and passed to every save.
        /// </summary>
        private int _idListaArquivo;
        /// <summary>
        /// Items chosen in frmListaArquivoEnvio; it is reset to empty on a row click or clear, so a
        /// save sends list items only if the dialog was used again after that.
        /// </summary>
        private List<frmListaArquivoEnvio.ArquivoDeItemInfo> _itensDaLista = new List<frmListaArquivoEnvio.ArquivoDeItemInfo>();

        /// <summary>id, id do tipo, tipo, código, nome do arquivo, revisão, data, descrição da revisão, comentário, MB, gravação, peso.</summary>
        public event Action<string, string, string, string, string, string, string, string, string, string, string, string> ArquivoSelecionado;

        private ToolStrip toolStrip1;
        private ToolStripLabel tslTotalResultado, tslArmazenamento;
        private ToolStripButton tsbSair, tsbAdicinar, tsbAlterar, tsbExcluir, tsbRecuperarExcluido, tsbAtualizar, tsbClearUpload, tsbDownload;
        private Panel pnl_toolStrip, pnlBusca, pnlBuscaAvancada, pnlEdicao, panel1;
        private Button btnExpandeBusca, btnBuscar, btnSelecionarArquivo, btnListaArquivos;
        private TextBox txtBuscar, txtBuscaCodDesenho, txtBuscaCodProduto, txtBuscaCliente, txtBuscaDescricao, txtBuscaRevisao;
        private TextBox txtIdArquivo, txtCodigo, txtDescricao, txtRevisao, txtRevisaoProduto, txtDescricaoRevisao, txtComentario, txtArquivo, txtObservacaoCorrecao;
        private NumericUpDown nudPeso;
        private DateTimePicker dtpDataRevisao;
        private ComboBox cboTipoArquivo, cboCliente, cboCodigoProduto, cboTipoMaquina, cboFamiliaProduto, cboMaterial, cboFamiliaMaquina, cboAutor, cboRevisadoPor, cboAprovadoPor;
        private CheckedListBox clbGrupos;
        private CheckBox chkNecessitaAprovacao;
        private DataGridView dgvDatos;
        /// <summary>
        /// Filled by Rotulo with every label it creates, so AplicarIdioma can translate each one by
        /// its Name.
        /// </summary>
        private readonly List<Label> _rotulos = new List<Label>();

        public frmAddArquivo()
        {
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
        }

        /// <summary>
        /// Keys are built from control names ("frmAddArquivo_" + Name + "_Text"), so renaming a
        /// control in InitializeComponent changes the key it looks up.
        /// </summary>
        public void AplicarIdioma()
        {
            // Any exception is logged through ErroHelper and swallowed, so the form still opens
            // with whatever texts were already set.
            try
            {
                Text = LanguageManager.T("frmAddArquivo_Form_Text");
                // Buttons receive the same string as text and tooltip; the two ToolStripLabels are
                // not buttons and are skipped here, and the total label is re-emitted below.
                foreach (ToolStripItem item in toolStrip1.Items)
                    if (item is ToolStripButton) item.Text = item.ToolTipText = LanguageManager.T("frmAddArquivo_" + item.Name + "_Text");
                foreach (Label rotulo in _rotulos)
                    rotulo.Text = LanguageManager.T("frmAddArquivo_" + rotulo.Name + "_Text");
                foreach (Control botao in new Control[] { btnExpandeBusca, btnBuscar, btnSelecionarArquivo, btnListaArquivos, chkNecessitaAprovacao })
                    botao.Text = LanguageManager.T("frmAddArquivo_" + botao.Name + "_Text");
                // Headers use the column Name, which InitializeComponent sets to the data field
                // name.
                foreach (DataGridViewColumn coluna in dgvDatos.Columns)
                    coluna.HeaderText = LanguageManager.T("frmAddArquivo_" + coluna.Name + "_HeaderText");
                complexClass.reemitirTotalResultadoIdioma(tslTotalResultado);
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, "frmAddArquivo.AplicarIdioma"); }
        }

        /// <summary>
        /// base.OnLoad raises Load first, so frmAddArquivo_Load fills the combos and the grid
        /// before the texts are translated.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }

        // ------------------------------------------------------------------
        // Modos pedidos pelos chamadores
        // ------------------------------------------------------------------

        /// <summary>Mostra ou esconde a busca avançada; aberta, o painel de edição dá lugar a ela (seletor).</summary>
        public void TriggerExpandeBusca()
        {
            // The edit panel is always the opposite of the advanced search, so only one of them
            // shows; cargar reads the advanced filters only while that panel is visible.
            pnlBuscaAvancada.Visible = !pnlBuscaAvancada.Visible;
            pnlEdicao.Visible = !pnlBuscaAvancada.Visible;
        }

        public void SetToolStripVisibility(bool visivel)
        {
            pnl_toolStrip.Visible = visivel;
        }

        public void SetBtnExpandeBuscaVisibility(bool visivel)
        {
            btnExpandeBusca.Visible = visivel;
        }

        /// <summary>
        /// Nova revisão corretiva de um arquivo observado na aprovação: a lista mostra só a cadeia do arquivo,
        /// os dados vêm do arquivo observado, a observação fica à vista e a gravação segue com aprovação
        /// (os grupos vêm do ciclo anterior).
        /// </summary>
        public void PrepararModoNovaRevisao(AprovacaoNovaRevisaoContexto contexto, int[] idsCadeia, AprovacaoObservacaoCorrecao observacao)
        {
            // Must be called before the form is shown, because the Shown handler below looks up
            // the observed file in _linhas, which Load fills.
            _contextoRevisao = contexto;
            mclassTblAddArquivo.DefinirCadeiaCorretiva(idsCadeia);
            // Approval is forced and locked, and the groups cannot be changed; GravarComAprovacao
            // skips group validation in this mode.
            chkNecessitaAprovacao.Checked = true;
            chkNecessitaAprovacao.Enabled = false;
            clbGrupos.Enabled = false;
            txtObservacaoCorrecao.Visible = true;
            // A null observation leaves the box empty; otherwise each entry becomes one line with
            // its date in "g" format, the author, a colon and the text.
            txtObservacaoCorrecao.Text = observacao == null ? "" : string.Join(Environment.NewLine,
                observacao.Observacoes.Select(o => o.DataHora.ToString("g") + " " + o.Autor + ": " + o.Texto));
            // Shown fires after Load, so the grid is already filled here; the observed file
            // prefills the panel, then the id and revision are blanked so the save creates a new
            // row that needs a new revision.
            Shown += (s, e) =>
            {
                GetSetGlobal observado = _linhas.FirstOrDefault(l => l.id_arquivo == contexto.IdArquivoObservado);
                if (observado != null) PreencherPainel(observado);
                txtIdArquivo.Text = "";
                txtRevisao.Text = "";
            };
        }

        /// <summary>Novo processo de aprovação a partir de um processo encerrado: o arquivo é gravado com aprovação.</summary>
        public void PrepararModoNovoProcesso(AprovacaoNovoProcessoContexto contexto)
        {
            // Only forces approval; groups stay editable and are validated on save.
            _contextoProcesso = contexto;
            chkNecessitaAprovacao.Checked = true;
            chkNecessitaAprovacao.Enabled = false;
        }

        /// <summary>Novo registro com o arquivo que o 4XCAD salvou já escolhido.</summary>
        public void PrepararNovoArquivo4XCad(string caminho)
        {
            // Clearing first removes any previous id, so the save is a new record; the code
            // defaults to the file name without extension, for example "ABC-12.dwg" gives
            // "ABC-12".
            limparDatos();
            txtArquivo.Text = caminho;
            txtCodigo.Text = Path.GetFileNameWithoutExtension(caminho);
            txtCodigo.Focus();
        }

        // ------------------------------------------------------------------
        // Carga
        // ------------------------------------------------------------------

        private void frmAddArquivo_Load(object sender, EventArgs e)
        {
            // Permissions control only add, alter, delete and recover; sair, atualizar, clear and
            // download stay visible.
            GetSetGlobal perm = new complexClass().getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaArquivo, 1, 1, gv.GlobalVariables.g_IdAreaAcesso);
            tsbAdicinar.Visible = perm.visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = perm.visibilidadeTSBAlterar;
            tsbExcluir.Visible = perm.visibilidadeTSBExcluir;
            tsbRecuperarExcluido.Visible = perm.visibilidadeTSBRecuperarExcluido;

            // Each lookup loads up to 1000 rows and keeps only those whose excluir flag is 0;
            // Opcoes gets an id selector and a text selector, so SelectedValue holds the id.
            Opcoes(cboTipoArquivo, new mclassTblTipoDesenho().consultaPaginada("", 1000, 0).Where(t => t.tide_excluir == 0), t => t.id_tipo_desenho, t => t.tide_nome);
            Opcoes(cboCliente, new classTblCliente().consultaGetSetGlobalPaginado("", 1000, 0).Where(c => c.cli_excluir == 0), c => c.cli_id_client, c => c.cli_nome);
            // The product text joins its non-empty parts with " / ", for example codes "A1" and ""
            // with name "Eixo" show "A1 / Eixo".
            Opcoes(cboCodigoProduto, new classTblCodProd().consultaGetSetGlobalPaginadoStr(0, 1000, "").Where(c => c.cp_excluir == 0), c => c.cp_id_codigo_produto,
                c => string.Join(" / ", new[] { c.cp_codigo_produto_1, c.cp_codigo_produto_2, c.cp_nome_produto }.Where(t => !string.IsNullOrEmpty(t))));
            Opcoes(cboTipoMaquina, new classTbl().consultaPaginada("", 1000, 0).Where(t => t.tima_excluir == 0), t => t.id_tipo_maquina, t => t.tima_nome);
            Opcoes(cboFamiliaProduto, new classTablesFamiliaProduto().consultaGetSetGlobalPaginadoStr(0, 1000, "").Where(f => f.fprod_excluir == 0), f => f.id_familia_produto, f => f.fprod_nome);
            Opcoes(cboMaterial, new classTablesMatInterno().consulta("").Where(m => m.fprod_excluir == 0), m => m.id_material_produto_fabricante, m => m.mp_nome);
            Opcoes(cboFamiliaMaquina, new classTblFamiliaMaquina().consultaPaginada("", 1000, 0).Where(f => f.fmaq_excluir == 0), f => f.id_familia_maquina, f => f.fmaq_nome);
            // Users are fetched once and shared by the three people combos.
            List<GetSetGlobal> usuarios = mclassTblAddArquivo.consultaUsuario("");
            foreach (ComboBox combo in new[] { cboAutor, cboRevisadoPor, cboAprovadoPor })
                Opcoes(combo, usuarios, u => u.id_login_password, u => (u.pessoa_nome + " " + u.pessoa_sobrenome).Trim());
            // Items are KeyValuePair<int,string>; DisplayMember "Value" shows the name, and
            // GruposMarcados and PreencherPainel use Key as the group id.
            clbGrupos.DisplayMember = "Value";
            foreach (GetSetGlobal grupo in new classTblGrupoFuncional().consultaPaginadaGrupoFuncional("", 1000, 0).Where(g => g.gf_excluir == 0))
                clbGrupos.Items.Add(new KeyValuePair<int, string>(grupo.id_grupo_funcional, grupo.gf_nome_grupo_funcional));
            // Usage is shown only when g_FTPConectaServidorApp is 1, the same flag that makes
            // CabeNoArmazenamento check the quota.
            if (gv.GlobalVariables.g_FTPConectaServidorApp == 1)
                tslArmazenamento.Text = mclassTblAddArquivo.calculaArmazenamentoFTP();
            // The grid loads after the combos are filled, so a row click can select values in
            // them.
            cargar();
        }

        private void cargar()
        {
            // Grid and _linhas are cleared together to keep their indexes aligned; when the
            // advanced panel is hidden, its filters are sent as empty strings.
            dgvDatos.Rows.Clear();
            _linhas.Clear();
            string filtro = txtBuscar.Text.Trim();
            string codProduto = pnlBuscaAvancada.Visible ? txtBuscaCodProduto.Text.Trim() : "";
            string codDesenho = pnlBuscaAvancada.Visible ? txtBuscaCodDesenho.Text.Trim() : "";
            string cliente = pnlBuscaAvancada.Visible ? txtBuscaCliente.Text.Trim() : "";
            string descricao = pnlBuscaAvancada.Visible ? txtBuscaDescricao.Text.Trim() : "";
            string revisao = pnlBuscaAvancada.Visible ? txtBuscaRevisao.Text.Trim() : "";
            int offset = 0;
            List<GetSetGlobal> pagina;
            do
            {
                // Empty strings fill the filter positions this form does not use.
                pagina = mclassTblAddArquivo.consultaAddArquivoPaginado(offset, _pageSize, filtro, codProduto, codDesenho, "", "", cliente, descricao, "", "", revisao, "", "", "");
                foreach (GetSetGlobal a in pagina)
                {
                    // The template height is set before each Add so the new row takes ROW_HEIGTH.
                    dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                    dgvDatos.Rows.Add(a.id_arquivo, a.arquivo_codigo_arquivo, a.arquivo_revisao, a.arquivo_descricao_produto, a.tide_nome, a.cli_nome,
                        a.cp_codigo_produto_1, a.arquivo_nome_arquivo, a.arquivo_data_revisao, a.arquivo_tamanho_arquivo, a.arquivo_timestamp);
                    // A deleted row (arquivo_excluir 1) gets the #FFB4B4 color even if it is also
                    // inactive; otherwise an inactive row (arquivo_ativo_bd 0) is yellow.
                    dgvDatos.Rows[dgvDatos.Rows.Count - 1].DefaultCellStyle.BackColor = a.arquivo_excluir == 1
                        ? ColorTranslator.FromHtml("#FFB4B4") : (a.arquivo_ativo_bd == 0 ? Color.Yellow : Color.Empty);
                    _linhas.Add(a);
                }
                // Offset advances by the rows received; for example, 400 rows take three queries,
                // the last returning 0.
                offset += pagina.Count;
            }
            while (pagina.Count >= _pageSize);
            // The total comes from the grid row count, which equals _linhas.Count.
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + dgvDatos.Rows.Count.ToString();
        }

        /// <summary>
        /// The selection comes from the id in txtIdArquivo, not the grid cursor; a blank,
        /// non-numeric or unlisted id yields null, which the edit buttons treat as no selection.
        /// </summary>
        private GetSetGlobal LinhaSelecionada => int.TryParse(txtIdArquivo.Text, out int id) ? _linhas.FirstOrDefault(l => l.id_arquivo == id) : null;

        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks (RowIndex -1) are ignored.
            if (e.RowIndex >= 0 && e.RowIndex < _linhas.Count) PreencherPainel(_linhas[e.RowIndex]);
        }

        private void PreencherPainel(GetSetGlobal a)
        {
            txtIdArquivo.Text = a.id_arquivo.ToString();
            txtCodigo.Text = a.arquivo_codigo_arquivo;
            txtDescricao.Text = a.arquivo_descricao_produto;
            txtRevisao.Text = a.arquivo_revisao;
            txtRevisaoProduto.Text = a.arquivo_revisao_produto;
            txtDescricaoRevisao.Text = a.arquivo_revisao_descricao;
            txtComentario.Text = a.arquivo_comentario;
            // NumericUpDown throws when given a value outside its range, so the weight is clamped
            // to 0..Maximum; -2 becomes 0 and 2,000,000 becomes 1,000,000.
            nudPeso.Value = (decimal)Math.Max(0, Math.Min((double)nudPeso.Maximum, a.arquivo_peso_produto_kg));
            // Parsed as dd/MM/yyyy; if parsing fails, the picker keeps its previous date.
            if (DateTime.TryParseExact(a.arquivo_data_revisao, "dd/MM/yyyy", null, System.Globalization.DateTimeStyles.None, out DateTime data))
                dtpDataRevisao.Value = data;
            // Combos are matched by id through SelectedValue, which depends on the value selector
            // bound in Opcoes.
            cboTipoArquivo.SelectedValue = a.arquivo_fk_id_tipo_arquivo;
            cboCliente.SelectedValue = a.arquivo_fk_id_cliente;
            cboCodigoProduto.SelectedValue = a.arquivo_fk_id_codigo_produto;
            cboTipoMaquina.SelectedValue = a.arquivo_fk_id_tipo_maquina;
            cboFamiliaProduto.SelectedValue = a.arquivo_fk_id_familia_produto;
            cboMaterial.SelectedValue = a.arquivo_fk_id_material_produto_fabricante;
            cboFamiliaMaquina.SelectedValue = a.id_familia_maquina;
            cboAutor.SelectedValue = a.arquivo_fk_id_autor;
            cboRevisadoPor.SelectedValue = a.arquivo_fk_id_revisado_por;
            cboAprovadoPor.SelectedValue = a.arquivo_fk_id_aprovado_por;
            // Checks exactly the groups linked to this file and unchecks all others, so an earlier
            // selection does not carry over.
            List<int> grupos = mclassTblAddArquivo.consultaGruposDoArquivo(a.id_arquivo).Select(g => g.id_grupo_funcional).ToList();
            for (int i = 0; i < clbGrupos.Items.Count; i++)
                clbGrupos.SetItemChecked(i, grupos.Contains(((KeyValuePair<int, string>)clbGrupos.Items[i]).Key));
            // The path is blanked, so an alter without picking a file keeps the stored file
            // (tsbAlterar then passes "").
            txtArquivo.Text = "";
            // The list id is reloaded from the database, but the chosen items are reset.
            _idListaArquivo = mclassTblAddArquivo.consultaListaDoArquivo(a.id_arquivo);
            _itensDaLista = new List<frmListaArquivoEnvio.ArquivoDeItemInfo>();
        }

        private void dgvDatos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Acts as a picker only while some handler is subscribed; otherwise a double-click
            // does nothing.
            if (e.RowIndex < 0 || e.RowIndex >= _linhas.Count || ArquivoSelecionado == null) return;
            GetSetGlobal a = _linhas[e.RowIndex];
            // Argument order follows the event's summary; numbers are converted with the current
            // culture's ToString.
            ArquivoSelecionado(a.id_arquivo.ToString(), a.arquivo_fk_id_tipo_arquivo.ToString(), a.tide_nome, a.arquivo_codigo_arquivo, a.arquivo_nome_arquivo,
                a.arquivo_revisao, a.arquivo_data_revisao, a.arquivo_revisao_descricao, a.arquivo_comentario, a.arquivo_tamanho_arquivo.ToString(),
                a.arquivo_timestamp, a.arquivo_peso_produto_kg.ToString());
            Close();
        }

        public void limparDatos()
        {
            foreach (TextBox campo in new[] { txtIdArquivo, txtCodigo, txtDescricao, txtRevisao, txtRevisaoProduto, txtDescricaoRevisao, txtComentario, txtArquivo })
                campo.Text = "";
            nudPeso.Value = 0;
            dtpDataRevisao.Value = DateTime.Today;
            foreach (ComboBox combo in new[] { cboTipoArquivo, cboCliente, cboCodigoProduto, cboTipoMaquina, cboFamiliaProduto, cboMaterial, cboFamiliaMaquina, cboAutor, cboRevisadoPor, cboAprovadoPor })
                if (combo.Items.Count > 0) combo.SelectedIndex = 0;
            for (int i = 0; i < clbGrupos.Items.Count; i++) clbGrupos.SetItemChecked(i, false);
            _idListaArquivo = 0;
            _itensDaLista = new List<frmListaArquivoEnvio.ArquivoDeItemInfo>();
        }

        // ------------------------------------------------------------------
        // Arquivo local e lista do tipo
        // ------------------------------------------------------------------

        private void btnSelecionarArquivo_Click(object sender, EventArgs e)
        {
            // Single file only; cancelling keeps the current path.
            using (OpenFileDialog dialogo = new OpenFileDialog { Multiselect = false })
            {
                if (dialogo.ShowDialog(this) == DialogResult.OK) txtArquivo.Text = dialogo.FileName;
            }
        }

        /// <summary>Arquivos de cada item da lista do tipo de arquivo (frmListaArquivoEnvio).</summary>
        private void btnListaArquivos_Click(object sender, EventArgs e)
        {
            // Looks up the one list tied to the chosen file type; if there is none, an info
            // message is shown and nothing changes.
            GetSetGlobal lista = new classTblListaArquivos().consultarListaUnicaDoTipoArquivo(Selecionado(cboTipoArquivo));
            if (lista == null)
            {
                MessageBox.Show(LanguageManager.T("frmAddArquivo_msg_tipo_sem_lista"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The dialog receives the selected file id, or 0 when no row is selected.
            using (frmListaArquivoEnvio envio = new frmListaArquivoEnvio
            {
                IdListaArquivo = lista.id_lista_arquivo,
                NomeListaArquivo = lista.la_nome_lista_arquivo,
                IdArquivoEmEdicao = LinhaSelecionada?.id_arquivo ?? 0
            })
            {
                // Only an OK result replaces the list id and the items; cancelling keeps the
                // previous choice.
                if (envio.ShowDialog(this) != DialogResult.OK) return;
                _idListaArquivo = lista.id_lista_arquivo;
                _itensDaLista = envio.ArquivosSelecionados;
            }
        }

        /// <summary>
        /// Returns the SHA-256 of the file contents as 64 lower-case hex characters; BitConverter's
        /// "AB-01-..." becomes "ab01...".
        /// </summary>
        private static string HashSha256(string caminho)
        {
            using (SHA256 sha = SHA256.Create())
            using (FileStream arquivo = File.OpenRead(caminho))
                return BitConverter.ToString(sha.ComputeHash(arquivo)).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
        /// The remote URI is g_FTPHost concatenated directly with the name, so any path separator
        /// has to be part of g_FTPHost.
        /// </summary>
        private static bool EnviarFtp(string caminhoLocal, string nomeRemoto)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(gv.GlobalVariables.g_FTPHost + nomeRemoto);
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(gv.GlobalVariables.g_FTPUsuario, gv.GlobalVariables.g_FTPSenha);
                request.UseBinary = true;
                // Passive mode unless the setting equals "Ativo" (trimmed, case-insensitive); a
                // null setting also means passive.
                request.UsePassive = !string.Equals((gv.GlobalVariables.g_FTPModoTransferencia ?? "").Trim(), "Ativo", StringComparison.OrdinalIgnoreCase);
                using (FileStream origem = File.OpenRead(caminhoLocal))
                using (Stream destino = request.GetRequestStream())
                    origem.CopyTo(destino);
                // Any 2xx status counts as success, for example 226 after a transfer; exceptions
                // are logged and become false, so callers see only a bool.
                using (FtpWebResponse resposta = (FtpWebResponse)request.GetResponse())
                    return (int)resposta.StatusCode >= 200 && (int)resposta.StatusCode < 300;
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmAddArquivo: envio FTP de " + nomeRemoto);
                return false;
            }
        }

        // ------------------------------------------------------------------
        // Gravação
        // ------------------------------------------------------------------

        private bool validaDados(bool exigeArquivo)
        {
            // Code, revision and file type are always required; the local file must exist only
            // when exigeArquivo is true, which is the add case.
            if (txtCodigo.Text.Trim() == "" || txtRevisao.Text.Trim() == "" || Selecionado(cboTipoArquivo) == 0 || (exigeArquivo && !File.Exists(txtArquivo.Text)))
            {
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Generico.InformeDadosObrigatorios), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }

        private List<int> GruposMarcados()
        {
            // Returns the Key of each checked pair, which is the group id.
            return clbGrupos.CheckedItems.Cast<KeyValuePair<int, string>>().Select(g => g.Key).ToList();
        }

        private GetSetGlobal DadosDoArquivo(string caminho)
        {
            // Loads up to 1000 product codes to copy the selected product's two codes; a product
            // not among them leaves both codes empty.
            GetSetGlobal codigo = new classTblCodProd().consultaGetSetGlobalPaginadoStr(0, 1000, "").FirstOrDefault(c => c.cp_id_codigo_produto == Selecionado(cboCodigoProduto));
            // id_arquivo is 0 when nothing is selected, which is the case for a new record after
            // limparDatos.
            var a = new GetSetGlobal
            {
                id_arquivo = LinhaSelecionada?.id_arquivo ?? 0,
                arquivo_codigo_arquivo = txtCodigo.Text.Trim(),
                arquivo_descricao_produto = txtDescricao.Text.Trim(),
                arquivo_revisao = txtRevisao.Text.Trim(),
                arquivo_revisao_produto = txtRevisaoProduto.Text.Trim(),
                arquivo_data_revisao = dtpDataRevisao.Value.ToString("yyyy-MM-dd"),
                arquivo_revisao_descricao = txtDescricaoRevisao.Text.Trim(),
                arquivo_comentario = txtComentario.Text.Trim(),
                arquivo_peso_produto_kg = (float)nudPeso.Value,
                arquivo_ativo_bd = 1,
                arquivo_fk_id_tipo_arquivo = Selecionado(cboTipoArquivo),
                arquivo_fk_id_cliente = Selecionado(cboCliente),
                arquivo_fk_id_codigo_produto = Selecionado(cboCodigoProduto),
                arquivo_fk_id_tipo_maquina = Selecionado(cboTipoMaquina),
                arquivo_fk_id_familia_produto = Selecionado(cboFamiliaProduto),
                arquivo_fk_id_material_produto_fabricante = Selecionado(cboMaterial),
                arquivo_fk_id_familia_maquina = Selecionado(cboFamiliaMaquina),
                arquivo_fk_id_autor = Selecionado(cboAutor),
                arquivo_fk_id_revisado_por = Selecionado(cboRevisadoPor),
                arquivo_fk_id_aprovado_por = Selecionado(cboAprovadoPor),
                arquivo_codigo_produto_fabricante = codigo?.cp_codigo_produto_1 ?? "",
                arquivo_codigo_produto_cliente = codigo?.cp_codigo_produto_2 ?? ""
            };
            // An empty path (alter without a new file) leaves the full path, name and size unset.
            if (caminho != "")
            {
                a.arquivo_full_path_arquivo = caminho;
                a.arquivo_nome_arquivo = Path.GetFileName(caminho);
                // Bytes divided by 1048576 and rounded to 6 decimals; 3,145,728 bytes give 3.0.
                a.arquivo_tamanho_arquivo = (float)Math.Round(new FileInfo(caminho).Length / 1048576.0, 6);
            }
            return a;
        }

        // Itens da lista escolhidos em frmListaArquivoEnvio, cada um com o seu nome no servidor.
        private List<ItemArquivoParaGravar> ItensParaGravar()
        {
            // Each item gets its own server-time code and a hash of its local file, so every item
            // file is read here, before any upload.
            return _itensDaLista.Select(i => new ItemArquivoParaGravar
            {
                IdListaArquivoItem = i.IdListaArquivoItem,
                NomeArquivo = i.NomeArquivo,
                CaminhoLocal = i.CaminhoLocal,
                TamanhoMb = i.TamanhoMb,
                UploadCrypto = getServerTime.GetCurrentServerTimeCryptography(),
                HashSha256 = HashSha256(i.CaminhoLocal)
            }).ToList();
        }

        // Nome no servidor: o código único da gravação (g_getCurrentServerTimeCryptography) + "_" + nome do arquivo.
        private static string NomeRemoto(string crypto, string nomeArquivo) => crypto + "_" + nomeArquivo;

        // O arquivo principal e os da lista vão ao FTP, cada um com o seu código único.
        private static bool EnviarArquivos(string caminho, string crypto, List<ItemArquivoParaGravar> itens)
        {
            // The main file goes first and a failure stops before the items; All stops at the
            // first item that fails.
            if (caminho != "" && !EnviarFtp(caminho, NomeRemoto(crypto, Path.GetFileName(caminho)))) return false;
            return itens.All(i => EnviarFtp(i.CaminhoLocal, NomeRemoto(i.UploadCrypto, i.NomeArquivo)));
        }

        // A cota contratada só vale para o servidor FTP do software; com o FTP próprio da empresa não há cota.
        private bool CabeNoArmazenamento(GetSetGlobal arquivo, List<ItemArquivoParaGravar> itens)
        {
            // Returns true immediately when the flag is not 1.
            if (gv.GlobalVariables.g_FTPConectaServidorApp != 1) return true;
            // The main file plus all items, for example 3 + 1.5 = 4.5, which is passed on divided
            // by 1000 as 0.0045.
            float megabytes = arquivo.arquivo_tamanho_arquivo + (float)itens.Sum(i => i.TamanhoMb);
            if (mclassTblAddArquivo.verificaArmazenamentoGravarArquivoFTP(megabytes / 1000)) return true;
            MessageBox.Show(LanguageManager.T("frmAddArquivo_msg_sem_armazenamento"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        /// <summary>
        /// Approval applies in either caller mode or when the user ticks the box; both modes also
        /// tick and lock it.
        /// </summary>
        private bool EmAprovacao => _contextoRevisao != null || _contextoProcesso != null || chkNecessitaAprovacao.Checked;

        private async void tsbAdicinar_Click(object sender, EventArgs e)
        {
            // Adding requires a local file that exists.
            if (!validaDados(true)) return;
            string caminho = txtArquivo.Text;
            GetSetGlobal arquivo = DadosDoArquivo(caminho);
            // The duplicate check runs only when a product code is chosen; it compares revision,
            // type and both product codes within the user's company.
            if (arquivo.arquivo_fk_id_codigo_produto > 0 && mclassTblAddArquivo.fa_ConsultaArquivoDuplicadoEnAdicao(gv.GlobalVariables.id_empresaUsuarioLogado,
                    arquivo.arquivo_revisao, arquivo.arquivo_fk_id_tipo_arquivo, arquivo.arquivo_codigo_produto_fabricante, arquivo.arquivo_codigo_produto_cliente))
            {
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.RegistroExistente), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Items are hashed before the quota check and the confirmation prompt.
            List<ItemArquivoParaGravar> itens = ItensParaGravar();
            if (!CabeNoArmazenamento(arquivo, itens)) return;
            // The default button is No, so pressing Enter cancels.
            if (MessageBox.Show(LanguageManager.T("mb_19dbfdaab8"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            // One code per save names the main remote file; it is also stored in
            // g_getCurrentServerTimeCryptography.
            string crypto = getServerTime.GetCurrentServerTimeCryptography();
            gv.GlobalVariables.g_getCurrentServerTimeCryptography = crypto;
            // The approval path ends here, and no release notice is sent from it.
            if (EmAprovacao)
            {
                if (GravarComAprovacao(arquivo, caminho, crypto, itens)) Concluir();
                return;
            }
            // The record is written before the upload, so a failed upload needs the compensating
            // delete below; an id of 0 or less stops here without a message.
            int idArquivo = mclassTblAddArquivo.agregarComGruposFuncionais(arquivo, GruposMarcados(), _idListaArquivo, itens);
            if (idArquivo <= 0) return;
            if (!EnviarArquivos(caminho, crypto, itens))
            {
                mclassTblAddArquivo.excluirArquivoCompensatorioPosFalhaUpload(idArquivo);
                MessageBox.Show(LanguageManager.T("frmAddArquivo_msg_falha_upload"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Reload and clear happen before the e-mail; the notice is sent only if
            // marcarNotificacaoPreparada succeeds.
            Concluir();
            if (mclassTblAddArquivo.marcarNotificacaoPreparada(idArquivo))
                await EnviarAvisoLiberacaoAsync(idArquivo, arquivo);
        }

        /// <summary>
        /// Arquivo + processo + ciclo numa transação (classTblAprovacaoArquivo); com o arquivo no FTP o serviço de
        /// aprovação confirma o armazenamento e abre o ciclo; se o envio falha a gravação é compensada.
        /// </summary>
        private bool GravarComAprovacao(GetSetGlobal arquivo, string caminho, string crypto, List<ItemArquivoParaGravar> itens)
        {
            var aprovacao = new classTblAprovacaoArquivo();
            int idUsuario = gv.GlobalVariables.idUsuarioLogado;
            int idEmpresa = gv.GlobalVariables.id_empresaUsuarioLogado;
            List<int> grupos = GruposMarcados();
            // Group checks are skipped in revision mode; otherwise the first non-null problem is
            // kept, with the invalid-group check first and the approver check second.
            string problema = _contextoRevisao != null ? null
                : aprovacao.localizarGrupoInvalidoParaAprovacao(grupos, idEmpresa) ?? aprovacao.localizarGrupoSemAprovadorValido(grupos, idEmpresa);
            // Having no groups also blocks the save; then problem may be null and only the prefix
            // text is shown.
            if (_contextoRevisao == null && (grupos.Count == 0 || !string.IsNullOrEmpty(problema)))
            {
                MessageBox.Show(LanguageManager.T("frmAddArquivo_msg_grupo_aprovacao") + " " + problema, gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // In revision mode, the new revision must not repeat one already used in the same
            // process.
            if (_contextoRevisao != null && aprovacao.revisaoJaUsadaNoProcesso(_contextoRevisao.IdProcesso, arquivo.arquivo_revisao))
            {
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.RegistroExistente), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            // The main file hash is taken before the write and is both stored and sent to
            // ConfirmarArmazenamento.
            string hash = HashSha256(caminho);
            AprovacaoGravacaoInicial gravacao = aprovacao.agregarComAprovacao(arquivo, grupos, hash, _contextoRevisao, _contextoProcesso,
                idUsuario, idEmpresa, _idListaArquivo, itens);
            // A failed write stops before any upload, so nothing reaches the server.
            if (!gravacao.Sucesso)
            {
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.ErroAplicarAlteracoes), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            string nomeRemoto = NomeRemoto(crypto, Path.GetFileName(caminho));
            // An upload failure yields null, so a failed upload and a refused confirmation both
            // lead to compensation; ProcessoCriadoAgora tells the compensation whether this save
            // created the process.
            AprovacaoPreparacaoResultado confirmacao = EnviarArquivos(caminho, crypto, itens)
                ? new AprovacaoServicoNpgsql().ConfirmarArmazenamento(gravacao.IdCiclo, idUsuario, nomeRemoto, hash) : null;
            if (confirmacao == null || !confirmacao.Sucesso)
            {
                aprovacao.compensarGravacaoComAprovacao(gravacao.IdCiclo, gravacao.IdProcesso, gravacao.IdArquivo, gravacao.ProcessoCriadoAgora);
                // The service message is shown when there is one; otherwise the generic
                // upload-failure text.
                MessageBox.Show(confirmacao?.Mensagem ?? LanguageManager.T("frmAddArquivo_msg_falha_upload"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reloads, then clears; in a caller mode it closes with OK so the caller sees success, and
        /// otherwise the form stays open for the next record.
        /// </summary>
        private void Concluir()
        {
            cargar();
            limparDatos();
            if (_contextoRevisao != null || _contextoProcesso != null)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Aviso de liberação aos membros dos grupos do arquivo: a notificação Preparada é tomada (uma estação só),
        /// o e-mail sai pela conta de envio da empresa (servidor SMTP das configurações) e o status fica registrado.
        /// </summary>
        private async Task EnviarAvisoLiberacaoAsync(int idArquivo, GetSetGlobal arquivo)
        {
            // Returns without sending unless this station takes the prepared notice, so only one
            // station sends it.
            if (!mclassTblAddArquivo.tomarNotificacaoParaProcessamento(idArquivo)) return;
            List<string> destinatarios;
            // A failed recipient lookup is recorded as "Falha" with count -1.
            try
            {
                destinatarios = mclassTblAddArquivo.consultaDestinatariosLiberacao(idArquivo);
            }
            catch (Exception)
            {
                mclassTblAddArquivo.atualizarStatusNotificacaoLiberacao(idArquivo, "Falha", -1);
                return;
            }
            // With no recipients the status is "SemDestinatarios" and count 0, and this wins over
            // a missing sender; with recipients but no sender account it is "SemRemetente".
            if (destinatarios.Count == 0 || string.IsNullOrWhiteSpace(gv.GlobalVariables.g_ScaEmailGestorAuxiliar))
            {
                mclassTblAddArquivo.atualizarStatusNotificacaoLiberacao(idArquivo, destinatarios.Count == 0 ? "SemDestinatarios" : "SemRemetente", destinatarios.Count);
                return;
            }
            string assunto = LanguageManager.T("frmAddArquivo_email_liberacao_assunto") + " " + arquivo.arquivo_codigo_arquivo + " / " + arquivo.arquivo_revisao;
            string texto = LanguageManager.T("frmAddArquivo_email_liberacao_texto") + Environment.NewLine
                + arquivo.arquivo_codigo_arquivo + " / " + arquivo.arquivo_revisao + Environment.NewLine + arquivo.arquivo_descricao_produto;
            // The port is read from the SmtpPort app setting and parsed as int; the gestor account
            // sends to every recipient in one call.
            await mclassTblAddArquivo.enviaEmailMultiploAsync(int.Parse(ConfigurationManager.AppSettings["SmtpPort"]), gv.GlobalVariables.g_ScaEmailGestorAuxiliar,
                destinatarios, assunto, texto, gv.GlobalVariables.g_ScaSenhaEmailGestorAuxiliar);
            // Status and count are written only after the send task completes.
            mclassTblAddArquivo.atualizarStatusNotificacaoLiberacao(idArquivo, "Enviada", destinatarios.Count);
        }

        private bool ArquivoEditavel(int idArquivo)
        {
            // Alter and delete go ahead only when the approval service allows it; its message
            // explains a refusal.
            AprovacaoResultado editavel = new AprovacaoServicoNpgsql().ValidarArquivoEditavel(idArquivo);
            if (editavel.Sucesso) return true;
            MessageBox.Show(editavel.Mensagem, gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            GetSetGlobal atual = LinhaSelecionada;
            // Checked in order: a selected row, the required fields with the file optional, then
            // the editable check.
            if (atual == null || !validaDados(false) || !ArquivoEditavel(atual.id_arquivo)) return;
            // A new file is used only if the path exists; otherwise "" keeps the stored file.
            string caminho = File.Exists(txtArquivo.Text) ? txtArquivo.Text : "";
            GetSetGlobal arquivo = DadosDoArquivo(caminho);
            List<ItemArquivoParaGravar> itens = ItensParaGravar();
            if (!CabeNoArmazenamento(arquivo, itens)) return;
            if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            string crypto = getServerTime.GetCurrentServerTimeCryptography();
            gv.GlobalVariables.g_getCurrentServerTimeCryptography = crypto;
            // Uploads run before the database update, so if they fail nothing is written.
            if (!EnviarArquivos(caminho, crypto, itens))
            {
                MessageBox.Show(LanguageManager.T("frmAddArquivo_msg_falha_upload"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The current change counter is read just before the update and passed with it.
            int contador = mclassTblAddArquivo.consultaContadorAlteracaoArquivo(atual.id_arquivo);
            // The second argument is 1 when a new file was sent and 0 otherwise.
            if (mclassTblAddArquivo.alterarComGruposFuncionais(arquivo, caminho == "" ? 0 : 1, contador, GruposMarcados(), _idListaArquivo, itens))
                Concluir();
            else
                MessageBox.Show(LanguageManager.T(ChaveTraducao.Comum.ErroAplicarAlteracoes), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            GetSetGlobal atual = LinhaSelecionada;
            // Needs a selected row and the approval service's permission.
            if (atual == null || !ArquivoEditavel(atual.id_arquivo)) return;
            if (MessageBox.Show(mensagens.mensagens.msg11, gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            // Deleted records still come back from cargar with the deleted color, which is what
            // the recover button relies on.
            if (mclassTblAddArquivo.excluir(atual)) Concluir();
        }

        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            // Recovery applies only to rows flagged deleted; active rows get an info message.
            GetSetGlobal atual = LinhaSelecionada;
            if (atual == null) return;
            if (atual.arquivo_excluir != 1)
            {
                MessageBox.Show(mensagens.mensagens.msgRecupExcluidoJaAtivo, gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (mclassTblAddArquivo.recuperarExcluidoArquivo(atual.id_arquivo)) Concluir();
        }

        /// <summary>Baixa o arquivo do FTP para a pasta de download da empresa, se liberado.</summary>
        private void tsbDownload_Click(object sender, EventArgs e)
        {
            GetSetGlobal atual = LinhaSelecionada;
            if (atual == null) return;
            // Blocked when the record's stop flag is 1 or when the approval check says the file is
            // not released.
            if (atual.arquivo_stop_download == 1 || !new classTblAprovacaoArquivo().arquivoLiberadoParaDownload(atual.id_arquivo))
            {
                MessageBox.Show(LanguageManager.T("frmAddArquivo_msg_download_bloqueado"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Falls back to the temp folder when the download folder setting is null; File.Create
            // overwrites an existing file of the same name.
            string destino = Path.Combine(gv.GlobalVariables.g_FTPLocalDownload ?? Path.GetTempPath(), atual.arquivo_nome_arquivo);
            try
            {
                // The remote name is rebuilt from the stored upload code and file name, the same
                // rule NomeRemoto used on upload.
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(gv.GlobalVariables.g_FTPHost + NomeRemoto(atual.arquivo_upload_crypto, atual.arquivo_nome_arquivo));
                request.Method = WebRequestMethods.Ftp.DownloadFile;
                request.Credentials = new NetworkCredential(gv.GlobalVariables.g_FTPUsuario, gv.GlobalVariables.g_FTPSenha);
                request.UseBinary = true;
                using (FtpWebResponse resposta = (FtpWebResponse)request.GetResponse())
                using (Stream origem = resposta.GetResponseStream())
                using (FileStream arquivo = File.Create(destino))
                    origem.CopyTo(arquivo);
                MessageBox.Show(LanguageManager.T("frmAddArquivo_msg_download_concluido") + " " + destino, gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                // Errors are shown to the user through ErroHelper.Mostrar, while upload errors in
                // EnviarFtp are only logged.
                ErroHelper.Mostrar(ex, "frmAddArquivo: download FTP");
            }
        }

        // ------------------------------------------------------------------
        // Layout
        // ------------------------------------------------------------------

        private Label Rotulo(Control pai, string nome, int x, int y)
        {
            // The label has no text until AplicarIdioma runs; its Name forms part of the
            // translation key.
            Label rotulo = new Label { Name = nome, Location = new Point(x, y), AutoSize = true };
            _rotulos.Add(rotulo);
            pai.Controls.Add(rotulo);
            return rotulo;
        }

        /// <summary>
        /// Adds the control and returns it, so creating and placing fit in one expression.
        /// </summary>
        private static T Em<T>(Control pai, T controle) where T : Control
        {
            pai.Controls.Add(controle);
            return controle;
        }

        /// <summary>
        /// DropDownList means only listed values can be picked.
        /// </summary>
        private static ComboBox Combo(Control pai, string nome, int x, int y) =>
            Em(pai, new ComboBox { Name = nome, Location = new Point(x, y), Width = 180, DropDownStyle = ComboBoxStyle.DropDownList });

        /// <summary>
        /// Builds the UI in code. Combos go five per row, 186 px apart and 44 px per row; index 7
        /// (cboAutor) lands at x 8+2*186=380, y 94+44=138, with its label 18 px above. Docking
        /// processes the last added control first, so top to bottom the order is toolbar, search,
        /// advanced search, edit panel, and the grid fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            pnl_toolStrip = new Panel { Dock = DockStyle.Top, Height = 32, BackColor = SystemColors.Window, Name = "pnl_toolStrip" };
            toolStrip1 = new ToolStrip { Name = "toolStrip1", GripStyle = ToolStripGripStyle.Hidden };
            tslTotalResultado = new ToolStripLabel { Name = "tslTotalResultado" };
            tslArmazenamento = new ToolStripLabel { Name = "tslArmazenamento" };
            tsbSair = Botao("tsbSair", Properties.Resources.Sair_cancelar, (s, e) => Close());
            tsbAdicinar = Botao("tsbAdicinar", Properties.Resources.agregar, tsbAdicinar_Click);
            tsbAlterar = Botao("tsbAlterar", Properties.Resources.alterar, tsbAlterar_Click);
            tsbExcluir = Botao("tsbExcluir", Properties.Resources.deletar, tsbExcluir_Click);
            tsbRecuperarExcluido = Botao("tsbRecuperarExcluido", Properties.Resources.icons8_reestablecer_las_bases_de_datos_30, tsbRecuperarExcluido_Click);
            tsbAtualizar = Botao("tsbAtualizar", Properties.Resources.atualizar, (s, e) => cargar());
            tsbClearUpload = Botao("tsbClearUpload", Properties.Resources.clear_upload, (s, e) => limparDatos());
            tsbDownload = Botao("tsbDownload", Properties.Resources.send_upload, tsbDownload_Click);
            toolStrip1.Items.AddRange(new ToolStripItem[] { tslTotalResultado, tslArmazenamento, tsbSair, tsbAdicinar, tsbAlterar, tsbExcluir, tsbRecuperarExcluido, tsbAtualizar, tsbClearUpload, tsbDownload });
            pnl_toolStrip.Controls.Add(toolStrip1);

            pnlEdicao = new Panel { Dock = DockStyle.Top, Height = 250, Name = "pnlEdicao" };
            txtIdArquivo = Em(pnlEdicao, new TextBox { Name = "txtIdArquivo", Location = new Point(8, 24), Width = 50, ReadOnly = true });
            Rotulo(pnlEdicao, "lblCodigo", 66, 6);
            txtCodigo = Em(pnlEdicao, new TextBox { Name = "txtCodigo", Location = new Point(66, 24), Width = 150 });
            Rotulo(pnlEdicao, "lblDescricao", 224, 6);
            txtDescricao = Em(pnlEdicao, new TextBox { Name = "txtDescricao", Location = new Point(224, 24), Width = 250 });
            Rotulo(pnlEdicao, "lblRevisao", 482, 6);
            txtRevisao = Em(pnlEdicao, new TextBox { Name = "txtRevisao", Location = new Point(482, 24), Width = 60 });
            Rotulo(pnlEdicao, "lblRevisaoProduto", 550, 6);
            txtRevisaoProduto = Em(pnlEdicao, new TextBox { Name = "txtRevisaoProduto", Location = new Point(550, 24), Width = 60 });
            Rotulo(pnlEdicao, "lblDataRevisao", 618, 6);
            dtpDataRevisao = Em(pnlEdicao, new DateTimePicker { Name = "dtpDataRevisao", Location = new Point(618, 24), Width = 120, Format = DateTimePickerFormat.Short });
            Rotulo(pnlEdicao, "lblPeso", 746, 6);
            nudPeso = Em(pnlEdicao, new NumericUpDown { Name = "nudPeso", Location = new Point(746, 24), Width = 90, DecimalPlaces = 3, Maximum = 1000000 });

            Rotulo(pnlEdicao, "lblDescricaoRevisao", 8, 50);
            txtDescricaoRevisao = Em(pnlEdicao, new TextBox { Name = "txtDescricaoRevisao", Location = new Point(8, 68), Width = 410 });
            Rotulo(pnlEdicao, "lblComentario", 426, 50);
            txtComentario = Em(pnlEdicao, new TextBox { Name = "txtComentario", Location = new Point(426, 68), Width = 410 });

            string[] nomesCombos = { "cboTipoArquivo", "cboCliente", "cboCodigoProduto", "cboTipoMaquina", "cboFamiliaProduto", "cboMaterial", "cboFamiliaMaquina", "cboAutor", "cboRevisadoPor", "cboAprovadoPor" };
            var combos = new ComboBox[nomesCombos.Length];
            for (int i = 0; i < nomesCombos.Length; i++)
            {
                int x = 8 + (i % 5) * 186, y = 94 + (i / 5) * 44;
                Rotulo(pnlEdicao, "lbl" + nomesCombos[i].Substring(3), x, y);
                combos[i] = Combo(pnlEdicao, nomesCombos[i], x, y + 18);
            }
            cboTipoArquivo = combos[0]; cboCliente = combos[1]; cboCodigoProduto = combos[2]; cboTipoMaquina = combos[3]; cboFamiliaProduto = combos[4];
            cboMaterial = combos[5]; cboFamiliaMaquina = combos[6]; cboAutor = combos[7]; cboRevisadoPor = combos[8]; cboAprovadoPor = combos[9];

            Rotulo(pnlEdicao, "lblArquivo", 8, 182);
            txtArquivo = Em(pnlEdicao, new TextBox { Name = "txtArquivo", Location = new Point(8, 200), Width = 330 });
            btnSelecionarArquivo = Em(pnlEdicao, new Button { Name = "btnSelecionarArquivo", Location = new Point(342, 199), Size = new Size(30, 23) });
            btnSelecionarArquivo.Click += btnSelecionarArquivo_Click;
            btnListaArquivos = Em(pnlEdicao, new Button { Name = "btnListaArquivos", Location = new Point(376, 199), Size = new Size(120, 23) });
            btnListaArquivos.Click += btnListaArquivos_Click;
            chkNecessitaAprovacao = Em(pnlEdicao, new CheckBox { Name = "chkNecessitaAprovacao", Location = new Point(8, 226), AutoSize = true });
            Rotulo(pnlEdicao, "lblGrupos", 504, 182);
            clbGrupos = Em(pnlEdicao, new CheckedListBox { Name = "clbGrupos", Location = new Point(504, 200), Size = new Size(200, 46), CheckOnClick = true });
            txtObservacaoCorrecao = Em(pnlEdicao, new TextBox { Name = "txtObservacaoCorrecao", Location = new Point(712, 182), Size = new Size(180, 64), Multiline = true, ReadOnly = true, Visible = false });

            pnlBusca = new Panel { Dock = DockStyle.Top, Height = 32, Name = "pnlBusca" };
            Rotulo(pnlBusca, "lblBuscar", 8, 9);
            txtBuscar = Em(pnlBusca, new TextBox { Name = "txtBuscar", Location = new Point(80, 5), Width = 300 });
            txtBuscar.TextChanged += (s, e) => cargar();
            btnExpandeBusca = Em(pnlBusca, new Button { Name = "btnExpandeBusca", Location = new Point(388, 4), Size = new Size(120, 23) });
            btnExpandeBusca.Click += (s, e) => TriggerExpandeBusca();

            pnlBuscaAvancada = new Panel { Dock = DockStyle.Top, Height = 48, Name = "pnlBuscaAvancada", Visible = false };
            var buscas = new TextBox[5];
            string[] nomesBuscas = { "txtBuscaCodDesenho", "txtBuscaCodProduto", "txtBuscaCliente", "txtBuscaDescricao", "txtBuscaRevisao" };
            for (int i = 0; i < buscas.Length; i++)
            {
                Rotulo(pnlBuscaAvancada, "lbl" + nomesBuscas[i].Substring(3), 8 + i * 150, 2);
                buscas[i] = Em(pnlBuscaAvancada, new TextBox { Name = nomesBuscas[i], Location = new Point(8 + i * 150, 20), Width = 142 });
            }
            txtBuscaCodDesenho = buscas[0]; txtBuscaCodProduto = buscas[1]; txtBuscaCliente = buscas[2]; txtBuscaDescricao = buscas[3]; txtBuscaRevisao = buscas[4];
            btnBuscar = Em(pnlBuscaAvancada, new Button { Name = "btnBuscar", Location = new Point(760, 19), Size = new Size(90, 23) });
            btnBuscar.Click += (s, e) => cargar();

            panel1 = new Panel { Dock = DockStyle.Fill, BackColor = SystemColors.Window, Name = "panel1" };
            dgvDatos = new DataGridView
            {
                Name = "dgvDatos", Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, ReadOnly = true, RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, BackgroundColor = SystemColors.Window
            };
            foreach (string coluna in new[] { "id_arquivo", "arquivo_codigo_arquivo", "arquivo_revisao", "arquivo_descricao_produto", "tide_nome", "cli_nome",
                "cp_codigo_produto_1", "arquivo_nome_arquivo", "arquivo_data_revisao", "arquivo_tamanho_arquivo", "arquivo_timestamp" })
                dgvDatos.Columns.Add(new DataGridViewTextBoxColumn { Name = coluna, Width = 90, ReadOnly = true });
            dgvDatos.CellClick += dgvDatos_CellClick;
            dgvDatos.CellDoubleClick += dgvDatos_CellDoubleClick;
            panel1.Controls.Add(dgvDatos);

            ClientSize = new Size(940, 620);
            Controls.Add(panel1);
            Controls.Add(pnlEdicao);
            Controls.Add(pnlBuscaAvancada);
            Controls.Add(pnlBusca);
            Controls.Add(pnl_toolStrip);
            Name = "frmAddArquivo";
            StartPosition = FormStartPosition.CenterScreen;
            Load += frmAddArquivo_Load;
        }

        private static ToolStripButton Botao(string nome, Image imagem, EventHandler clique)
        {
            // The button shows only its image; AplicarIdioma later sets the same string as text
            // and tooltip, so the tooltip carries the label.
            var botao = new ToolStripButton { Name = nome, Image = imagem, DisplayStyle = ToolStripItemDisplayStyle.Image, Alignment = ToolStripItemAlignment.Right };
            botao.Click += clique;
            return botao;
        }
    }
}
