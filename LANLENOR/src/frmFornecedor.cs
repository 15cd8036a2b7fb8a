/*
 * Runs the supplier registration form. The list comes from the supplier table through
 * classTblFornecedorCad, and the edit panel shows identification and commercial data. Each grid
 * load clears four parallel caches and bumps a generation counter. A single background worker then
 * reads pages of 200 rows, filters them by the access matrices and posts the visible rows to the
 * UI thread, which appends them to the caches the virtual grid reads. Clicking a row fills the
 * panel from the database and recomputes which CRUD buttons the row's access area allows. When
 * ChildFormOpacity is set, the form acts as a selector: save buttons are removed, and
 * double-clicking a row raises ClientSelected and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using Microsoft.VisualBasic;
using gv;

// Cadastro de fornecedores em um formulario: identificacao e dados
// comerciais ficam no painel do fornecedor; enderecos, contas bancarias e
// certificacoes abrem dialogos por cima desse painel. A grade usa modo
// virtual com carga assincrona paginada.
namespace LANLENOR
{
    public partial class frmFornecedor : Form, IFormularioTraduzivel
    {
        /// <summary>
        /// Ids picked through the country, currency and incoterm lookup dialogs; 0 means none, and
        /// CargarDatosFornecedor turns 0 into null before saving.
        /// </summary>
        private int _idPaisConstituicao = 0;
        private int _idMoeda = 0;
        private int _idIncoterm = 0;
        /// <summary>
        /// Data access used on the UI thread: the synchronous loads, the single-record lookups and
        /// every add, edit, delete and recover call.
        /// </summary>
        private classTblFornecedorCad mclassTblFornecedor;
        /// <summary>
        /// Single GetSetGlobal reused for each save. CargarDatosFornecedor overwrites its fields
        /// from the panel, and dgvDatos_CellClick sets its id.
        /// </summary>
        private GetSetGlobal elementList;
        /// <summary>
        /// Rows of the latest load. The synchronous path replaces it with the query result; the
        /// asynchronous path clears it and then appends each page's visible rows.
        /// </summary>
        private List<GetSetGlobal> mGetSetGlobal;
        /// <summary>
        /// One-shot search timer. Each keystroke restarts it, and it loads only after 300 ms
        /// without typing.
        /// </summary>
        private Timer _debounceBuscaTimer;
        private const int DEBOUNCE_BUSCA_INTERVALO_MS = 300;

        /// <summary>
        /// Each array's order is the item order of its combo, so SelectedIndex i maps to slugs[i].
        /// Slugs, not the translated texts, are what is read from and written to the supplier
        /// record.
        /// </summary>
        private static readonly string[] SLUGS_TIPO = new string[] { "produtos", "servicos", "ambos" };
        private static readonly string[] SLUGS_SITUACAO = new string[] { "ativo", "inativo", "bloqueado" };
        private static readonly string[] SLUGS_TIPO_ID_FISCAL = new string[] { "ruc", "cnpj", "cpf", "rut", "nit", "vat", "ein", "nif", "tax_id", "otro" };
        private static readonly string[] SLUGS_TIPO_DOC_FISCAL = new string[] { "factura", "boleta", "invoice", "nota_fiscal", "recibo", "otro" };
        private static readonly string[] SLUGS_IDIOMA = new string[] { "es-ES", "pt-BR", "en-US", "fr-FR", "de-DE", "it-IT", "hi-IN", "id-ID", "ja-JP", "ko-KR" };

        // Dependentes do fornecedor verificados antes do DELETE permanente;
        // todos os vinculos apontam para o id_fornecedor.
        private static readonly VinculoInternoDef[] _mapaVinculosInternosFornecedor = new VinculoInternoDef[]
        {
            VinculoInternoDef.Direto(LanguageManager.T("frmFornecedor_vinculo_enderecos"),
                "fornecedor_endereco", "fen_fk_id_fornecedor"),
            VinculoInternoDef.Direto(LanguageManager.T("frmFornecedor_vinculo_contas_bancarias"),
                "fornecedor_banco", "fba_fk_id_fornecedor"),
            VinculoInternoDef.Direto(LanguageManager.T("frmFornecedor_vinculo_certificacoes"),
                "fornecedor_certificacao", "fce_fk_id_fornecedor"),
            VinculoInternoDef.Direto(LanguageManager.T("frmFornecedor_vinculo_pessoas"),
                "pessoa", "pessoa_fk_id_fornecedor"),
            VinculoInternoDef.Direto(LanguageManager.T("tx_bf6ea2fded"),
                "produto_ordem_compra", "poc_fk_id_fornecedor"),
        };

        /// <summary>
        /// Entry point of IFormularioTraduzivel. Any exception while retranslating is logged
        /// through ErroHelper and swallowed, so a language switch never breaks the open form.
        /// </summary>
        public void AplicarIdioma()
        {
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmFornecedor.AplicarIdioma");
            }
        }

        /// <summary>
        /// Re-reads every caption from LanguageManager. It then rebuilds the combos, keeping each
        /// selection by slug, and reloads the grid with the current search text. The hidden lp_fk_*
        /// columns keep their designer headers. The vinculo labels in
        /// _mapaVinculosInternosFornecedor are static and were translated once when the type was
        /// first used, so they do not follow a language switch.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            tsbSair.Text = LanguageManager.T("frmFornecedor_tsbSair_Text");
            tsbSalvarEnviar.Text = LanguageManager.T("frmFornecedor_tsbSalvarEnviar_Text");
            tsbGuardar.Text = LanguageManager.T("frmFornecedor_tsbGuardar_Text");
            tsbAdicinar.Text = LanguageManager.T("frmFornecedor_tsbAdicinar_Text");
            tsbAlterar.Text = LanguageManager.T("frmFornecedor_tsbAlterar_Text");
            tsbExcluir.Text = LanguageManager.T("frmFornecedor_tsbExcluir_Text");
            tsbExcluirPerm.Text = LanguageManager.T("frmFornecedor_tsbExcluirPerm_Text");
            tsbRecuperarExcluido.Text = LanguageManager.T("frmFornecedor_tsbRecuperarExcluido_Text");
            tsbAtualizar.Text = LanguageManager.T("frmFornecedor_tsbAtualizar_Text");
            tsbClearUpload.Text = LanguageManager.T("frmFornecedor_tsbClearUpload_Text");
            tsbSendUpload.Text = LanguageManager.T("frmFornecedor_tsbSendUpload_Text");
            tsbAlterar.ToolTipText = LanguageManager.T("frmFornecedor_tsbAlterar_ToolTipText");
            tsbExcluir.ToolTipText = LanguageManager.T("frmFornecedor_tsbExcluir_ToolTipText");
            tsbExcluirPerm.ToolTipText = LanguageManager.T("frmFornecedor_tsbExcluirPerm_ToolTipText");
            tsbRecuperarExcluido.ToolTipText = LanguageManager.T("frmFornecedor_tsbRecuperarExcluido_ToolTipText");
            tsbAtualizar.ToolTipText = LanguageManager.T("frmFornecedor_tsbAtualizar_ToolTipText");
            tsbClearUpload.ToolTipText = LanguageManager.T("frmFornecedor_tsbClearUpload_ToolTipText");
            tsbAdicinar.ToolTipText = LanguageManager.T("frmFornecedor_tsbAdicinar_ToolTipText");
            Id.HeaderText = LanguageManager.T("frmFornecedor_Id_HeaderText");
            Codigo.HeaderText = LanguageManager.T("frmFornecedor_Codigo_HeaderText");
            RazaoSocial.HeaderText = LanguageManager.T("frmFornecedor_RazaoSocial_HeaderText");
            NomeComercial.HeaderText = LanguageManager.T("frmFornecedor_NomeComercial_HeaderText");
            Pais.HeaderText = LanguageManager.T("frmFornecedor_Pais_HeaderText");
            IdentificacaoFiscal.HeaderText = LanguageManager.T("frmFornecedor_IdentificacaoFiscal_HeaderText");
            TipoFornecedor.HeaderText = LanguageManager.T("frmFornecedor_TipoFornecedor_HeaderText");
            Situacao.HeaderText = LanguageManager.T("frmFornecedor_Situacao_HeaderText");
            lblBuscarFornecedor.Text = LanguageManager.T("frmFornecedor_lblBuscarFornecedor_Text");
            grpIdentificacao.Text = LanguageManager.T("frmFornecedor_grpIdentificacao_Text");
            grpComercial.Text = LanguageManager.T("frmFornecedor_grpComercial_Text");
            groupBox1.Text = LanguageManager.T("frmFornecedor_groupBox1_Text");
            lblId.Text = LanguageManager.T("frmFornecedor_lblId_Text");
            lblCodigo.Text = LanguageManager.T("frmFornecedor_lblCodigo_Text");
            lblOrigem.Text = LanguageManager.T("frmFornecedor_lblOrigem_Text");
            lblRazaoSocial.Text = LanguageManager.T("frmFornecedor_lblRazaoSocial_Text");
            lblNomeComercial.Text = LanguageManager.T("frmFornecedor_lblNomeComercial_Text");
            lblTipo.Text = LanguageManager.T("frmFornecedor_lblTipo_Text");
            lblSituacao.Text = LanguageManager.T("frmFornecedor_lblSituacao_Text");
            lblPais.Text = LanguageManager.T("frmFornecedor_lblPais_Text");
            lblTipoIdFiscal.Text = LanguageManager.T("frmFornecedor_lblTipoIdFiscal_Text");
            lblIdFiscal.Text = LanguageManager.T("frmFornecedor_lblIdFiscal_Text");
            lblIdFiscalOutro.Text = LanguageManager.T("frmFornecedor_lblIdFiscalOutro_Text");
            chkProvisorio.Text = LanguageManager.T("frmFornecedor_chkProvisorio_Text");
            lblSite.Text = LanguageManager.T("frmFornecedor_lblSite_Text");
            lblIdioma.Text = LanguageManager.T("frmFornecedor_lblIdioma_Text");
            lblObservacao.Text = LanguageManager.T("frmFornecedor_lblObservacao_Text");
            lblCategoria.Text = LanguageManager.T("frmFornecedor_lblCategoria_Text");
            lblDescricaoFornecimento.Text = LanguageManager.T("frmFornecedor_lblDescricaoFornecimento_Text");
            lblCondicaoPagamento.Text = LanguageManager.T("frmFornecedor_lblCondicaoPagamento_Text");
            lblMoeda.Text = LanguageManager.T("frmFornecedor_lblMoeda_Text");
            lblTipoDocFiscal.Text = LanguageManager.T("frmFornecedor_lblTipoDocFiscal_Text");
            lblPrazoMedioDias.Text = LanguageManager.T("frmFornecedor_lblPrazoMedioDias_Text");
            lblIncoterm.Text = LanguageManager.T("frmFornecedor_lblIncoterm_Text");
            lblObservacaoComercial.Text = LanguageManager.T("frmFornecedor_lblObservacaoComercial_Text");
            lblEnderecoFiscal.Text = LanguageManager.T("frmFornecedor_lblEnderecoFiscal_Text");
            btnEnderecos.Text = LanguageManager.T("frmFornecedor_btnEnderecos_Text");
            btnContasBancarias.Text = LanguageManager.T("frmFornecedor_btnContasBancarias_Text");
            btnCertificacoes.Text = LanguageManager.T("frmFornecedor_btnCertificacoes_Text");
            Text = LanguageManager.T("frmFornecedor_Form_Text");
            PopularTodosOsCombos();
            complexClass.reemitirTotalResultadoIdioma(tslTotalResultado);
            // The reload needs a live handle. Before the form has one, the first load comes from
            // frmFornecedor_Load.
            if (IsHandleCreated && !IsDisposed)
            {
                cargar(txtBuscarFornecedor.Text.Trim());
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad raises Load. frmFornecedor_Load is async and returns here at its first
            // await, so the grid load from AplicarIdioma can start before the area ranking is
            // filled. Ranking lookups then fall back to ObterPosicaoRanking.
            base.OnLoad(e);
            AplicarIdioma();
        }

        // Popula um combo fixo de slugs com textos traduzidos (chave =
        // prefixo + slug); a selecao atual se preserva por slug, nao por texto.
        private void PopularComboSlug(ComboBox combo, string[] slugs, string prefixoChave)
        {
            // Rebuilds the items as LanguageManager.T(prefix + slug). For example, SLUGS_SITUACAO
            // with "frmFornecedor_situacao_" yields the keys frmFornecedor_situacao_ativo,
            // _inativo and _bloqueado, in that order.
            if (combo == null)
            {
                return;
            }
            // The slug is read before Items.Clear, because clearing drops SelectedIndex to -1.
            // Example: index 1 of cboSituacao is "inativo", and it is selected again at index 1
            // after the refill.
            string slugAtual = SlugSelecionado(combo, slugs);
            combo.BeginUpdate();
            combo.Items.Clear();
            for (int i = 0; i < slugs.Length; i++)
            {
                combo.Items.Add(LanguageManager.T(prefixoChave + slugs[i]));
            }
            combo.EndUpdate();
            SelecionarSlug(combo, slugs, slugAtual);
        }

        // Campos de texto livre digitados sempre em maiusculas.
        private void AplicarMascaraMaiuscula()
        {
            // Only free-text boxes get CharacterCasing.Upper. txtCodigo and txtPrazoMedioDias are
            // left out, and so are the read-only lookup boxes.
            TextBox[] textoLivre = new TextBox[]
            {
                txtRazaoSocial, txtNomeComercial, txtIdentificacaoFiscal,
                txtIdFiscalOutro, txtSite, txtObservacao, txtCategoria,
                txtDescricaoFornecimento, txtCondicaoPagamento,
                txtObservacaoComercial
            };
            for (int i = 0; i < textoLivre.Length; i++)
            {
                if (textoLivre[i] != null)
                {
                    textoLivre[i].CharacterCasing = CharacterCasing.Upper;
                }
            }
        }

        /// <summary>
        /// Called on load and on every language switch. Each combo keeps its current selection
        /// through PopularComboSlug.
        /// </summary>
        private void PopularTodosOsCombos()
        {
            PopularComboSlug(cboTipo, SLUGS_TIPO, "frmFornecedor_tipo_");
            PopularComboSlug(cboSituacao, SLUGS_SITUACAO, "frmFornecedor_situacao_");
            PopularComboSlug(cboTipoIdFiscal, SLUGS_TIPO_ID_FISCAL, "frmFornecedor_docfiscal_");
            PopularComboSlug(cboTipoDocFiscal, SLUGS_TIPO_DOC_FISCAL, "frmFornecedor_docemitido_");
            PopularComboSlug(cboIdioma, SLUGS_IDIOMA, "frmFornecedor_idioma_");
        }

        /// <summary>
        /// Maps the combo's SelectedIndex back to its slug. No selection (-1), or an index past the
        /// slug array, gives "", which validaDados treats as "not chosen".
        /// </summary>
        private static string SlugSelecionado(ComboBox combo, string[] slugs)
        {
            if (combo == null)
            {
                return "";
            }
            int indice = combo.SelectedIndex;
            if (indice < 0 || indice >= slugs.Length)
            {
                return "";
            }
            return slugs[indice];
        }

        /// <summary>
        /// Inverse of SlugSelecionado, used when filling the panel from a database row and after a
        /// combo rebuild.
        /// </summary>
        private static void SelecionarSlug(ComboBox combo, string[] slugs, string slug)
        {
            if (combo == null)
            {
                return;
            }
            // A null or empty slug from the record clears the selection instead of keeping the
            // previous supplier's value.
            if (string.IsNullOrEmpty(slug))
            {
                combo.SelectedIndex = -1;
                return;
            }
            for (int i = 0; i < slugs.Length; i++)
            {
                // Case-insensitive, so a stored "ATIVO" still selects index 0 of cboSituacao.
                if (string.Equals(slugs[i], slug, StringComparison.OrdinalIgnoreCase))
                {
                    // If the slug is found but the combo has fewer items than its index, the
                    // selection is left as it was.
                    if (i < combo.Items.Count)
                    {
                        combo.SelectedIndex = i;
                    }
                    return;
                }
            }
            // A slug that is not in the array, such as an unknown value saved in the record,
            // leaves the combo with no selection.
            combo.SelectedIndex = -1;
        }

        // Preenche o painel global a partir do fornecedor selecionado no
        // grid. O detalhe completo vem da tabela via TblFornecedor.
        private void PreencherPainelDetalhe(GetSetGlobal f)
        {
            // A null record, for example when consultarFornecedorPorId finds no row, clears the
            // panel. txtIdFornecedor keeps whatever the caller put in it.
            if (f == null)
            {
                LimparPainelDetalhe();
                return;
            }
            // Every string field is null-coalesced to "", so a missing column never shows "null"
            // and never throws on assignment.
            txtIdFornecedor.Text = f.id_fornecedor.ToString();
            txtCodigo.Text = f.for_codigo ?? "";
            txtRazaoSocial.Text = f.for_razao_social ?? "";
            txtNomeComercial.Text = f.for_nome_comercial ?? "";
            txtIdentificacaoFiscal.Text = f.for_identificacao_fiscal ?? "";
            txtIdFiscalOutro.Text = f.for_identificacao_fiscal_outro ?? "";
            txtSite.Text = f.for_site ?? "";
            txtObservacao.Text = f.for_observacao ?? "";
            txtCategoria.Text = f.for_categoria ?? "";
            txtDescricaoFornecimento.Text = f.for_descricao_fornecimento ?? "";
            txtCondicaoPagamento.Text = f.for_condicao_pagamento ?? "";
            txtObservacaoComercial.Text = f.for_observacao_comercial ?? "";
            // A null prazo leaves the box empty. CargarDatosFornecedor turns an empty or
            // non-numeric box back into null.
            txtPrazoMedioDias.Text = f.for_prazo_medio_dias.HasValue ? f.for_prazo_medio_dias.Value.ToString() : "";
            // Only the value 1 checks the box; 0, or any other stored value, leaves it unchecked.
            chkProvisorio.Checked = f.for_cadastro_provisorio == 1;
            SelecionarSlug(cboTipo, SLUGS_TIPO, f.for_tipo);
            SelecionarSlug(cboSituacao, SLUGS_SITUACAO, f.for_situacao);
            SelecionarSlug(cboTipoIdFiscal, SLUGS_TIPO_ID_FISCAL, f.for_tipo_identificacao_fiscal);
            SelecionarSlug(cboTipoDocFiscal, SLUGS_TIPO_DOC_FISCAL, f.for_tipo_documento_fiscal);
            SelecionarSlug(cboIdioma, SLUGS_IDIOMA, f.for_idioma);
            // The hidden lookup ids are restored together with their display texts, so saving
            // without reopening a lookup keeps the stored country, currency and incoterm.
            _idPaisConstituicao = f.for_fk_id_pais_constituicao ?? 0;
            _idMoeda = f.for_fk_id_moeda ?? 0;
            _idIncoterm = f.for_fk_id_incoterm ?? 0;
            txtPaisConstituicao.Text = f.for_pais_nome ?? "";
            txtMoeda.Text = f.for_moeda_codigo ?? "";
            txtIncoterm.Text = f.for_incoterm_sigla ?? "";
            // Origem is shown as a translated label, not as the raw slug.
            txtOrigem.Text = RotuloOrigem(f.for_origem);
            txtEnderecoFiscal.Text = f.for_endereco_fiscal ?? "";
        }

        /// <summary>
        /// Resets every panel field, the combos and the three lookup ids. It leaves txtIdFornecedor
        /// alone; LimpiarDatosFornecedor, limparDatos and tsbClearUpload_Click clear that
        /// themselves.
        /// </summary>
        private void LimparPainelDetalhe()
        {
            txtCodigo.Text = "";
            txtRazaoSocial.Text = "";
            txtNomeComercial.Text = "";
            txtIdentificacaoFiscal.Text = "";
            txtIdFiscalOutro.Text = "";
            txtSite.Text = "";
            txtObservacao.Text = "";
            txtCategoria.Text = "";
            txtDescricaoFornecimento.Text = "";
            txtCondicaoPagamento.Text = "";
            txtObservacaoComercial.Text = "";
            txtPrazoMedioDias.Text = "";
            txtPaisConstituicao.Text = "";
            txtMoeda.Text = "";
            txtIncoterm.Text = "";
            txtOrigem.Text = "";
            txtEnderecoFiscal.Text = "";
            chkProvisorio.Checked = false;
            cboTipo.SelectedIndex = -1;
            cboSituacao.SelectedIndex = -1;
            cboTipoIdFiscal.SelectedIndex = -1;
            cboTipoDocFiscal.SelectedIndex = -1;
            cboIdioma.SelectedIndex = -1;
            _idPaisConstituicao = 0;
            _idMoeda = 0;
            _idIncoterm = 0;
        }

        // Rotulo traduzido da procedencia do registro; slug vazio
        // cai em "no_definido".
        private static string RotuloOrigem(string slug)
        {
            // Example: null or "" becomes the key "frmFornecedor_origem_no_definido"; "x" becomes
            // "frmFornecedor_origem_x".
            if (string.IsNullOrEmpty(slug))
            {
                slug = "no_definido";
            }
            return LanguageManager.T("frmFornecedor_origem_" + slug);
        }

        // Consultas de pais, moeda e incoterm em modo somente consulta;
        // ao retornar o texto exibido e o id guardado para o salvamento.
        private void btnPaisConstituicao_Click(object sender, EventArgs e)
        {
            // Opens the country list modally with the same selector properties this form reads
            // from its own callers.
            frmPais frm = new frmPais();
            frm.ChildFormOpacity = 0.9;
            frm.PanelEditVisible = false;
            frm.PanelToolStripVisible = true;
            frm.OcultarBotoesAcao = true;
            frmPais.ClientSelectedEventHandler handler =
                (object s, frmPais.ClientSelectedEventArgs ev) =>
                {
                    int novoId;
                    // A ClientId that does not parse as an int keeps the previous id, but the
                    // displayed text is still replaced by ClientName.
                    if (int.TryParse(ev.ClientId, out novoId))
                    {
                        _idPaisConstituicao = novoId;
                    }
                    txtPaisConstituicao.Text = ev.ClientName;
                };
            // The handler is attached only while the modal dialog is open. Closing the dialog
            // without picking a row changes neither the id nor the text.
            frm.ClientSelected += handler;
            frm.ShowDialog(this);
            frm.ClientSelected -= handler;
        }

        private void btnMoeda_Click(object sender, EventArgs e)
        {
            // Same selector pattern as the country lookup, storing the chosen id in _idMoeda and
            // the name in txtMoeda.
            frmMoeda frm = new frmMoeda();
            frm.ChildFormOpacity = 0.9;
            frm.PanelEditVisible = false;
            frm.PanelToolStripVisible = true;
            frm.OcultarBotoesAcao = true;
            frmMoeda.ClientSelectedEventHandler handler =
                (object s, frmMoeda.ClientSelectedEventArgs ev) =>
                {
                    int novoId;
                    if (int.TryParse(ev.ClientId, out novoId))
                    {
                        _idMoeda = novoId;
                    }
                    txtMoeda.Text = ev.ClientName;
                };
            frm.ClientSelected += handler;
            frm.ShowDialog(this);
            frm.ClientSelected -= handler;
        }

        private void btnIncoterm_Click(object sender, EventArgs e)
        {
            // Same selector pattern, storing the chosen id in _idIncoterm and the name in
            // txtIncoterm.
            frmIncoterm frm = new frmIncoterm();
            frm.ChildFormOpacity = 0.9;
            frm.PanelEditVisible = false;
            frm.PanelToolStripVisible = true;
            frm.OcultarBotoesAcao = true;
            frmIncoterm.ClientSelectedEventHandler handler =
                (object s, frmIncoterm.ClientSelectedEventArgs ev) =>
                {
                    int novoId;
                    if (int.TryParse(ev.ClientId, out novoId))
                    {
                        _idIncoterm = novoId;
                    }
                    txtIncoterm.Text = ev.ClientName;
                };
            frm.ClientSelected += handler;
            frm.ShowDialog(this);
            frm.ClientSelected -= handler;
        }

        /// <summary>
        /// The incoterm is optional: clearing it sets the id to 0, which CargarDatosFornecedor
        /// saves as null.
        /// </summary>
        private void btnLimparIncoterm_Click(object sender, EventArgs e)
        {
            _idIncoterm = 0;
            txtIncoterm.Text = "";
        }

        // Dialogos de enderecos, contas bancarias e certificacoes sempre
        // sobre o fornecedor do painel; recarrega grid e painel ao sair
        // com alteracao.
        private bool FornecedorSelecionado()
        {
            // Gate for the three child dialogs. An empty, non-numeric, zero or negative id shows
            // the "select a supplier" message and returns false. Example: "" or "0" is rejected,
            // "15" passes.
            int idFornecedor;
            if (int.TryParse(txtIdFornecedor.Text.Trim(), out idFornecedor) && idFornecedor > 0)
            {
                return true;
            }
            MessageBox.Show(LanguageManager.T("frmFornecedor_msg_selecione_fornecedor"),
                GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return false;
        }

        private void btnEnderecos_Click(object sender, EventArgs e)
        {
            if (!FornecedorSelecionado())
            {
                return;
            }
            // int.Parse cannot fail here, because FornecedorSelecionado has just parsed the same
            // trimmed text.
            int idFornecedor = int.Parse(txtIdFornecedor.Text.Trim());
            using (frmFornecedorEndereco dlg = new frmFornecedorEndereco(idFornecedor, txtRazaoSocial.Text))
            {
                dlg.ShowDialog(this);
                // HouveAlteracao is read after ShowDialog returns and before the using block
                // disposes the dialog.
                if (dlg.HouveAlteracao)
                {
                    cargar(txtBuscarFornecedor.Text.Trim());
                    // Only the address dialog also refreshes the panel from the database, in
                    // addition to reloading the grid.
                    PreencherPainelDetalhe(mclassTblFornecedor.consultarFornecedorPorId(idFornecedor));
                }
            }
        }

        private void btnContasBancarias_Click(object sender, EventArgs e)
        {
            if (!FornecedorSelecionado())
            {
                return;
            }
            // Passes the panel's id and razao social to the bank-account dialog; only the grid is
            // reloaded afterwards.
            using (frmFornecedorBanco dlg = new frmFornecedorBanco(
                int.Parse(txtIdFornecedor.Text.Trim()), txtRazaoSocial.Text))
            {
                dlg.ShowDialog(this);
                if (dlg.HouveAlteracao)
                {
                    cargar(txtBuscarFornecedor.Text.Trim());
                }
            }
        }

        private void btnCertificacoes_Click(object sender, EventArgs e)
        {
            if (!FornecedorSelecionado())
            {
                return;
            }
            // Passes the panel's id and razao social to the certification dialog; only the grid is
            // reloaded afterwards.
            using (frmFornecedorCertificacao dlg = new frmFornecedorCertificacao(
                int.Parse(txtIdFornecedor.Text.Trim()), txtRazaoSocial.Text))
            {
                dlg.ShowDialog(this);
                if (dlg.HouveAlteracao)
                {
                    cargar(txtBuscarFornecedor.Text.Trim());
                }
            }
        }

        private static bool EhLinhaPublicaDoSistema(int idEmpresaDaLinha)
        {
            return false;
        }

        // Linha publica so aparece se o usuario acessa o modulo de
        // fornecedores (coluna 0 da matriz do sistema).
        private static bool UsuarioAcessaModuloDoFormulario()
        {
            // With no role matrix, with row _posicaoMatrizParteSistemaFornecedor outside it, or
            // with no columns, access is denied. Otherwise any non-zero value in column 0 of that
            // row grants it.
            if (GlobalVariables.g_MatrizRole == null
                || _posicaoMatrizParteSistemaFornecedor >= GlobalVariables.g_MatrizRole.GetLength(0)
                || GlobalVariables.g_MatrizRole.GetLength(1) < 1)
            {
                return false;
            }
            return GlobalVariables.g_MatrizRole[_posicaoMatrizParteSistemaFornecedor, 0] != 0;
        }
        /// <summary>
        /// Guards the fields shared by the UI thread and the background load: the pending filter,
        /// the generation, the running flag and the closed flag.
        /// </summary>
        private readonly object _lockCargaVirtual = new object();
        /// <summary>
        /// Latest filter requested. The worker reads it at the start of each pass, so only the
        /// newest search text is loaded.
        /// </summary>
        private string _filtroPendenteVirtual = "";
        /// <summary>
        /// Lets a caller turn off the select-and-close behaviour on double-click; it is true by
        /// default.
        /// </summary>
        public bool ExecuteCellDoubleClick { get; set; } = true;
        /// <summary>
        /// Row height applied to the template by AplicarOtimizacoesVisuaisDgv and by the
        /// synchronous load. It is public and static, so one assignment affects every instance.
        /// </summary>
        public static int ROW_HEIGTH = 20;

        private string _debounceUltimoTexto = string.Empty;
        /// <summary>
        /// Both flags together send cargar to the paged background load.
        /// ConfigurarVirtualModeSeAtivo clears _virtualModoAtivo if the virtual-mode setup throws.
        /// </summary>
        private bool _virtualModoAtivo = true;
        private bool _modoAssincrono = true;

        /// <summary>
        /// Four parallel lists, where index i is grid row i: the cell values, the back colour, the
        /// supplier id and the public-row flag. They are cleared together and appended together.
        /// </summary>
        private List<object[]> _cacheLinhasGrid;
        private List<Color> _cacheCoresLinhas;
        private List<int> _cacheidsFornecedores;
        private List<bool> _cacheLinhaPublica;
        /// <summary>
        /// Keeps CellValueNeeded, RowPrePaint and FormClosed from being subscribed twice.
        /// </summary>
        private bool _virtualModoEventosRegistrados;

        /// <summary>
        /// Page size of the paged queries. A page shorter than this ends the paging loop.
        /// </summary>
        private const int _pageSizeVirtual = 200;
        private const int _posicaoMatrizParteSistemaCliente = 2;
        /// <summary>
        /// Row of g_MatrizRole that holds this form's permissions, used for both button and row
        /// visibility.
        /// </summary>
        private const int _posicaoMatrizParteSistemaFornecedor = 39;

        /// <summary>
        /// Incremented on each requested load. Pages, progress updates and worker passes tagged
        /// with an older value are dropped.
        /// </summary>
        private int _geracaoCargaVirtual;
        /// <summary>
        /// True while a worker task is running, so further requests only update the filter and
        /// generation instead of starting a second task.
        /// </summary>
        private bool _cargaVirtualEmAndamento;
        private bool _formEncerradoVirtual;
        /// <summary>
        /// Separate instance used only by the background load, so the worker never shares
        /// mclassTblFornecedor with the UI thread.
        /// </summary>
        private classTblFornecedorCad mclassTblFornecedorAsync;

        /// <summary>
        /// Maps an access-area id to its position in the company's id-ordered area list. It stays
        /// null until cargarAsync finishes.
        /// </summary>
        private Dictionary<int, int> _rankingAreaAcesso;
        /// <summary>
        /// Button visibility already computed per access area, so repeated row clicks in the same
        /// area skip the matrix walk.
        /// </summary>
        private Dictionary<int, GetSetGlobal> _cacheVisibilidadeCRUDPorArea = new Dictionary<int, GetSetGlobal>();

        public frmFornecedor()
        {
            // InitializeComponent must run first so that every control referenced below exists.
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            // Double-click is wired here, not in the designer; it drives the selector behaviour in
            // dgvDatos_CellDoubleClick.
            dgvDatos.CellDoubleClick += dgvDatos_CellDoubleClick;
            mclassTblFornecedor = new classTblFornecedorCad();
            mclassTblFornecedorAsync = new classTblFornecedorCad();
            elementList = new GetSetGlobal();
            mGetSetGlobal = new List<GetSetGlobal>();
        }

        private void txtCodigo_TextChanged(object sender, EventArgs e)
        {
            // Uppercases the code and moves the caret to the end, because reassigning Text would
            // otherwise put the caret back at the start.
            txtCodigo.Text = txtCodigo.Text.ToUpper();
            txtCodigo.SelectionStart = txtCodigo.Text.Length;
        }

        private void txtRazaoSocial_TextChanged(object sender, EventArgs e)
        {
            // Same uppercase-and-caret step for the razao social box.
            txtRazaoSocial.Text = txtRazaoSocial.Text.ToUpper();
            txtRazaoSocial.SelectionStart = txtRazaoSocial.Text.Length;
        }

        /// <summary>
        /// Selector settings a caller assigns before showing the form. ChildFormOpacity above 0
        /// turns selector mode on, and the two panel flags are applied only in that mode.
        /// </summary>
        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }
        /// <summary>
        /// Raised on double-click with Id, Codigo and RazaoSocial of the row, just before the form
        /// closes.
        /// </summary>
        public event ClientSelectedEventHandler ClientSelected;

        public class ClientSelectedEventArgs : EventArgs
        {
            public string ClientName { get; set; }
            public string ClientId { get; set; }
            public string ClientRazaoSocial { get; set; }
        }
        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);

        private async void frmFornecedor_Load(object sender, EventArgs e)
        {
            // The order matters. CRUD visibility is set first, then selector mode removes the save
            // buttons, and virtual mode and its caches are set up before the first load fills
            // them.
            cargarBotao();
            RemoverBotoesGravacaoSeletor();
            AplicarOtimizacoesVisuaisDgv();
            ConfigurarVirtualModeSeAtivo();
            InicializarIndicadoresProgressoGrid();
            InicializarDebounceBusca();
            PopularTodosOsCombos();
            AplicarMascaraMaiuscula();

            // Waits for the area ranking to load off the UI thread, then starts the grid load with
            // no filter.
            await cargarAsync(""); // carga inicial da grade virtual

            // Selector mode is applied only after the initial load has been started, switching the
            // edit panel and toolbar to what the caller asked for.
            if (ChildFormOpacity > 0)
            {
                base.Opacity = ChildFormOpacity;
                // Modo seletor: painel de edicao e barra de ferramentas
                // seguem as propriedades definidas pelo chamador.
                pnlEdicaoFornecedor.Visible = PanelEditVisible;
                pnl_toolStrip.Visible = PanelToolStripVisible;
            }
            // Runs last, so it strips whatever buttons are still on the toolbar after cargarBotao
            // and RemoverBotoesGravacaoSeletor.
            AplicarOcultacaoDeBotoesAcao();
        }

        // Modo seletor: os botoes de gravacao sao removidos da barra.
        private void RemoverBotoesGravacaoSeletor()
        {
            // ChildFormOpacity is 0 unless a caller sets it, so normal use keeps every button.
            if (ChildFormOpacity <= 0) { return; }
            ToolStripItem[] gravacao = new ToolStripItem[]
            {
                tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm,
                tsbRecuperarExcluido, tsbSalvarEnviar, tsbGuardar,
                tsbSendUpload
            };
            for (int i = 0; i < gravacao.Length; i++)
            {
                // Items are removed rather than hidden, so the Visible assignments in
                // dgvDatos_CellClick cannot bring them back.
                if (gravacao[i] != null && toolStrip1.Items.Contains(gravacao[i]))
                {
                    toolStrip1.Items.Remove(gravacao[i]);
                }
            }
        }

        /// <summary>
        /// When true, every ToolStripButton is removed, including exit, refresh and clear.
        /// Progress, labels and separators stay.
        /// </summary>
        public bool OcultarBotoesAcao { get; set; }

        private void AplicarOcultacaoDeBotoesAcao()
        {
            if (!OcultarBotoesAcao)
            {
                return;
            }
            // Walks backwards so that RemoveAt does not shift the items still to be visited.
            // Forward iteration over buttons at indexes 5 and 6 would skip the second one.
            for (int i = toolStrip1.Items.Count - 1; i >= 0; i--)
            {
                if (toolStrip1.Items[i] is ToolStripButton)
                {
                    toolStrip1.Items.RemoveAt(i);
                }
            }
        }
        // METODO PARA CARREGAR RANKING DE AREA ACESSO COM CONEXAO PROPRIA (ASSINC)
        private Dictionary<int, int> CarregarRankingAreaAcesso()
        {
            // Runs on a pool thread through cargarAsync, with its own PostgreSQL connection.
            Dictionary<int, int> ranking = new Dictionary<int, int>();
            ConexionNpgsqlPostgreSQL conexao = new ConexionNpgsqlPostgreSQL();
            try
            {
                // Areas of the logged company in ascending id order. Example: ids 4, 7 and 9 give
                // {4:0, 7:1, 9:2}.
                const string query = "SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso";
                using (NpgsqlCommand command = new NpgsqlCommand(query, conexao.getConexionPostgreSQL()))
                {
                    command.Parameters.AddWithValue("@idEmpresa", GlobalVariables.g_LoginPasswordIdEmpresa);
                    using (NpgsqlDataReader reader = command.ExecuteReader())
                    {
                        // pos advances for every row read, so a repeated id keeps its first
                        // position and the ids after it keep their row positions.
                        int pos = 0;
                        while (reader.Read())
                        {
                            int id = reader.GetInt32(reader.GetOrdinal("id_area_acesso"));
                            if (!ranking.ContainsKey(id))
                            {
                                ranking[id] = pos; // primeiro registro = posicao 0 (prioridade maxima)
                            }
                            pos++;
                        }
                    }
                }
            }
            catch (NpgsqlException e)
            {
                // A database error is only written to the console. The caller gets the rows read
                // so far, or an empty dictionary, and ranking lookups fall back to
                // ObterPosicaoRanking.
                Console.WriteLine("Erro ao carregar ranking area_acesso: " + e.Message);
            }
            finally
            {
                // The connection is closed on both success and failure.
                conexao.closeConexionPostgreSQL();
            }
            return ranking;
        }

        // METODO ASSINCRONO PARA INICIALIZAR A CARGA DO USUARIO
        private async Task cargarAsync(string filtro = "")
        {
            // Calcula ranking em thread de background -- mantem UI responsiva
            Dictionary<int, int> ranking = null;
            // Only the ranking query leaves the UI thread. cargar below runs back on the UI thread
            // after the await.
            await Task.Run(() => { ranking = CarregarRankingAreaAcesso(); });
            // A null result becomes an empty dictionary, so later lookups miss and fall back
            // instead of failing.
            _rankingAreaAcesso = ranking ?? new Dictionary<int, int>();
            cargar(filtro);
        }
        private void dgvDatos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header double-clicks (RowIndex -1) are ignored.
            if (!ExecuteCellDoubleClick) { return; }
            if (e.RowIndex >= 0)
            {
                // ClientName carries column 1, which is Codigo in the designer order. ClientId
                // carries column 0 (Id), and ClientRazaoSocial carries column 2. In virtual mode
                // these reads go through CellValueNeeded to the row cache.
                string selectedClientName = dgvDatos.Rows[e.RowIndex].Cells[1].Value.ToString();
                string selectedClientId = dgvDatos.Rows[e.RowIndex].Cells[0].Value.ToString();
                // A coluna 2 traz a razao social para o chamador.
                string selectedClientRazaoSocial = Convert.ToString(dgvDatos.Rows[e.RowIndex].Cells[2].Value);
                OnClientSelected(new ClientSelectedEventArgs
                {
                    ClientName = selectedClientName,
                    ClientId = selectedClientId,
                    ClientRazaoSocial = selectedClientRazaoSocial
                });
                // The form closes right after the event, so subscribers must read the event
                // arguments synchronously.
                Close();
            }
        }

        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            // With no subscriber the event is skipped and the form still closes.
            ClientSelected?.Invoke(this, e);
        }

        private void cargarBotao()
        {
            // Sets the initial CRUD visibility for the logged area. It uses row
            // _posicaoMatrizParteSistemaFornecedor, column 1 of the system matrix and column 1 of
            // the access-post matrix. Save and send buttons are not touched.
            complexClass complexClassInstance = new complexClass();
            // Visibilidade dos botoes vem da matriz por modulo.
            int posicaoIDFomularioMatrizParteSistema = _posicaoMatrizParteSistemaFornecedor;
            int posicaoColunaLeituraPermissaoSistema = 1;
            int posicaoColunaLeituraPostoAcesso = 1;
            int idAreaAcesso = GlobalVariables.g_IdAreaAcesso;

            bool tSBbAdicinar = complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema,
                posicaoColunaLeituraPostoAcesso, idAreaAcesso).visibilidadeTSBbAdicinar;
            bool tSBAlterar = complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema,
                posicaoColunaLeituraPostoAcesso, idAreaAcesso).visibilidadeTSBAlterar;
            bool tSBExcluir = complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema,
                posicaoColunaLeituraPostoAcesso, idAreaAcesso).visibilidadeTSBExcluir;
            bool tSBExcluirPerm = complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema,
                posicaoColunaLeituraPostoAcesso, idAreaAcesso).visibilidadeTSBExcluirPerm;

            // Each Visible comes from a fresh getVisibilidadeBotoesCRUDSistema call with the same
            // four arguments.
            tsbAdicinar.Visible = complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema,
                posicaoColunaLeituraPostoAcesso, idAreaAcesso).visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema,
                posicaoColunaLeituraPostoAcesso, idAreaAcesso).visibilidadeTSBAlterar;
            tsbExcluir.Visible = complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema,
                posicaoColunaLeituraPostoAcesso, idAreaAcesso).visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema,
                posicaoColunaLeituraPostoAcesso, idAreaAcesso).visibilidadeTSBExcluirPerm;
            // Recover uses the same call, reading visibilidadeTSBRecuperarExcluido.
            tsbRecuperarExcluido.Visible = complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema,
                posicaoColunaLeituraPostoAcesso, idAreaAcesso).visibilidadeTSBRecuperarExcluido;
        }

        private void AplicarOtimizacoesVisuaisDgv()
        {
            try
            {
                if (dgvDatos == null) { return; }
                try
                {
                    // DoubleBuffered is protected on Control, so it is set through reflection with
                    // NonPublic. If the property is not found, the call is skipped.
                    System.Reflection.PropertyInfo propDbl = typeof(DataGridView).GetProperty("DoubleBuffered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                    if (propDbl != null) { propDbl.SetValue(dgvDatos, true, null); }
                }
                catch { }
                // Each step has its own empty catch, so a failure here only loses a visual setting
                // and never stops the form from loading.
                try { dgvDatos.RowTemplate.Height = ROW_HEIGTH; } catch { }
            }
            catch { }
        }

        // METODO CARGAR DATOS NO DATAGRIDVIEW USANDO RANKING CALCULADO ANTECIPADAMENTE
        // Com _virtualModoAtivo e _modoAssincrono a carga vai para o modo virtual paginado
        private void cargar(string filtro = "")
        {
            // With both flags at their initial true, every load goes through the virtual, paged
            // path. The code below runs only when one of them is false.
            if (_virtualModoAtivo && _modoAssincrono)
            {
                cargarVirtualFornecedor(filtro);
                return;
            }

            int for_excluir_linha_processada = 0;
            int for_ativo_linha_processada = 0;
            int countLinhas = 0;

            // Synchronous path: clears the grid and both caches, then loads every matching row in
            // one query.
            dgvDatos.Rows.Clear();
            dgvDatos.Refresh();
            mGetSetGlobal.Clear();
            PrepararCacheGridFornecedorSeAtivo();

            mGetSetGlobal = mclassTblFornecedor.consultaGetSetGlobal(filtro);

            complexClass complexClassInstance = new complexClass();
            for (int i = 0; i < mGetSetGlobal.Count(); i++)
            {
                dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                int idAreaDaLinha = mGetSetGlobal[i].id_area_acesso;
                // Uses the preloaded ranking when it has the area, otherwise asks complexClass for
                // the position.
                int posicaoRankingArea;
                if (_rankingAreaAcesso == null || !_rankingAreaAcesso.TryGetValue(idAreaDaLinha, out posicaoRankingArea))
                {
                    posicaoRankingArea = complexClassInstance.ObterPosicaoRanking(idAreaDaLinha);
                }
                for_excluir_linha_processada = mGetSetGlobal[i].for_excluir;
                for_ativo_linha_processada = mGetSetGlobal[i].for_ativo;
                // The current row count is passed in, so the visibility rule can take into account
                // how many rows are already shown.
                countLinhas = dgvDatos.Rows.Count;

                // Only rows whose rule returns 1 are added. Deleted or inactive rows may be
                // dropped here, depending on the access matrices.
                if (complexClassInstance.getVisibilidadeLinhaDataGrid(
                        i,
                        posicaoRankingArea,
                        for_excluir_linha_processada,
                        for_ativo_linha_processada,
                        countLinhas).visibilidadeLinhaDataGrid == 1)
                {
                    GetSetGlobal gsLinhaAtual = mGetSetGlobal[i];
                    // Virtual mode without the asynchronous flag fills the cache, while plain mode
                    // adds real rows through classTblFornecedorCad.
                    if (_virtualModoAtivo)
                    {
                        AdicionarLinhaAoCacheFornecedor(gsLinhaAtual, ObterCorLinhaFornecedor(gsLinhaAtual));
                    }
                    else
                    {
                        mclassTblFornecedor.AdicionarLinhaAoDataGridView(dgvDatos, gsLinhaAtual);
                    }
                }
            }
            // Publishes the cache size as RowCount; does nothing outside virtual mode.
            AplicarCacheNoGridSeAtivo();
        }
        // Busca com atraso (debounce); sem timer, carrega direto.
        private void txtBuscarFornecedor_TextChangedComDebounce(object sender, EventArgs e)
        {
            // Before InicializarDebounceBusca has created the timer, the search runs at once.
            if (_debounceBuscaTimer == null)
            {
                cargar(txtBuscarFornecedor.Text.Trim());
                return;
            }
            // The text is captured now, so the tick loads what was typed at the last keystroke.
            _debounceUltimoTexto = txtBuscarFornecedor.Text.Trim();
            // Stop plus Start restarts the 300 ms interval. Typing "abc" quickly gives three
            // restarts and one load of "abc", 300 ms after the "c".
            _debounceBuscaTimer.Stop();
            _debounceBuscaTimer.Start();
        }

        private void InicializarDebounceBusca()
        {
            // Creates the timer only once, so repeated calls do not add extra Tick handlers.
            if (_debounceBuscaTimer != null) { return; }
            _debounceBuscaTimer = new Timer();
            _debounceBuscaTimer.Interval = DEBOUNCE_BUSCA_INTERVALO_MS;
            _debounceBuscaTimer.Tick += DebounceBuscaTimer_Tick;
        }

        private void DebounceBuscaTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first, so each pause produces exactly one load.
            _debounceBuscaTimer.Stop();
            // A tick that arrives after the form was closed or disposed does nothing.
            if (!IsHandleCreated || IsDisposed) { return; }
            cargar(_debounceUltimoTexto);
        }

        private GetSetGlobal GetVisibilidadeBotoesCRUDComCacheLocal(
           int posicaoIDFomularioMatrizParteSistema,
           int posicaoColunaLeituraPermissaoSistema,
           int posicaoColunaLeituraPostoAcesso,
           int idAreaAcesso)
        {
            // Results are cached per area id only. A change in the row, the column or the matrices
            // after the first call is not seen for an area already cached.
            GetSetGlobal cached;
            if (_cacheVisibilidadeCRUDPorArea.TryGetValue(idAreaAcesso, out cached))
            {
                return cached;
            }

            int posicaoRankingArea;
            // Same ranking lookup as the loads: the preloaded dictionary first, then
            // ObterPosicaoRanking.
            if (_rankingAreaAcesso == null || !_rankingAreaAcesso.TryGetValue(idAreaAcesso, out posicaoRankingArea))
            {
                posicaoRankingArea = new complexClass().ObterPosicaoRanking(idAreaAcesso);
            }

            // Any index outside either matrix hides all five actions. This denial is returned
            // without being cached, so it is computed again on the next click.
            if (GlobalVariables.g_MatrizRolePermissaoPosto == null
                || GlobalVariables.g_MatrizRole == null
                || posicaoRankingArea < 0 || posicaoRankingArea >= GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(0)
                || posicaoColunaLeituraPostoAcesso < 0 || posicaoColunaLeituraPostoAcesso >= GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(1)
                || posicaoIDFomularioMatrizParteSistema < 0 || posicaoIDFomularioMatrizParteSistema >= GlobalVariables.g_MatrizRole.GetLength(0)
                || posicaoColunaLeituraPermissaoSistema < 0 || posicaoColunaLeituraPermissaoSistema >= GlobalVariables.g_MatrizRole.GetLength(1))
            {
                // Sem regra resolvida por matriz, nega as acoes; nao ativar por padrao.
                return new GetSetGlobal
                {
                    visibilidadeTSBbAdicinar = false,
                    visibilidadeTSBAlterar = false,
                    visibilidadeTSBExcluir = false,
                    visibilidadeTSBExcluirPerm = false,
                    visibilidadeTSBRecuperarExcluido = false
                };
            }

            // Column 1 of the system row is the master switch. If it is 0, every action stays
            // hidden.
            int valorLeituraPermissaoSistema = GlobalVariables.g_MatrizRole[posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema];
            bool visAdicionar = false;
            bool visEditar = false;
            bool visApagar = false;
            bool visPurgar = false;
            bool visRecuperarExcluido = false;

            if (valorLeituraPermissaoSistema != 0)
            {
                int altLinhaVisivel = 0;
                // Columns 2, 3, 4 and 5 map to add, edit, delete and purge. Each is visible only
                // when both the system matrix and the access-post matrix have a non-zero value in
                // that column. Example: system [row,2]=1 with post [rank,2]=0 hides add.
                for (int i = 2; i < 8; i++)
                {
                    int valorPostoAcesso = GlobalVariables.g_MatrizRolePermissaoPosto[posicaoRankingArea, i];
                    if (i < 6)
                    {
                        altLinhaVisivel = GlobalVariables.g_MatrizRole[posicaoIDFomularioMatrizParteSistema, i];
                    }
                    // Sistema(valor) E PostoAcesso(valor)
                    bool visLinhaNoGridFornecedor = (valorPostoAcesso != 0 && altLinhaVisivel != 0);
                    if (i == 2) { visAdicionar = visLinhaNoGridFornecedor; }
                    else if (i == 3) { visEditar = visLinhaNoGridFornecedor; }
                    else if (i == 4) { visApagar = visLinhaNoGridFornecedor; }
                    else if (i == 5) { visPurgar = visLinhaNoGridFornecedor; }
                }

                // Recuperar excluido: coluna 6 do sistema e coluna 8 do posto de acesso.
                if (GlobalVariables.g_MatrizRole.GetLength(1) > 6 && GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(1) > 8)
                {
                    // Recover needs both column 6 of the system row and column 8 of the area's
                    // post row to be non-zero, and is checked only when both matrices are that
                    // wide.
                    int recuperarSistema = GlobalVariables.g_MatrizRole[posicaoIDFomularioMatrizParteSistema, 6];
                    visRecuperarExcluido = (GlobalVariables.g_MatrizRolePermissaoPosto[posicaoRankingArea, 8] != 0) && (recuperarSistema != 0);
                }
            }

            GetSetGlobal result = new GetSetGlobal
            {
                visibilidadeTSBbAdicinar = visAdicionar,
                visibilidadeTSBAlterar = visEditar,
                visibilidadeTSBExcluir = visApagar,
                visibilidadeTSBExcluirPerm = visPurgar,
                visibilidadeTSBRecuperarExcluido = visRecuperarExcluido
            };
            // Only results computed from the matrices are cached; the out-of-range denial above is
            // not.
            _cacheVisibilidadeCRUDPorArea[idAreaAcesso] = result;
            return result;
        }

        private void ConfigurarVirtualModeSeAtivo()
        {
            // Runs once from Load. If virtual mode is off or already set up, nothing happens.
            if (!_virtualModoAtivo) { return; }
            if (_virtualModoEventosRegistrados) { return; }
            try
            {
                _cacheLinhasGrid = new List<object[]>();
                _cacheCoresLinhas = new List<Color>();
                _cacheidsFornecedores = new List<int>();
                _cacheLinhaPublica = new List<bool>();
                // In VirtualMode the grid keeps no cell values. Each visible cell is asked for
                // through CellValueNeeded, which reads _cacheLinhasGrid.
                dgvDatos.VirtualMode = true;
                dgvDatos.CellValueNeeded += DgvDatos_CellValueNeeded;
                dgvDatos.RowPrePaint += DgvDatos_RowPrePaint;
                FormClosed += frmFornecedor_FormClosedVirtual;
                // FormClosed sets the closed flag that stops the background worker and makes
                // pending UI callbacks return early.
                _virtualModoEventosRegistrados = true;
            }
            catch { _virtualModoAtivo = false; }
        }
        private void PrepararCacheGridFornecedorSeAtivo()
        {
            // Recreates any missing list, then clears all four together so they keep the same
            // length.
            if (!_virtualModoAtivo) { return; }
            if (_cacheLinhasGrid == null) { _cacheLinhasGrid = new List<object[]>(); }
            if (_cacheCoresLinhas == null) { _cacheCoresLinhas = new List<Color>(); }
            if (_cacheidsFornecedores == null) { _cacheidsFornecedores = new List<int>(); }
            if (_cacheLinhaPublica == null) { _cacheLinhaPublica = new List<bool>(); }
            _cacheLinhasGrid.Clear();
            _cacheCoresLinhas.Clear();
            _cacheidsFornecedores.Clear();
            _cacheLinhaPublica.Clear();
            // RowCount 0 stops the grid from asking for rows that no longer exist in the emptied
            // cache.
            if (dgvDatos.VirtualMode) { dgvDatos.RowCount = 0; }
        }
        private void AdicionarLinhaAoCacheFornecedor(GetSetGlobal item, Color cor)
        {
            if (!_virtualModoAtivo) { return; }
            if (item == null) { return; }
            // The order of the values must follow the designer's column order, because
            // CellValueNeeded indexes this array by ColumnIndex. Index 0 is Id, and indexes 8 to
            // 10 are the hidden lp_fk_* columns that dgvDatos_CellClick reads.
            object[] linha = new object[]
            {
                item.id_fornecedor,
                item.for_codigo,
                item.for_razao_social,
                item.for_nome_comercial,
                item.for_pais_nome,
                item.for_identificacao_fiscal,
                item.for_tipo,
                item.for_situacao,
                item.lp_fk_id_area_acesso,
                item.lp_fk_id_posto_acesso,
                item.lp_fk_id_grupo_acesso
            };
            _cacheLinhasGrid.Add(linha);
            _cacheCoresLinhas.Add(cor);
            _cacheidsFornecedores.Add(item.id_fornecedor);
            // The public flag is stored per row, so dgvDatos_CellClick can read it by row index.
            _cacheLinhaPublica.Add(EhLinhaPublicaDoSistema(item.for_fk_id_empresa));
        }

        private void AplicarCacheNoGridSeAtivo()
        {
            if (!_virtualModoAtivo) { return; }
            if (_cacheLinhasGrid == null) { return; }
            try
            {
                // Setting RowCount makes the grid ask for the new rows, and Invalidate repaints
                // the ones already visible.
                dgvDatos.RowCount = _cacheLinhasGrid.Count;
                dgvDatos.Invalidate();
            }
            catch { }
        }

        private void DgvDatos_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (!_virtualModoAtivo) { return; }
            if (_cacheLinhasGrid == null) { return; }
            // Requests outside the cache, which can happen while it is being rebuilt, are answered
            // with no value.
            if (e.RowIndex < 0 || e.RowIndex >= _cacheLinhasGrid.Count) { return; }
            object[] linha = _cacheLinhasGrid[e.RowIndex];
            if (e.ColumnIndex < 0 || e.ColumnIndex >= linha.Length) { return; }
            // The raw slugs of tipo and situacao are shown as stored, not translated.
            e.Value = linha[e.ColumnIndex];
        }

        private Color ObterCorLinhaFornecedor(GetSetGlobal item)
        {
            // The deletion mark takes precedence over the active flag. for_excluir=1 with
            // for_ativo=0 gets the deleted colour, not yellow.
            if (item.for_excluir == 1)
            {
                return System.Drawing.ColorTranslator.FromHtml("#FFB4B4");
            }
            if (item.for_ativo == 0)
            {
                return Color.Yellow;
            }
            return Color.Empty;
        }

        private void DgvDatos_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            if (!_virtualModoAtivo) { return; }
            if (_cacheCoresLinhas == null) { return; }
            if (e.RowIndex < 0 || e.RowIndex >= _cacheCoresLinhas.Count) { return; }
            Color cor = _cacheCoresLinhas[e.RowIndex];
            // Color.Empty means the row keeps the grid's default style.
            if (cor == Color.Empty) { return; }
            // The colour is set on each row's own DefaultCellStyle as the row is about to be
            // painted.
            dgvDatos.Rows[e.RowIndex].DefaultCellStyle.BackColor = cor;
        }
        private void InicializarIndicadoresProgressoGrid()
        {
            // The designer hides the progress bar and label; from here on they stay visible.
            toolStripProgressBar.Visible = true;
            toolStripProgressBar.Value = 0;
            toolStripLabel.Visible = true;
            toolStripLabel.Text = "0%";
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + "0";
        }

        private void cargarVirtualFornecedor(string filtro)
        {
            // Runs on the UI thread. The caches and the total are reset before the worker is
            // started, so pages from the new load start at row 0.
            PrepararCacheGridFornecedorSeAtivo();
            dgvDatos.Refresh();
            mGetSetGlobal.Clear();
            toolStripProgressBar.Value = 0;
            toolStripLabel.Text = "0%";
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + "0";

            // Without a grid handle, BeginInvoke cannot deliver pages, so the load runs
            // synchronously on the UI thread instead.
            if (!dgvDatos.IsHandleCreated)
            {
                cargarVirtualPaginado(filtro);
                return;
            }

            bool deveIniciarWorker = false;
            // Under the lock, a new generation and filter are recorded. A worker that is already
            // running picks them up after its current pass, and only the first request starts a
            // task.
            lock (_lockCargaVirtual)
            {
                if (_formEncerradoVirtual) { return; }
                _geracaoCargaVirtual++;
                _filtroPendenteVirtual = filtro;
                if (!_cargaVirtualEmAndamento)
                {
                    _cargaVirtualEmAndamento = true;
                    deveIniciarWorker = true;
                }
            }
            if (deveIniciarWorker)
            {
                // Fire-and-forget task. Errors are handled inside ExecutarCargaVirtualWorker.
                Task.Run(() => ExecutarCargaVirtualWorker());
            }
        }

        // Carga paginada na thread de UI (fallback quando ainda não há handle do grid)
        private void cargarVirtualPaginado(string filtro)
        {
            // Synchronous twin of ProcessarCargaCompletaAssincrona. It uses the UI-thread data
            // access and writes straight to the cache.
            Dictionary<int, int> rankingLocal = new Dictionary<int, int>();
            complexClass complexClassInstance = new complexClass();
            int offset = 0;
            int visiveisNaGeracao = 0;
            List<GetSetGlobal> pagina;
            do
            {
                // Pages by offset. A last page of exactly 200 rows costs one more query, which
                // returns 0 rows and ends the loop.
                pagina = mclassTblFornecedor.consultaGetSetGlobalPaginado(filtro, _pageSizeVirtual, offset);
                if (pagina.Count == 0) { break; }
                for (int i = 0; i < pagina.Count; i++)
                {
                    GetSetGlobal item = pagina[i];
                    int posicaoLinhaAtualGeral = offset + i;
                    int posicaoRankingArea = ResolverRankingComCacheLocal(item.id_area_acesso, rankingLocal, complexClassInstance);
                    // Passes the absolute row position, the number of rows already accepted and
                    // this form's matrix row to the row-visibility rule.
                    GetSetGlobal visLinha = complexClassInstance.getVisibilidadeLinhaDataGrid(
                        posicaoLinhaAtualGeral, posicaoRankingArea, item.for_excluir, item.for_ativo,
                        visiveisNaGeracao, _posicaoMatrizParteSistemaFornecedor);
                    // Linha publica: so aparece se o usuario acessa o
                    // modulo (coluna 0 da matriz).
                    bool linhaPublica = EhLinhaPublicaDoSistema(item.for_fk_id_empresa);
                    // A public row depends only on module access. Any other row depends on the
                    // visibility rule returning 1.
                    if (linhaPublica ? !UsuarioAcessaModuloDoFormulario() : visLinha.visibilidadeLinhaDataGrid != 1) { continue; }
                    AdicionarLinhaAoCacheFornecedor(item, ObterCorLinhaFornecedor(item));
                    visiveisNaGeracao++;
                }
                // The offset moves by rows fetched, not rows shown, so hidden rows are never
                // fetched again.
                offset += pagina.Count;
            } while (pagina.Count >= _pageSizeVirtual);
            // Publishes the whole cache at once and shows 100% with the final count.
            AplicarCacheNoGridSeAtivo();
            toolStripProgressBar.Value = 100;
            toolStripLabel.Text = "100%";
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") +
                (_cacheLinhasGrid != null ? _cacheLinhasGrid.Count : 0).ToString();
        }

        private int ResolverRankingComCacheLocal(int idAreaAcesso, Dictionary<int, int> rankingLocal, complexClass complexClassInstance)
        {
            int posicaoRanking;
            // Order of lookup: this load's local cache, then the preloaded ranking, then
            // ObterPosicaoRanking. Each answer is remembered in the local cache for the rest of
            // the load.
            if (rankingLocal.TryGetValue(idAreaAcesso, out posicaoRanking)) { return posicaoRanking; }
            if (_rankingAreaAcesso != null && _rankingAreaAcesso.TryGetValue(idAreaAcesso, out posicaoRanking))
            {
                rankingLocal[idAreaAcesso] = posicaoRanking; return posicaoRanking;
            }
            posicaoRanking = complexClassInstance.ObterPosicaoRanking(idAreaAcesso);
            rankingLocal[idAreaAcesso] = posicaoRanking;
            return posicaoRanking;
        }

        private void ExecutarCargaVirtualWorker()
        {
            try
            {
                // Each pass loads the newest filter. After a pass, the worker stops if the form
                // closed or no newer request arrived, and otherwise repeats.
                while (true)
                {
                    string filtro;
                    int geracao;
                    // Filter and generation are read together under the lock, so a pass never
                    // pairs one request's filter with another's generation.
                    lock (_lockCargaVirtual)
                    {
                        filtro = _filtroPendenteVirtual;
                        geracao = _geracaoCargaVirtual;
                    }
                    ProcessarCargaCompletaAssincrona(filtro, geracao);
                    lock (_lockCargaVirtual)
                    {
                        // The running flag is cleared under the same lock that
                        // cargarVirtualFornecedor takes. A request arriving just after this check
                        // starts a new worker instead of being lost.
                        if (_formEncerradoVirtual || geracao == _geracaoCargaVirtual)
                        {
                            _cargaVirtualEmAndamento = false;
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the worker and clears the running flag, so the next cargar
                // can start a fresh one. The rows already shown stay in the grid.
                Console.WriteLine("Falha na carga assincrona do grid de fornecedores: " + ex.Message);
                lock (_lockCargaVirtual)
                {
                    _cargaVirtualEmAndamento = false;
                }
            }
        }

        private void ProcessarCargaCompletaAssincrona(string filtro, int geracao)
        {
            Dictionary<int, int> rankingLocal = new Dictionary<int, int>();
            complexClass complexClassInstance = new complexClass();
            // Total filtrado usado para estimar o progresso por pagina.
            int totalFiltrado = mclassTblFornecedorAsync.consultaGetSetGlobalCount(filtro);
            // The count query gives the denominator for the progress figures; 5% marks that it has
            // finished.
            AtualizarProgressoCargaVirtual(5, geracao);
            int offsetPagina = 0;
            int visiveisNaGeracao = 0;
            List<GetSetGlobal> pagina;
            do
            {
                // Checked before each page query, so a newer search or a closed form stops this
                // pass at the next page boundary.
                lock (_lockCargaVirtual)
                {
                    if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual) { return; }
                }
                pagina = mclassTblFornecedorAsync.consultaGetSetGlobalPaginado(filtro, _pageSizeVirtual, offsetPagina);
                // A null or empty page ends the loop.
                if (pagina == null || pagina.Count == 0) { break; }
                // Progress covers 5% to 95% in proportion to rows fetched. With 500 rows, page 1
                // reports 12 then 41, page 2 reports 48 then 77, and the 100-row page 3 reports 80
                // then 95. Math.Max avoids division by zero when the count is 0.
                double progressoBase = 5d + (90d * offsetPagina) / Math.Max(1, totalFiltrado);
                double progressoPagina = (90d * pagina.Count) / Math.Max(1, totalFiltrado);
                // The first update, at 20% of the page's share, shows movement before the page is
                // filtered.
                AtualizarProgressoCargaVirtual((int)(progressoBase + (progressoPagina * 0.2)), geracao);
                List<GetSetGlobal> itensPagina = new List<GetSetGlobal>(pagina.Count);
                for (int i = 0; i < pagina.Count; i++)
                {
                    GetSetGlobal item = pagina[i];
                    int posicaoLinhaAtualGeral = offsetPagina + i;
                    int posicaoRankingArea = ResolverRankingComCacheLocal(item.id_area_acesso, rankingLocal, complexClassInstance);
                    GetSetGlobal visLinha = complexClassInstance.getVisibilidadeLinhaDataGrid(
                        posicaoLinhaAtualGeral, posicaoRankingArea, item.for_excluir, item.for_ativo,
                        visiveisNaGeracao, _posicaoMatrizParteSistemaFornecedor);
                    // Linha publica: so aparece se o usuario acessa o
                    // modulo (coluna 0 da matriz).
                    bool linhaPublica = EhLinhaPublicaDoSistema(item.for_fk_id_empresa);
                    if (linhaPublica ? !UsuarioAcessaModuloDoFormulario() : visLinha.visibilidadeLinhaDataGrid != 1) { continue; }
                    itensPagina.Add(item);
                    visiveisNaGeracao++;
                }
                // The page is filtered off the UI thread. Only the visible rows are handed to the
                // UI thread to be added.
                AplicarPaginaVirtualNaUI(itensPagina, geracao);
                // The progress update is posted after the page, so the UI thread handles them in
                // that order.
                AtualizarProgressoCargaVirtual((int)(progressoBase + progressoPagina), geracao);
                offsetPagina += pagina.Count;
            } while (pagina.Count >= _pageSizeVirtual);
            // An estimate over 100 from a changed row count is clamped by
            // AtualizarProgressoCargaVirtual.
            AtualizarProgressoCargaVirtual(100, geracao);
        }

        private void AplicarPaginaVirtualNaUI(List<GetSetGlobal> itensVisiveis, int geracao)
        {
            // Runs on the worker. Once the grid handle is gone there is nowhere to deliver the
            // page.
            if (!dgvDatos.IsHandleCreated || dgvDatos.IsDisposed) { return; }
            try
            {
                // BeginInvoke queues the work without waiting, so the four caches and
                // mGetSetGlobal are only ever touched on the UI thread.
                dgvDatos.BeginInvoke((MethodInvoker)delegate
                {
                    lock (_lockCargaVirtual)
                    {
                        // Checked again on the UI thread. A page queued before a newer load
                        // cleared the caches is dropped here instead of being added to the new
                        // list.
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual) { return; }
                    }
                    // Only rows from this index onward are new, so only they are repainted.
                    int indiceInicioNovaPagina = _cacheLinhasGrid.Count;
                    for (int i = 0; i < itensVisiveis.Count; i++)
                    {
                        AdicionarLinhaAoCacheFornecedor(itensVisiveis[i], ObterCorLinhaFornecedor(itensVisiveis[i]));
                    }
                    mGetSetGlobal.AddRange(itensVisiveis);
                    dgvDatos.RowCount = _cacheLinhasGrid.Count;
                    // Rows already on screen are left alone, which avoids repainting the whole
                    // grid on every page.
                    for (int r = indiceInicioNovaPagina; r < dgvDatos.RowCount; r++) { dgvDatos.InvalidateRow(r); }
                    tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + _cacheLinhasGrid.Count.ToString();
                });
            }
            catch (ObjectDisposedException ex) { Console.WriteLine("Apply de pagina virtual ignorado (objeto descartado): " + ex.Message); }
            catch (InvalidOperationException ex) { Console.WriteLine("Apply de pagina virtual ignorado (UI indisponivel): " + ex.Message); }
        }

        private void AtualizarProgressoCargaVirtual(int percentual, int geracao)
        {
            // Clamped to the ProgressBar's 0 to 100 range, since the page estimates can overshoot.
            if (percentual < 0) { percentual = 0; }
            if (percentual > 100) { percentual = 100; }
            // Progress for a form without a handle, or already disposed, is dropped.
            if (!IsHandleCreated || IsDisposed) { return; }
            try
            {
                BeginInvoke((MethodInvoker)delegate
                {
                    lock (_lockCargaVirtual)
                    {
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual) { return; }
                    }
                    // The bar value is set only when it changes.
                    if (toolStripProgressBar.Value != percentual) { toolStripProgressBar.Value = percentual; }
                    toolStripLabel.Text = percentual.ToString() + "%";
                });
            }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }

        private void frmFornecedor_FormClosedVirtual(object sender, FormClosedEventArgs e)
        {
            // Under the lock, so the worker and any pending callback see the flag at their next
            // check.
            lock (_lockCargaVirtual) { _formEncerradoVirtual = true; }
        }

        private void txtBuscarFornecedor_TextChanged(object sender, EventArgs e)
        {
            // Each keystroke reloads. Every call bumps the generation, so earlier loads stop at
            // their next page boundary.
            cargar(txtBuscarFornecedor.Text.Trim());
        }

        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Same matrix row and columns as cargarBotao, but evaluated for the clicked row's
            // area.
            int posicaoIDFomularioMatrizParteSistema = _posicaoMatrizParteSistemaFornecedor;
            int posicaoColunaLeituraPermissaoSistema = 1;
            int posicaoColunaLeituraPostoAcesso = 1;
            if (e.RowIndex >= 0)
            {
                DataGridViewRow row = dgvDatos.Rows[e.RowIndex];
                // In virtual mode, Cells[...].Value is served by CellValueNeeded from the row
                // cache.
                txtIdFornecedor.Text = Convert.ToString(row.Cells["Id"].Value);
                int idFornecedorLinha;
                if (int.TryParse(Convert.ToString(row.Cells["Id"].Value), out idFornecedorLinha) && idFornecedorLinha > 0)
                {
                    // The panel is always filled from a fresh database read, not from the grid
                    // values. An unparsable or non-positive id leaves the panel unchanged.
                    PreencherPainelDetalhe(mclassTblFornecedor.consultarFornecedorPorId(idFornecedorLinha));
                }
                // The area comes from the hidden lp_fk_id_area_acesso column. Convert.ToInt32
                // turns a null value into 0.
                int idAreaAcesso = Convert.ToInt32(row.Cells["lp_fk_id_area_acesso"].Value);
                // Linha publica: usa a area logada e esconde as acoes de edicao.
                bool linhaPublica = _cacheLinhaPublica != null && e.RowIndex < _cacheLinhaPublica.Count && _cacheLinhaPublica[e.RowIndex];
                if (linhaPublica) { idAreaAcesso = GlobalVariables.g_IdAreaAcesso; }
                // The id is also set on the shared elementList.
                elementList.id_fornecedor = Convert.ToInt32(row.Cells["Id"].Value);
                // The result is cached per area, so later clicks on rows of the same area reuse
                // it.
                GetSetGlobal visibilidadeCRUD = GetVisibilidadeBotoesCRUDComCacheLocal(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema, posicaoColunaLeituraPostoAcesso, idAreaAcesso);
                tsbAdicinar.Visible = visibilidadeCRUD.visibilidadeTSBbAdicinar;
                tsbAlterar.Visible = visibilidadeCRUD.visibilidadeTSBAlterar;
                tsbExcluir.Visible = visibilidadeCRUD.visibilidadeTSBExcluir;
                tsbExcluirPerm.Visible = visibilidadeCRUD.visibilidadeTSBExcluirPerm;
                tsbRecuperarExcluido.Visible = visibilidadeCRUD.visibilidadeTSBRecuperarExcluido;
                // For public rows only add stays as the matrix decided. Edit, delete, purge and
                // recover are forced hidden.
                if (linhaPublica)
                {
                    tsbAlterar.Visible = false;
                    tsbExcluir.Visible = false;
                    tsbExcluirPerm.Visible = false;
                    tsbRecuperarExcluido.Visible = false;
                }
            }
        }

        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            // validaDados must pass before the confirmation, so an invalid form never asks.
            if (!validaDados())
            {
                return;
            }
            // The default button is No, so pressing Enter does not add.
            if (MessageBox.Show(LanguageManager.T("mb_19dbfdaab8"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // Copies the panel into elementList before the duplicate checks read from it.
                CargarDatosFornecedor();
                complexClass complexClassInstance = new complexClass();

                // Each tuple is (column, operator, value). This check looks for a non-deleted
                // supplier of the logged company with the same fiscal id and country, where a
                // missing country is compared as "0".
                List<Tuple<string, string, string>> whereEntityOne = new List<Tuple<string, string, string>>
                {
                    new Tuple<string, string, string>("for_identificacao_fiscal", "=", elementList.for_identificacao_fiscal),
                    new Tuple<string, string, string>("for_fk_id_pais_constituicao", "=", (elementList.for_fk_id_pais_constituicao ?? 0).ToString()),
                    new Tuple<string, string, string>("for_excluir", "=", "0"),
                    new Tuple<string, string, string>("for_fk_id_empresa", "=", GlobalVariables.id_empresaUsuarioLogado.ToString())
                };

                // Second check: a supplier of the same company with exactly the same razao social.
                List<Tuple<string, string, string>> whereEntityTwo = new List<Tuple<string, string, string>>
                {
                    new Tuple<string, string, string>("for_razao_social", "=", elementList.for_razao_social),
                    new Tuple<string, string, string>("for_fk_id_empresa", "=", GlobalVariables.id_empresaUsuarioLogado.ToString())
                };

                bool entitystate1 = complexClassInstance.fa_EntidadeExiste("fornecedor", whereEntityOne);
                bool entitystate2 = complexClassInstance.fa_EntidadeExiste("fornecedor", whereEntityTwo);

                bool retEntityPermit = complexClassInstance.fa_EntidadeExisteTesteLevenshtein("fornecedor", whereEntityTwo);


                complexClassInstance.fa_EntidadeExisteTesteLevenshtein("fornecedor", whereEntityTwo);

                // The cases reduce to: add when no supplier matches the fiscal check, or when one
                // matches but no supplier has the same non-empty razao social. Example: same
                // fiscal id and country with a new name is added; same fiscal id with the same
                // name is refused.
                if (((!entitystate1) && (elementList.for_razao_social == "")) ||
                    ((!entitystate1) && (elementList.for_razao_social != ""))
                    || ((entitystate1) && (!entitystate2) && (elementList.for_razao_social != ""))
                    || ((!entitystate1) && (entitystate2)))
                {
                    // On success, the grid is reloaded without a filter, whatever the search box
                    // holds, and the panel is cleared.
                    if (mclassTblFornecedor.agregarFornecedor(elementList))
                    {
                        cargar("");
                        LimpiarDatosFornecedor();
                    }
                    else
                    {
                        MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
                else
                {
                    MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        private void CargarDatosFornecedor()
        {
            // An empty id becomes 0, as for a new supplier; a non-numeric id would throw in
            // int.Parse.
            if (txtIdFornecedor.Text.Trim() != "")
                elementList.id_fornecedor = int.Parse(txtIdFornecedor.Text.Trim());
            else
                elementList.id_fornecedor = 0;

            elementList.for_razao_social = txtRazaoSocial.Text.Trim();
            elementList.for_nome_comercial = txtNomeComercial.Text.Trim();
            // Combo selections are stored as slugs, and no selection is stored as "".
            elementList.for_tipo = SlugSelecionado(cboTipo, SLUGS_TIPO);
            elementList.for_situacao = SlugSelecionado(cboSituacao, SLUGS_SITUACAO);
            elementList.for_cadastro_provisorio = (chkProvisorio.Checked) ? 1 : 0;
            // Lookup ids of 0 are saved as null.
            elementList.for_fk_id_pais_constituicao = (_idPaisConstituicao > 0) ? (int?)_idPaisConstituicao : null;
            elementList.for_tipo_identificacao_fiscal = SlugSelecionado(cboTipoIdFiscal, SLUGS_TIPO_ID_FISCAL);
            elementList.for_identificacao_fiscal = txtIdentificacaoFiscal.Text.Trim();
            elementList.for_identificacao_fiscal_outro = txtIdFiscalOutro.Text.Trim();
            elementList.for_site = txtSite.Text.Trim();
            elementList.for_idioma = SlugSelecionado(cboIdioma, SLUGS_IDIOMA);
            elementList.for_observacao = txtObservacao.Text.Trim();
            elementList.for_categoria = txtCategoria.Text.Trim();
            elementList.for_descricao_fornecimento = txtDescricaoFornecimento.Text.Trim();
            elementList.for_condicao_pagamento = txtCondicaoPagamento.Text.Trim();
            elementList.for_fk_id_moeda = (_idMoeda > 0) ? (int?)_idMoeda : null;
            elementList.for_tipo_documento_fiscal = SlugSelecionado(cboTipoDocFiscal, SLUGS_TIPO_DOC_FISCAL);
            elementList.for_fk_id_incoterm = (_idIncoterm > 0) ? (int?)_idIncoterm : null;
            elementList.for_observacao_comercial = txtObservacaoComercial.Text.Trim();
            int prazoMedio;
            // A prazo that is not an integer is saved as null. Example: "30" gives 30, while "" or
            // "30 dias" gives null.
            elementList.for_prazo_medio_dias = int.TryParse(txtPrazoMedioDias.Text.Trim(), out prazoMedio)
                ? (int?)prazoMedio : null;
            // for_ativo acompanha a situacao: so "ativo" conta como ativo.
            elementList.for_ativo = (elementList.for_situacao == "ativo") ? 1 : 0;
        }

        private void LimpiarDatosFornecedor()
        {
            // Full reset: the id as well as the panel.
            txtIdFornecedor.Text = "";
            LimparPainelDetalhe();
        }

        private void tsbAtualizar_Click(object sender, EventArgs e)
        {
            // Reloads with the current search text.
            cargar(txtBuscarFornecedor.Text.Trim());
        }

        private void tsbSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            // Same reset as LimpiarDatosFornecedor: the id and the whole panel.
            txtIdFornecedor.Text = "";
            LimparPainelDetalhe();
        }

        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            // Edit follows the same validate, confirm and duplicate-check steps as add.
            if (!validaDados())
            {
                return;
            }
            if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                CargarDatosFornecedor();
                complexClass complexClassInstance = new complexClass();

                // Same fiscal check as add, plus id != own id, so the record being edited does not
                // count as its own duplicate.
                List<Tuple<string, string, string>> whereTwo = new List<Tuple<string, string, string>>
                {
                    Tuple.Create("for_identificacao_fiscal", "=", elementList.for_identificacao_fiscal),
                    Tuple.Create("for_fk_id_pais_constituicao", "=", (elementList.for_fk_id_pais_constituicao ?? 0).ToString()),
                    Tuple.Create("id_fornecedor", "!=", elementList.id_fornecedor.ToString()),
                    Tuple.Create("for_excluir", "=", "0"),
                    Tuple.Create("for_fk_id_empresa", "=", GlobalVariables.id_empresaUsuarioLogado.ToString())
                };

                // Same razao social check as add, also excluding the record being edited.
                List<Tuple<string, string, string>> whereThree = new List<Tuple<string, string, string>>
                {
                    Tuple.Create("for_razao_social", "=", elementList.for_razao_social),
                    Tuple.Create("id_fornecedor", "!=", elementList.id_fornecedor.ToString()),
                    Tuple.Create("for_fk_id_empresa", "=", GlobalVariables.id_empresaUsuarioLogado.ToString())
                };

                bool entityStateOne = complexClassInstance.fa_EntidadeExiste("fornecedor", whereTwo);
                bool entityStateTwo = complexClassInstance.fa_EntidadeExiste("fornecedor", whereThree);

                bool retEntityPermit = complexClassInstance.fa_EntidadeExisteTesteLevenshtein("fornecedor", whereThree);
                complexClassInstance.fa_EntidadeExisteTesteLevenshtein("fornecedor", whereThree);

                // Same decision as add: saves when no other supplier matches the fiscal check, or
                // when one does but no other supplier has the same razao social.
                if (((!entityStateOne) && (elementList.for_razao_social == "")) ||
                    ((!entityStateOne) && (elementList.for_razao_social != ""))
                    || ((entityStateOne) && (!entityStateTwo) && (elementList.for_razao_social != ""))
                    || ((!entityStateOne) && (entityStateTwo)))
                {
                    // On success, reloads without a filter and clears the panel.
                    if (mclassTblFornecedor.alteraFornecedor(elementList))
                    {
                        cargar("");
                        LimpiarDatosFornecedor();
                    }
                    else
                    {
                        MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
                else
                {
                    MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (!validaDados())
            {
                return;
            }
            // The delete also requires validaDados to pass and a confirmation, with No as the
            // default button.
            if (MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                CargarDatosFornecedor();

                // excluirFornecedor receives the full elementList, including the id loaded from
                // txtIdFornecedor.
                if (mclassTblFornecedor.excluirFornecedor(elementList))
                {
                    cargar("");
                    LimpiarDatosFornecedor();
                }
                else
                {
                    MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        // Recupera fornecedor excluido: valida a marca de exclusao, o codigo
        // duplicado entre os ativos e pede confirmacao.
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            // Needs a supplier id in the panel; an empty id stops with a message.
            if (txtIdFornecedor.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T("mb_11286bc617"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // Called only to load the id from the panel; its other fields are overwritten as well.
            CargarDatosFornecedor();
            int idAlvo = elementList.id_fornecedor;
            // The deletion mark and the code are read from the database, not from the panel.
            GetSetGlobal linhaRecupera = mclassTblFornecedor.consultarFornecedorPorId(idAlvo);
            if (linhaRecupera == null)
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            // Only a row with for_excluir = 1 can be recovered.
            if (linhaRecupera.for_excluir != 1)
            {
                MessageBox.Show(LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // VERIFICA SE EXISTE OUTRO FORNECEDOR ATIVO COM MESMO CODIGO
            bool duplicado = mclassTblFornecedor.fa_VerificaDuplicadoFornecedorAtivo(idAlvo, linhaRecupera.for_codigo);
            // With no active supplier holding the same code, the record is recovered directly
            // after a confirmation.
            if (!duplicado)
            {
                if (MessageBox.Show(LanguageManager.T("mb_a324da4876"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    return;
                }
                // On success, reloads without a filter and clears the panel.
                if (mclassTblFornecedor.recuperarExcluidoFornecedor(idAlvo))
                {
                    cargar("");
                    LimpiarDatosFornecedor();
                }
                else
                {
                    MessageBox.Show(LanguageManager.T("mb_81793b09cf"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            else
            {
                // Code conflict: Yes renames then recovers, No offers permanent deletion instead,
                // and Cancel (the default button) does nothing.
                DialogResult question = MessageBox.Show(
                    LanguageManager.T("") + linhaRecupera.for_codigo + "'.\n" +
                    LanguageManager.T("mb_ebe060e3fe") +
                    LanguageManager.T("") +
                    LanguageManager.T("") +
                    LanguageManager.T(""),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button3);
                if (question == DialogResult.Yes)
                {
                    RenomearERecuperarFornecedor(idAlvo, linhaRecupera.for_codigo);
                    return;
                }
                if (question == DialogResult.No)
                {
                    ExcluirPermanenteFornecedorRecuperacaoBloqueada(idAlvo);
                }
            }
        }

        private void RenomearERecuperarFornecedor(int idFornecedor, string nomeAtual)
        {
            string novoNome;
            while (true)
            {
                // Asks for a new code, prefilled with the current one. InputBox returns "" on
                // Cancel.
                novoNome = Interaction.InputBox(
                    LanguageManager.T("mb_7846bedde9"),
                    GlobalVariables.g_TextoGeralMensagem,
                    nomeAtual,
                    -1, -1).Trim();
                // An empty answer, including Cancel, stops without recovering.
                if (novoNome == "") { return; }
                // Repeats until the entered code is not held by another active supplier; each
                // clash shows a message and asks again.
                if (!mclassTblFornecedor.fa_VerificaDuplicadoFornecedorAtivo(idFornecedor, novoNome)) { break; }
                MessageBox.Show(
                    LanguageManager.T("") + novoNome + LanguageManager.T("mb_121c985456"),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            // Recovers the record and saves the new code in one call.
            if (mclassTblFornecedor.recuperarExcluidoComNovoNomeFornecedor(idFornecedor, novoNome))
            {
                cargar("");
                LimpiarDatosFornecedor();
            }
            else
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        // Exclusao permanente guardada pelos vinculos internos do fornecedor.
        private void ExcluirPermanenteFornecedorRecuperacaoBloqueada(int idFornecedor)
        {
            // Asks for confirmation first, with No as the default button.
            if (MessageBox.Show(LanguageManager.T("mb_bb9ba22983"),
                GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }
            // The delete call receives the same link map, so the links are checked again at
            // deletion time.
            ResultadoExclusaoPermanente resultadoPurga = new complexClass().excluirPermanenteComGuardaVinculos(
                "fornecedor", "id_fornecedor", idFornecedor,
                _mapaVinculosInternosFornecedor);
            // Blocked with links listed shows them; blocked with an empty list shows a generic
            // blocked message.
            if (resultadoPurga.Status == StatusExclusaoPermanente.BloqueadoPorVinculos)
            {
                MessageBox.Show(
                    resultadoPurga.Vinculos.Count > 0
                        ? LanguageManager.T("mb_7110f0372c") + complexClass.FormatarListaVinculos(resultadoPurga.Vinculos)
                        : LanguageManager.T("mb_8b58e12c4c"),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // On success, reloads without a filter and clears the panel.
            if (resultadoPurga.Status == StatusExclusaoPermanente.Sucesso)
            {
                cargar("");
                LimpiarDatosFornecedor();
                return;
            }
            // Any other status gets a generic failure message.
            MessageBox.Show(LanguageManager.T("mb_41fbca50de"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        private bool validaDados()
        {
            // Identificacion: razon social siempre; pais y documento
            // fiscal no son obligatorios con el cuadro marcado como
            // provisorio.
            if (txtRazaoSocial.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T("mb_c5ae92117e"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            // Example: with the box checked, an empty country or fiscal number passes; with it
            // unchecked, all three fiscal fields are required.
            if (!chkProvisorio.Checked)
            {
                // The country counts as missing when no lookup id is set, whatever text the box
                // shows.
                bool semPais = (_idPaisConstituicao <= 0);
                bool semTipoIdFiscal = (SlugSelecionado(cboTipoIdFiscal, SLUGS_TIPO_ID_FISCAL) == "");
                bool semIdentFiscal = (txtIdentificacaoFiscal.Text.Trim() == "");
                if (semPais || semTipoIdFiscal || semIdentFiscal)
                {
                    MessageBox.Show(LanguageManager.T("frmFornecedor_msg_fiscal_obrigatorio"),
                        GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
            }
            // Choosing "otro" always requires the other-document text, even for a provisional
            // record.
            if (SlugSelecionado(cboTipoIdFiscal, SLUGS_TIPO_ID_FISCAL) == "otro"
                && txtIdFiscalOutro.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T("frmFornecedor_msg_doc_outro_obrigatorio"),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Public reset for callers outside the form: clears the id and the panel.
        /// </summary>
        public void limparDatos() { txtIdFornecedor.Text = ""; LimparPainelDetalhe(); }

        // Exclusao permanente: verifica os vinculos internos, confirma e apaga.
        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            // Purge also requires validaDados, so a panel that fails validation blocks the purge.
            if (!validaDados())
            {
                return;
            }
            // Loads the id from the panel, with 0 when it is empty.
            CargarDatosFornecedor();
            // Read-only pre-check against the five dependent tables in the link map.
            ResultadoConsultaVinculos consulta = new complexClass().consultarVinculosInternos(_mapaVinculosInternosFornecedor, elementList.id_fornecedor);
            if (consulta.Status != StatusConsultaVinculos.Sucesso)
            {
                MessageBox.Show(LanguageManager.T("mb_675ba65300"),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Any existing link stops the purge before confirmation and lists where the supplier
            // is used.
            if (consulta.Vinculos.Count > 0)
            {
                MessageBox.Show(LanguageManager.T("mb_5f10072afc") + LanguageManager.T("mb_cf2e681bd7") + complexClass.FormatarListaVinculos(consulta.Vinculos),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // No is the default button.
            if (MessageBox.Show(LanguageManager.T("mb_e2cb38df47"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // The delete receives the same link map again, so links that appeared after the
                // pre-check still block it.
                ResultadoExclusaoPermanente resultado = new complexClass().excluirPermanenteComGuardaVinculos("fornecedor", "id_fornecedor", elementList.id_fornecedor, _mapaVinculosInternosFornecedor);
                // Each status gets its own message. Only success reloads without a filter and
                // clears the form.
                switch (resultado.Status)
                {
                    case StatusExclusaoPermanente.Sucesso:
                        cargar(""); limparDatos(); return;
                    case StatusExclusaoPermanente.BloqueadoPorVinculos:
                        // A block with an empty link list shows a generic blocked message.
                        if (resultado.Vinculos.Count > 0)
                        {
                            MessageBox.Show(LanguageManager.T("mb_5f10072afc") + LanguageManager.T("mb_7c1f156b8a") + complexClass.FormatarListaVinculos(resultado.Vinculos),
                                GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        else
                        {
                            MessageBox.Show(LanguageManager.T("mb_85eeed2b0b") + LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        return;
                    // FalhaVerificacao means the link check itself failed, so nothing was deleted.
                    case StatusExclusaoPermanente.FalhaVerificacao:
                        MessageBox.Show(LanguageManager.T("mb_173a43cd59"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    // NadaExcluido gets an information message instead of an error.
                    case StatusExclusaoPermanente.NadaExcluido:
                        MessageBox.Show(LanguageManager.T("mb_ed286ddc2c"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    // Any status not handled above gets a generic error message.
                    default:
                        MessageBox.Show(LanguageManager.T("mb_8c8e1192b8"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                }
            }
        }
    }
}
