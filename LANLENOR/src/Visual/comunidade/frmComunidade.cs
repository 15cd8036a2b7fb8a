/*
 * Drives a three-tab community window: a roadmap of publications the user can support, a form for
 * sending a problem, suggestion or question, and a list of the user's own submissions. On load it
 * captures version and machine details and the tail of the newest error log once, fills the type
 * combo and loads both grids. Every database call goes through one classTblComunidade instance,
 * and the reads pass the logged-in company and login ids from gv.GlobalVariables. Grid selection
 * changes re-query the selected record to fill the detail panels, and actions that change data
 * (support, send) reload the affected grid afterwards. Texts come from LanguageManager and are
 * reapplied, with a full reload, on every language application after the first.
 */
using LANLENOR.Class;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace LANLENOR.Visual.comunidade
{
    /// <summary>
    /// AplicarIdioma is the public entry point of IFormularioTraduzivel; the form also calls it
    /// once itself from OnLoad.
    /// </summary>
    public class frmComunidade : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Single data-access object shared by every query and action of the form, created with it
        /// and never replaced.
        /// </summary>
        private readonly classTblComunidade mclassTbl = new classTblComunidade();
        /// <summary>
        /// Stays false until the first Idioma_AtualizarTextos finishes, so that first pass skips
        /// the reload that later language changes need.
        /// </summary>
        private bool _idiomaJaAplicado = false;
        // Limite local de envios por usuário nas últimas 24 horas.
        private const int MAX_ENVIOS_24H = 10;

        // Contexto técnico capturado uma vez, ao abrir o formulário.
        private string _logCapturado = "";
        /// <summary>
        /// Five dotted version parts plus the development state in parentheses, built in
        /// CapturarContextoTecnico and sent as EnvioInfo.versaoSia.
        /// </summary>
        private string _versaoSia = "";
        private string _maquina = "";
        private string _usuarioWindows = "";
        private string _so = "";

        /// <summary>
        /// InitializeComponent must run first because it creates the grids and tab control used
        /// below; the selection and tab handlers are attached here rather than in the designer
        /// code.
        /// </summary>
        public frmComunidade()
        {
            InitializeComponent();

            LANLENOR.Class.complexClass.aplicarCorSelecaoLinhaDataGrid(dgvRoadmap);
            LANLENOR.Class.complexClass.aplicarCorSelecaoLinhaDataGrid(dgvMeusEnvios);

            dgvRoadmap.SelectionChanged += new System.EventHandler(this.dgvRoadmap_SelecaoMudou);
            dgvMeusEnvios.SelectionChanged += new System.EventHandler(this.dgvMeusEnvios_SelecaoMudou);
            tabComunidade.SelectedIndexChanged += new System.EventHandler(this.tabComunidade_SelectedIndexChanged);
        }

        /// <summary>
        /// Order matters: the context must be captured before AtualizarContextoNaTela renders it,
        /// and the roadmap grid must be loaded before the submissions grid, because
        /// MostrarDetalheMeusEnvios searches dgvRoadmap to decide whether the roadmap link is
        /// shown.
        /// </summary>
        private void frmComunidade_Load(object sender, EventArgs e)
        {
            CapturarContextoTecnico();
            CarregarComboTipo();
            AtualizarContextoNaTela();
            cargarRoadmap();
            cargarMeusEnvios();
        }

        /// <summary>
        /// Coleta o que ajuda a reproduzir o problema, SEM pedir ao cliente para localizar nada.
        /// </summary>
        private void CapturarContextoTecnico()
        {
            // If reading the version globals throws, the error is logged and the four fields keep
            // their earlier values, empty at first; the log excerpt is still read afterwards,
            // since LerTrechoLog handles its own errors.
            try
            {
                // Example: parts 2, 1, 0, 5, 3 with state beta give "2.1.0.5.3 (beta)".
                _versaoSia = gv.GlobalVariables.g_SoftwareVersaoPrincipal.ToString() + "." +
                             gv.GlobalVariables.g_SoftwareVersaoMenor.ToString() + "." +
                             gv.GlobalVariables.g_SoftwareVersaoParche.ToString() + "." +
                             gv.GlobalVariables.g_SoftwareVersaoBuild.ToString() + "." +
                             gv.GlobalVariables.g_SoftwareVersaoRevision.ToString() + " (" +
                             gv.GlobalVariables.g_SoftwareVersaoEstadoDesenvolvimento + ")";
                _maquina = Environment.MachineName;
                _usuarioWindows = Environment.UserName;
                _so = Environment.OSVersion.VersionString;
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmComunidade.CapturarContextoTecnico");
            }

            _logCapturado = LerTrechoLog();
        }

        /// <summary>
        /// Diretório onde o log é gravado.
        /// </summary>
        private static string GetLogDirectoryLocal()
        {
            // Resolves to the current Windows user's roaming application data folder plus
            // SIA\logs; LerTrechoLog reads error logs only from here.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SIA", "logs");
        }

        /// <summary>
        /// Últimos erros do log do dia.
        /// </summary>
        private static string LerTrechoLog()
        {
            // Returns an empty excerpt when the folder or any matching file is missing, and also
            // on any exception after logging it, so a log problem only empties the excerpt.
            try
            {
                string diretorio = GetLogDirectoryLocal();
                if (!Directory.Exists(diretorio))
                {
                    return "";
                }

                // Today's file name is built from the local clock in yyyyMMdd form.
                string caminho = Path.Combine(diretorio, "erros-" + DateTime.Now.ToString("yyyyMMdd") + ".log");
                if (!File.Exists(caminho))
                {
                    // Nenhum erro hoje: pega o mais recente.
                    string[] arquivos = Directory.GetFiles(diretorio, "erros-*.log");
                    if (arquivos.Length == 0)
                    {
                        return "";
                    }
                    // Matching names differ in their yyyyMMdd part, so after sorting the latest
                    // date is last.
                    Array.Sort(arquivos);
                    caminho = arquivos[arquivos.Length - 1];
                }

                // Apenas o final do arquivo: log pode ser grande e as
                // últimas entradas bastam.
                const int BYTES_MAXIMOS = 32768;
                string texto;
                bool truncado;
                // FileShare.ReadWrite | FileShare.Delete lets the file be opened even while
                // another handle has it open for writing or deletion.
                using (FileStream stream = new FileStream(caminho, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                {
                    // Example: a 50,000-byte file seeks to byte 17,232 and reads the final 32,768
                    // bytes; the seek can land mid-line or mid-character, which is why the first
                    // line is discarded later.
                    truncado = stream.Length > BYTES_MAXIMOS;
                    if (stream.Length > BYTES_MAXIMOS)
                    {
                        stream.Seek(-BYTES_MAXIMOS, SeekOrigin.End);
                    }
                    // BOM detection is on, but after a seek the read position holds no BOM, so a
                    // truncated read is decoded as UTF-8.
                    using (StreamReader leitor = new StreamReader(stream, new UTF8Encoding(false), true))
                    {
                        texto = leitor.ReadToEnd();
                    }
                }

                // Descarta a primeira linha, partida pelo corte.
                string[] linhas = texto.Replace("\r\n", "\n").Split('\n');
                int inicio = (truncado && linhas.Length > 1) ? 1 : 0;
                if (linhas.Length - inicio > 80)
                {
                    inicio = linhas.Length - 80;
                }

                StringBuilder sb = new StringBuilder();
                for (int i = inicio; i < linhas.Length; i++)
                {
                    sb.AppendLine(linhas[i]);
                }

                // No máximo 8000 caracteres.
                string resultado = sb.ToString();
                // Keeps the last 8000 characters, so this cut may again begin mid-line.
                if (resultado.Length > 8000)
                {
                    resultado = resultado.Substring(resultado.Length - 8000);
                }
                return resultado;
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmComunidade.LerTrechoLog");
                return "";
            }
        }

        /// <summary>
        /// Builds the preview shown in the read-only box before sending: version, OS, machine,
        /// Windows user, current language, login and e-mail. These are followed either by the log
        /// excerpt, or a "no log" text when it is empty, or by a note that the log is excluded. It
        /// runs at load, when the checkbox toggles and after later language changes.
        /// </summary>
        private void AtualizarContextoNaTela()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(LANLENOR.Class.LanguageManager.T("frmComunidade_ctx_version") + ": " + _versaoSia);
            sb.AppendLine(LANLENOR.Class.LanguageManager.T("frmComunidade_ctx_sistema") + ": " + _so);
            sb.AppendLine(LANLENOR.Class.LanguageManager.T("frmComunidade_ctx_maquina") + ": " + _maquina);
            sb.AppendLine(LANLENOR.Class.LanguageManager.T("frmComunidade_ctx_usuario_windows") + ": " + _usuarioWindows);
            sb.AppendLine(LANLENOR.Class.LanguageManager.T("frmComunidade_ctx_idioma") + ": " + LANLENOR.Class.LanguageManager.IdiomaAtual);
            sb.AppendLine(LANLENOR.Class.LanguageManager.T("frmComunidade_ctx_usuario") + ": " + gv.GlobalVariables.g_LoginPasswordLogin + " / " + gv.GlobalVariables.g_PessoaEmail);
            sb.AppendLine();
            if (chkIncluirLog.Checked)
            {
                sb.AppendLine(LANLENOR.Class.LanguageManager.T("") + ":");
                sb.AppendLine(_logCapturado.Length == 0 ? LANLENOR.Class.LanguageManager.T("frmComunidade_ctx_log_vazio") : _logCapturado);
            }
            else
            {
                sb.AppendLine(LANLENOR.Class.LanguageManager.T("frmComunidade_ctx_log_desmarcado"));
            }
            txtContextoTecnico.Text = sb.ToString();
        }

        /// <summary>
        /// Keeps the preview in step with what will be sent; tsbAdicinar_Click reads the same
        /// checkbox to decide whether logTrecho is filled.
        /// </summary>
        private void chkIncluirLog_CheckedChanged(object sender, EventArgs e)
        {
            AtualizarContextoNaTela();
        }

        /// <summary>
        /// Combo de tipo. O slug é o que vai para o banco (traduzido só na exibição).
        /// </summary>
        private class ItemTipo
        {
            /// <summary>
            /// Slug is the fixed value stored in EnvioInfo.tipo; Chave is the translation key, and
            /// ToString turns it into the label the ComboBox displays.
            /// </summary>
            public string Slug;
            public string Chave;
            public override string ToString()
            {
                return LANLENOR.Class.LanguageManager.T(Chave);
            }
        }

        /// <summary>
        /// Items are always the same four in the same order, and
        /// RecarregarComboTipoPreservandoSelecao restores the selection by index, so reordering
        /// them changes which type stays selected after a language switch; the default is the first
        /// item.
        /// </summary>
        private void CarregarComboTipo()
        {
            cmbTipo.Items.Clear();
            cmbTipo.Items.Add(new ItemTipo { Slug = "problema", Chave = "frmComunidade_tipo_problema" });
            cmbTipo.Items.Add(new ItemTipo { Slug = "sugestao", Chave = "frmComunidade_tipo_sugestao" });
            cmbTipo.Items.Add(new ItemTipo { Slug = "duvida", Chave = "frmComunidade_tipo_duvida" });
            cmbTipo.Items.Add(new ItemTipo { Slug = "outro", Chave = "frmComunidade_tipo_outro" });
            cmbTipo.SelectedIndex = 0;
        }

        // ------------------------------------------------------------------
        // Roadmap
        // ------------------------------------------------------------------

        internal void cargarRoadmap()
        {
            // Rebuilds the grid from scratch on each call. Values are passed by position and must
            // follow the column order set in InitializeComponent, with id_scp last in the hidden
            // colIdScp column that the detail, support and lookup code read back.
            dgvRoadmap.Rows.Clear();
            foreach (classTblComunidade.PublicacaoInfo info in mclassTbl.consultaRoadmap(gv.GlobalVariables.id_empresaUsuarioLogado, gv.GlobalVariables.g_IdLoginPassword))
            {
                int idx = dgvRoadmap.Rows.Add(
                    RotuloStatus(info.scp_status),
                    RotuloTipo(info.scp_tipo),
                    info.scp_titulo,
                    info.scp_versao_alvo,
                    FormatarData(info.data_exibida),
                    info.apoios,
                    info.solicitacoes,
                    info.id_scp);
                // Each row's background comes from its status slug.
                dgvRoadmap.Rows[idx].DefaultCellStyle.BackColor = CorDoStatus(info.scp_status);
            }

            // With no rows the grid and the detail panel are hidden and the empty-state label is
            // shown; the total and the detail panel are then refreshed for the new contents.
            bool vazio = dgvRoadmap.Rows.Count == 0;
            dgvRoadmap.Visible = !vazio;
            lblRoadmapVazio.Visible = vazio;
            pnl_detalleRoadmap.Visible = !vazio;
            AtualizarTotal();
            MostrarDetalheRoadmap();
        }

        /// <summary>Cor de fundo da linha por estado.</summary>
        private Color CorDoStatus(string status)
        {
            // Slugs are matched exactly and case-sensitively; any other status falls through to
            // the grid's default cell color.
            if (status == "cancelado")
            {
                return ColorTranslator.FromHtml("#FFB4B4");
            }
            if (status == "entregue")
            {
                return Color.Honeydew;
            }
            if (status == "em_implementacao")
            {
                return Color.LightYellow;
            }
            if (status == "planejado")
            {
                return Color.AliceBlue;
            }
            if (status == "pausado")
            {
                return Color.WhiteSmoke;
            }
            // Demais estados: cor padrão da grade.
            return dgvRoadmap.DefaultCellStyle.BackColor;
        }

        private static string RotuloStatus(string slug)
        {
            // The label key is "frmComunidade_status_" plus the slug, so each status value in the
            // data needs a matching translation key; RotuloTipo follows the same rule with the
            // type prefix, which the combo keys also use.
            return LANLENOR.Class.LanguageManager.T("frmComunidade_status_" + slug);
        }

        private static string RotuloTipo(string slug)
        {
            return LANLENOR.Class.LanguageManager.T("frmComunidade_tipo_" + slug);
        }

        /// <summary>
        /// Exibe a data curta da cultura atual; o banco guarda yyyy-MM-dd.
        /// </summary>
        private static string FormatarData(string dataIso)
        {
            // Null or empty gives an empty cell; only the exact yyyy-MM-dd form is parsed, with
            // invariant culture, and shown as the current culture's short date, while any other
            // text is shown unchanged.
            if (string.IsNullOrEmpty(dataIso))
            {
                return "";
            }
            DateTime data;
            if (DateTime.TryParseExact(dataIso, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out data))
            {
                return data.ToShortDateString();
            }
            return dataIso;
        }

        private void dgvRoadmap_SelecaoMudou(object sender, EventArgs e)
        {
            MostrarDetalheRoadmap();
        }

        /// <summary>
        /// Re-queries the selected publication instead of reading grid cells, to get its
        /// description, support count and whether this user already supports it. With no current
        /// row the panel is reset and the button disabled; a null result clears the description and
        /// disables the button but leaves the count label as it was.
        /// </summary>
        private void MostrarDetalheRoadmap()
        {
            if (dgvRoadmap.CurrentRow == null || dgvRoadmap.Rows.Count == 0)
            {
                txtDescricaoPublicacao.Text = "";
                lblApoios.Text = LANLENOR.Class.LanguageManager.T("frmComunidade_lblApoios_Text") + ": 0";
                btnApoiar.Enabled = false;
                return;
            }

            int idScp = Convert.ToInt32(dgvRoadmap.CurrentRow.Cells[colIdScp.Index].Value);
            classTblComunidade.PublicacaoInfo info = mclassTbl.consultaPublicacao(idScp, gv.GlobalVariables.id_empresaUsuarioLogado, gv.GlobalVariables.g_IdLoginPassword);
            if (info == null)
            {
                txtDescricaoPublicacao.Text = "";
                btnApoiar.Enabled = false;
                return;
            }

            // Falls back to the summary when the description is empty.
            txtDescricaoPublicacao.Text = info.scp_descricao.Length > 0 ? info.scp_descricao : info.scp_resumo;
            lblApoios.Text = LANLENOR.Class.LanguageManager.T("frmComunidade_lblApoios_Text") + ": " + info.apoios.ToString();
            // Supporting requires a publication that allows votes and a login id above zero; the
            // caption switches to the withdraw text when meu_voto is set.
            btnApoiar.Enabled = info.scp_permite_voto && gv.GlobalVariables.g_IdLoginPassword > 0;
            btnApoiar.Text = info.meu_voto ? LANLENOR.Class.LanguageManager.T("frmComunidade_btnApoiar_Retirar") : LANLENOR.Class.LanguageManager.T("frmComunidade_btnApoiar_Text");
        }

        /// <summary>
        /// Toggles support: the publication is read again so the choice between apoiar and
        /// retirarApoio follows the stored vote state, not the button caption. Only on success is
        /// the grid reloaded to show the new counts, after which the row at the same position is
        /// selected again.
        /// </summary>
        private void btnApoiar_Click(object sender, EventArgs e)
        {
            if (dgvRoadmap.CurrentRow == null)
            {
                return;
            }
            if (gv.GlobalVariables.g_IdLoginPassword <= 0)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("frmComunidade_mb_sem_usuario"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            int idScp = Convert.ToInt32(dgvRoadmap.CurrentRow.Cells[colIdScp.Index].Value);
            // The position is taken before the reload because cargarRoadmap clears every row.
            int linha = dgvRoadmap.CurrentRow.Index;
            classTblComunidade.PublicacaoInfo info = mclassTbl.consultaPublicacao(idScp, gv.GlobalVariables.id_empresaUsuarioLogado, gv.GlobalVariables.g_IdLoginPassword);
            if (info == null)
            {
                return;
            }

            bool ok = info.meu_voto ? mclassTbl.retirarApoio(idScp) : mclassTbl.apoiar(idScp);
            if (ok)
            {
                cargarRoadmap();
                // The bounds check covers a row count that shrank in the reload.
                if (linha >= 0 && linha < dgvRoadmap.Rows.Count)
                {
                    dgvRoadmap.Rows[linha].Selected = true;
                    dgvRoadmap.CurrentCell = dgvRoadmap.Rows[linha].Cells[0];
                }
            }
        }

        // ------------------------------------------------------------------
        // Envío
        // ------------------------------------------------------------------

        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            // Fora da aba Enviar, apenas a seleciona.
            if (tabComunidade.SelectedTab != tabEnviar)
            {
                tabComunidade.SelectedTab = tabEnviar;
                return;
            }

            // Both the toolbar button and btnEnviar, which InitializeComponent wires to this
            // handler, reach here; btnEnviar sits on tabEnviar, so it always passes the tab check.
            // Subject and description are checked after trimming, so whitespace-only text is
            // rejected.
            ItemTipo itemTipo = cmbTipo.SelectedItem as ItemTipo;
            if (itemTipo == null || txtAssunto.Text.Trim().Length == 0 || txtDescricao.Text.Trim().Length == 0)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("frmComunidade_mb_campos_obrigatorios"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The count comes from classTblComunidade for this company and login; with the limit
            // at 10, a user with 10 counted submissions is refused.
            if (mclassTbl.contarEnvios24h(gv.GlobalVariables.id_empresaUsuarioLogado, gv.GlobalVariables.g_IdLoginPassword) >= MAX_ENVIOS_24H)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("frmComunidade_mb_limite_envios"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // O cliente vê e confirma o que será enviado — inclusive o log — antes de sair do computador.
            DialogResult confirmar = MessageBox.Show(LANLENOR.Class.LanguageManager.T("frmComunidade_mb_confirmar_envio"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            // The dialog's default button is the second one, No, so pressing Enter alone does not
            // send; any answer other than Yes aborts.
            if (confirmar != DialogResult.Yes)
            {
                return;
            }

            // Technical fields use the values captured at load, not values read now; the log
            // travels only while the checkbox is ticked, otherwise an empty excerpt is sent.
            classTblComunidade.EnvioInfo info = new classTblComunidade.EnvioInfo();
            info.tipo = itemTipo.Slug;
            info.assunto = txtAssunto.Text.Trim();
            info.descricao = txtDescricao.Text.Trim();
            info.permitePublicar = chkPermitePublicar.Checked;
            info.versaoSia = _versaoSia;
            info.maquina = _maquina;
            info.usuarioWindows = _usuarioWindows;
            info.so = _so;
            info.idioma = LANLENOR.Class.LanguageManager.IdiomaAtual;
            info.logTrecho = chkIncluirLog.Checked ? _logCapturado : "";

            // Only a successful send clears the form, reloads the submissions grid and switches to
            // it; otherwise the typed text stays in place.
            if (mclassTbl.enviar(info))
            {
                LimpiarDatosEnvio();
                cargarMeusEnvios();
                tabComunidade.SelectedTab = tabMeusEnvios;
            }
        }

        private void tsbClear_Click(object sender, EventArgs e)
        {
            LimpiarDatosEnvio();
        }

        /// <summary>
        /// Resets subject, description, the publish permission and the type; the include-log
        /// checkbox keeps its state.
        /// </summary>
        private void LimpiarDatosEnvio()
        {
            txtAssunto.Text = "";
            txtDescricao.Text = "";
            chkPermitePublicar.Checked = false;
            if (cmbTipo.Items.Count > 0)
            {
                cmbTipo.SelectedIndex = 0;
            }
        }

        // ------------------------------------------------------------------
        // Meus envíos
        // ------------------------------------------------------------------

        internal void cargarMeusEnvios()
        {
            // Same rebuild pattern as cargarRoadmap. Values follow the submissions columns, with
            // the submission id in hidden colIdScf and the linked publication id, or an empty
            // string when there is none, in hidden colIdScpEnvio.
            dgvMeusEnvios.Rows.Clear();
            foreach (classTblComunidade.EnvioLido info in mclassTbl.consultaMeusEnvios(gv.GlobalVariables.id_empresaUsuarioLogado, gv.GlobalVariables.g_IdLoginPassword))
            {
                dgvMeusEnvios.Rows.Add(
                    info.criado_em,
                    RotuloTipo(info.tipo),
                    info.assunto,
                    LANLENOR.Class.LanguageManager.T("frmComunidade_estado_" + info.status),
                    info.titulo_publicacao,
                    info.id_scf,
                    info.id_scp.HasValue ? info.id_scp.ToString() : "");
            }

            // Empty-state handling mirrors the roadmap tab.
            bool vazio = dgvMeusEnvios.Rows.Count == 0;
            dgvMeusEnvios.Visible = !vazio;
            lblMeusEnviosVazio.Visible = vazio;
            pnl_detalleMeusEnvios.Visible = !vazio;
            AtualizarTotal();
            MostrarDetalheMeusEnvios();
        }

        private void dgvMeusEnvios_SelecaoMudou(object sender, EventArgs e)
        {
            MostrarDetalheMeusEnvios();
        }

        /// <summary>
        /// Reads the selected submission by its id to fill its description and the status
        /// explanation, whose key is "frmComunidade_ajuda_estado_" plus the status.
        /// </summary>
        private void MostrarDetalheMeusEnvios()
        {
            if (dgvMeusEnvios.CurrentRow == null || dgvMeusEnvios.Rows.Count == 0)
            {
                txtMinhaDescricao.Text = "";
                lblEstadoExplicacao.Text = "";
                lnkVerNoRoadmap.Visible = false;
                return;
            }

            int idScf = Convert.ToInt32(dgvMeusEnvios.CurrentRow.Cells[colIdScf.Index].Value);
            classTblComunidade.EnvioLido info = mclassTbl.consultaMeuEnvio(idScf, gv.GlobalVariables.id_empresaUsuarioLogado, gv.GlobalVariables.g_IdLoginPassword);
            txtMinhaDescricao.Text = info == null ? "" : info.descricao;
            lblEstadoExplicacao.Text = info == null ? "" : LANLENOR.Class.LanguageManager.T("frmComunidade_ajuda_estado_" + info.status);

            // "Ver en el roadmap": só quando resultou em publicação.
            string idScpTexto = Convert.ToString(dgvMeusEnvios.CurrentRow.Cells[colIdScpEnvio.Index].Value);
            // The link appears only when a publication id is present and that publication is
            // currently a row in dgvRoadmap, so it depends on the roadmap grid being loaded first.
            lnkVerNoRoadmap.Visible = idScpTexto.Length > 0 && LocalizarLinhaRoadmap(idScpTexto) >= 0;
        }

        /// <summary>Localiza a linha da grade Roadmap pelo IdScp; -1 se não está lá.</summary>
        private int LocalizarLinhaRoadmap(string idScpTexto)
        {
            // Linear scan that compares text, so both grids must hold the id in the same textual
            // form; the first match wins.
            for (int i = 0; i < dgvRoadmap.Rows.Count; i++)
            {
                if (Convert.ToString(dgvRoadmap.Rows[i].Cells[colIdScp.Index].Value) == idScpTexto)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The row is looked up again at click time because the roadmap grid may have been reloaded
        /// since the link was shown; the tab is switched before the row is selected.
        /// </summary>
        private void lnkVerNoRoadmap_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (dgvMeusEnvios.CurrentRow == null)
            {
                return;
            }
            string idScpTexto = Convert.ToString(dgvMeusEnvios.CurrentRow.Cells[colIdScpEnvio.Index].Value);
            int linha = LocalizarLinhaRoadmap(idScpTexto);
            if (linha < 0)
            {
                return;
            }
            tabComunidade.SelectedTab = tabRoadmap;
            dgvRoadmap.Rows[linha].Selected = true;
            dgvRoadmap.CurrentCell = dgvRoadmap.Rows[linha].Cells[0];
        }

        /// <summary>
        /// Roadmap first, for the same link lookup reason as at load.
        /// </summary>
        private void tsbAtualizar_Click(object sender, EventArgs e)
        {
            cargarRoadmap();
            cargarMeusEnvios();
        }

        private void tsbSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void tabComunidade_SelectedIndexChanged(object sender, EventArgs e)
        {
            AtualizarTotal();
        }

        /// <summary>
        /// Any tab other than Roadmap, including Enviar, shows the submissions count.
        /// </summary>
        private void AtualizarTotal()
        {
            int total = tabComunidade.SelectedTab == tabRoadmap ? dgvRoadmap.Rows.Count : dgvMeusEnvios.Rows.Count;
            tslTotalResultado.Text = LANLENOR.Class.LanguageManager.T("comum_total_prefijo") + total.ToString();
        }

        /// <summary>
        /// A failure while translating is logged, not thrown to the caller.
        /// </summary>
        public void AplicarIdioma()
        {
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmComunidade.AplicarIdioma");
            }
        }

        /// <summary>
        /// Grid cells, combo labels and the context preview are built from translated strings when
        /// loaded, so calls after the first rebuild them in the new language; the first call, made
        /// right after Load filled them, only sets captions and the flag.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            this.Text = LANLENOR.Class.LanguageManager.T("frmComunidade_Form_Text");
            tabRoadmap.Text = LANLENOR.Class.LanguageManager.T("frmComunidade_tabRoadmap_Text");
            tabEnviar.Text = LANLENOR.Class.LanguageManager.T("frmComunidade_tabEnviar_Text");
            tabMeusEnvios.Text = LANLENOR.Class.LanguageManager.T("frmComunidade_tabMeusEnvios_Text");

            tsbSair.ToolTipText = LANLENOR.Class.LanguageManager.T("frmComunidade_tsbSair_ToolTipText");
            tsbAdicinar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmComunidade_tsbAdicinar_ToolTipText");
            tsbAtualizar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmComunidade_tsbAtualizar_ToolTipText");
            tsbClear.ToolTipText = LANLENOR.Class.LanguageManager.T("frmComunidade_tsbClear_ToolTipText");

            colEstado.HeaderText = LANLENOR.Class.LanguageManager.T("frmComunidade_colEstado_HeaderText");
            colTipo.HeaderText = LANLENOR.Class.LanguageManager.T("frmComunidade_colTipo_HeaderText");
            colTitulo.HeaderText = LANLENOR.Class.LanguageManager.T("frmComunidade_colTitulo_HeaderText");
            colVersao.HeaderText = LANLENOR.Class.LanguageManager.T("frmComunidade_colVersao_HeaderText");
            colFecha.HeaderText = LANLENOR.Class.LanguageManager.T("frmComunidade_colFecha_HeaderText");
            colApoios.HeaderText = LANLENOR.Class.LanguageManager.T("frmComunidade_colApoios_HeaderText");
            colSolicitudes.HeaderText = LANLENOR.Class.LanguageManager.T("frmComunidade_colSolicitudes_HeaderText");
            lblRoadmapVazio.Text = LANLENOR.Class.LanguageManager.T("frmComunidade_lblRoadmapVazio_Text");
            btnApoiar.Text = LANLENOR.Class.LanguageManager.T("frmComunidade_btnApoiar_Text");
            // Retirar em vez de apoiar quando o usuario ja apoia a publicacao selecionada.
            MostrarDetalheRoadmap();

            lblTipo.Text = LANLENOR.Class.LanguageManager.T("frmComunidade_lblTipo_Text");
            lblAssunto.Text = LANLENOR.Class.LanguageManager.T("frmComunidade_lblAssunto_Text");
            lblDescricao.Text = LANLENOR.Class.LanguageManager.T("frmComunidade_lblDescricao_Text");
            chkIncluirLog.Text = LANLENOR.Class.LanguageManager.T("frmComunidade_chkIncluirLog_Text");
            chkPermitePublicar.Text = LANLENOR.Class.LanguageManager.T("frmComunidade_chkPermitePublicar_Text");
            lblContextoTecnico.Text = LANLENOR.Class.LanguageManager.T("frmComunidade_lblContextoTecnico_Text");
            btnEnviar.Text = LANLENOR.Class.LanguageManager.T("frmComunidade_btnEnviar_Text");
            btnLimpar.Text = LANLENOR.Class.LanguageManager.T("frmComunidade_btnLimpar_Text");

            colFechaEnvio.HeaderText = LANLENOR.Class.LanguageManager.T("frmComunidade_colFechaEnvio_HeaderText");
            colTipoEnvio.HeaderText = LANLENOR.Class.LanguageManager.T("frmComunidade_colTipoEnvio_HeaderText");
            colAsuntoEnvio.HeaderText = LANLENOR.Class.LanguageManager.T("frmComunidade_colAsuntoEnvio_HeaderText");
            colEstadoEnvio.HeaderText = LANLENOR.Class.LanguageManager.T("frmComunidade_colEstadoEnvio_HeaderText");
            colPublicacionEnvio.HeaderText = LANLENOR.Class.LanguageManager.T("frmComunidade_colPublicacionEnvio_HeaderText");
            lblMeusEnviosVazio.Text = LANLENOR.Class.LanguageManager.T("frmComunidade_lblMeusEnviosVazio_Text");
            lnkVerNoRoadmap.Text = LANLENOR.Class.LanguageManager.T("frmComunidade_lnkVerNoRoadmap_Text");

            // O idioma do contexto técnico muda: refaz.
            if (_idiomaJaAplicado)
            {
                RecarregarComboTipoPreservandoSelecao();
                cargarRoadmap();
                cargarMeusEnvios();
                AtualizarContextoNaTela();
            }
            _idiomaJaAplicado = true;
        }

        /// <summary>
        /// Restores the previous selection by position, which holds because CarregarComboTipo
        /// always adds the same items in the same order.
        /// </summary>
        private void RecarregarComboTipoPreservandoSelecao()
        {
            int indice = cmbTipo.SelectedIndex;
            CarregarComboTipo();
            if (indice >= 0 && indice < cmbTipo.Items.Count)
            {
                cmbTipo.SelectedIndex = indice;
            }
        }

        /// <summary>
        /// base.OnLoad raises Load, so frmComunidade_Load has filled the grids and the preview
        /// before the first AplicarIdioma sets the fixed captions.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }

        // ------------------------------------------------------------------
        // Designer
        // ------------------------------------------------------------------

        private IContainer components = null;
        private Panel pnl_toolStrip;
        private ToolStrip toolStrip1;
        private ToolStripLabel tslTotalResultado;
        private ToolStripSeparator tssTotalResultado;
        private ToolStripButton tsbSair;
        private ToolStripButton tsbAdicinar;
        private ToolStripButton tsbAtualizar;
        private ToolStripButton tsbClear;
        private TabControl tabComunidade;
        private TabPage tabRoadmap;
        private Panel panel1;
        private DataGridView dgvRoadmap;
        private DataGridViewTextBoxColumn colEstado;
        private DataGridViewTextBoxColumn colTipo;
        private DataGridViewTextBoxColumn colTitulo;
        private DataGridViewTextBoxColumn colVersao;
        private DataGridViewTextBoxColumn colFecha;
        private DataGridViewTextBoxColumn colApoios;
        private DataGridViewTextBoxColumn colSolicitudes;
        /// <summary>
        /// Hidden column holding the publication id; MostrarDetalheRoadmap, btnApoiar_Click and
        /// LocalizarLinhaRoadmap read it through its Index.
        /// </summary>
        private DataGridViewTextBoxColumn colIdScp;
        private Label lblRoadmapVazio;
        private Panel pnl_detalleRoadmap;
        private TextBox txtDescricaoPublicacao;
        private Label lblApoios;
        private Button btnApoiar;
        private TabPage tabEnviar;
        private Panel pnl_frmComunidade_edt;
        private Label lblTipo;
        private ComboBox cmbTipo;
        private Label lblAssunto;
        private TextBox txtAssunto;
        private Label lblDescricao;
        private TextBox txtDescricao;
        private CheckBox chkIncluirLog;
        private CheckBox chkPermitePublicar;
        private Label lblContextoTecnico;
        private TextBox txtContextoTecnico;
        private Button btnLimpar;
        private Button btnEnviar;
        private TabPage tabMeusEnvios;
        private Panel panel2;
        private DataGridView dgvMeusEnvios;
        private DataGridViewTextBoxColumn colFechaEnvio;
        private DataGridViewTextBoxColumn colTipoEnvio;
        private DataGridViewTextBoxColumn colAsuntoEnvio;
        private DataGridViewTextBoxColumn colEstadoEnvio;
        private DataGridViewTextBoxColumn colPublicacionEnvio;
        /// <summary>
        /// Hidden submission id, passed to consultaMeuEnvio; the next column holds the linked
        /// publication id used by the roadmap link.
        /// </summary>
        private DataGridViewTextBoxColumn colIdScf;
        private DataGridViewTextBoxColumn colIdScpEnvio;
        private Label lblMeusEnviosVazio;
        private Panel pnl_detalleMeusEnvios;
        private TextBox txtMinhaDescricao;
        private Label lblEstadoExplicacao;
        private LinkLabel lnkVerNoRoadmap;

        /// <summary>
        /// Disposes the components container only when disposing and when it exists; child controls
        /// are released through base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control, docks the toolbar panel at the bottom and the tab control to fill
        /// the rest, and sets both grids to read-only, single full-row selection without user-added
        /// rows. It wires the handlers, with btnEnviar and btnLimpar reusing the toolbar handlers
        /// and Load going to frmComunidade_Load; layout is suspended while the tree is built and
        /// resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnl_toolStrip = new Panel();
            this.toolStrip1 = new ToolStrip();
            this.tslTotalResultado = new ToolStripLabel();
            this.tssTotalResultado = new ToolStripSeparator();
            this.tsbSair = new ToolStripButton();
            this.tsbAdicinar = new ToolStripButton();
            this.tsbAtualizar = new ToolStripButton();
            this.tsbClear = new ToolStripButton();
            this.tabComunidade = new TabControl();
            this.tabRoadmap = new TabPage();
            this.panel1 = new Panel();
            this.dgvRoadmap = new DataGridView();
            this.colEstado = new DataGridViewTextBoxColumn();
            this.colTipo = new DataGridViewTextBoxColumn();
            this.colTitulo = new DataGridViewTextBoxColumn();
            this.colVersao = new DataGridViewTextBoxColumn();
            this.colFecha = new DataGridViewTextBoxColumn();
            this.colApoios = new DataGridViewTextBoxColumn();
            this.colSolicitudes = new DataGridViewTextBoxColumn();
            this.colIdScp = new DataGridViewTextBoxColumn();
            this.lblRoadmapVazio = new Label();
            this.pnl_detalleRoadmap = new Panel();
            this.txtDescricaoPublicacao = new TextBox();
            this.lblApoios = new Label();
            this.btnApoiar = new Button();
            this.tabEnviar = new TabPage();
            this.pnl_frmComunidade_edt = new Panel();
            this.lblTipo = new Label();
            this.cmbTipo = new ComboBox();
            this.lblAssunto = new Label();
            this.txtAssunto = new TextBox();
            this.lblDescricao = new Label();
            this.txtDescricao = new TextBox();
            this.chkIncluirLog = new CheckBox();
            this.chkPermitePublicar = new CheckBox();
            this.lblContextoTecnico = new Label();
            this.txtContextoTecnico = new TextBox();
            this.btnLimpar = new Button();
            this.btnEnviar = new Button();
            this.tabMeusEnvios = new TabPage();
            this.panel2 = new Panel();
            this.dgvMeusEnvios = new DataGridView();
            this.colFechaEnvio = new DataGridViewTextBoxColumn();
            this.colTipoEnvio = new DataGridViewTextBoxColumn();
            this.colAsuntoEnvio = new DataGridViewTextBoxColumn();
            this.colEstadoEnvio = new DataGridViewTextBoxColumn();
            this.colPublicacionEnvio = new DataGridViewTextBoxColumn();
            this.colIdScf = new DataGridViewTextBoxColumn();
            this.colIdScpEnvio = new DataGridViewTextBoxColumn();
            this.lblMeusEnviosVazio = new Label();
            this.pnl_detalleMeusEnvios = new Panel();
            this.txtMinhaDescricao = new TextBox();
            this.lblEstadoExplicacao = new Label();
            this.lnkVerNoRoadmap = new LinkLabel();
            this.pnl_toolStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.tabComunidade.SuspendLayout();
            this.tabRoadmap.SuspendLayout();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)(this.dgvRoadmap)).BeginInit();
            this.pnl_detalleRoadmap.SuspendLayout();
            this.tabEnviar.SuspendLayout();
            this.pnl_frmComunidade_edt.SuspendLayout();
            this.tabMeusEnvios.SuspendLayout();
            this.panel2.SuspendLayout();
            ((ISupportInitialize)(this.dgvMeusEnvios)).BeginInit();
            this.pnl_detalleMeusEnvios.SuspendLayout();
            this.SuspendLayout();
            //
            // pnl_toolStrip
            //
            this.pnl_toolStrip.BackColor = SystemColors.Window;
            this.pnl_toolStrip.Controls.Add(this.toolStrip1);
            this.pnl_toolStrip.Dock = DockStyle.Bottom;
            this.pnl_toolStrip.Location = new Point(0, 589);
            this.pnl_toolStrip.Name = "pnl_toolStrip";
            this.pnl_toolStrip.Size = new Size(1000, 31);
            //
            // toolStrip1
            //
            this.toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
                this.tslTotalResultado,
                this.tssTotalResultado,
                this.tsbSair,
                this.tsbAdicinar,
                this.tsbAtualizar,
                this.tsbClear});
            this.toolStrip1.Dock = DockStyle.Bottom;
            this.toolStrip1.Location = new Point(0, 6);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new Size(1000, 25);
            //
            // tslTotalResultado
            //
            this.tslTotalResultado.Name = "tslTotalResultado";
            this.tslTotalResultado.Text = "Total: 0";
            //
            // tssTotalResultado
            //
            this.tssTotalResultado.Name = "tssTotalResultado";
            //
            // tsbSair
            //
            this.tsbSair.Alignment = ToolStripItemAlignment.Right;
            this.tsbSair.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbSair.Image = LANLENOR.Properties.Resources.Sair_cancelar;
            this.tsbSair.Name = "tsbSair";
            this.tsbSair.Size = new Size(24, 24);
            this.tsbSair.ToolTipText = "Salir";
            this.tsbSair.Click += new System.EventHandler(this.tsbSair_Click);
            //
            // tsbAdicinar
            //
            this.tsbAdicinar.Alignment = ToolStripItemAlignment.Right;
            this.tsbAdicinar.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbAdicinar.Image = LANLENOR.Properties.Resources.agregar;
            this.tsbAdicinar.Name = "tsbAdicinar";
            this.tsbAdicinar.Size = new Size(24, 24);
            this.tsbAdicinar.ToolTipText = "Enviar";
            this.tsbAdicinar.Click += new System.EventHandler(this.tsbAdicinar_Click);
            //
            // tsbAtualizar
            //
            this.tsbAtualizar.Alignment = ToolStripItemAlignment.Right;
            this.tsbAtualizar.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbAtualizar.Image = LANLENOR.Properties.Resources.atualizar;
            this.tsbAtualizar.Name = "tsbAtualizar";
            this.tsbAtualizar.Size = new Size(24, 24);
            this.tsbAtualizar.ToolTipText = "Actualizar";
            this.tsbAtualizar.Click += new System.EventHandler(this.tsbAtualizar_Click);
            //
            // tsbClear
            //
            this.tsbClear.Alignment = ToolStripItemAlignment.Right;
            this.tsbClear.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbClear.Image = LANLENOR.Properties.Resources.clear_upload;
            this.tsbClear.Name = "tsbClear";
            this.tsbClear.Size = new Size(24, 24);
            this.tsbClear.ToolTipText = "Limpiar";
            this.tsbClear.Click += new System.EventHandler(this.tsbClear_Click);
            //
            // tabComunidade
            //
            this.tabComunidade.Controls.Add(this.tabRoadmap);
            this.tabComunidade.Controls.Add(this.tabEnviar);
            this.tabComunidade.Controls.Add(this.tabMeusEnvios);
            this.tabComunidade.Dock = DockStyle.Fill;
            this.tabComunidade.Location = new Point(0, 0);
            this.tabComunidade.Name = "tabComunidade";
            this.tabComunidade.SelectedIndex = 0;
            this.tabComunidade.Size = new Size(1000, 589);
            //
            // tabRoadmap
            //
            this.tabRoadmap.Controls.Add(this.panel1);
            this.tabRoadmap.Controls.Add(this.pnl_detalleRoadmap);
            this.tabRoadmap.Location = new Point(4, 25);
            this.tabRoadmap.Name = "tabRoadmap";
            this.tabRoadmap.Padding = new Padding(3);
            this.tabRoadmap.Size = new Size(992, 560);
            this.tabRoadmap.Text = "Comunidad / Roadmap";
            this.tabRoadmap.UseVisualStyleBackColor = true;
            //
            // panel1
            //
            this.panel1.Controls.Add(this.dgvRoadmap);
            this.panel1.Controls.Add(this.lblRoadmapVazio);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(986, 394);
            //
            // dgvRoadmap
            //
            this.dgvRoadmap.AllowUserToAddRows = false;
            this.dgvRoadmap.AllowUserToDeleteRows = false;
            this.dgvRoadmap.BackgroundColor = SystemColors.Window;
            this.dgvRoadmap.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvRoadmap.Columns.AddRange(new DataGridViewColumn[] {
                this.colEstado,
                this.colTipo,
                this.colTitulo,
                this.colVersao,
                this.colFecha,
                this.colApoios,
                this.colSolicitudes,
                this.colIdScp});
            this.dgvRoadmap.Dock = DockStyle.Fill;
            this.dgvRoadmap.Location = new Point(0, 0);
            this.dgvRoadmap.MultiSelect = false;
            this.dgvRoadmap.Name = "dgvRoadmap";
            this.dgvRoadmap.ReadOnly = true;
            this.dgvRoadmap.RowHeadersVisible = false;
            this.dgvRoadmap.RowTemplate.Height = 20;
            this.dgvRoadmap.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvRoadmap.Size = new Size(986, 394);
            //
            // colEstado
            //
            this.colEstado.HeaderText = "Estado";
            this.colEstado.Name = "colEstado";
            this.colEstado.ReadOnly = true;
            this.colEstado.Width = 140;
            //
            // colTipo
            //
            this.colTipo.HeaderText = "Tipo";
            this.colTipo.Name = "colTipo";
            this.colTipo.ReadOnly = true;
            this.colTipo.Width = 90;
            //
            // colTitulo
            //
            this.colTitulo.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.colTitulo.HeaderText = "Título";
            this.colTitulo.Name = "colTitulo";
            this.colTitulo.ReadOnly = true;
            //
            // colVersao
            //
            this.colVersao.HeaderText = "Versión";
            this.colVersao.Name = "colVersao";
            this.colVersao.ReadOnly = true;
            this.colVersao.Width = 80;
            //
            // colFecha
            //
            this.colFecha.HeaderText = "Fecha";
            this.colFecha.Name = "colFecha";
            this.colFecha.ReadOnly = true;
            this.colFecha.Width = 95;
            //
            // colApoios
            //
            this.colApoios.HeaderText = "Apoyos";
            this.colApoios.Name = "colApoios";
            this.colApoios.ReadOnly = true;
            this.colApoios.Width = 70;
            //
            // colSolicitudes
            //
            this.colSolicitudes.HeaderText = "Solicitudes";
            this.colSolicitudes.Name = "colSolicitudes";
            this.colSolicitudes.ReadOnly = true;
            this.colSolicitudes.Width = 90;
            //
            // colIdScp
            //
            this.colIdScp.HeaderText = "IdScp";
            this.colIdScp.Name = "colIdScp";
            this.colIdScp.ReadOnly = true;
            this.colIdScp.Visible = false;
            //
            // lblRoadmapVazio
            //
            this.lblRoadmapVazio.Dock = DockStyle.Fill;
            this.lblRoadmapVazio.Font = new Font("Segoe UI", 10F, FontStyle.Italic);
            this.lblRoadmapVazio.ForeColor = Color.DimGray;
            this.lblRoadmapVazio.Location = new Point(0, 0);
            this.lblRoadmapVazio.Name = "lblRoadmapVazio";
            this.lblRoadmapVazio.Size = new Size(986, 394);
            this.lblRoadmapVazio.TextAlign = ContentAlignment.MiddleCenter;
            this.lblRoadmapVazio.Text = "Aún no hay publicaciones.";
            this.lblRoadmapVazio.Visible = false;
            //
            // pnl_detalleRoadmap
            //
            this.pnl_detalleRoadmap.BackColor = SystemColors.Window;
            this.pnl_detalleRoadmap.Controls.Add(this.txtDescricaoPublicacao);
            this.pnl_detalleRoadmap.Controls.Add(this.lblApoios);
            this.pnl_detalleRoadmap.Controls.Add(this.btnApoiar);
            this.pnl_detalleRoadmap.Dock = DockStyle.Bottom;
            this.pnl_detalleRoadmap.Location = new Point(3, 397);
            this.pnl_detalleRoadmap.Name = "pnl_detalleRoadmap";
            this.pnl_detalleRoadmap.Size = new Size(986, 160);
            //
            // txtDescricaoPublicacao
            //
            this.txtDescricaoPublicacao.BackColor = SystemColors.Window;
            this.txtDescricaoPublicacao.Location = new Point(8, 10);
            this.txtDescricaoPublicacao.Multiline = true;
            this.txtDescricaoPublicacao.Name = "txtDescricaoPublicacao";
            this.txtDescricaoPublicacao.ReadOnly = true;
            this.txtDescricaoPublicacao.ScrollBars = ScrollBars.Vertical;
            this.txtDescricaoPublicacao.Size = new Size(730, 140);
            //
            // lblApoios
            //
            this.lblApoios.AutoSize = true;
            this.lblApoios.Location = new Point(752, 14);
            this.lblApoios.Name = "lblApoios";
            this.lblApoios.Text = "Apoyos: 0";
            //
            // btnApoiar
            //
            this.btnApoiar.Location = new Point(752, 44);
            this.btnApoiar.Name = "btnApoiar";
            this.btnApoiar.Size = new Size(220, 34);
            this.btnApoiar.Text = "Apoyar esta idea";
            this.btnApoiar.UseVisualStyleBackColor = true;
            this.btnApoiar.Click += new System.EventHandler(this.btnApoiar_Click);
            //
            // tabEnviar
            //
            this.tabEnviar.Controls.Add(this.pnl_frmComunidade_edt);
            this.tabEnviar.Location = new Point(4, 25);
            this.tabEnviar.Name = "tabEnviar";
            this.tabEnviar.Padding = new Padding(3);
            this.tabEnviar.Size = new Size(992, 560);
            this.tabEnviar.Text = "Enviar";
            this.tabEnviar.UseVisualStyleBackColor = true;
            //
            // pnl_frmComunidade_edt
            //
            this.pnl_frmComunidade_edt.BackColor = SystemColors.Window;
            this.pnl_frmComunidade_edt.Controls.Add(this.lblTipo);
            this.pnl_frmComunidade_edt.Controls.Add(this.cmbTipo);
            this.pnl_frmComunidade_edt.Controls.Add(this.lblAssunto);
            this.pnl_frmComunidade_edt.Controls.Add(this.txtAssunto);
            this.pnl_frmComunidade_edt.Controls.Add(this.lblDescricao);
            this.pnl_frmComunidade_edt.Controls.Add(this.txtDescricao);
            this.pnl_frmComunidade_edt.Controls.Add(this.chkIncluirLog);
            this.pnl_frmComunidade_edt.Controls.Add(this.chkPermitePublicar);
            this.pnl_frmComunidade_edt.Controls.Add(this.lblContextoTecnico);
            this.pnl_frmComunidade_edt.Controls.Add(this.txtContextoTecnico);
            this.pnl_frmComunidade_edt.Controls.Add(this.btnLimpar);
            this.pnl_frmComunidade_edt.Controls.Add(this.btnEnviar);
            this.pnl_frmComunidade_edt.Dock = DockStyle.Fill;
            this.pnl_frmComunidade_edt.Location = new Point(3, 3);
            this.pnl_frmComunidade_edt.Name = "pnl_frmComunidade_edt";
            this.pnl_frmComunidade_edt.Size = new Size(986, 554);
            //
            // lblTipo
            //
            this.lblTipo.AutoSize = true;
            this.lblTipo.Location = new Point(10, 16);
            this.lblTipo.Name = "lblTipo";
            this.lblTipo.Text = "Tipo:";
            //
            // cmbTipo
            //
            this.cmbTipo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbTipo.Location = new Point(120, 13);
            this.cmbTipo.Name = "cmbTipo";
            this.cmbTipo.Size = new Size(280, 24);
            //
            // lblAssunto
            //
            this.lblAssunto.AutoSize = true;
            this.lblAssunto.Location = new Point(10, 48);
            this.lblAssunto.Name = "lblAssunto";
            this.lblAssunto.Text = "Asunto:";
            //
            // txtAssunto
            //
            this.txtAssunto.Location = new Point(120, 45);
            this.txtAssunto.MaxLength = 150;
            this.txtAssunto.Name = "txtAssunto";
            this.txtAssunto.Size = new Size(700, 22);
            //
            // lblDescricao
            //
            this.lblDescricao.AutoSize = true;
            this.lblDescricao.Location = new Point(10, 80);
            this.lblDescricao.Name = "lblDescricao";
            this.lblDescricao.Text = "Descripción:";
            //
            // txtDescricao
            //
            this.txtDescricao.Location = new Point(120, 77);
            this.txtDescricao.MaxLength = 4000;
            this.txtDescricao.Multiline = true;
            this.txtDescricao.Name = "txtDescricao";
            this.txtDescricao.ScrollBars = ScrollBars.Vertical;
            this.txtDescricao.Size = new Size(700, 180);
            //
            // chkIncluirLog
            //
            this.chkIncluirLog.AutoSize = true;
            this.chkIncluirLog.Checked = true;
            this.chkIncluirLog.CheckState = CheckState.Checked;
            this.chkIncluirLog.Location = new Point(120, 270);
            this.chkIncluirLog.Name = "chkIncluirLog";
            this.chkIncluirLog.Text = "Incluir el registro técnico de abajo (ayuda a encontrar el problema)";
            this.chkIncluirLog.CheckedChanged += new System.EventHandler(this.chkIncluirLog_CheckedChanged);
            //
            // chkPermitePublicar
            //
            this.chkPermitePublicar.AutoSize = true;
            this.chkPermitePublicar.Location = new Point(120, 296);
            this.chkPermitePublicar.Name = "chkPermitePublicar";
            this.chkPermitePublicar.Text = "Autorizo que mi nombre sea citado si esta idea se publica";
            //
            // lblContextoTecnico
            //
            this.lblContextoTecnico.AutoSize = true;
            this.lblContextoTecnico.Location = new Point(10, 328);
            this.lblContextoTecnico.Name = "lblContextoTecnico";
            this.lblContextoTecnico.Text = "Se enviará:";
            //
            // txtContextoTecnico
            //
            this.txtContextoTecnico.BackColor = SystemColors.Control;
            this.txtContextoTecnico.Font = new Font("Consolas", 8.25F);
            this.txtContextoTecnico.Location = new Point(120, 326);
            this.txtContextoTecnico.Multiline = true;
            this.txtContextoTecnico.Name = "txtContextoTecnico";
            this.txtContextoTecnico.ReadOnly = true;
            this.txtContextoTecnico.ScrollBars = ScrollBars.Both;
            this.txtContextoTecnico.Size = new Size(700, 150);
            this.txtContextoTecnico.WordWrap = false;
            //
            // btnLimpar
            //
            this.btnLimpar.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnLimpar.Location = new Point(660, 492);
            this.btnLimpar.Name = "btnLimpar";
            this.btnLimpar.Size = new Size(130, 34);
            this.btnLimpar.Text = "Limpiar";
            this.btnLimpar.UseVisualStyleBackColor = true;
            this.btnLimpar.Click += new System.EventHandler(this.tsbClear_Click);
            //
            // btnEnviar
            //
            this.btnEnviar.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnEnviar.Font = new Font("Segoe UI", 9.75F, FontStyle.Bold);
            this.btnEnviar.Location = new Point(800, 492);
            this.btnEnviar.Name = "btnEnviar";
            this.btnEnviar.Size = new Size(160, 34);
            this.btnEnviar.Tag = "keep-font";
            this.btnEnviar.Text = "Enviar";
            this.btnEnviar.UseVisualStyleBackColor = true;
            this.btnEnviar.Click += new System.EventHandler(this.tsbAdicinar_Click);
            //
            // tabMeusEnvios
            //
            this.tabMeusEnvios.Controls.Add(this.panel2);
            this.tabMeusEnvios.Controls.Add(this.pnl_detalleMeusEnvios);
            this.tabMeusEnvios.Location = new Point(4, 25);
            this.tabMeusEnvios.Name = "tabMeusEnvios";
            this.tabMeusEnvios.Padding = new Padding(3);
            this.tabMeusEnvios.Size = new Size(992, 560);
            this.tabMeusEnvios.Text = "Mis envíos";
            this.tabMeusEnvios.UseVisualStyleBackColor = true;
            //
            // panel2
            //
            this.panel2.Controls.Add(this.dgvMeusEnvios);
            this.panel2.Controls.Add(this.lblMeusEnviosVazio);
            this.panel2.Dock = DockStyle.Fill;
            this.panel2.Location = new Point(3, 3);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(986, 414);
            //
            // dgvMeusEnvios
            //
            this.dgvMeusEnvios.AllowUserToAddRows = false;
            this.dgvMeusEnvios.AllowUserToDeleteRows = false;
            this.dgvMeusEnvios.BackgroundColor = SystemColors.Window;
            this.dgvMeusEnvios.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvMeusEnvios.Columns.AddRange(new DataGridViewColumn[] {
                this.colFechaEnvio,
                this.colTipoEnvio,
                this.colAsuntoEnvio,
                this.colEstadoEnvio,
                this.colPublicacionEnvio,
                this.colIdScf,
                this.colIdScpEnvio});
            this.dgvMeusEnvios.Dock = DockStyle.Fill;
            this.dgvMeusEnvios.Location = new Point(0, 0);
            this.dgvMeusEnvios.MultiSelect = false;
            this.dgvMeusEnvios.Name = "dgvMeusEnvios";
            this.dgvMeusEnvios.ReadOnly = true;
            this.dgvMeusEnvios.RowHeadersVisible = false;
            this.dgvMeusEnvios.RowTemplate.Height = 20;
            this.dgvMeusEnvios.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvMeusEnvios.Size = new Size(986, 414);
            //
            // colFechaEnvio
            //
            this.colFechaEnvio.HeaderText = "Fecha";
            this.colFechaEnvio.Name = "colFechaEnvio";
            this.colFechaEnvio.ReadOnly = true;
            this.colFechaEnvio.Width = 130;
            //
            // colTipoEnvio
            //
            this.colTipoEnvio.HeaderText = "Tipo";
            this.colTipoEnvio.Name = "colTipoEnvio";
            this.colTipoEnvio.ReadOnly = true;
            this.colTipoEnvio.Width = 110;
            //
            // colAsuntoEnvio
            //
            this.colAsuntoEnvio.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.colAsuntoEnvio.HeaderText = "Asunto";
            this.colAsuntoEnvio.Name = "colAsuntoEnvio";
            this.colAsuntoEnvio.ReadOnly = true;
            //
            // colEstadoEnvio
            //
            this.colEstadoEnvio.HeaderText = "Estado";
            this.colEstadoEnvio.Name = "colEstadoEnvio";
            this.colEstadoEnvio.ReadOnly = true;
            this.colEstadoEnvio.Width = 140;
            //
            // colPublicacionEnvio
            //
            this.colPublicacionEnvio.HeaderText = "Publicación vinculada";
            this.colPublicacionEnvio.Name = "colPublicacionEnvio";
            this.colPublicacionEnvio.ReadOnly = true;
            this.colPublicacionEnvio.Width = 240;
            //
            // colIdScf
            //
            this.colIdScf.HeaderText = "IdScf";
            this.colIdScf.Name = "colIdScf";
            this.colIdScf.ReadOnly = true;
            this.colIdScf.Visible = false;
            //
            // colIdScpEnvio
            //
            this.colIdScpEnvio.HeaderText = "IdScp";
            this.colIdScpEnvio.Name = "colIdScpEnvio";
            this.colIdScpEnvio.ReadOnly = true;
            this.colIdScpEnvio.Visible = false;
            //
            // lblMeusEnviosVazio
            //
            this.lblMeusEnviosVazio.Dock = DockStyle.Fill;
            this.lblMeusEnviosVazio.Font = new Font("Segoe UI", 10F, FontStyle.Italic);
            this.lblMeusEnviosVazio.ForeColor = Color.DimGray;
            this.lblMeusEnviosVazio.Location = new Point(0, 0);
            this.lblMeusEnviosVazio.Name = "lblMeusEnviosVazio";
            this.lblMeusEnviosVazio.Size = new Size(986, 414);
            this.lblMeusEnviosVazio.TextAlign = ContentAlignment.MiddleCenter;
            this.lblMeusEnviosVazio.Text = "Todavía no envió nada.";
            this.lblMeusEnviosVazio.Visible = false;
            //
            // pnl_detalleMeusEnvios
            //
            this.pnl_detalleMeusEnvios.BackColor = SystemColors.Window;
            this.pnl_detalleMeusEnvios.Controls.Add(this.txtMinhaDescricao);
            this.pnl_detalleMeusEnvios.Controls.Add(this.lblEstadoExplicacao);
            this.pnl_detalleMeusEnvios.Controls.Add(this.lnkVerNoRoadmap);
            this.pnl_detalleMeusEnvios.Dock = DockStyle.Bottom;
            this.pnl_detalleMeusEnvios.Location = new Point(3, 417);
            this.pnl_detalleMeusEnvios.Name = "pnl_detalleMeusEnvios";
            this.pnl_detalleMeusEnvios.Size = new Size(986, 140);
            //
            // txtMinhaDescricao
            //
            this.txtMinhaDescricao.BackColor = SystemColors.Window;
            this.txtMinhaDescricao.Location = new Point(8, 10);
            this.txtMinhaDescricao.Multiline = true;
            this.txtMinhaDescricao.Name = "txtMinhaDescricao";
            this.txtMinhaDescricao.ReadOnly = true;
            this.txtMinhaDescricao.ScrollBars = ScrollBars.Vertical;
            this.txtMinhaDescricao.Size = new Size(730, 120);
            //
            // lblEstadoExplicacao
            //
            this.lblEstadoExplicacao.ForeColor = Color.DimGray;
            this.lblEstadoExplicacao.Location = new Point(752, 12);
            this.lblEstadoExplicacao.Name = "lblEstadoExplicacao";
            this.lblEstadoExplicacao.Size = new Size(220, 90);
            this.lblEstadoExplicacao.Text = "";
            //
            // lnkVerNoRoadmap
            //
            this.lnkVerNoRoadmap.AutoSize = true;
            this.lnkVerNoRoadmap.Location = new Point(752, 108);
            this.lnkVerNoRoadmap.Name = "lnkVerNoRoadmap";
            this.lnkVerNoRoadmap.Text = "Ver en el roadmap";
            this.lnkVerNoRoadmap.Visible = false;
            this.lnkVerNoRoadmap.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkVerNoRoadmap_LinkClicked);
            //
            // frmComunidade
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.ClientSize = new Size(1000, 620);
            this.Controls.Add(this.tabComunidade);
            this.Controls.Add(this.pnl_toolStrip);
            this.Name = "frmComunidade";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Comunidad";
            this.Load += new System.EventHandler(this.frmComunidade_Load);
            this.pnl_toolStrip.ResumeLayout(false);
            this.pnl_toolStrip.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.tabComunidade.ResumeLayout(false);
            this.tabRoadmap.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((ISupportInitialize)(this.dgvRoadmap)).EndInit();
            this.pnl_detalleRoadmap.ResumeLayout(false);
            this.pnl_detalleRoadmap.PerformLayout();
            this.tabEnviar.ResumeLayout(false);
            this.pnl_frmComunidade_edt.ResumeLayout(false);
            this.pnl_frmComunidade_edt.PerformLayout();
            this.tabMeusEnvios.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.dgvMeusEnvios)).EndInit();
            this.pnl_detalleMeusEnvios.ResumeLayout(false);
            this.pnl_detalleMeusEnvios.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
