/*
 * Drives the approvals form: it sets up a virtual-mode grid of revisions, wires the text, period,
 * status and group filters, the tabs and the selection to reloads, discards pending attachments,
 * and fills the two detail grids. The Load handler configures the grid, hooks events, decides
 * filter visibility and then loads the list, in that order. Every filter path ends in
 * FiltroAlterado, which skips the reload while mCarregando is set; that lets several filters be
 * reset in code with a single reload at the end. Attachment commands depend on
 * _usarFluxoAprovacaoReal, _detalheFluxo and several busy flags, and discard results update
 * _anexosPendentes.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using LANLENOR.Class;
using System.Windows.Forms;

namespace LANLENOR
{
    public partial class frmAprovacao : Form, IFormularioTraduzivel
    {
		private readonly List<KeyValuePair<ToolStripMenuItem, Button>> _paresMenuContexto = new List<KeyValuePair<ToolStripMenuItem, Button>>();

        // Cache para o grid virtual: guarda os rows pre-formatados em vez de objetos
        private readonly List<string[]> _cacheGridFluxo = new List<string[]>();
        private readonly List<AprovacaoItemFluxo> _itensFluxo = new List<AprovacaoItemFluxo>();
        private readonly HashSet<int> _paginasCarregadasFluxo = new HashSet<int>();
        private readonly HashSet<int> _paginasEmCarregamentoFluxo = new HashSet<int>();
        private readonly object _travaPaginasFluxo = new object();
        /// <summary>
        /// Pending attachments of the current detail; AplicarResultadoDescarte removes from it
        /// every entry whose discard is settled and keeps the others with a new local state.
        /// </summary>
        private readonly List<AnexoPendente> _anexosPendentes = new List<AnexoPendente>();
        private readonly Guid _tokenArrasteAnexos = Guid.NewGuid();
        private readonly List<AprovacaoArquivoItemLista> _arquivosDaListaExibidos = new List<AprovacaoArquivoItemLista>();

        private readonly List<string[]> mCacheGrid = new List<string[]>();
        private readonly List<AprovacaoItem> mItens = new List<AprovacaoItem>();

        /// <summary>
        /// Delegates to the injecting constructor with the service from CriarServicoPadrao.
        /// </summary>
        public frmAprovacao() : this(CriarServicoPadrao())
        {
        }

        public frmAprovacao(IAprovacaoServico servicoAprovacao)
        {
            // Controls are created before the font is adjusted, because the font change applies to
            // the form and its children.
            InitializeComponent();
            AplicarFonteDeInterfaceAntesDeExibir();

            // The argument check runs only after the components exist and the font is set.
            if (servicoAprovacao == null)
                throw new ArgumentNullException(nameof(servicoAprovacao));

            mServicoAprovacao = servicoAprovacao;
            // The mode is chosen by the service's type: only a service that also implements
            // IAprovacaoServicoFluxo enables the extra flow columns in ConfigurarGrid and the
            // attachment commands.
            _usarFluxoAprovacaoReal = servicoAprovacao is IAprovacaoServicoFluxo;
            // The same selection colour helper is applied to the detail grids in
            // ConfigurarGridsDeDetalhe.
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvAprovacoes);
            ConfigurarSplitterZonas();
        }

        /// <summary>
        /// Aplica a fonte de mensagens do sistema ao formulario antes da exibicao, quando a fonte atual difere dela.
        /// </summary>
        private void AplicarFonteDeInterfaceAntesDeExibir()
        {
            // When the platform reports no message box font, the designer font is left unchanged.
            Font fonteDeInterface = SystemFonts.MessageBoxFont;

            if (fonteDeInterface == null)
                return;

            // Sizes within 0.1 point count as equal, so 9.0 and 9.05 with the same family cause no
            // replacement.
            if (Font != null
                && Font.FontFamily.Name == fonteDeInterface.FontFamily.Name
                && Math.Abs(Font.Size - fonteDeInterface.Size) < 0.1f)
                return;

            // Family and size come from the system font, the current style is kept, and the size
            // is in points.
            Font = new Font(
                fonteDeInterface.FontFamily,
                fonteDeInterface.Size,
                Font.Style,
                GraphicsUnit.Point);
        }

        /// <summary>
        /// Centraliza o formulario na tela ao ser exibido quando a posicao inicial e CenterScreen e a janela esta no estado normal.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // A maximized or minimized window is not moved.
            if (StartPosition == FormStartPosition.CenterScreen && WindowState == FormWindowState.Normal)
                CenterToScreen();
        }

        /// <summary>
        /// The grid columns must exist before events fire, and the administrator check must run
        /// before the first load so the "all processes" box has its final visibility.
        /// </summary>
        private void frmAprovacao_Load(object sender, EventArgs e)
        {
            ConfigurarGrid();
            ConfigurarEventos();
            CarregarFiltros();
            CarregarAprovacoes();
        }

        /// <summary>
        /// Hooks the virtual grid, the selection, the search timer, the filters and the tabs to
        /// their handlers. Runs once, from the Load handler.
        /// </summary>
        private void ConfigurarEventos()
        {
            ConfigurarMenuContextoGrid();
            ConfigurarAnexos();
            ConfigurarFiltroSituacao();
            ConfigurarFiltroGrupoPorFormulario();
            ConfigurarGridsDeDetalhe();
            // In virtual mode the grid holds no values; every cell is asked for through
            // CellValueNeededFluxo.
            dgvAprovacoes.CellValueNeeded += (s, e) => CellValueNeededFluxo(e);
            dgvAprovacoes.Scroll += (s, e) => ScrollFluxo();
            dgvAprovacoes.SelectionChanged += dgvAprovacoes_SelectionChanged;
            // Typing restarts the timer, so the list reloads once the user stops typing.
            txt_buscar.TextChanged += (s, e) => { timerBuscaAprovacao.Stop(); timerBuscaAprovacao.Start(); };
            // The timer restarted on each keystroke only ticks after a pause in typing.
            timerBuscaAprovacao.Tick += timerBuscaAprovacao_Tick;
            chkFiltroPeriodo.CheckedChanged += FiltroAlterado;
            dtpPeriodoInicio.ValueChanged += FiltroAlterado;
            dtpPeriodoFim.ValueChanged += FiltroAlterado;
            chkTodosLosProcesos.CheckedChanged += FiltroAlterado;
            tabControlAprovacao.SelectedIndexChanged += tabControlAprovacao_SelectedIndexChanged;
        }

        /// <summary>
        /// "All processes" is offered only to an administrator of the company; the service checks
        /// the right again on every query.
        /// </summary>
        private void CarregarFiltros()
        {
            // Both conditions are needed: without a flow service the box stays hidden, and the
            // user and company ids come from the logged-in session.
            chkTodosLosProcesos.Visible = ServicoFluxo != null && ServicoFluxo.EhAdministradorDaCentral(
                gv.GlobalVariables.idUsuarioLogado, gv.GlobalVariables.id_empresaUsuarioLogado);
        }

        private void CarregarAprovacoes()
        {
            CarregarFluxoReal();
        }

        /// <summary>
        /// Reloads the list for the new filter, except while the filters are being set in code.
        /// </summary>
        private void FiltroAlterado(object sender, EventArgs e)
        {
            // mCarregando is raised by tsbLimpar_Click, AtualizarResumoDoFiltroSituacao and
            // AtualizarTextosDoFiltroSituacao, so changes they make in code trigger no reload.
            if (mCarregando)
                return;
            CarregarAprovacoes();
        }

        private void timerBuscaAprovacao_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each pause in typing produce exactly one reload.
            timerBuscaAprovacao.Stop();
            FiltroAlterado(sender, e);
        }

        /// <summary>
        /// Reached only by user-driven selection changes; _carregandoFluxo is set elsewhere while
        /// the list is being filled.
        /// </summary>
        private void dgvAprovacoes_SelectionChanged(object sender, EventArgs e)
        {
            // Selections made in code load the detail themselves; closing the form clears the
            // selection too, after the detail grids are gone.
            if (_carregandoFluxo || Disposing || IsDisposed)
                return;
            CarregarDetalheFluxo();
        }

        /// <summary>
        /// Every tab lists the same grid with another profile: the grid and its revision
        /// description move to the selected tab, then the list reloads.
        /// </summary>
        private void tabControlAprovacao_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The grid's current parent is the tab it was last moved to; when the selected tab
            // already holds it, nothing moves.
            TabPage aba = tabControlAprovacao.SelectedTab;
            Control origem = dgvAprovacoes.Parent;
            if (aba != null && origem != aba)
            {
                // Each Add takes the control out of the old collection, so index 0 always names
                // the next control and the loop ends once the old tab is empty; every control on
                // that tab moves, not only the grid.
                while (origem.Controls.Count > 0)
                    aba.Controls.Add(origem.Controls[0]);
            }
            CarregarAprovacoes();
        }

        private void tsbSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void tsbAtualizar_Click(object sender, EventArgs e)
        {
            CarregarAprovacoes();
        }

        /// <summary>
        /// Clears text, period, "all processes", group and status filters, then reloads once.
        /// </summary>
        private void tsbLimpar_Click(object sender, EventArgs e)
        {
            // With the flag raised, each reset below would otherwise reload the list on its own;
            // LimpezaDaSituacaoAcionada still calls FiltroAlterado, which returns early here.
            mCarregando = true;
            try
            {
                txt_buscar.Text = string.Empty;
                chkFiltroPeriodo.Checked = false;
                chkTodosLosProcesos.Checked = false;
                LimparFiltroGrupo(false);
                LimpezaDaSituacaoAcionada(sender, e);
            }
            finally
            {
                mCarregando = false;
            }
            // Clearing the text box restarted the search timer, so it is stopped to avoid a second
            // reload after the interval.
            timerBuscaAprovacao.Stop();
            CarregarAprovacoes();
        }

        private void btnAprobar_Click(object sender, EventArgs e)
        {
            AprovarNoFluxoReal();
        }

        private void btnRechazar_Click(object sender, EventArgs e)
        {
            ObservarNoFluxoReal();
        }

        /// <summary>
        /// A file with a list shows the list's files in the attachments grid; otherwise the
        /// revision file itself is downloaded.
        /// </summary>
        private void btnVerArchivo_Click(object sender, EventArgs e)
        {
            // TentarExibirArquivosDaListaNosAdjuntos returns false when there is no list to show,
            // and only then is the file downloaded.
            if (!TentarExibirArquivosDaListaNosAdjuntos())
                BaixarRevisaoSelecionada();
        }

        private void IniciarProgresso()
        {
            toolStripProgressBar.Minimum = 0;
            toolStripProgressBar.Maximum = 100;
            AtualizarProgresso(0);
        }

        private void AtualizarProgresso(int percentual)
        {
            // The value is clamped to 0 to 100, so 130 shows 100% and -5 shows 0%.
            percentual = Math.Max(0, Math.Min(100, percentual));
            toolStripProgressBar.Value = percentual;
            toolStripLabel.Text = percentual + "%";
            // Repainting at once lets the bar move while work keeps running on the UI thread.
            toolStrip1.Refresh();
        }

        private void FinalizarProgresso()
        {
            AtualizarProgresso(100);
        }

        /// <summary>
        /// The cycle number goes just before the revision, as in the attachments grid.
        /// </summary>
        private void AplicarOrdemColunaCicloGrid()
        {
            // Setting a DisplayIndex shifts the other columns, so colCiclo takes colVersion's
            // place and colVersion moves one step right; this must run after
            // AplicarOrdemColunasGrid, which would otherwise overwrite it.
            colCiclo.DisplayIndex = colVersion.DisplayIndex;
        }

        private void ConfigurarGrid()
	{
		// Virtual mode: row values come from the CellValueNeeded handler wired in
		// ConfigurarEventos, and the row count is set when data loads.
		dgvAprovacoes.VirtualMode = true;
		dgvAprovacoes.AutoGenerateColumns = false;
		dgvAprovacoes.RowHeadersVisible = false;
		dgvAprovacoes.MultiSelect = false;
		dgvAprovacoes.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

		dgvAprovacoes.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
		dgvAprovacoes.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;

		// The grid starts empty until the first load sets a row count.
		dgvAprovacoes.RowCount = 0;

		// Grade do fluxo real: exibe as colunas preenchidas pelo novo padrao de registros.
        if (_usarFluxoAprovacaoReal)
        {
            colTipoArchivo.Visible = true;
            colEmailSolicitante.Visible = true;
            colDescripcionRevision.Visible = true;
            colDataRevision.Visible = true;
            colCodigoArchivo.Visible = true;
            colCiclo.Visible = true;

            // O prazo nao aparece como coluna propria.
            colPlazo.Visible = false;	
        }	
			
		AplicarOrdemColunasGrid();
		AplicarOrdemColunaCicloGrid();
	}

	private void AplicarOrdemColunasGrid()
		{
			// colCiclo is not in this list; AplicarOrdemColunaCicloGrid places it afterwards.
			DataGridViewColumn[] ordemColunas = new DataGridViewColumn[]
			{
				colIdArchivo,
				colTipoArchivo,
				colDescripcion,
				colCodigoArchivo,
				colVersion,
				colDataRevision,    // Revisao antes das mensagens variaveis de e-mail e comentario
				colNombreArchivo,
				colSolicitante,
				colEmailSolicitante,
				colFechaSolicitud,
				colDescripcionRevision,
				colNivel,
				colPlazo,
				colGrupo,
				colSituacion,
				colIdResponsabilidade,
				colIdProceso,
				colIdCiclo
			};

			// Indexes are assigned from 0 upward, so each assignment places a column after the
			// ones already placed.
			for (int i = 0; i < ordemColunas.Length; i++)
				ordemColunas[i].DisplayIndex = i;

			// The check only logs a mismatch; grid setup goes on either way.
			ValidarOrdemColunasGrid(ordemColunas);
		}

        private void ValidarOrdemColunasGrid(DataGridViewColumn[] esperada)
        {
            try
            {
                // Only the first column out of place is reported, with its expected and actual
                // index, then the check stops.
                for (int i = 0; i < esperada.Length; i++)
                {
                    if (esperada[i].DisplayIndex != i)
                    {
                        ErroHelper.Registrar(
                            new InvalidOperationException("Ordem de colunas do grid inconsistente na coluna '" + esperada[i].Name + "': DisplayIndex esperado " + i + ", obtido " + esperada[i].DisplayIndex + "."),
                            "frmAprovacao.AplicarOrdemColunasGrid");
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure inside the check is logged, never rethrown, so a logging problem
                // cannot stop the form from loading.
                ErroHelper.Registrar(ex, "frmAprovacao.ValidarOrdemColunasGrid");
            }
        }

        /// <summary>
        /// Gives one result per pending item; when the server calls throw, the item keeps the
        /// default FalhaCancelamento state.
        /// </summary>
        private ResultadoDescarte ExecutarDescartePendentes(IList<AnexoPendente> itens, int idUsuario)
        {
            ResultadoDescarte resultado = new ResultadoDescarte();

            foreach (AnexoPendente pendente in itens)
            {
                EstadoDescarteItem estado = EstadoDescarteItem.FalhaCancelamento;

                try
                {
                    // An id of 0 means the attachment was never prepared on the server, so there
                    // is nothing remote to cancel and it counts as confirmed.
                    if (pendente.IdAnexoPreparado == 0)
                    {
                        estado = EstadoDescarteItem.CancelamentoConfirmado;
                    }
                    else
                    {
                        try
                        {
                            // A failed cancel request is only logged; the state query below still
                            // decides the outcome, so a cancel that reached the server before
                            // failing is still detected.
                            ServicoFluxo.CancelarAnexoPreparado(pendente.IdAnexoPreparado, idUsuario, "Adjunto descartado por el preparador.");
                        }
                        catch (Exception ex)
                        {
                            ErroHelper.Registrar(ex, "Erro ao solicitar o cancelamento do anexo preparado");
                        }

                        AprovacaoAnexoEstado estadoAnexo = ServicoFluxo.ConsultarEstadoAnexo(pendente.IdAnexoPreparado, idUsuario);
                        estado = ClassificarEConcluirDescarte(estadoAnexo, idUsuario);
                    }
                }
                catch (Exception ex)
                {
                    ErroHelper.Registrar(ex, "Erro ao descartar um anexo preparado");
                }

                // Every input item gets exactly one entry, including items whose calls failed.
                resultado.Itens.Add(new ResultadoDescarteItem { Pendente = pendente, Estado = estado });
            }

            return resultado;
        }

        /// <summary>
        /// Turns the server state into one outcome and, when this user cancelled a stored
        /// attachment whose remote copy still exists, finishes the remote cleanup. For example,
        /// CANCELADO by this user with a storage date and no removal date: the FTP file is removed,
        /// the removal is marked on the server, and the result is CancelamentoConfirmado; if the
        /// FTP removal or the marking fails, the result is LimpezaRemotaPendente.
        /// </summary>
        private EstadoDescarteItem ClassificarEConcluirDescarte(AprovacaoAnexoEstado estado, int idUsuario)
        {
            // A null answer or a failed query means the state is unknown, not that cancelling
            // failed.
            if (estado == null || !estado.SucessoConsulta)
                return EstadoDescarteItem.ConsultaIndisponivel;

            if (!estado.Encontrado || !estado.Autorizado)
                return EstadoDescarteItem.NaoAutorizadoOuInexistente;

            // Null becomes empty, and spaces and case are ignored, so " vinculado " matches
            // VINCULADO.
            string codigoEstado = (estado.Estado ?? string.Empty).Trim().ToUpperInvariant();

            if (codigoEstado == "VINCULADO")
                return EstadoDescarteItem.VinculadoReconciliado;

            // Any code other than VINCULADO or CANCELADO, including an empty one, counts as a
            // failed cancel.
            if (codigoEstado != "CANCELADO")
                return EstadoDescarteItem.FalhaCancelamento;

            // A cancel made by another user is reported apart and its remote cleanup is not
            // attempted here.
            if (estado.IdExecutorCancelamento != idUsuario)
                return EstadoDescarteItem.CanceladoPorOutro;

            if (estado.DataRemocaoRemoto.HasValue)
                return EstadoDescarteItem.CancelamentoConfirmado;

            // Without a storage date the remote cleanup is not attempted and the item is reported
            // as still pending cleanup.
            if (!estado.DataArmazenamento.HasValue)
                return EstadoDescarteItem.LimpezaRemotaPendente;

            if (!RemoverAnexoDoFtp(estado.NomeRemoto))
                return EstadoDescarteItem.LimpezaRemotaPendente;

            AprovacaoResultado resultadoRemocao = ServicoFluxo.MarcarRemocaoRemotoConcluida(estado.IdAnexo, idUsuario);

            if (resultadoRemocao == null || !resultadoRemocao.Sucesso)
                return EstadoDescarteItem.LimpezaRemotaPendente;

            return EstadoDescarteItem.CancelamentoConfirmado;
        }

        /// <summary>
        /// Items no longer in the pending list are skipped, so a result applied after the list
        /// changed cannot re-add or alter them.
        /// </summary>
        private void AplicarResultadoDescarte(ResultadoDescarte resultado)
        {
            foreach (ResultadoDescarteItem item in resultado.Itens)
            {
                if (!_anexosPendentes.Contains(item.Pendente))
                    continue;

                // An unknown state stays in the list blocked, a failed cancel stays in the list as
                // normal and can be retried, and every other outcome leaves the list.
                if (item.Estado == EstadoDescarteItem.ConsultaIndisponivel)
                    item.Pendente.EstadoLocal = EstadoLocalAnexo.BloqueadoConsultaIndisponivel;
                else if (item.Estado == EstadoDescarteItem.FalhaCancelamento)
                    item.Pendente.EstadoLocal = EstadoLocalAnexo.Normal;
                else
                    _anexosPendentes.Remove(item.Pendente);
            }
        }

        private void MostrarResumoDescarte(ResultadoDescarte resultado)
        {
            // One counter per EstadoDescarteItem value, indexed by its integer value; the enum
            // must keep values 0 to 6 in the order the message's seven placeholders expect.
            int[] contagens = new int[7];

            foreach (ResultadoDescarteItem item in resultado.Itens)
                contagens[(int)item.Estado]++;

            MessageBox.Show(
                string.Format(LanguageManager.T("frmAprovacao_anexo_descarte_resumen"),
                    contagens[0], contagens[1], contagens[2], contagens[3], contagens[4], contagens[5], contagens[6]),
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.OK,
                resultado.TudoDescartado ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        private bool PodeGerenciarAnexosPendentes()
        {
            // Same conditions as adding an attachment, plus the pending items must belong to the
            // detail currently shown.
            return _usarFluxoAprovacaoReal
                && !_enviandoAnexos
                && !_anexosOcupados
                && !_reconciliacaoEmCurso
                && _detalheFluxo != null
                && _detalheFluxo.PodeObservar
                && PendentesSaoDoContextoAtual();
        }

        private void AtualizarEstadoComandosAnexos()
        {
            bool podeGerenciar = PodeGerenciarAnexosPendentes();
            // Adding does not require the existing pending items to match the current context,
            // unlike deleting.
            bool podeAdicionar = _usarFluxoAprovacaoReal
                && !_enviandoAnexos
                && !_anexosOcupados
                && !_reconciliacaoEmCurso
                && _detalheFluxo != null
                && _detalheFluxo.PodeObservar;

            if (tsbAdicionarAnexo != null)
                tsbAdicionarAnexo.Enabled = podeAdicionar;

            if (tsbExcluirAnexo != null)
                tsbExcluirAnexo.Enabled = podeGerenciar;
        }

        private List<AnexoPendente> ObterPendentesSelecionados()
        {
            List<AnexoPendente> selecionados = new List<AnexoPendente>();

            if (dgvAdjuntos == null)
                return selecionados;

            // Only rows tagged with an AnexoPendente count, and a pending item is added once even
            // if several rows carry it.
            foreach (DataGridViewRow linha in dgvAdjuntos.SelectedRows)
            {
                AnexoPendente pendente = linha.Tag as AnexoPendente;

                if (pendente != null && !selecionados.Contains(pendente))
                    selecionados.Add(pendente);
            }

            return selecionados;
        }

        private async Task<ResultadoDescarte> ExcluirPendentesSelecionados()
        {
            // Both refusals report CanceladoPeloUsuario = true, so callers cannot tell a blocked
            // command from an empty selection.
            if (!PodeGerenciarAnexosPendentes())
                return new ResultadoDescarte { CanceladoPeloUsuario = true };

            List<AnexoPendente> selecionados = ObterPendentesSelecionados();

            if (selecionados.Count == 0)
            {
                MostrarAvisoAnexo("frmAprovacao_anexo_sin_seleccion", null);
                return new ResultadoDescarte { CanceladoPeloUsuario = true };
            }

            return await DescartarPendentesAsync(selecionados, true, false);
        }

        private bool ConfirmarEliminacaoPendentes(int quantidade)
        {
            // The default button is No, so pressing Enter does not delete.
            return MessageBox.Show(
                string.Format(LanguageManager.T("frmAprovacao_anexo_confirmar_eliminar"), quantidade),
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }

        /// <summary>
        /// async void because it is an event handler; the discard result is not used here.
        /// </summary>
        private async void tsbExcluirAnexo_Click(object sender, EventArgs e)
        {
            await ExcluirPendentesSelecionados();
        }

        private void ConfigurarFiltroSituacao()
        {
            if (cmbSituacion == null)
                return;

            // The order matters: the list needs the items, and the popup hosts the list.
            MontarItensDoFiltroSituacao();
            MontarListaDoFiltroSituacao();
            MontarPopupDoFiltroSituacao();
            // Opening the combo shows the checkbox popup instead of the combo's own drop-down.
            cmbSituacion.DropDown += AbrirPopupSituacao;
            AtualizarResumoDoFiltroSituacao();
        }

        private void LimpezaDaSituacaoAcionada(object sender, EventArgs e)
        {
            // When nothing is checked there is nothing to clear and no reload is requested.
            if (mListaSituacao == null || mListaSituacao.CheckedItems.Count == 0)
                return;

            // Items are unchecked from the last index to the first.
            for (int i = mListaSituacao.Items.Count - 1; i >= 0; i--)
                mListaSituacao.SetItemChecked(i, false);

            AtualizarResumoDoFiltroSituacao();
            FiltroAlterado(null, EventArgs.Empty);
        }

        private void MontarItensDoFiltroSituacao()
        {
            // Six entries filter by a status code; the last one has an empty code and is read only
            // through EhObsoleta.
            mItensSituacao = new List<ItemSituacaoAprovacao>();
            AdicionarItemDeSituacao("frmAprovacao_estado_revision_esperando_almacenamiento", "AGUARDANDO_ARMAZENAMENTO");
            AdicionarItemDeSituacao("frmAprovacao_estado_revision_preparada", "PREPARADO");
            AdicionarItemDeSituacao("frmAprovacao_estado_revision_en_revision", "ATIVO");
            AdicionarItemDeSituacao("frmAprovacao_estado_revision_observada", "OBSERVADO");
            AdicionarItemDeSituacao("frmAprovacao_estado_revision_aprobada", "APROVADO");
            AdicionarItemDeSituacao("frmAprovacao_estado_revision_cancelada", "CANCELADO");
            mItensSituacao.Add(new ItemSituacaoAprovacao
            {
                ChaveIdioma = "frmAprovacao_revision_obsoleta",
                CodigoEstado = string.Empty,
                EhObsoleta = true
            });
        }

        private void AdicionarItemDeSituacao(string chaveIdioma, string codigoEstado)
        {
            mItensSituacao.Add(new ItemSituacaoAprovacao
            {
                ChaveIdioma = chaveIdioma,
                CodigoEstado = codigoEstado,
                EhObsoleta = false
            });
        }

        private void MontarListaDoFiltroSituacao()
        {
            mListaSituacao = new CheckedListBox();
            mListaSituacao.BorderStyle = BorderStyle.None;
            mListaSituacao.CheckOnClick = true;
            mListaSituacao.IntegralHeight = false;
            // The list is as wide as the combo it drops from.
            mListaSituacao.Width = cmbSituacion.Width;

            foreach (ItemSituacaoAprovacao item in mItensSituacao)
                mListaSituacao.Items.Add(item);

            // Tall enough to show every item without scrolling, plus 4 pixels; for example 7 items
            // of 15 pixels give 109.
            mListaSituacao.Height = mListaSituacao.ItemHeight * mItensSituacao.Count + 4;
        }

        private void MontarPopupDoFiltroSituacao()
        {
            ToolStripControlHost hospedeiro = new ToolStripControlHost(mListaSituacao);
            // Auto-size is off so the host keeps exactly the list's size.
            hospedeiro.AutoSize = false;
            hospedeiro.Margin = Padding.Empty;
            hospedeiro.Padding = Padding.Empty;
            hospedeiro.Size = mListaSituacao.Size;

            mPopupSituacao = new ToolStripDropDown();
            mPopupSituacao.Padding = Padding.Empty;
            // The popup closes by itself when focus leaves it, and Closed then decides whether to
            // reload.
            mPopupSituacao.AutoClose = true;
            mPopupSituacao.Items.Add(hospedeiro);
            mPopupSituacao.Closed += PopupSituacaoFechado;

            // Registered with the form's components so it is disposed together with the form.
            if (components != null)
                components.Add(mPopupSituacao);
        }

        private void AbrirPopupSituacao(object sender, EventArgs e)
        {
            // Closes the native drop-down that the DropDown event is opening.
            cmbSituacion.DroppedDown = false;

            if (mPopupSituacao == null)
                return;

            // The summary before the user edits is kept so PopupSituacaoFechado can skip the
            // reload when nothing changed.
            mResumoSituacaoAoAbrir = MontarResumoDoFiltroSituacao();
            // The popup is shown from the message queue, after the DropDown handling has returned.
            BeginInvoke(new MethodInvoker(MostrarPopupSituacao));
        }

        private void MostrarPopupSituacao()
        {
            // The combo may be disposed between posting the call and running it.
            if (mPopupSituacao == null || cmbSituacion == null || cmbSituacion.IsDisposed)
                return;

            cmbSituacion.DroppedDown = false;
            AjustarAlturaDaListaDeSituacao();
            mPopupSituacao.Show(cmbSituacion, 0, cmbSituacion.Height);
        }

        /// <summary>
        /// Recomputes the list height from the current item height, which can differ from the value
        /// used at build time.
        /// </summary>
        private void AjustarAlturaDaListaDeSituacao()
        {
            if (mListaSituacao == null || mItensSituacao == null || mPopupSituacao == null)
                return;

            int alturaDesejada = mListaSituacao.ItemHeight * mItensSituacao.Count + 4;

            if (mListaSituacao.Height == alturaDesejada)
                return;

            mListaSituacao.Height = alturaDesejada;

            // The host is resized with the list; otherwise the popup would keep the old size.
            foreach (ToolStripItem item in mPopupSituacao.Items)
            {
                ToolStripControlHost hospedeiro = item as ToolStripControlHost;

                if (hospedeiro != null)
                    hospedeiro.Size = mListaSituacao.Size;
            }
        }

        private void PopupSituacaoFechado(object sender, ToolStripDropDownClosedEventArgs e)
        {
            string resumoAtual = MontarResumoDoFiltroSituacao();
            AtualizarResumoDoFiltroSituacao();

            // A reload only happens when the summary text differs from the one taken on opening.
            if (resumoAtual == mResumoSituacaoAoAbrir)
                return;

            FiltroAlterado(null, EventArgs.Empty);
        }

        private void AtualizarResumoDoFiltroSituacao()
        {
            if (cmbSituacion == null)
                return;

            string resumo = MontarResumoDoFiltroSituacao();
            // The previous flag value is restored afterwards, so a call made during another
            // code-driven reset keeps that reset's suppression.
            bool carregandoAnterior = mCarregando;
            mCarregando = true;

            try
            {
                // The combo always holds a single item, the summary, and shows it selected.
                cmbSituacion.Items.Clear();
                cmbSituacion.Items.Add(resumo);
                cmbSituacion.SelectedIndex = 0;
            }
            finally
            {
                mCarregando = carregandoAnterior;
            }
        }

        private string MontarResumoDoFiltroSituacao()
        {
            // Nothing checked means no status filter, shown as the "all" text.
            if (mListaSituacao == null || mListaSituacao.CheckedItems.Count == 0)
                return TextoDeTodos();

            int quantidade = mListaSituacao.CheckedItems.Count;

            // Three or more checked statuses show only a count, for example 4; one or two show
            // their names joined with a comma.
            if (quantidade > 2)
                return string.Format(LanguageManager.T("frmAprovacao_filtro_situacion_contador"), quantidade);

            List<string> textos = new List<string>();

            foreach (object marcado in mListaSituacao.CheckedItems)
            {
                ItemSituacaoAprovacao item = marcado as ItemSituacaoAprovacao;

                if (item != null)
                    textos.Add(LanguageManager.T(item.ChaveIdioma));
            }

            return string.Join(", ", textos.ToArray());
        }

        private void AtualizarTextosDoFiltroSituacao()
        {
            if (mListaSituacao == null)
                return;

            bool carregandoAnterior = mCarregando;
            mCarregando = true;

            try
            {
                // Assigning each item back to its slot makes the list redraw its text, so
                // translated names appear after a language change.
                for (int i = 0; i < mListaSituacao.Items.Count; i++)
                {
                    object item = mListaSituacao.Items[i];
                    mListaSituacao.Items[i] = item;
                }
            }
            finally
            {
                mCarregando = carregandoAnterior;
            }

            // The combo summary is rebuilt as well, since it holds translated names.
            AtualizarResumoDoFiltroSituacao();
        }

        private List<string> ObterSituacoesSelecionadas()
        {
            List<string> situacoes = new List<string>();

            if (mListaSituacao == null)
                return situacoes;

            foreach (object marcado in mListaSituacao.CheckedItems)
            {
                ItemSituacaoAprovacao item = marcado as ItemSituacaoAprovacao;

                // The obsolete entry and items without a code are left out; the obsolete choice is
                // read only through ObterObsoletaSelecionada.
                if (item != null && !item.EhObsoleta && !string.IsNullOrEmpty(item.CodigoEstado))
                    situacoes.Add(item.CodigoEstado);
            }

            return situacoes;
        }

        private bool ObterObsoletaSelecionada()
        {
            if (mListaSituacao == null)
                return false;

            foreach (object marcado in mListaSituacao.CheckedItems)
            {
                ItemSituacaoAprovacao item = marcado as ItemSituacaoAprovacao;

                if (item != null && item.EhObsoleta)
                    return true;
            }

            return false;
        }

        private void ConfigurarFiltroGrupoPorFormulario()
        {
            if (txtGrupo == null || btnOpenFrmGrupoFuncional == null)
                return;

            // Sets the initial "all" text without triggering a load before the form has loaded.
            LimparFiltroGrupo(false);
            btnOpenFrmGrupoFuncional.Click += btnOpenFrmGrupoFuncional_Click;
            txtGrupo.ContextMenuStrip = MontarMenuDeLimpezaDoGrupo();
            txtGrupo.KeyDown += txtGrupo_KeyDown;
            // The text box and the button share one clearing menu.
            btnOpenFrmGrupoFuncional.ContextMenuStrip = txtGrupo.ContextMenuStrip;

            // The tooltip is kept in a field.
            ToolTip dica = new ToolTip();
            mDicaFiltroGrupo = dica;
            dica.SetToolTip(btnOpenFrmGrupoFuncional, LanguageManager.T("frmAprovacao_dica_boton_grupo"));
            dica.SetToolTip(txtGrupo, LanguageManager.T("frmAprovacao_dica_boton_grupo"));
        }

        private ContextMenuStrip MontarMenuDeLimpezaDoGrupo()
        {
            // The menu's only item clears the group filter.
            ToolStripMenuItem itemTodos = new ToolStripMenuItem(TextoDeTodos());
            itemTodos.Click += LimpezaDoGrupoAcionada;
            mItemMenuTodosGrupo = itemTodos;

            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add(itemTodos);

            if (components != null)
                components.Add(menu);

            return menu;
        }

        private void btnOpenFrmGrupoFuncional_Click(object sender, EventArgs e)
        {
            AbrirFrmGrupoFuncionalParaFiltro();
        }

        private void txtGrupo_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Delete && e.KeyCode != Keys.Back && e.KeyCode != Keys.Escape)
                return;

            // The key is consumed so it never edits the text; Delete, Backspace and Escape only
            // clear the filter.
            e.Handled = true;
            e.SuppressKeyPress = true;
            LimpezaDoGrupoAcionada(sender, EventArgs.Empty);
        }

        private void LimpezaDoGrupoAcionada(object sender, EventArgs e)
        {
            // When no group is set, clearing would only cause a pointless reload.
            if (_idGrupoFiltro == 0)
                return;

            LimparFiltroGrupo(true);
        }

        private void AbrirFrmGrupoFuncionalParaFiltro()
        {
            try
            {
                // The dialog is disposed on leaving the block; the handler is detached once
                // ShowDialog returns.
                using (frmGrupoFuncional childForm = new frmGrupoFuncional())
                {
                    childForm.ChildFormOpacity = 0.9;
                    childForm.PanelEditVisible = false;
                    childForm.PanelToolStripVisible = true;
                    childForm.rowSelected += ChildForm_GrupoSelecionadoParaFiltro;
                    childForm.ShowDialog(this);
                    childForm.rowSelected -= ChildForm_GrupoSelecionadoParaFiltro;
                }
            }
            catch (Exception ex)
            {
                // Errors opening the dialog are shown to the user instead of being thrown.
                ErroHelper.Mostrar(ex, "Error al abrir la selección de grupos funcionales");
            }
        }

        private void ChildForm_GrupoSelecionadoParaFiltro(object sender, frmGrupoFuncional.ClientSelectedEventArgs e)
        {
            if (e == null)
                return;

            int idGrupo;

            // The first cell must parse to a positive integer: "12" selects group 12, while "0",
            // "-3" or non-numeric text is ignored.
            if (!int.TryParse(Convert.ToString(e.dgvCell_0), out idGrupo) || idGrupo <= 0)
                return;

            AplicarFiltroGrupo(idGrupo, Convert.ToString(e.dgvCell_1));
        }

        private void AplicarFiltroGrupo(int idGrupo, string nomeGrupo)
        {
            // Choosing the group already in use causes no reload.
            if (idGrupo == _idGrupoFiltro)
                return;

            _idGrupoFiltro = idGrupo;
            txtGrupo.Text = nomeGrupo;
            RecarregarPorFiltroGrupo();
        }

        private void LimparFiltroGrupo(bool recarregar)
        {
            // 0 is the value meaning no group filter.
            _idGrupoFiltro = 0;
            txtGrupo.Text = TextoDeTodos();

            if (recarregar)
                RecarregarPorFiltroGrupo();
        }

        private void RecarregarPorFiltroGrupo()
        {
            FiltroAlterado(null, EventArgs.Empty);
        }

        private int? ObterGrupoDoFiltroPorFormulario()
        {
            // Zero or a negative id yields null, so the query runs without a group filter.
            if (_idGrupoFiltro <= 0)
                return null;

            return _idGrupoFiltro;
        }

        private void ConfigurarGridsDeDetalhe()
        {
            AplicarPadraoVisualGridDetalhe(dgvDetObservaciones);
            AplicarPadraoVisualGridDetalhe(dgvDetHistorial);
        }

        private static void AplicarPadraoVisualGridDetalhe(DataGridView grade)
        {
            if (grade == null)
                return;

            complexClass.aplicarCorSelecaoLinhaDataGrid(grade);
        }

        private void AtualizarGridsDeDetalheFluxo()
        {
            PreencherGradeDeDetalhe(dgvDetObservaciones, MontarLinhasDasRevisoes());
            PreencherGradeDeDetalhe(dgvDetHistorial, MontarLinhasDaLinhaDoTempo());
        }

        private List<string[]> MontarLinhasDasRevisoes()
        {
            List<string[]> linhas = new List<string[]>();

            if (_detalheFluxo == null)
                return linhas;

            // Each revision gives a heading line such as "#2  B  —  state", followed by the remote
            // name and SHA-256 lines only when present; then each group and its responsibilities
            // follow, indented.
            foreach (AprovacaoRevisaoResumo revisao in _detalheFluxo.Revisoes)
            {
                string marcaObsoleta = revisao.Obsoleta
                    ? "  [" + LanguageManager.T("frmAprovacao_revision_obsoleta") + "]"
                    : string.Empty;

                linhas.Add(MontarLinhaDeDetalhe(
                    DataDaRevisao(revisao),
                    "#" + revisao.NumeroCiclo + "  " + revisao.Revisao + "  —  " + DescreverEstadoDaRevisao(revisao.EstadoCiclo) + marcaObsoleta));

                if (!string.IsNullOrEmpty(revisao.NomeRemoto))
                    linhas.Add(MontarLinhaDeDetalhe(null, RECUO_LINHA_DETALLE + revisao.NomeRemoto));

                if (!string.IsNullOrEmpty(revisao.HashSha256))
                    linhas.Add(MontarLinhaDeDetalhe(null, "      SHA-256: " + revisao.HashSha256));
            }

            foreach (AprovacaoGrupoDetalhe grupo in _detalheFluxo.Grupos)
            {
                linhas.Add(MontarLinhaDeDetalhe(
                    null,
                    grupo.Nome + "  —  " + DescreverEstadoDoGrupo(grupo.Estado)
                        + (grupo.NivelAtivo.HasValue ? "  (" + RotuloDoNivel() + " " + grupo.NivelAtivo.Value + ")" : string.Empty)));

                foreach (AprovacaoResponsabilidadeResumo responsabilidade in grupo.Responsabilidades)
                {
                    linhas.Add(MontarLinhaDeDetalhe(
                        responsabilidade.DataDecisao,
                        RECUO_LINHA_DETALLE + responsabilidade.Usuario + "  " + RotuloDoNivel() + " " + responsabilidade.Nivel
                            + "  —  " + DescreverEstadoDaResponsabilidade(responsabilidade.Estado)
                            + (string.IsNullOrEmpty(responsabilidade.TextoDecisao) ? string.Empty : ": " + responsabilidade.TextoDecisao)));
                }
            }

            return linhas;
        }

        private static DateTime? DataDaRevisao(AprovacaoRevisaoResumo revisao)
        {
            // The most advanced date wins: conclusion, then activation, then storage, which may
            // itself be null.
            if (revisao.DataConclusao.HasValue)
                return revisao.DataConclusao;

            if (revisao.DataAtivacao.HasValue)
                return revisao.DataAtivacao;

            return revisao.DataArmazenamento;
        }

        private List<string[]> MontarLinhasDaLinhaDoTempo()
        {
            List<string[]> linhas = new List<string[]>();

            if (_detalheFluxo == null)
                return linhas;

            foreach (AprovacaoInteracaoResumo interacao in _detalheFluxo.Interacoes)
            {
                // The group tag is added only when the interaction names a group.
                string marcaGrupo = string.IsNullOrEmpty(interacao.NomeGrupo) ? string.Empty : "  [" + interacao.NomeGrupo + "]";
                string marcaAdjuntos = MarcadorAdjuntosDaInteracao(interacao);

                linhas.Add(MontarLinhaDeDetalhe(
                    interacao.DataHora,
                    RotuloDaInteracao(interacao.Tipo) + marcaGrupo + "  —  " + interacao.Responsavel
                        + (string.IsNullOrEmpty(interacao.Texto) ? string.Empty : ": " + interacao.Texto) + marcaAdjuntos));
            }

            return linhas;
        }

        private void AtualizarGridsDeDetalheLegado(string observacoes, string historico)
        {
            PreencherGradeDeDetalhe(dgvDetObservaciones, QuebrarTextoEmLinhas(observacoes));
            PreencherGradeDeDetalhe(dgvDetHistorial, QuebrarTextoEmLinhas(historico));
        }

        /// <summary>
        /// CRLF is normalized before splitting; each text line becomes a row with an empty date
        /// column, and empty or null text gives no rows.
        /// </summary>
        private static List<string[]> QuebrarTextoEmLinhas(string texto)
        {
            List<string[]> linhas = new List<string[]>();

            if (string.IsNullOrEmpty(texto))
                return linhas;

            foreach (string linha in texto.Replace("\r\n", "\n").Split('\n'))
                linhas.Add(new string[] { string.Empty, linha });

            return linhas;
        }

        private static string[] MontarLinhaDeDetalhe(DateTime? dataHora, string texto)
        {
            return new string[]
            {
                dataHora.HasValue ? dataHora.Value.ToString("g") : string.Empty,
                texto
            };
        }

        private static void PreencherGradeDeDetalhe(DataGridView grade, List<string[]> linhas)
        {
            if (grade == null)
                return;

            grade.SuspendLayout();

            try
            {
                // Rows are cleared before the empty check, so passing null or an empty list
                // empties the grid; the early return still runs ResumeLayout.
                grade.Rows.Clear();

                if (linhas == null || linhas.Count == 0)
                    return;

                foreach (string[] linha in linhas)
                    grade.Rows.Add(linha[0], linha[1]);

                // No row appears selected after filling.
                grade.ClearSelection();
            }
            finally
            {
                grade.ResumeLayout();
            }
        }

        private void LimparGridsDeDetalhe()
        {
            PreencherGradeDeDetalhe(dgvDetObservaciones, null);
            PreencherGradeDeDetalhe(dgvDetHistorial, null);
        }
    }
}
