/*
 * Runs the quotation screen: a filtered list of quotations on top, and an editor for one quotation
 * below with its header, commercial terms and item grid. Clicking a row loads that quotation
 * through AbrirOrcamento, which fills the fields while mPreenchendo holds back recalculation. Each
 * edit of an item cell or a totals box runs Recalcular, which rewrites the item totals and the
 * header totals. On save, PodeGravar checks the client and collects ItensDaTela and
 * CabecalhoDaTela. The data layer then writes the record, the client's terms are stored back for
 * reuse, and the list is reloaded and the saved record reopened.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using Npgsql;

namespace LANLENOR
{
    /// <summary>
    /// Orcamentos (cotacoes) da empresa: lista, cabecalho com o cliente e os dados comerciais dele
    /// (classTblClienteInfoAuxiliar), itens com produto (frmCodigoProduto_2), unidade da lista da
    /// empresa e anexo no FTP (OrcamentoAnexoFtp), inclusao, alteracao, nova revisao, exclusao logica
    /// e recuperacao. A lista passa por
    /// classTblOrcamento, que com FluxoOrcamento.Ativo le de classTblOrcamentoDados.
    /// </summary>
    public partial class frmOrcamento : Form
    {
        /// <summary>
        /// Permission-matrix position for this part of the system, passed to both the toolbar
        /// visibility call and the per-row visibility call so that both read the same entry.
        /// </summary>
        private const int _posicaoMatrizParteSistemaOrcamento = 32;
        /// <summary>
        /// Status given to a new header in limparCampos, and used by CabecalhoDaTela when the
        /// status box is blank.
        /// </summary>
        private const string SITUACAO_INICIAL = "RASCUNHO";
        /// <summary>
        /// Attachment state written on an item after a successful upload.
        /// </summary>
        private const string ANEXO_ARMAZENADO = "ARMAZENADO";

        private readonly classTblOrcamento mclassTblOrcamento = new classTblOrcamento();
        private readonly classTblOrcamentoDados mclassTblOrcamentoDados = new classTblOrcamentoDados();
        private readonly classTblClienteInfoAuxiliar mclassTblClienteInfoAuxiliar = new classTblClienteInfoAuxiliar();
        /// <summary>
        /// Quotations currently shown in dgvDatos, kept in the same order as the grid rows, so row
        /// index i in the grid is element i here.
        /// </summary>
        private List<GetSetGlobal> mOrcamentos = new List<GetSetGlobal>();
        /// <summary>Cabecalho aberto na tela; id_orcamento 0 enquanto nao for gravado.</summary>
        private GetSetGlobal mCabecalho = new GetSetGlobal();
        /// <summary>Dados comerciais do cliente escolhido, com os ids de moeda e incoterm.</summary>
        private GetSetGlobal mInfoCliente;
        /// <summary>Unidades que a empresa pode usar (dela e do catalogo comum), por simbolo.</summary>
        private readonly Dictionary<string, int> mUnidades = new Dictionary<string, int>();
        /// <summary>
        /// True while AbrirOrcamento is filling the controls, so the change handlers skip
        /// Recalcular until the filling is done and a single recalculation can run.
        /// </summary>
        private bool mPreenchendo;

        public bool ExecuteCellDoubleClick { get; set; } = true;

        public frmOrcamento()
        {
            InitializeComponent();
            // The currency list is filled once here, in the order the helper returns; entries may
            // carry extra text after a '|' that CodigoMoeda strips.
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            foreach (string moeda in MoedasDoMundo.EmOrdemDeRelevancia())
                cmbMoeda.Items.Add(moeda);
        }

        private void frmOrcamento_Load(object sender, EventArgs e)
        {
            // Buttons and units are prepared before the screen is cleared and the list is loaded,
            // so the unit column already has its choices when items appear.
            cargarBotao();
            CarregarUnidades();
            limparCampos();
            cargar();
        }

        private void cargarBotao()
        {
            GetSetGlobal visibilidade = new complexClass().getVisibilidadeBotoesCRUDSistema(_posicaoMatrizParteSistemaOrcamento, 1, 1, gv.GlobalVariables.g_IdAreaAcesso);
            tsbAdicinar.Visible = visibilidade.visibilidadeTSBbAdicinar;
            // New revision shares the add permission, because GravarNovo creates a record for both
            // buttons.
            tsbNovaRevisao.Visible = visibilidade.visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = visibilidade.visibilidadeTSBAlterar;
            tsbExcluir.Visible = visibilidade.visibilidadeTSBExcluir;
            tsbRecuperarExcluido.Visible = visibilidade.visibilidadeTSBRecuperarExcluido;
        }

        /// <summary>Lista os orcamentos do filtro que o perfil e o posto do usuario deixam ver.</summary>
        private void cargar()
        {
            // Called on every keystroke of the search box as well as by refresh and after saves,
            // so each call queries the database again.
            string filtro = txtBuscar.Text.Trim();
            complexClass complexo = new complexClass();
            Dictionary<int, int> ranking = new Dictionary<int, int>();
            mOrcamentos = new List<GetSetGlobal>();
            dgvDatos.Rows.Clear();
            foreach (GetSetGlobal orcamento in mclassTblOrcamento.consulta(filtro))
            {
                // Caches the ranking position per access area, so ObterPosicaoRanking runs once
                // per distinct area and load; for example, ten quotations from two areas cost two
                // lookups.
                if (!ranking.TryGetValue(orcamento.id_area_acesso, out int posicao))
                    ranking[orcamento.id_area_acesso] = posicao = complexo.ObterPosicaoRanking(orcamento.id_area_acesso);
                // The running count of visible rows is passed as well, so the helper sees how many
                // rows have been accepted so far; it returns the visibility flag and the row
                // colour.
                GetSetGlobal linha = complexo.getVisibilidadeLinhaDataGrid(mOrcamentos.Count, posicao, orcamento.orc_excluir, orcamento.orc_ativar, dgvDatos.Rows.Count, _posicaoMatrizParteSistemaOrcamento);
                // Rows the helper does not mark visible with 1 are left out of both the grid and
                // mOrcamentos, which keeps the two aligned.
                if (linha.visibilidadeLinhaDataGrid != 1)
                    continue;
                // Cell values follow the designer's column order; dates go through Data and the
                // total is formatted with two decimals in the current culture.
                int indice = dgvDatos.Rows.Add(orcamento.id_orcamento, orcamento.orc_codigo, orcamento.orc_revisao, orcamento.orc_cliente_nome,
                    orcamento.orc_vendedor_login, Data(orcamento.orc_data_emissao), Data(orcamento.orc_data_validade), orcamento.orc_moeda,
                    orcamento.orc_valor_total.ToString("N2"), orcamento.orc_situacao, orcamento.orc_descricao);
                dgvDatos.Rows[indice].DefaultCellStyle.BackColor = linha.statusLinhaColor;
                mOrcamentos.Add(orcamento);
            }
            // The count shown is the number of rows kept after the visibility filter, not the
            // number the query returned.
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + mOrcamentos.Count;
        }

        /// <summary>A lista da coluna de unidade: as unidades nao excluidas da empresa e do catalogo comum.</summary>
        private void CarregarUnidades()
        {
            ConexionNpgsqlPostgreSQL conexao = new ConexionNpgsqlPostgreSQL();
            try
            {
                // Rows with company id 0 form the shared catalogue, so the list holds the logged
                // company's units plus the common ones, excluding units whose exclusion flag is
                // set, sorted by symbol.
                using (NpgsqlCommand comando = new NpgsqlCommand("SELECT id_unidade, uni_simbolo FROM unidade WHERE uni_excluir = 0 " +
                    "AND (uni_fk_id_empresa = @idEmpresa OR uni_fk_id_empresa = 0) ORDER BY uni_simbolo", conexao.getConexionPostgreSQL()))
                {
                    comando.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                    using (NpgsqlDataReader leitor = comando.ExecuteReader())
                    {
                        while (leitor.Read())
                        {
                            // A null symbol becomes an empty string and is then skipped, so every
                            // entry in mUnidades has a non-empty key.
                            string simbolo = leitor.IsDBNull(1) ? "" : leitor.GetString(1);
                            // When the same symbol exists for the company and in the catalogue,
                            // the first row read keeps the symbol and later ids for it are
                            // dropped, because the column offers one entry per symbol.
                            if (simbolo != "" && !mUnidades.ContainsKey(simbolo))
                            {
                                mUnidades[simbolo] = leitor.GetInt32(0);
                                colItemUnidade.Items.Add(simbolo);
                            }
                        }
                    }
                }
            }
            catch (NpgsqlException erro)
            {
                // Only database errors are caught and shown; the form still opens with whatever
                // units were read before the error.
                ErroHelper.Mostrar(erro, "frmOrcamento.CarregarUnidades");
            }
            finally
            {
                // The connection is closed in finally, so it is released whether the read succeeds
                // or fails.
                conexao.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// A missing date shows as an empty cell; others use day/month/four-digit year regardless
        /// of culture.
        /// </summary>
        private static string Data(DateTime? data) => data.HasValue ? data.Value.ToString("dd/MM/yyyy") : "";

        private void txtBuscar_TextChanged(object sender, EventArgs e)
        {
            cargar();
        }

        private void tsbAtualizar_Click(object sender, EventArgs e)
        {
            cargar();
        }

        private void tsbSair_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            limparCampos();
        }

        /// <summary>Tela pronta para um orcamento novo: mostra o numero que ele deve receber no ano.</summary>
        private void limparCampos()
        {
            // A fresh header replaces the old object, so nothing from a previously opened
            // quotation, including its id, carries into the next save; the seller starts as the
            // logged user.
            mCabecalho = new GetSetGlobal { orc_situacao = SITUACAO_INICIAL, orc_fk_id_login_password = gv.GlobalVariables.idUsuarioLogado };
            mInfoCliente = null;
            int ano = DateTime.Now.Year;
            // The code shown is only a preview built from the next number of the current year, for
            // example 12 followed by "/" and the year; GravarNovo clears orc_codigo for new
            // quotations, so the stored code is set when the record is written.
            txtCodigo.Text = mclassTblOrcamentoDados.ProximoNumeroDoAno(ano).ToString(CultureInfo.InvariantCulture) + "/" + ano.ToString(CultureInfo.InvariantCulture);
            txtRevisao.Text = "1";
            foreach (TextBox campo in new[] { txtCliente, txtContatoNome, txtContatoEmail, txtContatoTelefone, txtReferenciaCliente, txtTaxaCambio,
                txtCondicaoPagamento, txtIncoterm, txtPrazoEntrega, txtLocalEntrega, txtGarantia, txtDescricao, txtComentario })
                campo.Text = "";
            txtSituacao.Text = SITUACAO_INICIAL;
            // The header adjustments start at zero so the total equals the item subtotal until the
            // user changes them.
            txtDesconto.Text = txtImpostos.Text = txtFrete.Text = "0";
            dtpEmissao.Value = DateTime.Today;
            // Validity defaults to thirty days after the issue date.
            dtpValidade.Value = DateTime.Today.AddDays(30);
            cmbMoeda.SelectedIndex = -1;
            dgvItens.Rows.Clear();
            MostrarVendedor();
            // Recalcular runs last so the subtotal and total boxes match the now empty item grid.
            Recalcular();
        }

        private void MostrarVendedor()
        {
            GetSetGlobal vendedor = mclassTblOrcamentoDados.consultarVendedorPorId(mCabecalho.orc_fk_id_login_password);
            // Name and surname are joined and trimmed so a missing surname leaves no trailing
            // space, then the e-mail is added in angle brackets; an unknown seller id shows an
            // empty box.
            txtVendedor.Text = vendedor == null ? "" : (vendedor.pessoa_nome + " " + vendedor.pessoa_sobrenome).Trim() + " <" + vendedor.pessoa_email + ">";
        }

        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks have RowIndex -1, and the upper bound guards against rows beyond the
            // kept list.
            if (e.RowIndex < 0 || e.RowIndex >= mOrcamentos.Count)
                return;
            AbrirOrcamento(mOrcamentos[e.RowIndex].id_orcamento);
        }

        private void AbrirOrcamento(int idOrcamento)
        {
            GetSetGlobal cabecalho = mclassTblOrcamentoDados.consultarCabecalho(idOrcamento);
            // An id that no longer returns a header leaves the screen as it was.
            if (cabecalho == null)
                return;
            mPreenchendo = true;
            try
            {
                // The loaded header becomes the working object, keeping its id, code and revision
                // for later saves, which CabecalhoDaTela does not overwrite.
                mCabecalho = cabecalho;
                // The client's stored terms are loaded as well, so CabecalhoDaTela can keep the
                // currency and incoterm ids while their text still matches.
                mInfoCliente = mclassTblClienteInfoAuxiliar.consultarPorCliente(cabecalho.orc_fk_id_client);
                txtCodigo.Text = cabecalho.orc_codigo;
                txtRevisao.Text = cabecalho.orc_revisao.ToString();
                txtCliente.Text = cabecalho.orc_cliente_nome;
                txtContatoNome.Text = cabecalho.orc_contato_nome;
                txtContatoEmail.Text = cabecalho.orc_contato_email;
                txtContatoTelefone.Text = cabecalho.orc_contato_telefone;
                txtReferenciaCliente.Text = cabecalho.orc_referencia_cliente;
                // Null dates fall back to today, because the date pickers need a value.
                dtpEmissao.Value = cabecalho.orc_data_emissao ?? DateTime.Today;
                dtpValidade.Value = cabecalho.orc_data_validade ?? DateTime.Today;
                SelecionarMoeda(cabecalho.orc_moeda);
                // Rates and the money boxes are written in the current culture so that Numero and
                // decimal.TryParse read them back in the same format.
                txtTaxaCambio.Text = cabecalho.orc_taxa_cambio?.ToString(CultureInfo.CurrentCulture) ?? "";
                txtCondicaoPagamento.Text = cabecalho.orc_condicao_pagamento;
                txtIncoterm.Text = cabecalho.orc_incoterm;
                txtPrazoEntrega.Text = cabecalho.orc_prazo_entrega_dias?.ToString() ?? "";
                txtLocalEntrega.Text = cabecalho.orc_local_entrega;
                txtGarantia.Text = cabecalho.orc_garantia;
                txtDescricao.Text = cabecalho.orc_descricao;
                txtComentario.Text = cabecalho.orc_comentario;
                txtSituacao.Text = cabecalho.orc_situacao;
                txtDesconto.Text = cabecalho.orc_desconto.ToString(CultureInfo.CurrentCulture);
                txtImpostos.Text = cabecalho.orc_impostos.ToString(CultureInfo.CurrentCulture);
                txtFrete.Text = cabecalho.orc_frete.ToString(CultureInfo.CurrentCulture);
                // Existing rows are cleared before the items of this quotation are added, so rows
                // never mix between quotations.
                dgvItens.Rows.Clear();
                foreach (GetSetGlobal item in mclassTblOrcamentoDados.consultarItens(idOrcamento))
                    AdicionarLinhaItem(item);
            }
            finally
            {
                // Reset in finally, so an exception while filling cannot leave recalculation
                // switched off for good.
                mPreenchendo = false;
            }
            MostrarVendedor();
            // One recalculation after filling replaces the stored item totals with values computed
            // from quantity, price and discount.
            Recalcular();
        }

        private void AdicionarLinhaItem(GetSetGlobal item)
        {
            // Uma unidade ja gravada que saiu da lista (excluida) continua visivel na linha.
            if (!string.IsNullOrEmpty(item.ori_unidade) && !colItemUnidade.Items.Contains(item.ori_unidade))
                colItemUnidade.Items.Add(item.ori_unidade);
            // The values must follow the designer's column order for dgvItens.
            int linha = dgvItens.Rows.Add(item.ori_codigo_produto, item.ori_descricao, item.ori_quantidade, item.ori_unidade,
                item.ori_preco_unitario, item.ori_desconto_percentual, item.ori_preco_total, item.ori_prazo_fabricacao_dias, item.ori_nome_arquivo);
            // The stored item rides on the row, so ItensDaTela updates the same object and keeps
            // its ids and attachment fields.
            dgvItens.Rows[linha].Tag = item;
            ((CelulaDescontoComMarca)dgvItens.Rows[linha].Cells[colItemDesconto.Index]).Marcado = item.ori_desconto_marcado == 1;
        }

        /// <summary>O item da linha, criado na primeira vez que a linha e tocada.</summary>
        private GetSetGlobal ItemDaLinha(int linha)
        {
            DataGridViewRow row = dgvItens.Rows[linha];
            // Rows the user types into directly have no Tag until this first access.
            if (!(row.Tag is GetSetGlobal item))
            {
                // The new item starts at quantity 1 only inside the object; ItensDaTela later
                // replaces it with the quantity typed in the cell.
                item = new GetSetGlobal { ori_quantidade = 1 };
                row.Tag = item;
            }
            return item;
        }

        private void btnCliente_Click(object sender, EventArgs e)
        {
            frmCliente picker = new frmCliente { ChildFormOpacity = 0.9, PanelEditVisible = false, PanelToolStripVisible = true };
            picker.ClientSelected += (s, args) =>
            {
                // Ids that are not numbers, or are zero or negative, are ignored and the current
                // client stays.
                if (!int.TryParse(args.ClientId, out int idCliente) || idCliente <= 0)
                    return;
                // The id is written straight into the working header, since PodeGravar checks it
                // there before any save.
                mCabecalho.orc_fk_id_client = idCliente;
                txtCliente.Text = args.ClientName;
                PreencherDadosDoCliente(idCliente);
            };
            picker.ShowDialog(this);
        }

        /// <summary>Traz o contato e as condicoes comerciais guardadas para o cliente nesta empresa.</summary>
        private void PreencherDadosDoCliente(int idCliente)
        {
            // The result is kept in mInfoCliente even when null, which switches off the currency
            // and incoterm id reuse in CabecalhoDaTela.
            mInfoCliente = mclassTblClienteInfoAuxiliar.consultarPorCliente(idCliente);
            // Without stored terms for this client, the contact and term boxes keep whatever they
            // already held.
            if (mInfoCliente == null)
                return;
            txtContatoNome.Text = mInfoCliente.cia_contato_nome;
            txtContatoEmail.Text = mInfoCliente.cia_contato_email;
            txtContatoTelefone.Text = mInfoCliente.cia_contato_telefone;
            txtReferenciaCliente.Text = mInfoCliente.cia_referencia_cliente;
            txtLocalEntrega.Text = mInfoCliente.cia_local_entrega;
            txtGarantia.Text = mInfoCliente.cia_garantia;
            txtPrazoEntrega.Text = mInfoCliente.cia_prazo_entrega_dias?.ToString() ?? "";
            SelecionarMoeda(mInfoCliente.cia_moeda);
            txtTaxaCambio.Text = mInfoCliente.cia_taxa_cambio?.ToString(CultureInfo.CurrentCulture) ?? "";
            txtCondicaoPagamento.Text = mInfoCliente.cia_condicao_pagamento;
            txtIncoterm.Text = mInfoCliente.cia_incoterm;
        }

        private static string CodigoMoeda(object itemLista)
        {
            // An entry such as "ABC|Name" gives "ABC"; an entry without '|' is returned whole, and
            // a null entry gives an empty string.
            string texto = Convert.ToString(itemLista) ?? "";
            int barra = texto.IndexOf('|');
            return barra < 0 ? texto : texto.Substring(0, barra);
        }

        private void SelecionarMoeda(string codigo)
        {
            // Starting from no selection means an unknown code leaves the combo empty; the loop
            // does not stop early, so with repeated codes the last match stays selected.
            cmbMoeda.SelectedIndex = -1;
            for (int i = 0; i < cmbMoeda.Items.Count; i++)
            {
                if (CodigoMoeda(cmbMoeda.Items[i]) == codigo)
                    cmbMoeda.SelectedIndex = i;
            }
            // The symbol label is refreshed here because SelectionChangeCommitted fires only on
            // user choices, not on this programmatic selection.
            lblSimboloMoeda.Text = mclassTblOrcamentoDados.consultarSimboloMoeda(codigo, gv.GlobalVariables.id_empresaUsuarioLogado);
        }

        private void cmbMoeda_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Runs only when the user commits a choice, so the label follows the combo without a
            // save.
            lblSimboloMoeda.Text = mclassTblOrcamentoDados.consultarSimboloMoeda(CodigoMoeda(cmbMoeda.SelectedItem), gv.GlobalVariables.id_empresaUsuarioLogado);
        }

        /// <summary>Duplo clique: o produto pelo seletor; o anexo envia ou baixa o arquivo.</summary>
        private void dgvItens_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // The grid's blank new row has no item yet and is ignored.
            if (e.RowIndex < 0 || dgvItens.Rows[e.RowIndex].IsNewRow)
                return;
            // Item and row are taken before the picker opens so the selection handler below writes
            // into this row's item.
            GetSetGlobal item = ItemDaLinha(e.RowIndex);
            DataGridViewRow row = dgvItens.Rows[e.RowIndex];
            if (e.ColumnIndex == colItemCodigo.Index)
            {
                frmCodigoProduto_2 picker = new frmCodigoProduto_2 { PnlFrmClienteEdt = false };
                picker.CodigoSelecionado += (idCodigo, codigo1, codigo2, codigo3, codigo4, codigo5) =>
                {
                    // A product id of zero or less is stored as null while the chosen code text is
                    // still shown and saved; the other four codes the picker sends are not used.
                    item.ori_fk_id_codigo_produto = idCodigo > 0 ? idCodigo : (int?)null;
                    item.ori_codigo_produto = codigo1;
                    row.Cells[colItemCodigo.Index].Value = codigo1;
                };
                picker.ShowDialog(this);
            }
            else if (e.ColumnIndex == colItemAnexo.Index)
            {
                // An item without a remote name has no stored file, so the double-click uploads
                // one; once stored, the same gesture downloads it.
                if (string.IsNullOrEmpty(item.ori_nome_remoto))
                    EscolherAnexo(e.RowIndex);
                else
                    BaixarAnexo(item);
            }
        }

        private void EscolherAnexo(int linha)
        {
            // The file filter comes from the same helper that AnexarArquivo uses to check the
            // extension.
            using (OpenFileDialog dialogo = new OpenFileDialog { Filter = OrcamentoAnexoFtp.FiltroDeArquivos() })
            {
                if (dialogo.ShowDialog(this) == DialogResult.OK)
                    AnexarArquivo(linha, dialogo.FileName);
            }
        }

        /// <summary>
        /// Envia o arquivo ao FTP da empresa, se a extensao for aceita e ele couber na cota de
        /// armazenamento do banco de controle; o item guarda nome, tamanho, nome remoto e hash.
        /// </summary>
        private void AnexarArquivo(int linha, string caminho)
        {
            // Checks run in this order: extension, quota, then upload; each failure shows a
            // warning and leaves the item unchanged.
            if (!OrcamentoAnexoFtp.ExtensaoPermitida(Path.GetExtension(caminho)))
            {
                MessageBox.Show(this, LanguageManager.T("frmOrcamento_msg_extensao_nao_permitida"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The size is converted to megabytes before the quota check so it is in the same unit
            // as the stored item size.
            decimal tamanhoMb = OrcamentoAnexoFtp.TamanhoEmMb(new FileInfo(caminho).Length);
            if (!mclassTblOrcamentoDados.CabeNaCotaFtp(tamanhoMb))
            {
                MessageBox.Show(this, LanguageManager.T("frmOrcamento_msg_cota_ftp"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            string nomeRemoto = OrcamentoAnexoFtp.GerarNomeRemoto(gv.GlobalVariables.id_empresaUsuarioLogado, caminho);
            // The hash comes back from the upload itself and is stored with the item.
            if (!OrcamentoAnexoFtp.Enviar(caminho, nomeRemoto, out string hash))
            {
                MessageBox.Show(this, LanguageManager.T("frmOrcamento_msg_envio_falhou"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The item is changed only after a successful upload, so a failed send cannot leave a
            // remote name that points to no file.
            GetSetGlobal item = ItemDaLinha(linha);
            item.ori_nome_arquivo = Path.GetFileName(caminho);
            item.ori_tamanho_arquivo_mb = tamanhoMb;
            item.ori_nome_remoto = nomeRemoto;
            item.ori_anexo_hash = hash;
            item.ori_anexo_estado = ANEXO_ARMAZENADO;
            item.ori_data_armazenamento = DateTime.Now;
            // The cell shows the local file name, while the remote name stays only in the item.
            dgvItens.Rows[linha].Cells[colItemAnexo.Index].Value = item.ori_nome_arquivo;
        }

        private void BaixarAnexo(GetSetGlobal item)
        {
            using (SaveFileDialog dialogo = new SaveFileDialog { FileName = item.ori_nome_arquivo })
            {
                // Cancelling the dialog downloads nothing and shows no message; an error is shown
                // only when Baixar reports failure.
                if (dialogo.ShowDialog(this) == DialogResult.OK && !OrcamentoAnexoFtp.Baixar(item.ori_nome_remoto, dialogo.FileName))
                    MessageBox.Show(this, LanguageManager.T("frmOrcamento_msg_download_falhou"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void dgvItens_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // During AbrirOrcamento each filled cell would otherwise trigger a recalculation; a
            // single one runs at the end instead.
            if (!mPreenchendo)
                Recalcular();
        }

        private static decimal Numero(object valor)
        {
            // Parses with the current culture and thousands separators, so text formatted with
            // "N2" reads back; for example, under a comma-decimal culture "1.234,50" gives
            // 1234.50. Null, empty or invalid text gives 0.
            return decimal.TryParse(Convert.ToString(valor), NumberStyles.Number, CultureInfo.CurrentCulture, out decimal numero) ? numero : 0m;
        }

        /// <summary>Total do item = quantidade x preco com o desconto; total = soma - desconto + impostos + frete.</summary>
        private void Recalcular()
        {
            decimal subtotal = 0m;
            foreach (DataGridViewRow row in dgvItens.Rows)
            {
                if (row.IsNewRow)
                    continue;
                // Each item total is rounded to two decimals with Math.Round's default
                // midpoint-to-even rule before it is summed; for example, quantity 3 at 10.00 with
                // 15 percent discount gives 3 × 10 × 0.85 = 25.50.
                decimal total = Math.Round(Numero(row.Cells[colItemQuantidade.Index].Value) * Numero(row.Cells[colItemPrecoUnitario.Index].Value)
                    * (1m - Numero(row.Cells[colItemDesconto.Index].Value) / 100m), 2);
                // The computed total overwrites whatever the total cell held, including a value
                // typed by hand or loaded from storage.
                row.Cells[colItemTotal.Index].Value = total;
                subtotal += total;
            }
            txtSubtotal.Text = subtotal.ToString("N2");
            // The header discount is an amount, not a percentage; for example, subtotal 25.50
            // minus 5 plus taxes 2 and freight 3 gives 25.50.
            txtTotal.Text = (subtotal - Numero(txtDesconto.Text) + Numero(txtImpostos.Text) + Numero(txtFrete.Text)).ToString("N2");
        }

        private void txtTotais_TextChanged(object sender, EventArgs e)
        {
            // Same guard as the cell handler, so filling the totals boxes while a quotation loads
            // does not recalculate each time.
            if (!mPreenchendo)
                Recalcular();
        }

        /// <summary>Os itens da grade, com os valores digitados; null quando uma unidade foi excluida.</summary>
        private List<GetSetGlobal> ItensDaTela()
        {
            // EndEdit commits a cell still being edited, and Recalcular refreshes the totals
            // before they are copied into the items.
            dgvItens.EndEdit();
            Recalcular();
            List<GetSetGlobal> itens = new List<GetSetGlobal>();
            foreach (DataGridViewRow row in dgvItens.Rows)
            {
                if (row.IsNewRow)
                    continue;
                GetSetGlobal item = ItemDaLinha(row.Index);
                item.ori_descricao = Convert.ToString(row.Cells[colItemDescricao.Index].Value);
                item.ori_quantidade = Numero(row.Cells[colItemQuantidade.Index].Value);
                item.ori_preco_unitario = Numero(row.Cells[colItemPrecoUnitario.Index].Value);
                item.ori_desconto_percentual = Numero(row.Cells[colItemDesconto.Index].Value);
                // The mark is read back from the custom cell and stored as 1 or 0.
                item.ori_desconto_marcado = ((CelulaDescontoComMarca)row.Cells[colItemDesconto.Index]).Marcado ? 1 : 0;
                item.ori_preco_total = Numero(row.Cells[colItemTotal.Index].Value);
                // An empty or non-integer lead time becomes null rather than zero.
                item.ori_prazo_fabricacao_dias = int.TryParse(Convert.ToString(row.Cells[colItemPrazo.Index].Value), out int prazo) ? prazo : (int?)null;
                string simbolo = Convert.ToString(row.Cells[colItemUnidade.Index].Value) ?? "";
                // A symbol from the list gives its id. A different symbol that is not in the list
                // clears the id. An unchanged symbol that is no longer listed keeps its stored id,
                // so the exclusion check below can catch it.
                if (mUnidades.TryGetValue(simbolo, out int idUnidade))
                    item.ori_fk_id_unidade = idUnidade;
                else if (simbolo != item.ori_unidade)
                    item.ori_fk_id_unidade = null;
                item.ori_unidade = simbolo;
                // The exclusion is checked in the database for every item with a unit id, which
                // also catches units excluded after the list was loaded.
                if (item.ori_fk_id_unidade.HasValue && mclassTblOrcamentoDados.UnidadeEstaExcluida(item.ori_fk_id_unidade.Value))
                {
                    MessageBox.Show(this, LanguageManager.T("frmOrcamento_msg_unidade_excluida") + " " + item.ori_unidade, gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Null aborts the whole save at the first excluded unit; items already visited
                    // keep the values copied into them.
                    return null;
                }
                itens.Add(item);
            }
            return itens;
        }

        /// <summary>O cabecalho com os campos da tela; o codigo e a revisao ficam com quem grava.</summary>
        private GetSetGlobal CabecalhoDaTela()
        {
            // The working header is changed in place and returned, so the object sent to the data
            // layer is mCabecalho itself, with its id, code and revision untouched.
            GetSetGlobal item = mCabecalho;
            item.orc_contato_nome = txtContatoNome.Text;
            item.orc_contato_email = txtContatoEmail.Text;
            item.orc_contato_telefone = txtContatoTelefone.Text;
            item.orc_referencia_cliente = txtReferenciaCliente.Text;
            item.orc_data_emissao = dtpEmissao.Value.Date;
            item.orc_data_validade = dtpValidade.Value.Date;
            item.orc_moeda = cmbMoeda.SelectedIndex < 0 ? null : CodigoMoeda(cmbMoeda.SelectedItem);
            // The currency id is kept only while the selected code equals the client's stored
            // code; any other currency is saved by code alone with a null id.
            item.orc_fk_id_moeda = mInfoCliente != null && mInfoCliente.cia_moeda == item.orc_moeda ? mInfoCliente.cia_fk_id_moeda : null;
            item.orc_taxa_cambio = decimal.TryParse(txtTaxaCambio.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal taxa) ? taxa : (decimal?)null;
            item.orc_condicao_pagamento = txtCondicaoPagamento.Text;
            item.orc_incoterm = txtIncoterm.Text;
            // The incoterm id follows the same rule, comparing the free text with the client's
            // stored incoterm.
            item.orc_fk_id_incoterm = mInfoCliente != null && mInfoCliente.cia_incoterm == item.orc_incoterm ? mInfoCliente.cia_fk_id_incoterm : null;
            item.orc_prazo_entrega_dias = int.TryParse(txtPrazoEntrega.Text, out int prazo) ? prazo : (int?)null;
            item.orc_local_entrega = txtLocalEntrega.Text;
            item.orc_garantia = txtGarantia.Text;
            item.orc_descricao = txtDescricao.Text;
            item.orc_comentario = txtComentario.Text;
            // A blank status falls back to the initial status; any other text is trimmed and kept
            // as typed.
            item.orc_situacao = string.IsNullOrWhiteSpace(txtSituacao.Text) ? SITUACAO_INICIAL : txtSituacao.Text.Trim();
            // Totals are read back from the formatted boxes that Recalcular just refreshed inside
            // ItensDaTela.
            item.orc_subtotal = Numero(txtSubtotal.Text);
            item.orc_desconto = Numero(txtDesconto.Text);
            item.orc_impostos = Numero(txtImpostos.Text);
            item.orc_frete = Numero(txtFrete.Text);
            item.orc_valor_total = Numero(txtTotal.Text);
            return item;
        }

        /// <summary>Guarda o contato e as condicoes deste orcamento como os do cliente nesta empresa.</summary>
        private void GravarDadosDoCliente(GetSetGlobal cabecalho)
        {
            // The terms of the saved quotation become the client's defaults for this company, and
            // PreencherDadosDoCliente offers them next time; callers run this only after a
            // successful write.
            mclassTblClienteInfoAuxiliar.gravarOuAtualizar(new GetSetGlobal
            {
                cia_fk_id_client = cabecalho.orc_fk_id_client,
                cia_contato_nome = cabecalho.orc_contato_nome,
                cia_contato_email = cabecalho.orc_contato_email,
                cia_contato_telefone = cabecalho.orc_contato_telefone,
                cia_referencia_cliente = cabecalho.orc_referencia_cliente,
                cia_local_entrega = cabecalho.orc_local_entrega,
                cia_garantia = cabecalho.orc_garantia,
                cia_prazo_entrega_dias = cabecalho.orc_prazo_entrega_dias,
                cia_fk_id_moeda = cabecalho.orc_fk_id_moeda,
                cia_moeda = cabecalho.orc_moeda,
                cia_taxa_cambio = cabecalho.orc_taxa_cambio,
                cia_condicao_pagamento = cabecalho.orc_condicao_pagamento,
                cia_fk_id_incoterm = cabecalho.orc_fk_id_incoterm,
                cia_incoterm = cabecalho.orc_incoterm
            });
        }

        private bool PodeGravar(out GetSetGlobal cabecalho, out List<GetSetGlobal> itens)
        {
            cabecalho = null;
            itens = null;
            // A header without a chosen client is refused before anything is read from the grid.
            if (mCabecalho.orc_fk_id_client <= 0)
            {
                MessageBox.Show(this, LanguageManager.T("frmOrcamento_msg_cliente_obrigatorio"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            itens = ItensDaTela();
            // Null means ItensDaTela already warned about an excluded unit, so no second message
            // is shown.
            if (itens == null)
                return false;
            if (itens.Count == 0)
            {
                MessageBox.Show(this, LanguageManager.T("frmOrcamento_msg_sem_itens"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            // The header is built after the items so the totals it copies come from the
            // recalculation done in ItensDaTela.
            cabecalho = CabecalhoDaTela();
            return true;
        }

        /// <summary>Grava como orcamento novo (revisao = false) ou como nova revisao do aberto.</summary>
        private void GravarNovo(bool revisao)
        {
            // The confirmation defaults to the second button, so pressing Enter does not save.
            if (MessageBox.Show(this, LanguageManager.T("mb_19dbfdaab8"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            if (!PodeGravar(out GetSetGlobal cabecalho, out List<GetSetGlobal> itens))
                return;
            // A revision points to the open quotation and keeps its code; a new quotation has no
            // parent and its code is cleared so that it is assigned when written.
            cabecalho.orc_fk_id_orcamento = revisao ? cabecalho.id_orcamento : (int?)null;
            if (!revisao)
                cabecalho.orc_codigo = null;
            // The seller becomes the user who saves, replacing the seller of the quotation the
            // revision was made from.
            cabecalho.orc_fk_id_login_password = gv.GlobalVariables.idUsuarioLogado;
            int idNovo = mclassTblOrcamentoDados.agregar(cabecalho, itens);
            // An id of zero or less stops here without a message from this method, and the client
            // terms are not stored.
            if (idNovo <= 0)
                return;
            GravarDadosDoCliente(cabecalho);
            cargar();
            // Reopening the new id replaces mCabecalho with the stored record, so the screen shows
            // the code and revision as saved.
            AbrirOrcamento(idNovo);
        }

        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            GravarNovo(false);
        }

        private void tsbNovaRevisao_Click(object sender, EventArgs e)
        {
            // A revision needs a stored quotation, since its id becomes the parent of the new
            // record.
            if (mCabecalho.id_orcamento <= 0)
            {
                MessageBox.Show(this, LanguageManager.T("mb_11286bc617"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            GravarNovo(true);
        }

        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (mCabecalho.id_orcamento <= 0)
            {
                MessageBox.Show(this, LanguageManager.T("mb_11286bc617"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (MessageBox.Show(this, LanguageManager.T("mb_6682612c56"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            if (!PodeGravar(out GetSetGlobal cabecalho, out List<GetSetGlobal> itens))
                return;
            // Changes the open record in place under its existing id; a failure shows an error and
            // skips storing the client terms.
            if (!mclassTblOrcamentoDados.alterar(cabecalho, itens))
            {
                MessageBox.Show(this, LanguageManager.T("mb_5be1fdaa79"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            GravarDadosDoCliente(cabecalho);
            cargar();
            // The id is read from the header before AbrirOrcamento replaces it, and reopening
            // shows the stored values.
            AbrirOrcamento(cabecalho.id_orcamento);
        }

        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            // Nothing happens for a quotation that was never saved.
            if (mCabecalho.id_orcamento <= 0)
                return;
            if (MessageBox.Show(this, LanguageManager.T("mb_7dd15ab779"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            // The record is only flagged as deleted; after success the list is reloaded and the
            // editor is reset to a new quotation.
            if (mclassTblOrcamentoDados.excluirLogico(mCabecalho.id_orcamento))
            {
                cargar();
                limparCampos();
            }
        }

        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            if (mCabecalho.id_orcamento <= 0)
                return;
            // Only a quotation whose deletion flag reads 1 can be recovered; any other value shows
            // an information message.
            if (mclassTblOrcamentoDados.consultarExclusaoOrcamento(mCabecalho.id_orcamento) != 1)
            {
                MessageBox.Show(this, LanguageManager.T("mb_ebe060e3fe"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Recovery runs only after the user confirms, and the list and editor refresh only
            // when the data layer reports success.
            if (MessageBox.Show(this, LanguageManager.T("mb_a324da4876"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes
                && mclassTblOrcamentoDados.recuperarLogico(mCabecalho.id_orcamento))
            {
                cargar();
                AbrirOrcamento(mCabecalho.id_orcamento);
            }
        }
    }
}
