/*
 * Localizes and drives an approval screen. A language pass writes translated text into the
 * toolbar, filters, action buttons, detail tabs and grid headers, then rebuilds the texts that mix
 * data with translations. A context menu on the approval grid mirrors the action buttons: it
 * copies their text and Enabled state when it opens and forwards clicks to them. Loading the real
 * flow bumps a generation counter and clears the page caches. It then counts rows with a filter
 * built from the active tab, search text, group, situation and period controls, fills placeholder
 * rows, loads the first page, and selects the first row to load its detail.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LANLENOR {
	public partial class frmAprovacao : Form, LANLENOR.Class.IFormularioTraduzivel {

		// Último total exibido em tslTotalResultado — serve para reaplicar o
		// texto composto (contador + contexto) ao trocar de idioma sem recarregar a grade.
		private int _idiomaUltimoTotal = 0;

		/// <summary>
		/// Number of string slots in each cached flow row. The COLF_ indices 0 to 18 below address
		/// those slots, so any new index must stay below this count.
		/// </summary>
		private const int COLUNAS_CACHE_FLUXO = 19;
		private const int COLF_ID_RESPONSABILIDADE = 0;
		private const int COLF_ID_ARQUIVO = 1;
		private const int COLF_NOME_ARQUIVO = 2;
		private const int COLF_REVISAO = 3;
		private const int COLF_DESCRICAO = 4;
		private const int COLF_GRUPO = 5;
		private const int COLF_NIVEL = 6;
		private const int COLF_SOLICITANTE = 7;
		private const int COLF_DATA = 8;
		private const int COLF_PRAZO = 9;
		private const int COLF_ESTADO = 10;
		private const int COLF_ID_PROCESSO = 11;
		private const int COLF_ID_CICLO = 12;
		private const int COLF_TIPO_ARQUIVO = 13;
		private const int COLF_EMAIL_SOLICITANTE = 14;
		private const int COLF_DESCRICAO_REVISAO = 15;
		private const int COLF_DATA_REVISAO = 16;
		private const int COLF_CODIGO_ARQUIVO = 17;
		private const int COLF_NUMERO_CICLO = 18;

		/// <summary>
		/// Page size copied into TamanhoPagina of every filter built by MontarFiltroFluxo.
		/// </summary>
		private const int TAMANHO_PAGINA_FLUXO = 200;
		private const int MARGEM_PREBUSCA_FLUXO = 50;
		private const int ESPACO_ENTRE_FAIXAS_DETALLE = 3;

		/// <summary>
		/// Incremented once per CarregarFluxoReal call and stamped on every filter as IdGeracao, so
		/// each filter carries the reload generation it was built in.
		/// </summary>
		private long _idGeracaoFluxo;

		private AprovacaoDetalheFluxo _detalheFluxo;
		/// <summary>
		/// Raised while CarregarFluxoReal resets caches and row count, and while
		/// CarregarDetalheDaPrimeiraLinhaFluxo moves the cursor. Both reset it in a finally block,
		/// so an exception cannot leave it set.
		/// </summary>
		private bool _carregandoFluxo;
		private bool _preparandoNovaRevisao;

		private bool _splitterZonasArrastando;
		private int _splitterZonasPontoDeAgarre;
		private bool _splitterZonasSobOMouse;
		private const int _splitterZonasAlturaMinimaTopo = 120;
		private const int _splitterZonasAlturaMinimaBase = 150;
		private const int _splitterZonasLarguraTraco = 14;
		private const int _splitterZonasEspacoTraco = 6;
		private const int _splitterZonasQuantidadeTracos = 3;
		private const int _splitterZonasAlturaTraco = 2;

		private int _anexosPendentesIdCiclo;
		private int _anexosPendentesIdResponsabilidade;
		private bool _enviandoAnexos;
		private bool _anexosOcupados;
		private bool _estadoControlesEnvioCapturado;
		private bool _pnlAcoesHabilitadoAntesEnvio;
		private bool _gridAprovacoesHabilitadoAntesEnvio;
		private bool _gridAnexosHabilitadoAntesEnvio;
		private bool _reconciliacaoEmCurso;
		private int? _reconciliacaoPendenteGeracao;
		private int _geracaoDetalhe;
		private ContextoRepinturaAnexos _repinturaPendente;
		private Point _inicioArrasteAnexos;
		private bool _arrastandoAnexos;
		private int _idArquivoDaListaExibida;

		private const int MAXIMO_ROTULOS_NO_RESUMO_SITUACAO = 2;
		private ToolStripDropDown mPopupSituacao;
		private CheckedListBox mListaSituacao;
		private List<ItemSituacaoAprovacao> mItensSituacao;
		private string mResumoSituacaoAoAbrir;

		private int _idGrupoFiltro;
		private ToolTip mDicaFiltroGrupo;
		private ToolStripMenuItem mItemMenuTodosGrupo;
		private const int COLUNA_ID_GRUPO_FUNCIONAL = 0;
		private const int COLUNA_NOME_GRUPO_FUNCIONAL = 1;
		private const string TEXTO_DICA_BOTAO_GRUPO = "Elegir el grupo en el formulario de grupos funcionales";
		private const string TEXTO_DICA_LIMPIAR_GRUPO = "Volver a todos los grupos";

		private const string FORMATO_FECHA_DETALLE = "g";
		private const string RECUO_LINHA_DETALLE = "      ";

		/// <summary>
		/// Flow operations are reachable only when this service also implements
		/// IAprovacaoServicoFluxo; see ServicoFluxo.
		/// </summary>
		private readonly IAprovacaoServico mServicoAprovacao;

		/// <summary>
		/// Separate cache layout of 11 slots per row, addressed by the COL_ indices 0 to 10.
		/// </summary>
		private const int COLUNAS_CACHE_GRID = 11;
		private const int COL_ID_RESPONSABILIDADE = 0;
		private const int COL_ID_ARQUIVO = 1;
		private const int COL_NOME_ARQUIVO = 2;
		private const int COL_VERSAO = 3;
		private const int COL_DESCRICAO = 4;
		private const int COL_GRUPO = 5;
		private const int COL_NIVEL = 6;
		private const int COL_SOLICITANTE = 7;
		private const int COL_DATA_SOLICITACAO = 8;
		private const int COL_PRAZO = 9;
		private const int COL_SITUACAO = 10;
		private const string TEXTO_TODOS = "(Todos)";
		private const int ESPACO_GRID_DESCRIPCION = 3;
		private const int ALTURA_MINIMA_GRID = 60;

		private bool mCarregando;
		private AprovacaoDetalhe mDetalheSelecionado;
		/// <summary>
		/// Chooses between the flow-only path and the plain one. It decides whether the flow menu
		/// items are paired or hidden, and whether the detail grids are rebuilt on a language
		/// change.
		/// </summary>
		private readonly bool _usarFluxoAprovacaoReal;

		private System.ComponentModel.IContainer components;
		private Panel pnl_toolStrip;
		private ToolStrip toolStrip1;
		private ToolStripProgressBar toolStripProgressBar;
		private ToolStripLabel toolStripLabel;
		private ToolStripSeparator tssTotalResultado;
		private ToolStripLabel tslTotalResultado;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton tsbSair;
		private ToolStripButton tsbAtualizar;
		private Panel pnl_filtros;
		private Label lbl_buscar;
		private TextBox txt_buscar;
		private Timer timerBuscaAprovacao;
		private Label lbl_grupo;
		private Label lbl_situacion;
		private ComboBox cmbSituacion;
		private CheckBox chkFiltroPeriodo;
		private DateTimePicker dtpPeriodoInicio;
		private Label lbl_periodo_hasta;
		private DateTimePicker dtpPeriodoFim;
		private Panel panel1;
		private TabControl tabControlAprovacao;
		private TabPage tabPendientes;
		private TabPage tabAprobadas;
		private TabPage tabRechazadas;
		private TabPage tabHistorial;
		private DataGridView dgvAprovacoes;
		private Panel pnl_detalle;
		private Panel pnlSplitterAprovacao;
		private Label lbl_det_descripcion_revision;
		private TextBox txtDetDescripcionRevision;
		private TextBox txtDetObservaciones;
		private TextBox txtDetHistorial;
		private Panel pnl_acciones;
		private Button btnVerArchivo;
		private Button btnAprobar;
		private Button btnRechazar;
		private Button btnIniciarCorrecao;
		private Button btnCrearNuevaRevision;
		private Button btnEnviarCorreccion;
		private Button btnCancelarProceso;
		private Button btnSustituirAprobador;
		private Button btnRecuperarPreparacion;
		private ContextMenuStrip cmsAcciones;
		private ToolStripMenuItem tsmiVerArchivo;
		private ToolStripSeparator tssMenu1;
		private ToolStripMenuItem tsmiAprobar;
		private ToolStripMenuItem tsmiObservar;
		private ToolStripSeparator tssMenu2;
		private ToolStripMenuItem tsmiIniciarCorreccion;
		private ToolStripMenuItem tsmiCrearNuevaRevision;
		private ToolStripMenuItem tsmiEnviarCorreccion;
		private ToolStripSeparator tssMenu3;
		private ToolStripMenuItem tsmiCancelarProceso;
		private ToolStripMenuItem tsmiSustituirAprobador;
		private ToolStripMenuItem tsmiRecuperarPreparacion;
		private CheckBox chkTodosLosProcesos;
		private TextBox txtObservacionRevisor;
		private TextBox txtRespuestaSolicitante;
		private TabControl tabRespuestas;
		private TabPage tabPagRespuestaEvaluador;
		private TabPage tabPagRespuestaSolicitante;
		private TabControl tabTextosDetalle;
		private TabPage tabPagObservaciones;
		private TabPage tabPagHistorial;
		private TextBox txtGrupo;
		private DataGridView dgvDetObservaciones;
		private DataGridViewTextBoxColumn colObsFecha;
		private DataGridViewTextBoxColumn colObsTexto;
		private DataGridView dgvDetHistorial;
		private DataGridViewTextBoxColumn colHisFecha;
		private DataGridViewTextBoxColumn colHisTexto;
		private Panel pnl_adjuntos;
		private DataGridView dgvAdjuntos;
		private ToolStripSeparator tssMenu4;
		private ToolStripMenuItem tsmiCompensarAdjuntos;
		private DataGridViewTextBoxColumn colAdjOrden;
		private DataGridViewTextBoxColumn colAdjNombre;
		private DataGridViewTextBoxColumn colAdjTamano;
		private DataGridViewTextBoxColumn colAdjFecha;
		private DataGridViewTextBoxColumn colAdjAutor;
		private DataGridViewTextBoxColumn colAdjEstado;
		private DataGridViewTextBoxColumn colAdjRevision;
		private DataGridViewTextBoxColumn colAdjId;
		private DataGridViewTextBoxColumn colAdjNota;
		private DataGridViewTextBoxColumn colAdjCiclo;
		private DataGridViewTextBoxColumn colIdResponsabilidade;
		private DataGridViewTextBoxColumn colIdArchivo;
		private DataGridViewTextBoxColumn colNombreArchivo;
		private DataGridViewTextBoxColumn colVersion;
		private DataGridViewTextBoxColumn colDescripcion;
		private DataGridViewTextBoxColumn colGrupo;
		private DataGridViewTextBoxColumn colNivel;
		private DataGridViewTextBoxColumn colSolicitante;
		private DataGridViewTextBoxColumn colFechaSolicitud;
		private DataGridViewTextBoxColumn colPlazo;
		private DataGridViewTextBoxColumn colSituacion;
		private DataGridViewTextBoxColumn colIdProceso;
		private DataGridViewTextBoxColumn colIdCiclo;
		private DataGridViewTextBoxColumn colTipoArchivo;
		private DataGridViewTextBoxColumn colEmailSolicitante;
		private DataGridViewTextBoxColumn colDescripcionRevision;
		private DataGridViewTextBoxColumn colDataRevision;
		private DataGridViewTextBoxColumn colCodigoArchivo;
		private DataGridViewTextBoxColumn colCiclo;
		private Button btnOpenFrmGrupoFuncional;
		private ToolStripButton tsbAdicionarAnexo;
		private ToolStripButton tsbExcluirAnexo;
		private TabPage tabPagAnexo;
		private ToolStripButton tsbLimpar;

		/// <summary>
		/// The whole pass runs inside one try block, so a failing key lookup or control skips the
		/// remaining steps. The error is logged through ErroHelper.Registrar and not rethrown, so
		/// the caller continues.
		/// </summary>
		public void AplicarIdioma() {
			try {
				Idioma_AtualizarTextos();
			} catch (Exception lErro) {
				LANLENOR.Class.ErroHelper.Registrar(lErro, "frmAprovacao.AplicarIdioma");
			}
		}

		/// <summary>
		/// Static labels come first, then the situation filter texts. Composed content comes last
		/// because it reuses translations set by the earlier steps.
		/// </summary>
		private void Idioma_AtualizarTextos() {
			Idioma_AtualizarBarraEFiltros();
			Idioma_AtualizarAcoes();
			Idioma_AtualizarPainelDetalhe();
			Idioma_AtualizarAbasEGrid();
			AtualizarTextosDoFiltroSituacao();
			Idioma_RerenderizarConteudoComposto();
		}

		/// Área do idioma: monta o contador da barra (“N registros”) como composto
		/// — número + rótulo traduzido —, substituindo a montagem fixa em código.
		private void Idioma_DefinirTotalResultado(int total) {
			// Stores the total so a later language change can rebuild this text without
			// recounting. If the translation is "{0} records", a total of 37 shows "37 records"; a
			// translation that uses an index above {0} would make string.Format throw.
			_idiomaUltimoTotal = total;
			tslTotalResultado.Text = string.Format(LANLENOR.Class.LanguageManager.T("frmAprovacao_total_resultado"), total);
		}

		/// Área do idioma: rótulo traduzido do estado "todos" do filtro de grupo cujo
		/// texto é código ("(Todos)"), substituindo a condição monolingue.
		private static string TextoDeTodos() {
			// Looks up the translation on each call, so the result follows whatever language is
			// current at that moment.
			return LANLENOR.Class.LanguageManager.T("frmAprovacao_filtro_todos");
		}

		/// Reaplica os trechos de conteúdo composto que dependem do idioma depois de
		/// os identificadores do código já terem sido retraduzidos: contador da barra
		/// e o contexto de filtro de grupo. Não recarrega nem refiltra a grade.
		private void Idioma_RerenderizarConteudoComposto() {
			// Reuses the remembered total instead of asking the service again, so no query runs on
			// a language change.
			Idioma_DefinirTotalResultado(_idiomaUltimoTotal);
			Idioma_AtualizarFiltroGrupo();
			// O contexto do detalhe é relido para a linha selecionada com seus
			// identificadores já retraduzidos.
			if (_usarFluxoAprovacaoReal && _detalheFluxo != null) {
				AtualizarGridsDeDetalheFluxo();
			}
		}

		private void Idioma_AtualizarFiltroGrupo() {
			// Só reescreve o rótulo de "(Todos)" quando não há um grupo específico
			// escolhido — o nome do grupo vem dos dados e nunca é sobrescrito.
			if (txtGrupo != null && _idGrupoFiltro <= 0) {
				txtGrupo.Text = TextoDeTodos();
			}
			// The menu entry for "all groups" is retranslated whether or not a specific group is
			// selected.
			if (mItemMenuTodosGrupo != null) {
				mItemMenuTodosGrupo.Text = TextoDeTodos();
			}
			// Without the tooltip object, the button and text box tooltips are left as they are.
			if (mDicaFiltroGrupo == null) {
				return;
			}
			// The button and the group text box get the same tooltip key.
			if (btnOpenFrmGrupoFuncional != null) {
				mDicaFiltroGrupo.SetToolTip(btnOpenFrmGrupoFuncional, LANLENOR.Class.LanguageManager.T("frmAprovacao_dica_boton_grupo"));
			}
			if (txtGrupo != null) {
				mDicaFiltroGrupo.SetToolTip(txtGrupo, LANLENOR.Class.LanguageManager.T("frmAprovacao_dica_boton_grupo"));
			}
		}

		/// <summary>
		/// Each toolbar button reads a single key for both Text and ToolTipText, so its label and
		/// tooltip always match.
		/// </summary>
		private void Idioma_AtualizarBarraEFiltros() {
			// Título do formulário
			this.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_Form_Text");
			// Botões de ação geral: tsbSair e tsbAtualizar
			tsbSair.Text = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_tsbSair_Text");
			tsbSair.ToolTipText = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_tsbSair_Text");
			// The refresh button's visible label also comes from the key named for its tooltip.
			tsbAtualizar.Text = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_tsbAtualizar_ToolTipText");
			tsbAtualizar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_tsbAtualizar_ToolTipText");
			// Anexos e limpar filtros
			tsbAdicionarAnexo.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_btnAdjuntarObservacion_Text");
			tsbAdicionarAnexo.ToolTipText = LANLENOR.Class.LanguageManager.T("frmAprovacao_btnAdjuntarObservacion_Text");
			tsbExcluirAnexo.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_btnEliminarSeleccionado_Text");
			tsbExcluirAnexo.ToolTipText = LANLENOR.Class.LanguageManager.T("frmAprovacao_btnEliminarSeleccionado_Text");
			tsbLimpar.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_tsbLimpar_ToolTipText");
			tsbLimpar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmAprovacao_tsbLimpar_ToolTipText");
			// Filtros: lbl_buscar reutiliza a chave de frmGrupoFuncional
			lbl_buscar.Text = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_lbl_buscar_Text");
			lbl_grupo.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_lbl_grupo_Text");
			lbl_periodo_hasta.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_lbl_periodo_hasta_Text");
			chkFiltroPeriodo.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_chkFiltroPeriodo_Text");
			chkTodosLosProcesos.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_chkTodosLosProcesos_Text");
			// This label is null-checked, unlike the other filter controls.
			if (lbl_situacion != null) {
				lbl_situacion.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_lbl_situacion_Text");
			}
		}

		private void Idioma_AtualizarAcoes() {
			btnVerArchivo.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_btnVerArchivo_Text");
			btnAprobar.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_btnAprobar_Text");
			btnRechazar.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_btnRechazar_Text");
			btnIniciarCorrecao.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_btnIniciarCorrecao_Text");
			btnEnviarCorreccion.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_btnEnviarCorreccion_Text");
			btnCancelarProceso.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_btnCancelarProceso_Text");
			btnSustituirAprobador.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_btnSustituirAprobador_Text");
			btnRecuperarPreparacion.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_btnRecuperarPreparacion_Text");
			// Botão muda de texto conforme o detalhe ativo: "nuevo proceso" quando
			// o processo permite criar um novo, "nueva revisión" nos demais.
			bool lCriaNovoProc = _detalheFluxo != null && _detalheFluxo.PodeCriarNovoProcesso;
			// With no detail loaded, _detalheFluxo is null, lCriaNovoProc is false, and the
			// revision wording is shown.
			btnCrearNuevaRevision.Text = lCriaNovoProc
				? LANLENOR.Class.LanguageManager.T("frmAprovacao_btn_crear_nuevo_proceso")
				: LANLENOR.Class.LanguageManager.T("frmAprovacao_btn_crear_nueva_revision");
			// Only the text is set here; whether the item is shown is decided in
			// cmsAcciones_Opening.
			tsmiCompensarAdjuntos.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_tsmiCompensarAdjuntos_Text");
		}

		/// <summary>
		/// Translates detail tab captions and the column headers of the observation, history and
		/// attachment grids.
		/// </summary>
		private void Idioma_AtualizarPainelDetalhe() {
			tabPagRespuestaEvaluador.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_tabPagRespuestaEvaluador_Text");
			tabPagRespuestaSolicitante.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_tabPagRespuestaSolicitante_Text");
			tabPagObservaciones.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_tabPagObservaciones_Text");
			tabPagHistorial.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_tabPagHistorial_Text");
			tabPagAnexo.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_tabPagAnexo_Text");
			lbl_det_descripcion_revision.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_lbl_det_descripcion_revision_Text");
			colObsFecha.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colObsFecha_HeaderText");
			colObsTexto.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colObsTexto_HeaderText");
			colHisFecha.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colHisFecha_HeaderText");
			colHisTexto.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colHisTexto_HeaderText");
			colAdjNombre.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colAdjNombre_HeaderText");
			colAdjTamano.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colAdjTamano_HeaderText");
			colAdjFecha.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colAdjFecha_HeaderText");
			colAdjAutor.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colAdjAutor_HeaderText");
			colAdjEstado.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colAdjEstado_HeaderText");
			colAdjRevision.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colAdjRevision_HeaderText");
			colAdjNota.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colAdjNota_HeaderText");
			colAdjCiclo.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colAdjCiclo_HeaderText");
		}

		/// <summary>
		/// Translates the four tab captions and the headers of the approval grid's columns.
		/// </summary>
		private void Idioma_AtualizarAbasEGrid() {
			tabPendientes.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_tabPendientes_Text");
			tabAprobadas.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_tabAprobadas_Text");
			tabRechazadas.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_tabRechazadas_Text");
			tabHistorial.Text = LANLENOR.Class.LanguageManager.T("frmAprovacao_tabHistorial_Text");
			colIdResponsabilidade.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colIdResponsabilidade_HeaderText");
			colIdArchivo.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colIdArchivo_HeaderText");
			colNombreArchivo.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colNombreArchivo_HeaderText");
			colVersion.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colVersion_HeaderText");
			colDescripcion.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colDescripcion_HeaderText");
			colGrupo.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colGrupo_HeaderText");
			colNivel.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colNivel_HeaderText");
			colSolicitante.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colSolicitante_HeaderText");
			colFechaSolicitud.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colFechaSolicitud_HeaderText");
			colPlazo.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colPlazo_HeaderText");
			colSituacion.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colSituacion_HeaderText");
			colIdProceso.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colIdProceso_HeaderText");
			colIdCiclo.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colIdCiclo_HeaderText");
			colCiclo.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colCiclo_HeaderText");
			colTipoArchivo.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colTipoArchivo_HeaderText");
			colEmailSolicitante.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colEmailSolicitante_HeaderText");
			colDescripcionRevision.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colDescripcionRevision_HeaderText");
			colDataRevision.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colDataRevision_HeaderText");
			colCodigoArchivo.HeaderText = LANLENOR.Class.LanguageManager.T("frmAprovacao_colCodigoArchivo_HeaderText");
		}

		// Ponto de entrada do runtime para reaplicar idioma a este formulário
		protected override void OnLoad(EventArgs e) {
			// base.OnLoad raises Load first, so any text set by Load handlers is then replaced by
			// the translation.
			base.OnLoad(e);
			// Aplica a tradução no início da exibição
			AplicarIdioma();
		}

		// Menu de contexto do grid de aprovações — cada item aciona o mesmo
		// método do botão correspondente, mantendo um único ponto de validação.
		// Cada item herda o texto do botão correspondente e seu estado Enabled
		// no momento de abrir o menu.
		private void ConfigurarMenuContextoGrid() {
			// Clears first so the list holds only the pairs registered in this call.
			_paresMenuContexto.Clear();
			EmparelharMenuContexto(tsmiVerArchivo, btnVerArchivo);
			EmparelharMenuContexto(tsmiAprobar, btnAprobar);
			// The observe item is paired with the reject button, so it shows that button's text
			// and runs its Click.
			EmparelharMenuContexto(tsmiObservar, btnRechazar);
			if (_usarFluxoAprovacaoReal) {
				EmparelharMenuContexto(tsmiIniciarCorreccion, btnIniciarCorrecao);
				EmparelharMenuContexto(tsmiCrearNuevaRevision, btnCrearNuevaRevision);
				EmparelharMenuContexto(tsmiEnviarCorreccion, btnEnviarCorreccion);
				EmparelharMenuContexto(tsmiCancelarProceso, btnCancelarProceso);
				EmparelharMenuContexto(tsmiSustituirAprobador, btnSustituirAprobador);
				EmparelharMenuContexto(tsmiRecuperarPreparacion, btnRecuperarPreparacion);
			}
			else {
				// Hidden items are not added to the pair list, so cmsAcciones_Opening never turns
				// them back on.
				tsmiIniciarCorreccion.Available = false;
				tsmiCrearNuevaRevision.Available = false;
				tsmiEnviarCorreccion.Available = false;
				tsmiCancelarProceso.Available = false;
				tsmiSustituirAprobador.Available = false;
				tsmiRecuperarPreparacion.Available = false;
			}
			// A right click first moves the current cell, then the menu's Opening handler syncs
			// the items.
			dgvAprovacoes.MouseDown += dgvAprovacoes_MouseDown_MenuContexto;
			cmsAcciones.Opening += cmsAcciones_Opening;
		}

		/// <summary>
		/// Records the pair for Opening to sync, and forwards the item's click to the button so the
		/// action runs through the button's own handler.
		/// </summary>
		private void EmparelharMenuContexto(ToolStripMenuItem item, Button botao) {
			_paresMenuContexto.Add(new KeyValuePair<ToolStripMenuItem, Button>(item, botao));
			item.Click += (s, e) => botao.PerformClick();
		}

		/// <summary>
		/// Moves the current cell to the clicked cell before the menu opens, so menu actions apply
		/// to the row under the pointer. Clicks on headers or empty space give an index of -1 and
		/// are ignored.
		/// </summary>
		private void dgvAprovacoes_MouseDown_MenuContexto(object sender, MouseEventArgs e) {
			if (e.Button != MouseButtons.Right) {
				return;
			}
			DataGridView.HitTestInfo hit = dgvAprovacoes.HitTest(e.X, e.Y);
			if (hit.RowIndex < 0 || hit.ColumnIndex < 0) {
				return;
			}
			dgvAprovacoes.CurrentCell = dgvAprovacoes.Rows[hit.RowIndex].Cells[hit.ColumnIndex];
		}

		/// <summary>
		/// Syncs every paired item with its button, decides the extra compensation item, then
		/// tidies separators. The menu is cancelled if nothing is left to show.
		/// </summary>
		private void cmsAcciones_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
			bool lAlgumVisivel = false;
			foreach (KeyValuePair<ToolStripMenuItem, Button> par in _paresMenuContexto) {
				par.Key.Text = par.Value.Text;
				// Disabled buttons make their items vanish rather than show greyed out.
				par.Key.Available = par.Value.Enabled;
				if (par.Key.Available) {
					lAlgumVisivel = true;
				}
			}
			// This item has no paired button. It is shown only on the real flow path with a loaded
			// detail whose PodeCompensarAnexos is true.
			tsmiCompensarAdjuntos.Available = _usarFluxoAprovacaoReal
				&& _detalheFluxo != null
				&& _detalheFluxo.PodeCompensarAnexos;
			if (tsmiCompensarAdjuntos.Available) {
				lAlgumVisivel = true;
			}
			// Separador fica visível só entre dois itens visíveis: percorre a lista ignorando separadores.
			ToolStripSeparator lSepPendente = null;
			bool lViuItemAntes = false;
			foreach (ToolStripItem item in cmsAcciones.Items) {
				if (item is ToolStripSeparator sep) {
					sep.Available = false;
					if (lViuItemAntes) {
						lSepPendente = sep;
					}
					continue;
				}
				if (item.Available) {
					if (lSepPendente != null) {
						lSepPendente.Available = true;
						lSepPendente = null;
					}
					lViuItemAntes = true;
				}
			}
			if (!lAlgumVisivel) {
				// Cancelling keeps an empty menu from opening.
				e.Cancel = true;
			}
		}

		/// <summary>
		/// The as cast yields null when the service lacks the flow interface; CarregarFluxoReal
		/// checks this and returns early.
		/// </summary>
		private IAprovacaoServicoFluxo ServicoFluxo {
			get {
				return mServicoAprovacao as IAprovacaoServicoFluxo;
			}
		}

		/// <summary>
		/// Returns a new AprovacaoServicoNpgsql on every call.
		/// </summary>
		internal static IAprovacaoServico CriarServicoPadrao() {
			return new AprovacaoServicoNpgsql();
		}

		private void CarregarFluxoReal() {
			if (ServicoFluxo == null) {
				return;
			}

			// Suspende os observadores de navegação durante a limpeza dos caches
			// e a recontagem das linhas.
			_carregandoFluxo = true;
			try {
				// The generation advances before any cache is cleared, so filters built from here
				// on carry the new value.
				_idGeracaoFluxo++;
				// Both page sets are cleared under _travaPaginasFluxo, the lock that guards them.
				lock (_travaPaginasFluxo) {
					_paginasCarregadasFluxo.Clear();
					_paginasEmCarregamentoFluxo.Clear();
				}
				_cacheGridFluxo.Clear();
				_itensFluxo.Clear();
				// The count uses a page-0 filter with the same criteria that page loads use.
				AprovacaoFiltroFluxo lFiltro = MontarFiltroFluxo(0);
				int lTotal = ServicoFluxo.ContarFluxo(lFiltro);

				// Placeholders are added before RowCount is raised, so every row index below
				// lTotal already has a slot in both lists.
				PreencherPlaceholders(lTotal);
				dgvAprovacoes.RowCount = lTotal;
				Idioma_DefinirTotalResultado(lTotal);
				// With zero rows no page is requested.
				if (lTotal > 0) {
					GarantirPaginaFluxo(0);
				}
			}
			catch (Exception ex) {
				// Errors are reported to the user, and the finally block still lowers the flag.
				LANLENOR.Class.ErroHelper.Mostrar(ex, "Error al cargar las aprobaciones");
			}
			finally {
				_carregandoFluxo = false;
			}

			// This runs after the flag is lowered. With rows, the first row is selected and its
			// detail loaded; with none, the detail is cleared and the action buttons are
			// refreshed.
			if (dgvAprovacoes.RowCount > 0) {
				CarregarDetalheDaPrimeiraLinhaFluxo();
			}
			else {
				LimparDetalheFluxo();
				AtualizarAcoesFluxo();
			}
		}

		// Movimenta o cursor na primeira coluna visível via CurrentCell, suspendendo
		// os observadores de navegação durante a movimentação inicial, e depois
		// carrega o detalhe uma única vez.
		private void CarregarDetalheDaPrimeiraLinhaFluxo() {
			_carregandoFluxo = true;
			try {
				// Columns are scanned in index order, and the first visible one is used. The grid
				// refuses a hidden column as the current cell.
				int lColunaVisivel = -1;
				foreach (DataGridViewColumn lColuna in dgvAprovacoes.Columns) {
					if (lColuna.Visible) {
						lColunaVisivel = lColuna.Index;
						break;
					}
				}
				if (lColunaVisivel >= 0 && dgvAprovacoes.Rows.Count > 0) {
					dgvAprovacoes.ClearSelection();
					dgvAprovacoes.Rows[0].Selected = true;
					dgvAprovacoes.CurrentCell = dgvAprovacoes.Rows[0].Cells[lColunaVisivel];
				}
			}
			finally {
				_carregandoFluxo = false;
			}
			// Called after the flag is lowered, so the detail loads once and is not triggered
			// again by the cursor move.
			CarregarDetalheFluxo();
		}

		/// <summary>
		/// Each row gets an array of 19 null strings and a null item. Both lists grow by total
		/// entries, so they stay the same length as the row count set afterwards.
		/// </summary>
		private void PreencherPlaceholders(int total) {
			for (int i = 0; i < total; i++) {
				_cacheGridFluxo.Add(new string[COLUNAS_CACHE_FLUXO]);
				_itensFluxo.Add(null);
			}
		}

		/// <summary>
		/// Reads the controls afresh on every call. The search text is trimmed, so "  abc " becomes
		/// "abc". The current generation is stamped on the filter.
		/// </summary>
		private AprovacaoFiltroFluxo MontarFiltroFluxo(int paginaIndex) {
			AprovacaoFiltroFluxo lFiltro = new AprovacaoFiltroFluxo();
			lFiltro.IdUsuario = gv.GlobalVariables.idUsuarioLogado;
			lFiltro.IdEmpresa = gv.GlobalVariables.id_empresaUsuarioLogado;
			// O perfil vem da aba ativa.
			lFiltro.Perfil = ObterPerfilDaAbaAtiva();
			lFiltro.Texto = txt_buscar.Text.Trim();
			lFiltro.IdGrupo = ObterGrupoSelecionadoFluxo();
			// The checkbox is null-checked, so the flag is false when the control is absent.
			lFiltro.TodosOsProcessos = chkTodosLosProcesos != null && chkTodosLosProcesos.Checked;
			lFiltro.SituacoesCiclo = ObterSituacoesSelecionadas();
			lFiltro.IncluirObsoletas = ObterObsoletaSelecionada();
			lFiltro.PaginaIndex = paginaIndex;
			lFiltro.TamanhoPagina = TAMANHO_PAGINA_FLUXO;
			lFiltro.IdGeracao = _idGeracaoFluxo;
			// The period applies only when its checkbox is ticked. .Date drops the time, so 14:30
			// on a day becomes midnight of that day for both bounds.
			if (chkFiltroPeriodo.Checked) {
				lFiltro.PeriodoInicio = dtpPeriodoInicio.Value.Date;
				lFiltro.PeriodoFim = dtpPeriodoFim.Value.Date;
			}
			return lFiltro;
		}
	}
}
