/*
 * Lists and edits the bank accounts of one supplier, whose id is fixed when the form is built and
 * copied into both data-access objects. Load sets up the toolbar, grid, virtual mode and search
 * debounce, closes the form if there is no supplier or no module access, and then loads the grid
 * after an area ranking is fetched on a worker thread. A grid click fetches the full record by id
 * into the detail panel and recomputes the toolbar for that row's access area. Each toolbar action
 * reads the panel into the shared elementList through CargarDatosFornecedorBanco, calls the data
 * layer and reloads the grid. Sensitive fields stay masked unless the permission matrix allows
 * them, and the loaded originals are kept so saves without that permission write back the stored
 * values.
 */
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LANLENOR
{
    public partial class frmFornecedorBanco : Form, IFormularioTraduzivel
    {
        /// <summary>
        /// Supplier whose accounts are shown. GuardDeAbertura closes the form when it is zero or
        /// negative. Add and Alter use it in their duplicate filters, and
        /// CargarDatosFornecedorBanco writes it to fba_fk_id_fornecedor.
        /// </summary>
        private readonly int _idFornecedor;
        /// <summary>
        /// Appended to the window title after a dash. The main constructor turns null into an empty
        /// string. The parameterless constructor leaves it null, which the IsNullOrEmpty checks
        /// handle.
        /// </summary>
        private readonly string _rotuloFornecedor;

        /// <summary>
        /// Set by the country picker or by the loaded record, with 0 meaning none.
        /// CargarDatosFornecedorBanco saves 0 as a null foreign key.
        /// </summary>
        private int _idPaisBanco;
        /// <summary>
        /// Set by the currency picker or by the loaded record. validaDados refuses to save while it
        /// is 0 or less, so the currency is required.
        /// </summary>
        private int _idMoeda;

        /// <summary>
        /// Unmasked sensitive values of the record last shown in the panel. A save by a user
        /// without permission writes these back instead of the mask text. LimparPainelDetalhe
        /// resets every field to null.
        /// </summary>
        private DadosSensiveis _sensivelOriginal;

        /// <summary>
        /// Verification status as loaded, without the user's edits. AplicarVerificacaoNoRegistro
        /// compares against it to decide whether to keep the original verifier and time.
        /// </summary>
        private string  _situacaoCarregada;
        /// <summary>
        /// Verifier id as loaded. It is kept on save only while the status stays "verificada".
        /// </summary>
        private int?    _verificadoPorCarregado;
        /// <summary>
        /// Verification time as loaded. It is kept together with the verifier id when the status
        /// does not change.
        /// </summary>
        private DateTime? _verificadoEmCarregado;

        /// <summary>
        /// Stored, language-neutral values for the account-type combo. An item's index in the combo
        /// is its index in this array, and its display text is the translation of prefix plus slug.
        /// Adding or reordering entries therefore also needs matching translation keys, and it
        /// changes which stored values the combo can select.
        /// </summary>
        private static readonly string[] SLUGS_TIPO_CONTA = new string[]
        {
            "corrente", "poupanca", "checking", "savings", "otro"
        };

        /// <summary>
        /// Stored values for the verification combo, with the same index link as SLUGS_TIPO_CONTA.
        /// AplicarVerificacaoNoRegistro treats "pendente" as the default and "verificada" as the
        /// state that records who verified it and when.
        /// </summary>
        private static readonly string[] SLUGS_VERIFICACAO = new string[]
            { "pendente", "verificada", "rejeitada" };

        /// <summary>
        /// Holds the five fields that may be masked. Being a struct, assigning
        /// default(DadosSensiveis) clears all five at once.
        /// </summary>
        private struct DadosSensiveis
        {
            public string NumeroConta;
            public string CodigoInterbancario;
            public string SwiftBic;
            public string Iban;
            public string AbaRouting;
        }

        /// <summary>
        /// Any exception while refreshing texts is logged through ErroHelper and not rethrown, so a
        /// language change cannot break the caller.
        /// </summary>
        public void AplicarIdioma()
        {
            try { Idioma_AtualizarTextos(); }
            catch (Exception ex) { ErroHelper.Registrar(ex, "frmFornecedorBanco.AplicarIdioma"); }
        }

        /// <summary>
        /// Rewrites every caption from translation keys. It then rebuilds the combos, keeping each
        /// selected slug, refreshes the total label, and reloads the grid with the current search
        /// text so translated cell values show.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            tsbSair.Text = LanguageManager.T("frmFornecedorBanco_tsbSair_Text");
            tsbSalvarEnviar.Text = LanguageManager.T("frmFornecedorBanco_tsbSalvarEnviar_Text");
            tsbGuardar.Text = LanguageManager.T("frmFornecedorBanco_tsbGuardar_Text");
            tsbAdicinar.Text = LanguageManager.T("frmFornecedorBanco_tsbAdicinar_Text");
            tsbAlterar.Text = LanguageManager.T("frmFornecedorBanco_tsbAlterar_Text");
            tsbExcluir.Text = LanguageManager.T("frmFornecedorBanco_tsbExcluir_Text");
            tsbExcluirPerm.Text = LanguageManager.T("frmFornecedorBanco_tsbExcluirPerm_Text");
            tsbRecuperarExcluido.Text = LanguageManager.T("frmFornecedorBanco_tsbRecuperarExcluido_Text");
            tsbAtualizar.Text = LanguageManager.T("frmFornecedorBanco_tsbAtualizar_Text");
            tsbClearUpload.Text = LanguageManager.T("frmFornecedorBanco_tsbClearUpload_Text");
            tsbSendUpload.Text = LanguageManager.T("frmFornecedorBanco_tsbSendUpload_Text");

            tsbAlterar.ToolTipText = LanguageManager.T("frmFornecedorBanco_tsbAlterar_ToolTipText");
            tsbExcluir.ToolTipText = LanguageManager.T("frmFornecedorBanco_tsbExcluir_ToolTipText");
            tsbExcluirPerm.ToolTipText = LanguageManager.T("frmFornecedorBanco_tsbExcluirPerm_ToolTipText");
            tsbRecuperarExcluido.ToolTipText = LanguageManager.T("frmFornecedorBanco_tsbRecuperarExcluido_ToolTipText");
            tsbAtualizar.ToolTipText = LanguageManager.T("frmFornecedorBanco_tsbAtualizar_ToolTipText");
            tsbClearUpload.ToolTipText = LanguageManager.T("frmFornecedorBanco_tsbClearUpload_ToolTipText");
            tsbAdicinar.ToolTipText = LanguageManager.T("frmFornecedorBanco_tsbAdicinar_ToolTipText");

            Id.HeaderText = LanguageManager.T("frmFornecedorBanco_Id_HeaderText");
            Banco.HeaderText = LanguageManager.T("frmFornecedorBanco_Banco_HeaderText");
            Titular.HeaderText = LanguageManager.T("frmFornecedorBanco_Titular_HeaderText");
            NumeroConta.HeaderText = LanguageManager.T("frmFornecedorBanco_NumeroConta_HeaderText");
            Moeda.HeaderText = LanguageManager.T("frmFornecedorBanco_Moeda_HeaderText");
            TipoConta.HeaderText = LanguageManager.T("frmFornecedorBanco_TipoConta_HeaderText");
            Principal.HeaderText = LanguageManager.T("frmFornecedorBanco_Principal_HeaderText");
            Verificacao.HeaderText = LanguageManager.T("frmFornecedorBanco_Verificacao_HeaderText");

            lblBuscarFornecedorBanco.Text = LanguageManager.T("frmFornecedorBanco_lblBuscarFornecedorBanco_Text");
            lblBancoNome.Text = LanguageManager.T("frmFornecedorBanco_lblBancoNome_Text");
            lblTitular.Text = LanguageManager.T("frmFornecedorBanco_lblTitular_Text");
            lblId.Text = LanguageManager.T("frmFornecedorBanco_lblId_Text");
            lblPaisBanco.Text = LanguageManager.T("frmFornecedorBanco_lblPaisBanco_Text");
            lblAgencia.Text = LanguageManager.T("frmFornecedorBanco_lblAgencia_Text");
            lblTipoConta.Text = LanguageManager.T("frmFornecedorBanco_lblTipoConta_Text");
            lblNumeroConta.Text = LanguageManager.T("frmFornecedorBanco_lblNumeroConta_Text");
            lblMoeda.Text = LanguageManager.T("frmFornecedorBanco_lblMoeda_Text");
            chkPrincipal.Text = LanguageManager.T("frmFornecedorBanco_chkPrincipal_Text");
            lblCodigoBanco.Text = LanguageManager.T("frmFornecedorBanco_lblCodigoBanco_Text");
            lblCodigoInterbancario.Text = LanguageManager.T("frmFornecedorBanco_lblCodigoInterbancario_Text");
            lblSwiftBic.Text = LanguageManager.T("frmFornecedorBanco_lblSwiftBic_Text");
            lblIban.Text = LanguageManager.T("frmFornecedorBanco_lblIban_Text");
            lblAbaRouting.Text = LanguageManager.T("frmFornecedorBanco_lblAbaRouting_Text");
            lblContaDetracao.Text = LanguageManager.T("frmFornecedorBanco_lblContaDetracao_Text");
            lblBancoIntermediario.Text = LanguageManager.T("frmFornecedorBanco_lblBancoIntermediario_Text");
            lblVerificacao.Text = LanguageManager.T("frmFornecedorBanco_lblVerificacao_Text");
            lblVerificadoEm.Text = LanguageManager.T("frmFornecedorBanco_lblVerificadoEm_Text");
            lblVerificacaoOrigem.Text = LanguageManager.T("frmFornecedorBanco_lblVerificacaoOrigem_Text");
            lblObservacao.Text = LanguageManager.T("frmFornecedorBanco_lblObservacao_Text");
            lblAvisoMascara.Text = LanguageManager.T("frmFornecedorBanco_lblAvisoMascara_Text");

            // The supplier label is appended only when one was given, so the bare title shows when
            // the parameterless constructor was used.
            this.Text = LanguageManager.T("frmFornecedorBanco_Form_Text") +
                (string.IsNullOrEmpty(_rotuloFornecedor) ? "" : "  —  " + _rotuloFornecedor);

            PopularTodosOsCombos();
            complexClass.reemitirTotalResultadoIdioma(tslTotalResultado);
            // Skips the reload before the window handle exists or after disposal, because the grid
            // load posts work to the UI thread.
            if (this.IsHandleCreated && !this.IsDisposed)
            {
                cargar(txtBuscarFornecedorBanco.Text.Trim());
            }
        }

        /// <summary>
        /// base.OnLoad raises Load first. frmFornecedorBanco_Load runs up to its first await, then
        /// AplicarIdioma runs and reloads the grid while the ranking query may still be running.
        /// The grid is loaded again when cargarAsync finishes.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }

        #region === Construtor e ciclo de vida ===

        /// <summary>
        /// Indica se ao menos uma alteração (novo/alterar/excluir/recuperar) foi
        /// aplicada nesta instância. Lida pela tela chamadora ao retornar do
        /// fechamento, permitindo recarregar a lista do mestre apenas quando
        /// necessário.
        /// </summary>
        public bool HouveAlteracao { get; private set; }

        /// <summary>
        /// Construtor principal — recebe o fornecedor (id + rótulo) que será
        /// usado como contexto fixo da grade: todos os CRUDs vão fixar
        /// <c>fba_fk_id_fornecedor = _idFornecedor</c> automaticamente.
        /// </summary>
        public frmFornecedorBanco(int idFornecedor, string rotuloFornecedor) : this()
        {
            // Chains to this(), so InitializeComponent and both data-access objects exist before
            // the owner id is copied into them. The null checks protect that copy.
            _idFornecedor    = idFornecedor;
            _rotuloFornecedor = rotuloFornecedor ?? string.Empty;
            if (mclassTblFornecedorBanco != null)
                mclassTblFornecedorBanco._idFornecedorDono = idFornecedor;
            if (mclassTblFornecedorBancoAsync != null)
                mclassTblFornecedorBancoAsync._idFornecedorDono = idFornecedor;
        }
        #endregion

        #region === Mascaramento de campos sensíveis ===

        /// <summary>
        /// Mascara um valor sensível mantendo apenas os 4 últimos caracteres visíveis.
        /// Retorna string vazia quando o valor é nulo/vazio e apenas a máscara quando
        /// tiver 4 chars ou menos.
        /// </summary>
        public static string MascararSensivel(string valor)
        {
            // Keeps only the last four characters. For example, "12345678" becomes "••••5678",
            // "1234" becomes "••••" with nothing revealed, and null or empty becomes "". Both the
            // detail panel and the grid's account column use it.
            if (string.IsNullOrEmpty(valor)) return "";
            if (valor.Length <= 4) return "••••";
            return "••••" + valor.Substring(valor.Length - 4);
        }

        /// <summary>
        /// Verifica se o usuário logado pode ver (e alterar) os campos sensíveis
        /// (conta/CCI/SWIFT/IBAN/ABA) deste formulário, pela coluna 3 da linha
        /// do formulário na matriz de permissões.
        /// </summary>
        private static bool PodeVerSensivel()
        {
            // Reads column 3 of this form's row in g_MatrizRole, and only the exact value 1 grants
            // access. A null matrix, a too-short row count or fewer than four columns all deny
            // access.
            var matriz = gv.GlobalVariables.g_MatrizRole;
            return matriz != null
                && _posicaoMatrizParteSistemaFornecedorBanco < matriz.GetLength(0)
                && matriz.GetLength(1) > 3
                && matriz[_posicaoMatrizParteSistemaFornecedorBanco, 3] == 1;
        }

        /// <summary>
        /// Deixa os TextBoxes sensíveis somente-leitura e fora da tabulação para
        /// quem não pode vê-los, e controla a visibilidade do aviso de dados
        /// mascarados.
        /// </summary>
        private void AplicarVisibilidadeSensivel()
        {
            // Only changes editability and tab order. The masking of the text itself happens in
            // PreencherPainelDetalhe. It runs once during Load, so a permission change takes
            // effect only when the form is reopened.
            bool pode = PodeVerSensivel();
            var sens = new[] { txtNumeroConta, txtCodigoInterbancario, txtSwiftBic, txtIban, txtAbaRouting };
            foreach (var tb in sens)
            {
                if (tb == null) continue;
                tb.ReadOnly = !pode;
                tb.TabStop = pode;
            }
            if (lblAvisoMascara != null) lblAvisoMascara.Visible = !pode;
        }
        #endregion

        #region === Combos (slug canônico + exibição traduzida) ===

        /// <summary>
        /// Rebuilds both combos from the current language. It runs at load and on every language
        /// change.
        /// </summary>
        private void PopularTodosOsCombos()
        {
            PopularComboSlug(cboTipoConta,  SLUGS_TIPO_CONTA,  "frmFornecedorBanco_tipoconta_");
            PopularComboSlug(cboVerificacao, SLUGS_VERIFICACAO, "frmFornecedorBanco_verif_");
        }

        /// <summary>
        /// Reads the selected slug before Items.Clear, which resets the selection, then reselects
        /// by slug. A translated combo therefore keeps the same stored value.
        /// </summary>
        private void PopularComboSlug(ComboBox combo, string[] slugs, string prefixoChave)
        {
            if (combo == null) return;
            string slugAtual = SlugSelecionado(combo, slugs);
            combo.BeginUpdate();
            combo.Items.Clear();
            for (int i = 0; i < slugs.Length; i++)
                combo.Items.Add(LanguageManager.T(prefixoChave + slugs[i]));
            combo.EndUpdate();
            SelecionarSlug(combo, slugs, slugAtual);
        }

        /// <summary>
        /// Maps the selected index back to its slug. No selection or an index beyond the array
        /// gives "", which callers treat as not set.
        /// </summary>
        private static string SlugSelecionado(ComboBox combo, string[] slugs)
        {
            if (combo == null) return "";
            int idx = combo.SelectedIndex;
            if (idx < 0 || idx >= slugs.Length) return "";
            return slugs[idx];
        }

        /// <summary>
        /// Case-insensitive match against the slug array. An empty slug, a slug not in the array,
        /// or an index the combo does not have yet all leave the combo with no selection.
        /// </summary>
        private static void SelecionarSlug(ComboBox combo, string[] slugs, string slug)
        {
            if (combo == null) return;
            if (string.IsNullOrEmpty(slug))
            {
                combo.SelectedIndex = -1;
                return;
            }
            for (int i = 0; i < slugs.Length; i++)
            {
                if (string.Equals(slugs[i], slug, StringComparison.OrdinalIgnoreCase))
                {
                    if (i < combo.Items.Count) combo.SelectedIndex = i;
                    return;
                }
            }
            combo.SelectedIndex = -1;
        }

        /// <summary>
        /// Grava o slug de verificação selecionado e, quando é transição para
        /// "verificada", registra quem/quando. Em qualquer transição para
        /// outro estado (pendente/rejeitada) limpa a auditoria.
        /// </summary>
        private void AplicarVerificacaoNoRegistro(GetSetGlobal b)
        {
            // No selection is saved as "pendente". For "verificada", the loaded verifier and time
            // are kept only if the record was already verified with both values present. Example:
            // loaded as "verificada" by user 7 at time T and still verified keeps 7 and T, while
            // loaded as "pendente" and now verified takes the logged-in user and DateTime.Now. Any
            // other status clears both. The comparison with the loaded status is exact and
            // case-sensitive, unlike SelecionarSlug.
            string slug = SlugSelecionado(cboVerificacao, SLUGS_VERIFICACAO);
            if (string.IsNullOrEmpty(slug)) slug = "pendente";
            b.fba_verificacao_situacao = slug;
            if (slug == "verificada")
            {
                bool permanecendo = (_situacaoCarregada == "verificada")
                    && _verificadoPorCarregado.HasValue
                    && _verificadoEmCarregado.HasValue;
                b.fba_verificado_por = permanecendo
                    ? _verificadoPorCarregado
                    : (int?)gv.GlobalVariables.idUsuarioLogado;
                b.fba_verificado_em = permanecendo
                    ? (DateTime?)_verificadoEmCarregado
                    : (DateTime?)DateTime.Now;
            }
            else
            {
                b.fba_verificado_por = null;
                b.fba_verificado_em = null;
            }
        }
        #endregion

        #region === Preenchimento / limpeza do painel de detalhe ===

        private void PreencherPainelDetalhe(GetSetGlobal b)
        {
            // A missing record, for example an id no longer found, empties the panel instead of
            // leaving the previous values.
            if (b == null) { LimparPainelDetalhe(); return; }

            bool pode = PodeVerSensivel();

            txtIdFornecedorBanco.Text = b.id_fornecedor_banco.ToString();
            txtBancoNome.Text = b.fba_banco_nome ?? "";
            txtTitular.Text = b.fba_titular ?? "";
            txtAgencia.Text = b.fba_agencia ?? "";
            txtCodigoBanco.Text = b.fba_codigo_banco ?? "";
            txtBancoIntermediario.Text = b.fba_banco_intermediario ?? "";
            txtContaDetracao.Text = b.fba_conta_detracao ?? "";
            txtVerificacaoOrigem.Text = b.fba_verificacao_origem ?? "";
            txtObservacao.Text = b.fba_observacao ?? "";
            // Only the value 1 checks the box. Any other number shows as not principal.
            chkPrincipal.Checked = (b.fba_principal == 1);

            // The originals are stored unmasked before display, so a later save without permission
            // can write them back untouched.
            _sensivelOriginal.NumeroConta = b.fba_numero_conta ?? "";
            _sensivelOriginal.CodigoInterbancario = b.fba_codigo_interbancario ?? "";
            _sensivelOriginal.SwiftBic = b.fba_swift_bic ?? "";
            _sensivelOriginal.Iban = b.fba_iban ?? "";
            _sensivelOriginal.AbaRouting = b.fba_aba_routing ?? "";

            // Each sensitive box shows either the clear text or its MascararSensivel form,
            // depending on the permission read above.
            txtNumeroConta.Text = pode ? _sensivelOriginal.NumeroConta : MascararSensivel(_sensivelOriginal.NumeroConta);
            txtCodigoInterbancario.Text = pode ? _sensivelOriginal.CodigoInterbancario : MascararSensivel(_sensivelOriginal.CodigoInterbancario);
            txtSwiftBic.Text = pode ? _sensivelOriginal.SwiftBic : MascararSensivel(_sensivelOriginal.SwiftBic);
            txtIban.Text = pode ? _sensivelOriginal.Iban : MascararSensivel(_sensivelOriginal.Iban);
            txtAbaRouting.Text = pode ? _sensivelOriginal.AbaRouting : MascararSensivel(_sensivelOriginal.AbaRouting);

            SelecionarSlug(cboTipoConta, SLUGS_TIPO_CONTA, b.fba_tipo_conta);
            SelecionarSlug(cboVerificacao, SLUGS_VERIFICACAO, b.fba_verificacao_situacao);
            // Stores the loaded verification state that AplicarVerificacaoNoRegistro compares
            // against on the next save.
            _situacaoCarregada = b.fba_verificacao_situacao;
            _verificadoPorCarregado = b.fba_verificado_por;
            _verificadoEmCarregado = b.fba_verificado_em;
            // The "g" format uses the current culture's short date and time. No value gives an
            // empty box.
            txtVerificadoEm.Text = b.fba_verificado_em.HasValue ? b.fba_verificado_em.Value.ToString("g") : "";

            // A null country becomes 0, which CargarDatosFornecedorBanco saves back as null.
            _idPaisBanco = b.fba_fk_id_pais_banco ?? 0;
            _idMoeda = b.fba_fk_id_moeda;
            txtPaisBanco.Text = b.fba_pais_nome ?? "";
            txtMoeda.Text = b.fba_moeda_codigo ?? "";
        }

        /// <summary>
        /// Empties every detail control and the loaded state, but not txtIdFornecedorBanco. Each
        /// caller clears that box itself, and the empty id is what makes the next Add a new record.
        /// </summary>
        private void LimparPainelDetalhe()
        {
            txtBancoNome.Text = "";
            txtTitular.Text = "";
            txtAgencia.Text = "";
            txtNumeroConta.Text = "";
            txtCodigoBanco.Text = "";
            txtCodigoInterbancario.Text = "";
            txtSwiftBic.Text = "";
            txtIban.Text = "";
            txtAbaRouting.Text = "";
            txtBancoIntermediario.Text = "";
            txtContaDetracao.Text = "";
            txtVerificacaoOrigem.Text = "";
            txtVerificadoEm.Text = "";
            txtObservacao.Text = "";
            txtPaisBanco.Text = "";
            txtMoeda.Text = "";
            chkPrincipal.Checked = false;
            cboTipoConta.SelectedIndex = -1;
            cboVerificacao.SelectedIndex = -1;
            _idPaisBanco = 0;
            _idMoeda = 0;
            _sensivelOriginal = default(DadosSensiveis);
            _situacaoCarregada = null;
            _verificadoPorCarregado = null;
            _verificadoEmCarregado = null;
        }
        #endregion

        #region === Máscaras de entrada (maiúscula em todos os textBox) ===

        /// <summary>
        /// Account numbers, the codes and the detraction account are left out, so their casing is
        /// kept as typed.
        /// </summary>
        private void AplicarMascaraMaiuscula()
        {
            // Convenção do projeto: campos de texto livre vão em maiúscula.
            var todos = new[] { txtBancoNome, txtTitular, txtAgencia,
                txtBancoIntermediario, txtVerificacaoOrigem, txtObservacao };
            foreach (var tb in todos)
            {
                if (tb != null) tb.CharacterCasing = CharacterCasing.Upper;
            }
        }
        #endregion

        /// <summary>
        /// Checks the supplier id and then module access. On failure it shows a message and
        /// schedules Close through BeginInvoke, so the form closes after the Load handler returns
        /// instead of inside it.
        /// </summary>
        private bool GuardDeAbertura()
        {
            if (_idFornecedor <= 0)
            {
                MessageBox.Show(LanguageManager.T("frmFornecedor_msg_selecione_fornecedor"),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                BeginInvoke(new Action(Close));
                return false;
            }
            if (!UsuarioAcessaModuloDoFormulario())
            {
                MessageBox.Show(LanguageManager.T("frmFornecedorBanco_msg_sem_permissao"),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                BeginInvoke(new Action(Close));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the country list as a modal picker with its editor and action buttons hidden. The
        /// selection handler is removed once the dialog closes.
        /// </summary>
        private void btnPaisBanco_Click(object sender, EventArgs e)
        {
            var seletorPais = new frmPais()
            {
                ChildFormOpacity = 0.90,
                PanelEditVisible = false,
                PanelToolStripVisible = true,
                OcultarBotoesAcao = true
            };
            frmPais.ClientSelectedEventHandler handler = (s, ev) =>
            {
                // The id is kept only if it parses. The name is copied either way, so the text can
                // change while _idPaisBanco keeps its old value.
                if (int.TryParse(ev.ClientId, out int idPais)) _idPaisBanco = idPais;
                txtPaisBanco.Text = ev.ClientName;
            };
            seletorPais.ClientSelected += handler;
            seletorPais.ShowDialog(this);
            seletorPais.ClientSelected -= handler;
        }

        /// <summary>
        /// Same picker pattern as btnPaisBanco_Click, applied to the currency.
        /// </summary>
        private void btnMoeda_Click(object sender, EventArgs e)
        {
            var seletorMoeda = new frmMoeda()
            {
                ChildFormOpacity = 0.90,
                PanelEditVisible = false,
                PanelToolStripVisible = true,
                OcultarBotoesAcao = true
            };
            frmMoeda.ClientSelectedEventHandler handler = (s, ev) =>
            {
                // A non-numeric id leaves _idMoeda as it was, even though the box shows the new
                // name.
                if (int.TryParse(ev.ClientId, out int idMoeda)) _idMoeda = idMoeda;
                txtMoeda.Text = ev.ClientName;
            };
            seletorMoeda.ClientSelected += handler;
            seletorMoeda.ShowDialog(this);
            seletorMoeda.ClientSelected -= handler;
        }

        /// <summary>
        /// Indica se a linha pertence ao catálogo público do sistema (somente leitura para o usuário).
        /// Por ora nenhuma linha deste cadastro é tratada assim.
        /// </summary>
        private static bool EhLinhaPublicaDoSistema(int idEmpresaDaLinha) { return false; }

        /// <summary>
        /// Guard de acesso pós-carga: usuário precisa ter acesso ao módulo.
        /// </summary>
        private static bool UsuarioAcessaModuloDoFormulario()
        {
            // Unlike PodeVerSensivel, any non-zero value in column 0 grants access. A null or
            // too-small matrix denies it.
            var matriz = gv.GlobalVariables.g_MatrizRole;
            if (matriz == null
                || _posicaoMatrizParteSistemaFornecedorBanco >= matriz.GetLength(0)
                || matriz.GetLength(1) < 1) return false;
            return matriz[_posicaoMatrizParteSistemaFornecedorBanco, 0] != 0;
        }
        /// <summary>
        /// Last trimmed search text, captured on each keystroke. The debounce tick loads with this
        /// value.
        /// </summary>
        private string _debounceUltimoTexto = string.Empty;
        /// <summary>
        /// Quando true, o grid opera em VirtualMode, alimentado pelo cache de linhas.
        /// </summary>
        private bool _virtualModoAtivo = true;
        /// <summary>
        /// Quando true, a consulta em virtual mode corre em segundo plano e o progresso é
        /// publicado na UI (ver ProcessarCargaCompletaAssincrona).
        /// </summary>
        private bool _modoAssincrono = true;
        /// <summary>
        /// Guards the generation counter, the pending filter and the in-progress and closed flags.
        /// These are shared between the UI thread and the background loader.
        /// </summary>
        private readonly object _lockCargaVirtual = new object();
        /// <summary>
        /// Newest filter requested. The worker reads it fresh on each pass, so filters typed in
        /// between are skipped.
        /// </summary>
        private string _filtroPendenteVirtual = "";
        /// <summary>
        /// Quando true, um duplo-clique no grid notifica ClientSelected com a linha
        /// escolhida e fecha o form (uso em modo seleção).
        /// </summary>
        public bool ExecuteCellDoubleClick { get; set; } = true;
        // Cache da visibilidade dos botões CRUD por id_area_acesso.
        private Dictionary<int, GetSetGlobal> _cacheVisibilidadeCRUDPorArea
            = new Dictionary<int, GetSetGlobal>();

        /// <summary>
        /// Subscribes the double-click handler here because the designer does not wire it. Two
        /// separate data-access objects are created: the second is used only by the background grid
        /// loader.
        /// </summary>
        public frmFornecedorBanco()
        {
            InitializeComponent();
            // Aplica o padrão visual de seleção de linha do DataGridView (azul claro) para que todos os cadastros fiquem com a mesma legibilidade.
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            dgvDatos.CellDoubleClick += dgvDatos_CellDoubleClick;

            // Inicialização da classe de acesso a dados, usada por todas as operações do CRUD.
            mclassTblFornecedorBanco = new classTblFornecedorBancoCad();
            mclassTblFornecedorBancoAsync = new classTblFornecedorBancoCad();
            elementList = new GetSetGlobal();
            mGetSetGlobal = new List<GetSetGlobal>();
        }
        /// <summary>
        /// Setting Text resets the caret, so the caret is moved back to the end to let typing
        /// continue.
        /// </summary>
        private void Txt_frmFornecedorBanco_Descricao_TextChanged(object sender, EventArgs e)
        {
            txtBancoNome.Text = txtBancoNome.Text.ToUpper();
            txtBancoNome.SelectionStart = txtBancoNome.Text.Length;
        }

        /// <summary>
        /// Same uppercase-and-caret step as the bank name handler, applied to the account number
        /// box.
        /// </summary>
        private void TxtFrmFornecedorBancoUnidade_TextChanged(object sender, EventArgs e)
        {
            txtNumeroConta.Text = txtNumeroConta.Text.ToUpper();
            txtNumeroConta.SelectionStart = txtNumeroConta.Text.Length;
        }
        // Propriedade para armazenar a opacidade (0.0 a 1.0)
        public double ChildFormOpacity { get; set; }
        /// <summary>
        /// Applied in Load only when ChildFormOpacity is greater than 0.
        /// </summary>
        public bool PanelEditVisible { get; set; }
        /// <summary>
        /// Applied together with PanelEditVisible, under the same ChildFormOpacity condition.
        /// </summary>
        public bool PanelToolStripVisible { get; set; }
        /// <summary>
        /// Grid setup runs before GuardDeAbertura, so a rejected open still has a configured grid.
        /// Texts, combos, casing and sensitive-field rules follow. The opacity and panel options,
        /// and button hiding, run after the awaited load, which resumes on the UI thread.
        /// </summary>
        private async void frmFornecedorBanco_Load(object sender, EventArgs e)
        {
            //Carregando Botões de açoes
            cargarBotao();
            AplicarOtimizacoesVisuaisDgv();
            ConfigurarVirtualModeSeAtivo();
            InicializarIndicadoresProgressoGrid();
            InicializarDebounceBusca();
            if (!GuardDeAbertura()) return;
            Text = LanguageManager.T("frmFornecedorBanco_Form_Text") +
                (string.IsNullOrEmpty(_rotuloFornecedor) ? "" : "  —  " + _rotuloFornecedor);
            PopularTodosOsCombos();
            AplicarMascaraMaiuscula();
            AplicarVisibilidadeSensivel();
            await cargarAsync();

            // Aplica a opacidade se configurada
            if (this.ChildFormOpacity > 0)
            {
                this.Opacity = this.ChildFormOpacity;
                this.pnlEdicaoFornecedorBanco.Visible = this.PanelEditVisible;
                this.pnl_toolStrip.Visible = this.PanelToolStripVisible;

            }

            AplicarOcultacaoDeBotoesAcao();
        }
        /// <summary>
        /// Quando true, remove todos os botões da toolbar.
        /// Uso típico: form aberto como seletor a partir de outro cadastro.
        /// </summary>
        public bool OcultarBotoesAcao { get; set; }

        /// <summary>
        /// Walks backwards because RemoveAt shifts later items. Only ToolStripButton items go; the
        /// progress bar, labels and separators stay.
        /// </summary>
        private void AplicarOcultacaoDeBotoesAcao()
        {
            if (!OcultarBotoesAcao) return;
            // Remove TODOS os botões da toolbar
            for (int i = toolStrip1.Items.Count - 1; i >= 0; i--)
            {
                if (toolStrip1.Items[i] is ToolStripButton)
                    toolStrip1.Items.RemoveAt(i);
            }
        }


        /// <summary>
        /// Maps each access area of the logged-in company to its zero-based position by id. For
        /// example, area ids 3, 8 and 15 map to 0, 1 and 2. A database error is written to the
        /// console and whatever was read so far is returned. The connection is closed in finally on
        /// every path.
        /// </summary>
        private Dictionary<int, int> CarregarRankingAreaAcesso()
        {
            var ranking = new Dictionary<int, int>();
            ConexionNpgsqlPostgreSQL conexion = new ConexionNpgsqlPostgreSQL();

            try
            {
                string sql = "SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso";

                using (NpgsqlCommand comando = new NpgsqlCommand(sql, conexion.getConexionPostgreSQL()))
                {
                    comando.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.g_LoginPasswordIdEmpresa);

                    using (NpgsqlDataReader reader = comando.ExecuteReader())
                    {
                        int posicao = 0;
                        while (reader.Read())
                        {
                            int idAreaAcesso = reader.GetInt32(reader.GetOrdinal("id_area_acesso"));
                            // A repeated id keeps its first position, but the counter still
                            // advances, so later areas keep their order number.
                            if (!ranking.ContainsKey(idAreaAcesso))
                            {
                                ranking[idAreaAcesso] = posicao;
                            }
                            posicao++;
                        }
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                Console.WriteLine("Erro ao carregar ranking area_acesso: " + ex.Message);
            }
            finally
            {
                conexion.closeConexionPostgreSQL();
            }

            return ranking;
        }



        /// <summary>
        /// Runs the ranking query on a thread-pool thread, then resumes on the UI thread to load
        /// the grid. A null result becomes an empty map, so lookups fall back to
        /// ObterPosicaoRanking.
        /// </summary>
        private async Task cargarAsync(string filtro = "")
        {
            Dictionary<int, int> ranking = null;
            await Task.Run(() => { ranking = CarregarRankingAreaAcesso(); });
            _rankingAreaAcesso = ranking ?? new Dictionary<int, int>();

            cargar(filtro);
        }

        /// <summary>
        /// Null until the first cargarAsync completes. Every lookup tolerates null by falling back
        /// to a per-area query.
        /// </summary>
        private Dictionary<int, int> _rankingAreaAcesso;

        /// <summary>
        /// Raises ClientSelected with column 1 as the name and column 0 as the id, then closes the
        /// form. A header double-click, with RowIndex below 0, does nothing.
        /// </summary>
        private void dgvDatos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (!ExecuteCellDoubleClick) return;
            if (e.RowIndex >= 0)
            {
                string clientName = dgvDatos.Rows[e.RowIndex].Cells[1].Value.ToString();
                string clientId = dgvDatos.Rows[e.RowIndex].Cells[0].Value.ToString();
               
                OnClientSelected(new ClientSelectedEventArgs { ClientName = clientName, ClientId = clientId });
                this.Close();
            }
        }

        // Evento para notificar que se seleccionó un cliente
        public event ClientSelectedEventHandler ClientSelected;

        // Delegado que define la firma del evento
        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);

        // Clase que contiene la información del cliente seleccionado
        public class ClientSelectedEventArgs : EventArgs
        {
            public string ClientName { get; set; }
            public string ClientId { get; set; }
        }

        /// <summary>
        /// With no subscribers the null-conditional call does nothing.
        /// </summary>
        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            ClientSelected?.Invoke(this, e);
        }


        /// <summary>
        /// Sets the initial toolbar for the user's own access area from matrix column 1. Each
        /// property read calls getVisibilidadeBotoesCRUDSistema again. A later grid click replaces
        /// these values with the row's area.
        /// </summary>
        private void cargarBotao()
        {
            complexClass objcomplexClass = new complexClass();

            _ = objcomplexClass.getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaFornecedorBanco, 1, 1, gv.GlobalVariables.g_IdAreaAcesso).visibilidadeTSBbAdicinar;
            _ = objcomplexClass.getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaFornecedorBanco, 1, 1, gv.GlobalVariables.g_IdAreaAcesso).visibilidadeTSBAlterar;
            _ = objcomplexClass.getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaFornecedorBanco, 1, 1, gv.GlobalVariables.g_IdAreaAcesso).visibilidadeTSBExcluir;
            _ = objcomplexClass.getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaFornecedorBanco, 1, 1, gv.GlobalVariables.g_IdAreaAcesso).visibilidadeTSBExcluirPerm;

            tsbAdicinar.Visible = objcomplexClass.getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaFornecedorBanco, 1, 1, gv.GlobalVariables.g_IdAreaAcesso).visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = objcomplexClass.getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaFornecedorBanco, 1, 1, gv.GlobalVariables.g_IdAreaAcesso).visibilidadeTSBAlterar;
            tsbExcluir.Visible = objcomplexClass.getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaFornecedorBanco, 1, 1, gv.GlobalVariables.g_IdAreaAcesso).visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = objcomplexClass.getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaFornecedorBanco, 1, 1, gv.GlobalVariables.g_IdAreaAcesso).visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = objcomplexClass.getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaFornecedorBanco, 1, 1, gv.GlobalVariables.g_IdAreaAcesso).visibilidadeTSBRecuperarExcluido;
        }

        /// <summary>
        /// DoubleBuffered is a protected DataGridView property, so reflection sets it to reduce
        /// repaint flicker. Each adjustment has its own catch, so a failure skips only that step.
        /// </summary>
        private void AplicarOtimizacoesVisuaisDgv()
        {
            try
            {
                if (dgvDatos == null) return;

                try
                {
                    var propDoubleBuffered = typeof(DataGridView).GetProperty(
                        "DoubleBuffered",
                        System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    if (propDoubleBuffered != null)
                    {
                        propDoubleBuffered.SetValue(dgvDatos, true);
                    }
                }
                catch
                {
                    // Segue sem bloqueio caso plataforma não permita ajuste.
                }

                try
                {
                    dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                }
                catch
                {
                    // Segue sem bloqueio caso plataforma não permita ajuste.
                }
            }
            catch
            {
                // Não bloqueia a abertura do formulário por ajustes visuais.
            }
        }

        /// <summary>
        /// With both flags at their default true, every load goes to the background virtual loader.
        /// The rest of the method is the synchronous path, used when virtual mode could not be
        /// configured or async is off.
        /// </summary>
        private void cargar(string filtro = "")
        {
            if (_virtualModoAtivo && _modoAssincrono)
            {
                cargarVirtualFornecedorBanco(filtro);
                return;
            }

            int fba_excluir = 0;
            int fba_ativo = 0;
            int visibilidadeFinal = 0;

            // Clears rows, the item list and the virtual caches before querying, so an empty
            // result leaves an empty grid.
            dgvDatos.Rows.Clear();
            dgvDatos.Refresh();
            mGetSetGlobal.Clear();
            PrepararCacheGridFornecedorBancoSeAtivo();

            mGetSetGlobal = mclassTblFornecedorBanco.consultaGetSetGlobal(filtro);

            complexClass objcomplexClass = new complexClass();
            for (int X = 0; X < mGetSetGlobal.Count(); X++) // O valor mínimo da lista é 0
            {
                dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                // Uses the preloaded ranking when present, otherwise queries the position for this
                // area.
                int areaAcesso = mGetSetGlobal[X].id_area_acesso;
                int posicao;
                if (_rankingAreaAcesso == null
                    || !_rankingAreaAcesso.TryGetValue(areaAcesso, out posicao))
                {
                    posicao = objcomplexClass.ObterPosicaoRanking(areaAcesso);
                }

                var item = mGetSetGlobal[X];
                fba_excluir = mGetSetGlobal[X].fba_excluir;
                fba_ativo = mGetSetGlobal[X].fba_ativo;
                // Passes the current row count as the number of rows shown so far.
                visibilidadeFinal = dgvDatos.Rows.Count;

                GetSetGlobal visi = objcomplexClass.getVisibilidadeLinhaDataGrid(X, posicao, fba_excluir, fba_ativo, visibilidadeFinal);

                // Only rows whose computed visibility is 1 reach the grid.
                if (visi.visibilidadeLinhaDataGrid == 1)
                {
                    if (_virtualModoAtivo)
                    {
                        // In virtual mode the row goes into the caches and is shown by
                        // AplicarCacheNoGridSeAtivo. Otherwise the data layer adds a real row.
                        AdicionarLinhaAoCacheFornecedorBanco(item, ObterCorLinhaFornecedorBanco(item));
                    }
                    else
                    {
                        mclassTblFornecedorBanco.AdicionarLinhaAoDataGridView(dgvDatos, item);
                    }
                }
            }

            AplicarCacheNoGridSeAtivo();
        }

        // O valor de ROW_HEIGTH pode ser ajustado para o tamanho desejado das linhas do DataGridView
        // Quanto maior o valor, maior a altura das linhas
        public static int ROW_HEIGTH = 20;

        /// <summary>
        /// Falls back to an immediate load while the timer does not exist yet. After that, each
        /// keystroke restarts the timer, so only the last pause of 300 ms triggers a load.
        /// </summary>
        private void txtBuscarFornecedorBanco_TextChangedComDebounce(object sender, EventArgs e)
        {
            if (_debounceBuscaTimer == null)
            {
                cargar(txtBuscarFornecedorBanco.Text.Trim());
                return;
            }

            _debounceUltimoTexto = txtBuscarFornecedorBanco.Text.Trim();
            _debounceBuscaTimer.Stop();
            _debounceBuscaTimer.Start();
        }

        /// <summary>
        /// Runs once. A Windows Forms Timer ticks on the UI thread, so the tick can touch the grid
        /// directly.
        /// </summary>
        private void InicializarDebounceBusca()
        {
            if (_debounceBuscaTimer != null) return;
            _debounceBuscaTimer = new Timer();
            _debounceBuscaTimer.Interval = DEBOUNCE_BUSCA_INTERVALO_MS;
            _debounceBuscaTimer.Tick += DebounceBuscaTimer_Tick;
        }

        /// <summary>
        /// Stopping first makes each pause produce one load. A tick after the form is disposed is
        /// ignored.
        /// </summary>
        private void DebounceBuscaTimer_Tick(object sender, EventArgs e)
        {
            _debounceBuscaTimer.Stop();
            if (!IsHandleCreated || IsDisposed) return;
            cargar(_debounceUltimoTexto);
        }

        /// <summary>
        /// Caches by area id only, so the other parameters must stay the same for every call, as
        /// they do in dgvDatos_CellClick. Entries stay for the form's lifetime. A result that fails
        /// the bounds checks has all five values false and is not cached.
        /// </summary>
        private GetSetGlobal GetVisibilidadeBotoesCRUDComCacheLocal(
            int posicaoIDFomularioMatrizParteSistema,
            int posicaoColunaLeituraPermissaoSistema,
            int posicaoColunaLeituraPostoAcesso,
            int idAreaAcesso)
        {
            if (_cacheVisibilidadeCRUDPorArea.TryGetValue(idAreaAcesso, out GetSetGlobal cached))
            {
                return cached;
            }

            int posicao;
            if (_rankingAreaAcesso == null
                || !_rankingAreaAcesso.TryGetValue(idAreaAcesso, out posicao))
            {
                posicao = new complexClass().ObterPosicaoRanking(idAreaAcesso);
            }

            if (gv.GlobalVariables.g_MatrizRolePermissaoPosto == null
                || gv.GlobalVariables.g_MatrizRole == null
                || posicao < 0
                || posicao >= gv.GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(0)
                || posicaoColunaLeituraPostoAcesso < 0
                || posicaoColunaLeituraPostoAcesso >= gv.GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(1)
                || posicaoIDFomularioMatrizParteSistema < 0
                || posicaoIDFomularioMatrizParteSistema >= gv.GlobalVariables.g_MatrizRole.GetLength(0)
                || posicaoColunaLeituraPermissaoSistema < 0
                || posicaoColunaLeituraPermissaoSistema >= gv.GlobalVariables.g_MatrizRole.GetLength(1))
            {
                return new GetSetGlobal
                {
                    visibilidadeTSBbAdicinar = false,
                    visibilidadeTSBAlterar = false,
                    visibilidadeTSBExcluir = false,
                    visibilidadeTSBExcluirPerm = false,
                    visibilidadeTSBRecuperarExcluido = false
                };
            }

            int permissaoFormSistema = gv.GlobalVariables.g_MatrizRole[posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema];

            bool permitAdicinar = false;
            bool permitAlterar = false;
            bool permitExcluir = false;
            bool permitExcluirPerm = false;
            bool permitRecuperarExcluido = false;

            // Nothing is granted unless the form-level cell is non-zero. Then each action needs
            // both the area's column and the role's column for that action to be non-zero.
            if (permissaoFormSistema != 0)
            {
                int permissaoAcaoGlobal = 0;
                // Columns 2 to 5 map in order to add, alter, delete and permanent delete. Example:
                // role columns 2 and 3 are 1 and 0, and area columns 2 and 3 are 1 and 1, so add
                // is granted and alter is not. At columns 6 and 7 the role value stays at column
                // 5's value and nothing is assigned.
                for (int i = 2; i < 8; i++)
                {
                    int permissaoPosto = gv.GlobalVariables.g_MatrizRolePermissaoPosto[posicao, i];
                    if (i < 6)
                    {
                        permissaoAcaoGlobal = gv.GlobalVariables.g_MatrizRole[posicaoIDFomularioMatrizParteSistema, i];
                    }

                    bool autorizado = (permissaoPosto != 0 && permissaoAcaoGlobal != 0);

                    if (i == 2)
                        permitAdicinar = autorizado;
                    else if (i == 3)
                        permitAlterar = autorizado;
                    else if (i == 4)
                        permitExcluir = autorizado;
                    else if (i == 5)
                        permitExcluirPerm = autorizado;
                }

                // Recovery uses role column 6 and area column 8. It is granted only when both
                // matrices are wide enough and both cells are non-zero.
                if (gv.GlobalVariables.g_MatrizRole.GetLength(1) > 6 && gv.GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(1) > 8)
                {
                    int permissaoAcaoGlobalRecExcl = gv.GlobalVariables.g_MatrizRole[posicaoIDFomularioMatrizParteSistema, 6];
                    permitRecuperarExcluido = (gv.GlobalVariables.g_MatrizRolePermissaoPosto[posicao, 8] != 0 && permissaoAcaoGlobalRecExcl != 0);
                }
            }

            var resultado = new GetSetGlobal
            {
                visibilidadeTSBbAdicinar = permitAdicinar,
                visibilidadeTSBAlterar = permitAlterar,
                visibilidadeTSBExcluir = permitExcluir,
                visibilidadeTSBExcluirPerm = permitExcluirPerm,
                visibilidadeTSBRecuperarExcluido = permitRecuperarExcluido
            };

            _cacheVisibilidadeCRUDPorArea[idAreaAcesso] = resultado;
            return resultado;
        }

        /// <summary>
        /// Runs once per form. It allocates the four row caches, turns on VirtualMode and hooks the
        /// value, paint and close handlers. Any failure switches the form to the non-virtual path.
        /// </summary>
        private void ConfigurarVirtualModeSeAtivo()
        {
            if (!_virtualModoAtivo) return;
            if (_virtualModoEventosRegistrados) return;

            try
            {
                _cacheLinhasGrid = new List<object[]>();
                _cacheCoresLinhas = new List<Color>();
                _cacheIdsFornecedorBancos = new List<int>();
                _cacheLinhaPublica = new List<bool>();
                dgvDatos.VirtualMode = true;
                dgvDatos.CellValueNeeded += DgvDatos_CellValueNeeded;
                dgvDatos.RowPrePaint += DgvDatos_RowPrePaint;
                FormClosed += frmFornecedorBanco_FormClosedVirtual;
                _virtualModoEventosRegistrados = true;
            }
            catch
            {
                _virtualModoAtivo = false;
            }
        }

        /// <summary>
        /// Clears the four parallel lists together, so an index still means the same row in each.
        /// RowCount is set to 0 so the grid stops asking for rows that no longer exist.
        /// </summary>
        private void PrepararCacheGridFornecedorBancoSeAtivo()
        {
            if (!_virtualModoAtivo) return;

            if (_cacheLinhasGrid == null) _cacheLinhasGrid = new List<object[]>();
            if (_cacheCoresLinhas == null) _cacheCoresLinhas = new List<Color>();
            if (_cacheIdsFornecedorBancos == null) _cacheIdsFornecedorBancos = new List<int>();
            if (_cacheLinhaPublica == null) _cacheLinhaPublica = new List<bool>();

            _cacheLinhasGrid.Clear();
            _cacheCoresLinhas.Clear();
            _cacheIdsFornecedorBancos.Clear();
            _cacheLinhaPublica.Clear();
            if (dgvDatos.VirtualMode)
            {
                dgvDatos.RowCount = 0;
            }
        }

        /// <summary>
        /// The array order must match the grid's column order, from Id through the three hidden
        /// access columns, because CellValueNeeded reads values by column index. The account number
        /// is always masked in the grid, whatever the user's permission. Principal shows "1" or
        /// blank.
        /// </summary>
        private void AdicionarLinhaAoCacheFornecedorBanco(GetSetGlobal item, Color cor)
        {
            if (!_virtualModoAtivo) return;
            if (item == null) return;

            object[] valores = new object[]
            {
                item.id_fornecedor_banco,
                item.fba_banco_nome,
                item.fba_titular,
                MascararSensivel(item.fba_numero_conta),
                item.fba_moeda_codigo,
                item.fba_tipo_conta,
                (item.fba_principal == 1 ? "1" : ""),
                item.fba_verificacao_situacao,
                item.lp_fk_id_area_acesso,
                item.lp_fk_id_posto_acesso,
                item.lp_fk_id_grupo_acesso
            };

            _cacheLinhasGrid.Add(valores);
            _cacheCoresLinhas.Add(cor);
            _cacheIdsFornecedorBancos.Add(item.id_fornecedor_banco);
            _cacheLinhaPublica.Add(EhLinhaPublicaDoSistema(item.fba_fk_id_empresa));
        }

        /// <summary>
        /// Setting RowCount makes the grid request values for the visible rows. The catch covers
        /// controls already gone while the form closes.
        /// </summary>
        private void AplicarCacheNoGridSeAtivo()
        {
            if (!_virtualModoAtivo) return;
            if (_cacheLinhasGrid == null) return;

            try
            {
                dgvDatos.RowCount = _cacheLinhasGrid.Count;
                dgvDatos.Invalidate();
            }
            catch
            {
                // Se algum controle estiver indisponivel no fechamento da tela, evita excecao nao tratada.
            }
        }

        /// <summary>
        /// The bounds checks cover requests made while RowCount and the caches are briefly out of
        /// step.
        /// </summary>
        private void DgvDatos_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (!_virtualModoAtivo) return;
            if (_cacheLinhasGrid == null) return;
            if (e.RowIndex < 0 || e.RowIndex >= _cacheLinhasGrid.Count) return;

            object[] linha = _cacheLinhasGrid[e.RowIndex];
            if (e.ColumnIndex < 0 || e.ColumnIndex >= linha.Length) return;

            e.Value = linha[e.ColumnIndex];
        }

        /// <summary>
        /// Deleted rows take the fixed HTML colour before the inactive check, so a row that is both
        /// gets the deleted colour. Color.Empty means the grid's default background.
        /// </summary>
        private Color ObterCorLinhaFornecedorBanco(GetSetGlobal item)
        {
            if (item.fba_excluir == 1)
            {
                return ColorTranslator.FromHtml("#FFB4B4");
            }
            if (item.fba_ativo == 0)
            {
                return Color.Yellow;
            }
            return Color.Empty;
        }

        /// <summary>
        /// Empty colours leave the row style untouched.
        /// </summary>
        private void DgvDatos_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            if (!_virtualModoAtivo) return;
            if (_cacheCoresLinhas == null) return;
            if (e.RowIndex < 0 || e.RowIndex >= _cacheCoresLinhas.Count) return;

            Color cor = _cacheCoresLinhas[e.RowIndex];
            if (cor == Color.Empty) return;

            dgvDatos.Rows[e.RowIndex].DefaultCellStyle.BackColor = cor;
        }

        /// <summary>
        /// Shows the progress bar and percent label at zero before the first load.
        /// </summary>
        private void InicializarIndicadoresProgressoGrid()
        {
            toolStripProgressBar.Visible = true;
            toolStripProgressBar.Value = 0;
            toolStripLabel.Visible = true;
            toolStripLabel.Text = "0%";
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + "0";
        }

        /// <summary>
        /// Recarrega o grid com o texto da busca a cada alteração.
        /// </summary>
        private void txtBuscarFornecedorBanco_TextChanged(object sender, EventArgs e)
        {
            // Reloads on every keystroke directly, without the debounce timer.
            cargar(txtBuscarFornecedorBanco.Text.Trim());
        }

        /// <summary>
        /// Fetches the full record by id for the detail panel, because the grid holds only a few
        /// columns and a masked account number. It then sets the toolbar from the permissions of
        /// the row's access area.
        /// </summary>
        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            int posicaoIDFomularioMatrizParteSistema = _posicaoMatrizParteSistemaFornecedorBanco;
            int posicaoColunaLeituraPermissaoSistema = 1;
            int posicaoColunaLeituraPostoAcesso = 1;

            if (e.RowIndex >= 0)
            {
                DataGridViewRow row = dgvDatos.Rows[e.RowIndex];

                txtIdFornecedorBanco.Text = Convert.ToString(row.Cells["Id"].Value);

                // Preenche o painel de detalhe (mais campos que as colunas da grade:
                // código interbancario, SWIFT/IBAN/ABA, país, moeda, verificação etc)
                // buscando o registro completo pelo id — mais direto que remontar a linha.
                if (int.TryParse(Convert.ToString(row.Cells["Id"].Value), out int idFornecedorBancoSel) && idFornecedorBancoSel > 0)
                {
                    PreencherPainelDetalhe(mclassTblFornecedorBanco.consultarFornecedorBancoPorId(idFornecedorBancoSel));
                }

                // The area comes from the hidden lp_fk_id_area_acesso column. A null cell converts
                // to 0.
                int lp_fk_id_area_acesso = Convert.ToInt32(row.Cells["lp_fk_id_area_acesso"].Value);
                bool linhaPublicaDoSistema = (_cacheLinhaPublica != null && e.RowIndex < _cacheLinhaPublica.Count && _cacheLinhaPublica[e.RowIndex]);
                // A system row would use the user's own area and hide every edit button.
                // EhLinhaPublicaDoSistema returns false for every row, so the row's area is used.
                if (linhaPublicaDoSistema)
                {
                    lp_fk_id_area_acesso = gv.GlobalVariables.g_IdAreaAcesso;
                }

                elementList.id_fornecedor_banco = Convert.ToInt32(row.Cells["Id"].Value);

                GetSetGlobal visibilidadeTSB = GetVisibilidadeBotoesCRUDComCacheLocal(
                    posicaoIDFomularioMatrizParteSistema,
                    posicaoColunaLeituraPermissaoSistema,
                    posicaoColunaLeituraPostoAcesso,
                    lp_fk_id_area_acesso);

                tsbAdicinar.Visible = visibilidadeTSB.visibilidadeTSBbAdicinar;
                tsbAlterar.Visible = visibilidadeTSB.visibilidadeTSBAlterar;
                tsbExcluir.Visible = visibilidadeTSB.visibilidadeTSBExcluir;
                tsbExcluirPerm.Visible = visibilidadeTSB.visibilidadeTSBExcluirPerm;
                tsbRecuperarExcluido.Visible = visibilidadeTSB.visibilidadeTSBRecuperarExcluido;

                if (linhaPublicaDoSistema)
                {
                    tsbAlterar.Visible = false;
                    tsbExcluir.Visible = false;
                    tsbExcluirPerm.Visible = false;
                    tsbRecuperarExcluido.Visible = false;
                }
            }
        }

        /// <summary>
        /// Confirms, reads the panel into elementList and runs two existence checks. The first
        /// covers this supplier, company and account among rows with fba_excluir 0; the second
        /// covers the same account in the company for any supplier. Every term of the condition
        /// except the third needs the first check to be false. Example: the same account under
        /// another supplier passes, while the same account already active under this supplier is
        /// refused. On success it sets HouveAlteracao, reloads unfiltered and clears the panel.
        /// </summary>
        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(LanguageManager.T("mb_19dbfdaab8"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                CargarDatosFornecedorBanco();

                complexClass classificaTestarexistenciaendBD = new complexClass();

                List<Tuple<string, string, string>> filterId = new List<Tuple<string, string, string>>
                {
                    Tuple.Create("fba_numero_conta", "=", elementList.fba_numero_conta),
                    Tuple.Create("fba_fk_id_fornecedor", "=", _idFornecedor.ToString()),
                    Tuple.Create("fba_excluir", "=", "0"),
                    Tuple.Create("fba_fk_id_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };

                List<Tuple<string, string, string>> filterTest_Id_Description = new List<Tuple<string, string, string>>
                {
                    Tuple.Create("fba_numero_conta", "=", elementList.fba_numero_conta),
                    Tuple.Create("fba_fk_id_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };

                bool existeRowTable = classificaTestarexistenciaendBD.fa_EntidadeExiste("fornecedor_banco", filterId);

                bool existeRowTableEcondicao = classificaTestarexistenciaendBD.fa_EntidadeExiste("fornecedor_banco", filterTest_Id_Description);

                var result = classificaTestarexistenciaendBD.fa_EntidadeExisteTesteLevenshtein("fornecedor_banco", filterTest_Id_Description);

                result = classificaTestarexistenciaendBD.fa_EntidadeExisteTesteLevenshtein("fornecedor_banco", filterTest_Id_Description);

                // Regra: aceita o cadastro se a conta NÃO existe POR (fornecedor, empresa)
                // OU existe em OUTRO fornecedor da MESMA empresa sem excluir=1.
                // Rejeita apenas quando há duplicata EXATA (mesmo fornecedor + mesma conta + mesma empresa).
                if (!existeRowTable && elementList.fba_numero_conta == "" ||
                   (!existeRowTable && elementList.fba_numero_conta != "") ||
                   (existeRowTable && !existeRowTableEcondicao && elementList.fba_numero_conta != "") ||
                   (!existeRowTable && existeRowTableEcondicao))
                {
                    if (mclassTblFornecedorBanco.agregarFornecedorBanco(elementList))
                    {
                        HouveAlteracao = true;
                        // Reloads with an empty filter even if the search box still holds text.
                        cargar("");
                        LimpiarDatosFornecedorBanco();
                    }
                    else
                    {
                        MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Copies every panel field into the shared elementList. The id comes from the read-only id
        /// box, with empty meaning 0. An unselected combo saves "" as the account type.
        /// </summary>
        private void CargarDatosFornecedorBanco()
        {
            if (txtIdFornecedorBanco.Text.Trim() != "")
            {
                elementList.id_fornecedor_banco = int.Parse(txtIdFornecedorBanco.Text.Trim());
            }
            else
            {
                elementList.id_fornecedor_banco = 0;
            }
            elementList.fba_fk_id_fornecedor = _idFornecedor;
            elementList.fba_banco_nome = txtBancoNome.Text.Trim();
            elementList.fba_titular = txtTitular.Text.Trim();
            elementList.fba_fk_id_pais_banco = (_idPaisBanco > 0) ? (int?)_idPaisBanco : null;
            elementList.fba_agencia = txtAgencia.Text.Trim();
            elementList.fba_tipo_conta = SlugSelecionado(cboTipoConta, SLUGS_TIPO_CONTA);
            elementList.fba_fk_id_moeda = _idMoeda;
            elementList.fba_codigo_banco = txtCodigoBanco.Text.Trim();
            elementList.fba_banco_intermediario = txtBancoIntermediario.Text.Trim();
            elementList.fba_conta_detracao = txtContaDetracao.Text.Trim();
            elementList.fba_principal = chkPrincipal.Checked ? 1 : 0;
            elementList.fba_verificacao_origem = txtVerificacaoOrigem.Text.Trim();
            elementList.fba_observacao = txtObservacao.Text.Trim();
            
            // With permission the boxes hold clear text and are saved as typed. Without it, the
            // loaded originals are saved; after LimparPainelDetalhe these are null.
            if (PodeVerSensivel())
            {
                // Usuário com permissão: os campos mostram o texto claro, grava o que foi digitado.
                elementList.fba_numero_conta          = txtNumeroConta.Text.Trim();
                elementList.fba_codigo_interbancario  = txtCodigoInterbancario.Text.Trim();
                elementList.fba_swift_bic             = txtSwiftBic.Text.Trim();
                elementList.fba_iban                  = txtIban.Text.Trim();
                elementList.fba_aba_routing           = txtAbaRouting.Text.Trim();

            }
            else
            {
                // Usuário sem permissão: os campos mostram o valor mascarado, então
                // regrava os valores originais carregados para não sobrescrevê-los
                // com a máscara.
                elementList.fba_numero_conta          = _sensivelOriginal.NumeroConta;
                elementList.fba_codigo_interbancario  = _sensivelOriginal.CodigoInterbancario;
                elementList.fba_swift_bic             = _sensivelOriginal.SwiftBic;
                elementList.fba_iban                  = _sensivelOriginal.Iban;
                elementList.fba_aba_routing           = _sensivelOriginal.AbaRouting;
            }


            // Runs last so the verification fields follow the combo's current selection.
            AplicarVerificacaoNoRegistro(elementList);
        }

        /// <summary>
        /// Clears the id box and the panel, so the next Add starts from an empty record.
        /// </summary>
        private void LimpiarDatosFornecedorBanco()
        {
            // Limpia los campos de texto en la interfaz (limpar los datos)
            txtIdFornecedorBanco.Text = "";
            LimparPainelDetalhe();
        }




        private void tsbAtualizar_Click(object sender, EventArgs e)
        {
            // Reloads keeping the current search text, unlike the empty filter used after saves.
            cargar(txtBuscarFornecedorBanco.Text.Trim());
        }

        private void tsbSair_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Clears the selection so the panel can be filled for a new account.
        /// </summary>
        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            txtIdFornecedorBanco.Text = "";
            LimparPainelDetalhe();
        }

        /// <summary>
        /// Same flow as Add, after validaDados. Both filters add id != own id, so the record's own
        /// account number does not count as a duplicate of itself.
        /// </summary>
        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (!validaDados())
                return;

            if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                CargarDatosFornecedorBanco();

                complexClass classificaTestarexistenciaendBD = new complexClass();

                List<Tuple<string, string, string>> filterId = new List<Tuple<string, string, string>>
                {
                    Tuple.Create("fba_numero_conta", "=", elementList.fba_numero_conta),
                    Tuple.Create("fba_fk_id_fornecedor", "=", _idFornecedor.ToString()),
                    Tuple.Create("id_fornecedor_banco", "!=", elementList.id_fornecedor_banco.ToString()),
                    Tuple.Create("fba_excluir", "=", "0"),
                    Tuple.Create("fba_fk_id_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };

                List<Tuple<string, string, string>> filterTest_Id_Description = new List<Tuple<string, string, string>>
                {
                    Tuple.Create("fba_numero_conta", "=", elementList.fba_numero_conta),
                    Tuple.Create("id_fornecedor_banco", "!=", elementList.id_fornecedor_banco.ToString()),
                    Tuple.Create("fba_fk_id_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };

                bool existeRowTable = classificaTestarexistenciaendBD.fa_EntidadeExiste("fornecedor_banco", filterId);

                bool existeRowTableEcondicao = classificaTestarexistenciaendBD.fa_EntidadeExiste("fornecedor_banco", filterTest_Id_Description);

                var result = classificaTestarexistenciaendBD.fa_EntidadeExisteTesteLevenshtein("fornecedor_banco", filterTest_Id_Description);

                result = classificaTestarexistenciaendBD.fa_EntidadeExisteTesteLevenshtein("fornecedor_banco", filterTest_Id_Description);

                // Mesma regra do Add: rejeita só com duplicata EXATA (mesmo fornecedor + mesma conta + mesma empresa).
                if (!existeRowTable && elementList.fba_numero_conta == "" ||
                   (!existeRowTable && elementList.fba_numero_conta != "") ||
                   (existeRowTable && !existeRowTableEcondicao && elementList.fba_numero_conta != "") ||
                   (!existeRowTable && existeRowTableEcondicao))
                {
                    if (mclassTblFornecedorBanco.alteraFornecedorBanco(elementList))
                    {
                        HouveAlteracao = true;
                        cargar("");
                        LimpiarDatosFornecedorBanco();
                    }
                    else
                    {
                        MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Validates the panel, confirms, then passes the whole panel record to
        /// excluirFornecedorBanco.
        /// </summary>
        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (!validaDados())
                return;

            if (MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                CargarDatosFornecedorBanco();

                if (mclassTblFornecedorBanco.excluirFornecedorBanco(elementList))
                {
                    HouveAlteracao = true;
                    cargar("");
                    LimpiarDatosFornecedorBanco();
                }
                else
                {
                    MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Requires a selected id and rereads the record from the database. Only rows with
        /// fba_excluir 1 can be recovered. Without a duplicate bank name among active rows it
        /// recovers directly after confirmation. Otherwise Yes renames and recovers, No deletes
        /// permanently, and Cancel, the default button, does nothing.
        /// </summary>
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            if (txtIdFornecedorBanco.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T("mb_11286bc617"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            CargarDatosFornecedorBanco();
            int idFornecedorBanco = elementList.id_fornecedor_banco;
            var fornecedorBancoData = mclassTblFornecedorBanco.consultarFornecedorBancoPorId(idFornecedorBanco);

            if (fornecedorBancoData == null)
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (fornecedorBancoData.fba_excluir != 1)
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (!mclassTblFornecedorBanco.fa_VerificaDuplicadoFornecedorBancoAtivo(idFornecedorBanco, fornecedorBancoData.fba_banco_nome))
            {
                if (MessageBox.Show(LanguageManager.T("mb_a324da4876"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    return;
                }

                if (mclassTblFornecedorBanco.recuperarExcluidoFornecedorBanco(idFornecedorBanco))
                {
                    HouveAlteracao = true;
                    cargar("");
                    LimpiarDatosFornecedorBanco();
                }
                else
                {
                    MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return;
            }

            DialogResult res = MessageBox.Show(
                LanguageManager.T("") + fornecedorBancoData.fba_banco_nome + "'.\n" +
                LanguageManager.T("mb_ebe060e3fe") + LanguageManager.T("") + LanguageManager.T("") + LanguageManager.T(""),
                gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3);

            if (res == DialogResult.Yes)
            {
                RenomearERecuperarFornecedorBanco(idFornecedorBanco, fornecedorBancoData.fba_banco_nome);
            }
            else if (res == DialogResult.No)
            {
                ExcluirPermanenteFornecedorBancoRecuperacaoBloqueada(idFornecedorBanco);
            }
        }

        /// <summary>
        /// Repeats the input box, prefilled with the current name, until the name has no active
        /// duplicate. An empty or cancelled entry, which InputBox returns as an empty string, ends
        /// without recovering.
        /// </summary>
        private void RenomearERecuperarFornecedorBanco(int idFornecedorBanco, string nomeAtual)
        {
            string input;
            while (true)
            {
                input = Microsoft.VisualBasic.Interaction.InputBox(
                    LanguageManager.T("mb_93414e4451"),
                    gv.GlobalVariables.g_TextoGeralMensagem, nomeAtual);
                input = (input ?? "").Trim();
                if (input == "") return;

                if (!mclassTblFornecedorBanco.fa_VerificaDuplicadoFornecedorBancoAtivo(idFornecedorBanco, input))
                    break;

                MessageBox.Show(LanguageManager.T("") + input + LanguageManager.T("mb_121c985456"),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            if (mclassTblFornecedorBanco.recuperarExcluidoComNovoNomeFornecedorBanco(idFornecedorBanco, input))
            {
                HouveAlteracao = true;
                cargar("");
                LimpiarDatosFornecedorBanco();
            }
            else
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Deletes the row by id through complexClass.excluirPermanente after its own confirmation.
        /// The link-guarded delete used by tsbExcluirPerm_Click is not called.
        /// </summary>
        private void ExcluirPermanenteFornecedorBancoRecuperacaoBloqueada(int idFornecedorBanco)
        {
            if (MessageBox.Show(
                    LanguageManager.T("mb_bb9ba22983"),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;

            complexClass objcomplexClass = new complexClass();

            if (objcomplexClass.excluirPermanente("fornecedor_banco", "id_fornecedor_banco", idFornecedorBanco))
            {
                cargar("");
                LimpiarDatosFornecedorBanco();
            }
            else
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private bool validaDados()
        {
            // Bank name, account number and currency are required. For a user without permission
            // the account box holds the mask, so the check passes whenever the stored number is
            // not empty.
            if (txtBancoNome.Text.Trim() == "" || txtNumeroConta.Text.Trim() == "" || _idMoeda <= 0)
            {
                MessageBox.Show(LanguageManager.T("frmFornecedorBanco_msg_obrigatorios"), gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Public counterpart of LimpiarDatosFornecedorBanco that other screens can call.
        /// </summary>
        public void limparDatos()
        {
            txtIdFornecedorBanco.Text = "";
            LimparPainelDetalhe();
        }

        /// <summary>
        /// Validates, then checks for linked records with the link map before asking. A failed
        /// check or any found link stops the delete. The delete itself runs with the same map, and
        /// its status picks the message. The grid is reloaded only on success.
        /// </summary>
        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            if (!validaDados()) return;
            CargarDatosFornecedorBanco();

            var guard = new complexClass().consultarVinculosInternos(_mapaVinculosInternosFornecedorBanco, elementList.id_fornecedor_banco);
            if (guard.Status != StatusConsultaVinculos.Sucesso)
            {
                MessageBox.Show(LanguageManager.T("cl_cad_erro_pre_checagem_vinculos"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (guard.Vinculos.Count > 0)
            {
                MessageBox.Show(LanguageManager.T("cl_cad_bloqueio_exclusao_efetiva_intro") + LanguageManager.T("cl_cad_bloqueio_exclusao_efetiva_rodape") + complexClass.FormatarListaVinculos(guard.Vinculos),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (MessageBox.Show(LanguageManager.T("cl_cad_confirma_exclusao_irreversivel"), gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                complexClass objcomplexClass = new complexClass();
                var result = objcomplexClass.excluirPermanenteComGuardaVinculos("fornecedor_banco", "id_fornecedor_banco", elementList.id_fornecedor_banco, _mapaVinculosInternosFornecedorBanco);

                switch (result.Status)
                {
                    case StatusExclusaoPermanente.Sucesso:
                        cargar("");
                        limparDatos();
                        break;
                    case StatusExclusaoPermanente.BloqueadoPorVinculos:
                        if (result.Vinculos.Count > 0)
                            MessageBox.Show(LanguageManager.T("cl_cad_bloqueio_exclusao_efetiva_intro") + LanguageManager.T("cl_cad_bloqueio_exclusao_efetiva_rodape") + complexClass.FormatarListaVinculos(result.Vinculos), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        else
                            MessageBox.Show(LanguageManager.T("cl_cad_bloqueio_exclusao_efetiva_intro") + LanguageManager.T("cl_cad_bloqueio_exclusao_efetiva_rodape_generico"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                    case StatusExclusaoPermanente.FalhaVerificacao:
                        MessageBox.Show(LanguageManager.T("cl_cad_bloqueio_exclusao_efetiva_intro") + LanguageManager.T("cl_cad_bloqueio_exclusao_efetiva_rodape_generico"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                    case StatusExclusaoPermanente.NadaExcluido:
                        MessageBox.Show(LanguageManager.T("mb_ed286ddc2c"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    default:
                        MessageBox.Show(LanguageManager.T("cl_cad_erro_exclusao_efetiva"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                }
            }
        }
    }
}
