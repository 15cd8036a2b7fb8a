using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using gv;
using classTblModelo_1 = LANLENOR.classTblModelo_1;

namespace LANLENOR
{
    public class Modelo_1 : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        public static int ROW_HEIGTH = 20;

        private classTblModelo_1 mclassTblModelo_1;
        private GetSetGlobal elementList;
        private List<GetSetGlobal> vGetSetG;

        /// <summary>
        /// Aplica os textos do `LanguageManager` em runtime a todos os controles deste form.
        /// </summary>
        public void AplicarIdioma()
        {
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "Modelo_1.AplicarIdioma");
            }
        }

        private void Idioma_AtualizarTextos()
        {
            // ToolStrip superior (modo CRUD + Enviar/Guardar de upload compartilhado).
            tsbSair.Text = LanguageManager.T("Modelo_1_tsbSair_Text");
            tsbAdicinar.Text = LanguageManager.T("Modelo_1_tsbAdicinar_Text");
            tsbSalvarEnviar.Text = LanguageManager.T("Modelo_1_tsbSalvarEnviar_Text");
            tsbGuardar.Text = LanguageManager.T("Modelo_1_tsbGuardar_Text");
            tsbAlterar.Text = LanguageManager.T("Modelo_1_tsbAlterar_Text");
            tsbAlterar.ToolTipText = LanguageManager.T("Modelo_1_tsbAlterar_ToolTipText");
            tsbExcluir.Text = LanguageManager.T("Modelo_1_tsbExcluir_Text");
            tsbExcluir.ToolTipText = LanguageManager.T("Modelo_1_tsbExcluir_ToolTipText");
            tsbSendUpload.Text = LanguageManager.T("Modelo_1_tsbSendUpload_Text");
            tsbClearUpload.Text = LanguageManager.T("Modelo_1_tsbClearUpload_Text");

            // Cabeçalhos do grid.
            Col1.HeaderText = LanguageManager.T("Modelo_1_Col1_HeaderText");
            Col2.HeaderText = LanguageManager.T("Modelo_1_Col2_HeaderText");
            Col3.HeaderText = LanguageManager.T("Modelo_1_Col3_HeaderText");

            // Busca.
            lbl_buscar.Text = LanguageManager.T("Modelo_1_lbl_buscar_Text");

            // Cabeçalho do painel de edição.
            label1.Text = LanguageManager.T("Modelo_1_label1_Text");

            // Labels dos campos do form de edição.
            lbl_Descripcion.Text = LanguageManager.T("Modelo_1_lbl_Descripcion_Text");
            lbl_Identificador.Text = LanguageManager.T("Modelo_1_lbl_Identificador_Text");

            // Título da janela.
            this.Text = LanguageManager.T("Modelo_1_Form_Text");

            // ToolStrip adicional (Recuperar Excluido, Atualizar).
            tsbRecuperarExcluido.Text = LanguageManager.T("Modelo_1_tsbRecuperarExcluido_Text");
            tsbAtualizar.Text = LanguageManager.T("Modelo_1_tsbAtualizar_Text");
            tsbAtualizar.ToolTipText = LanguageManager.T("Modelo_1_tsbAtualizar_ToolTipText");

            tsbRecuperarExcluido.ToolTipText = LanguageManager.T("Modelo_1_tsbRecuperarExcluido_ToolTipText");
            tsbExcluirPerm.ToolTipText = LanguageManager.T("Modelo_1_tsbExcluirPerm_ToolTipText");
            tsbClearUpload.ToolTipText = LanguageManager.T("Modelo_1_tsbClearUpload_ToolTipText");
            tsbAdicinar.ToolTipText = LanguageManager.T("Modelo_1_tsbAdicinar_ToolTipText");

            // Re-renderiza o total de resultados no idioma atual.
            complexClass.reemitirTotalResultadoIdioma(tslTotalResultado);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }

        // --- Grid virtual (VirtualMode) ---
        // Interruptor: true usa o grid virtual; false usa o caminho antigo com DataGridViewRow.
        private bool _usarGridVirtual = true;

        // Cache de valores e cores por linha da consulta atual.
        private List<string[]> _cacheGridVirtual = new List<string[]>();
        private List<Color> _coresGridVirtual = new List<Color>();
        // Indices da fonte original visiveis no grid, na ordem de exibicao.
        private List<int> _indicesVisiveis = new List<int>();
        // Configura o form para grid virtual apenas uma vez.
        private bool _gridVirtualConfigurado;
        // Colunas por linha no cache virtual.
        private const int _colunasCacheGridVirtual = 6;
        // Debounce da busca para evitar consultas a cada tecla digitada.
        private System.Windows.Forms.Timer _timerBuscaVirtual;
        private const int _debounceBuscaMs = 250;

        // --- Virtual paginado (OPT-02) ---
        // true carrega os registros pagina a pagina.
        private bool _modoPaginado = true;
        // Tamanho de pagina quando o paginado esta ativo.
        private const int _pageSizeVirtual = 200;
        // Total informado pelo caminho paginado.
        private int _totalRegistrosPaginado;
        // Cache do ranking consultado por id_area_acesso durante a carga atual.
        private Dictionary<int, int> _rankingPorAreaAcessoCache = new Dictionary<int, int>();

        // --- Virtual assincrono (OPT-03) ---
        // true usa Task.Run + MethodInvoker para nao bloquear a UI durante a carga do grid.
        private bool _modoAssincrono = true;
        // Protege contadores e a coordenacao do worker assincrono de grid virtual.
        private readonly object _lockCargaVirtual = new object();
        // Instancia dedicada para evitar compartilhamento de _ds entre Task.Run e UI thread.
        private classTblModelo_1 mclassFamiliaMaquinaAsync = new classTblModelo_1();
        // Filtro pendente lido pelo worker assincrono a cada iteracao.
        private string _filtroPendenteVirtual = "";
        // Geracao atual da carga; invalida workers antigos quando a busca muda rapido.
        private int _geracaoCargaVirtual;
        // true enquanto o worker assincrono estiver ativo.
        private bool _cargaVirtualEmAndamento;
        // true quando o form encerra, evitando BeginInvoke em controle descartado.
        private bool _formEncerradoVirtual;

        // --- Cache de permissao de botoes (OE-04/OE-07) ---
        // true guarda a permissao de botoes por area, preservando a regra atual.
        private bool _usarCachePermissaoBotoes = true;
        // Cache local de permissoes de botoes consultadas por id_area_acesso.
        private Dictionary<int, GetSetGlobal> _permissaoBotoesPorAreaCache = new Dictionary<int, GetSetGlobal>();

        // --- Teste/diagnostico (ferramenta de TESTE da role NIVEL_1): diagnostico da regra de visibilidade ---
        // Desativado por padrao. Quando ativo, ajuda a depurar por que linhas esperadas nao sao exibidas.
        // Apenas loga/diagnostica a decisao JA tomada pelo metodo REAL getVisibilidadeLinhaDataGrid - NAO altera
        // permissoes nem o resultado da decisao real; so reproduz passo a passo cada if para exibir no relatorio
        // os insumos reais e em qual decisao parou cada linha (ou a divergencia com a decisao real).
        // Resultado: escreve "diagnostico_visibilidade_Modelo_1.txt" na pasta de saida e exibe um
        // MessageBox de resumo ao termino de cada carga.
        private bool _diagnosticoVisibilidadeAtivo;
        private readonly object _lockDiagnosticoVisibilidade = new object();
        private System.Text.StringBuilder _sbDiagnosticoVisibilidade = new System.Text.StringBuilder();
        private int _diagTotalVisiveis;
        private int _diagTotalOcultas;
        private Dictionary<string, int> _diagMotivosOcultacao = new Dictionary<string, int>();
        // Linha de permissao de SISTEMA (matriz de funcoes) usada pelo metodo real.
        const int _posicaoMatrizParteSistemaFamiliaMaquina = 3;
        const int _diagLinhaMatrizSistema = 3;

        public Modelo_1()
        {
            InitializeComponent();
            // Aplica o ColorTable global de selecao ao assinar cada grid do sistema.
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            //eventos
            this.txt_Descricao.KeyPress += new KeyPressEventHandler(txt_Descricao_KeyPress);//mudar para maiúsculas
            this.dgvDatos.CellDoubleClick += new DataGridViewCellEventHandler(dgv_CellDoubleClick);
            mclassTblModelo_1 = new classTblModelo_1();
            this.elementList = new GetSetGlobal();
            vGetSetG = new List<GetSetGlobal>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Modelo_1"/> class.
        /// </summary>
        /// <param name="sendCellValuesToParent">If <c>True</c> enables retrieve data from dgv.</param>
        public Modelo_1(bool sendCellValuesToParent)
        {
            InitializeComponent();
            // Aplica o ColorTable global de selecao ao assinar cada grid do sistema.
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            SendCellValuesToParent = sendCellValuesToParent;
            mclassTblModelo_1 = new classTblModelo_1();
            this.elementList = new GetSetGlobal();
            vGetSetG = new List<GetSetGlobal>();
        }

        /// <summary>
        /// Transparencia da janela atual <c>[0,25%-100%]</c>.
        /// </summary>
        public double ChildFormOpacity { get; set; }
        /// <summary>
        /// Habilita o painel de edição.
        /// </summary>
        public bool PanelEditVisible { get; set; }
        /// <summary>
        /// Habilita o painel do toolstrip com os botões CRUD.
        /// </summary>
        public bool PanelToolStripVisible { get; set; }
        /// <summary>
        /// Controls wether the DataGridViewCelltDoubleClick 
        /// event is to remit the Selected Cells values for caller form.
        /// </summary>
        public bool SendCellValuesToParent { get; set; } = true;
        /// <summary>
        /// Controls wether the DataGridViewCelltDoubleClick event is enablled or disabled.
        /// </summary>
        public bool ExecuteCellDoubleClick { get; set; } = true;


        /// <summary>
        /// Signaled when a client is selected *and* 
        /// <see cref="SendCellValuesToParent"/>  is set to true.
        /// </summary>
        public event ClientSelectedEventHandler rowSelected;

        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);
       
        public class ClientSelectedEventArgs : EventArgs//Converte a célula da linha matriz (dab DataGridView) em um array de string[]
        {
            public string dgvCell_0 { get; set; } 
            public string dgvCell_1 { get; set; } 
            public string dgvCell_2 { get; set; } 
        }
        
        private void frmModelo_Load(object sender, EventArgs e)
        {
            cargarBotao();//carrega configurações de botões CRUD
            cargar();//carrega os dados na matriz do datagridview
            if (ChildFormOpacity > 0)
            {
                this.Opacity = ChildFormOpacity;
                pnl_edt.Visible = PanelEditVisible;
                pnl_toolStrip.Visible = PanelToolStripVisible;
            }
        }
        //Parametro visibilidade botões CRUD
        void cargarBotao()
        {
            complexClass _complexClass = new complexClass();//Class usada para pegar todas as configurações de habilitação dos botões  Adicinar, Alterar, Excluir, ExcluirPerm, RecuperarExcluido de acordo com configuração de acesso da área e do posto do usuário.
            int posicaoIDFomularioMatrizParteSistema = 3;//Passa a os dados a posição no Array referente a cada funcionalidade do sistema onde estão contidos os dados contendo a configuração do acesso do usuário para a referente funcionalidade
            int posicaoColunaLeituraPermissaoSistema = 1;//Posição da matriz que contêm as configurações dos botões para a funcionalidade referente a área, dos botões Adicinar, Alterar, Excluir, ExcluirPerm, RecuperarExcluido
            int posicaoColunaLeituraPostoAcesso = 1;//Posição da matriz que contêm as configurações dos botões para a funcionalidade referente ao posto, dos botões Adicinar, Alterar, Excluir, ExcluirPerm, RecuperarExcluido
            int id_area_acesso = GlobalVariables.g_IdAreaAcesso;//id da área de acesso do usuarios logado
            GetSetGlobal elementPermission = ResolverPermissaoBotoesCRUD(
                _complexClass,
                posicaoIDFomularioMatrizParteSistema,
                posicaoColunaLeituraPermissaoSistema,
                posicaoColunaLeituraPostoAcesso,
                id_area_acesso);
            tsbAdicinar.Visible = elementPermission.visibilidadeTSBbAdicinar;//Habilita ou desabilita o botão Adicinar, de acordo com a configuração de acesso da área
            tsbAlterar.Visible = elementPermission.visibilidadeTSBAlterar;//Habilita ou desabilita o botão Alterar, de acordo com a configuração de acesso da área
            tsbExcluir.Visible = elementPermission.visibilidadeTSBExcluir;//Habilita ou desabilita o botão Excluir, de acordo com a configuração de acesso da área
            tsbExcluirPerm.Visible = elementPermission.visibilidadeTSBExcluirPerm;//Habilita ou desabilita o botão ExcluirPerm, de acordo com a configuração de acesso da área
            tsbRecuperarExcluido.Visible = elementPermission.visibilidadeTSBRecuperarExcluido;//Habilita ou desabilita o botão RecuperarExcluido, de acordo com a configuração de acesso da área
        }

        private void dgv_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {

            //ignora o evento quando desabilitado
            if (this.ExecuteCellDoubleClick == false) return;
            //handle event if row determined

            if (e.RowIndex >= 0)
            {
                //Captura os valores das células na linha do DataGridView selecionado:
                string dgvCell_0 = dgvDatos.Rows[e.RowIndex].Cells[0].Value.ToString();
                string dgvCell_1 = dgvDatos.Rows[e.RowIndex].Cells[1].Value.ToString();
                string dgvCell_2 = dgvDatos.Rows[e.RowIndex].Cells[2].Value.ToString();
                if (SendCellValuesToParent)
                {
                    OnClientSelected(new ClientSelectedEventArgs
                    {
                        dgvCell_0 = dgvCell_0,
                        dgvCell_1 = dgvCell_1,
                        dgvCell_2 = dgvCell_2
                    });
                    this.Close(); //close form
                }

            }
        }

        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            //Envia os valores selecionados para o form caller
            //call event if exist connected handler
            rowSelected?.Invoke(this, e);

        }

        private void cargar(string filtro = "")
        {
            // Roteamento: grid virtual quando _usarGridVirtual esta ativo;
            // caso contrario, usa o caminho sincrono abaixo.
            if (_usarGridVirtual)
            {
                cargarVirtual(filtro);
                return;
            }

            int fmaq_excluir = 0;
            int fmaq_ativo = 0;
            int rowCount = 0;


            dgvDatos.Rows.Clear();//Limpar DataGridView
            dgvDatos.Refresh(); // Atualiza a exibição do DataGridView
            vGetSetG.Clear(); // from previous calls
            this.vGetSetG = this.mclassTblModelo_1.consulta(filtro);//datosTable passsado do SQL para GetSetMatrix vGetSetG

            complexClass _complexClass = new complexClass();
            for (int i = 0; i < vGetSetG.Count(); i++)
            {
                dgvDatos.RowTemplate.Height = ROW_HEIGTH;
                int id_area_acesso = vGetSetG[i].id_area_acesso;
                int posicaoFKareaAcesso = _complexClass.ObterPosicaoRanking(id_area_acesso);
                GetSetGlobal item = vGetSetG[i];
                fmaq_excluir = vGetSetG[i].fmaq_excluir;
                fmaq_ativo = vGetSetG[i].fmaq_ativo;
                rowCount = dgvDatos.Rows.Count;
                GetSetGlobal elementLinhaColor = _complexClass.getVisibilidadeLinhaDataGrid(i, posicaoFKareaAcesso, fmaq_excluir, fmaq_ativo, rowCount, _posicaoMatrizParteSistemaFamiliaMaquina);
                if (elementLinhaColor.visibilidadeLinhaDataGrid == 1)
                {
                    mclassTblModelo_1.AdicionarLinhaAoDataGridView(dgvDatos, item);
                    dgvDatos.Rows[i].DefaultCellStyle.BackColor = elementLinhaColor.statusLinhaColor;
                }
            }
        }

        private void txt_buscar_TextChanged(object sender, EventArgs e)
        {
            // Virtual: a busca e adiada com debounce para evitar uma consulta por tecla digitada.
            if (_usarGridVirtual)
            {
                ReiniciarDebounceBusca();
                return;
            }
            cargar(txt_buscar.Text.Trim());
        }

        // === INICIO: grid virtual ===
        // O carregamento virtual busca os registros, monta um cache em array
        // para consumo pelo CellValueNeeded e deixa o grid
        // pedir os valores somente das linhas visiveis.
        private void cargarVirtual(string filtro = "")
        {
            // Grid com a altura de linha definida antes dos dados,
            // sem mexer em ColumnHeadersHeightSizeMode.
            ConfigurarGridVirtual();

            // Redefine somente os dados do grid.
            dgvDatos.RowCount = 0;//Linhas a exibir
            _cacheGridVirtual.Clear();//Valores nas células
            _coresGridVirtual.Clear();//Cores a exibir
            _indicesVisiveis.Clear();//Linhas visiveis conforme permissão
            toolStripProgressBar.Value = 0;
            toolStripLabel.Text = "0%";

            // Reinicia o rodape com o prefixo "Total: " traduzido no momento.
            // "Total: 0" sera sobrescrito em cada pagina (paginado) ou no final
            // do cache (sincrono) com o numero real visivel.
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + "0";

            if (_modoPaginado && _modoAssincrono)
            {
                // Assincrono vence paginado quando ambos estao ativos: preserva OPT-02 e adiciona OPT-03.
                cargarVirtualAssincrono(filtro);
                return;
            }

            // Virtual paginado carrega os registros pagina a pagina.
            if (_modoPaginado)
            {
                cargarVirtualPaginado(filtro);
                return;
            }

            // --- Consulta completa sem paginacao
            vGetSetG.Clear();
            vGetSetG = mclassTblModelo_1.consulta(filtro);

            // --- Monta o cache a partir do vGetSetG
            MontarCacheVirtual();

            // --- Informa ao grid apenas quantas linhas visiveis existem.
            // RowCount por ultimo, depois do cache montado.
            dgvDatos.RowCount = _indicesVisiveis.Count;
            dgvDatos.Invalidate();
        }

        private void ConfigurarGridVirtual()
        {
            // Configuracao idempotente do grid virtual: VirtualMode,
            // handlers de eventos, double-buffer e timer da busca.
            if (_gridVirtualConfigurado)
                return;

            dgvDatos.AutoGenerateColumns = false;
            // Atribuir a altura da linha antes dos dados.
            dgvDatos.RowTemplate.Height = ROW_HEIGTH;
            dgvDatos.VirtualMode = true;
            dgvDatos.CellValueNeeded += dgvDatos_CellValueNeeded;
            dgvDatos.CellFormatting += dgvDatos_CellFormatting;

            if (_timerBuscaVirtual == null)
            {
                _timerBuscaVirtual = new System.Windows.Forms.Timer();
                _timerBuscaVirtual.Interval = _debounceBuscaMs;
                _timerBuscaVirtual.Tick += timerBuscaVirtual_Tick;
            }

            this.FormClosed += Modelo_1_FormClosedVirtual;
            AtivarDoubleBufferGrid();
            _gridVirtualConfigurado = true;
        }

        // Monta cache de strings/cores e visibilidade por linha da consulta atual.
        // Calcula ranking unico por id_area_acesso para evitar chamadas repetidas.
        private void MontarCacheVirtual()
        {
            complexClass complexClassInstance = new complexClass(); // chama classe que faz os cálculos e retorna valores para definir status do registro listado

            Dictionary<int, int> rankingPorAreaAcesso = new Dictionary<int, int>();//Cache do ranking por id_area_acesso
            for (int i = 0; i < vGetSetG.Count; i++)//Percorre os registros consultados
            {
                GetSetGlobal item = vGetSetG[i];
                int id_area_acesso = item.id_area_acesso;

                if (!rankingPorAreaAcesso.TryGetValue(id_area_acesso, out int ranking))
                {
                    ranking = complexClassInstance.ObterPosicaoRanking(id_area_acesso);
                    rankingPorAreaAcesso[id_area_acesso] = ranking;
                }

                int fmaq_excluir = item.fmaq_excluir;
                int fmaq_ativo = item.fmaq_ativo;
                int contadorVisiveis = _indicesVisiveis.Count;
                GetSetGlobal elementLinhaColor = complexClassInstance.getVisibilidadeLinhaDataGrid(i, ranking, fmaq_excluir, fmaq_ativo, contadorVisiveis, _posicaoMatrizParteSistemaFamiliaMaquina);

                // "Antecipa" o mesmo trabalho feito por AdicionarLinhaAoDataGridView e
                // dgvDatos.Rows[i].DefaultCellStyle.BackColor=color. 
                
                _cacheGridVirtual.Add(MontarLinhaCacheVirtual(item));
                _coresGridVirtual.Add(elementLinhaColor.statusLinhaColor);

                if (elementLinhaColor.visibilidadeLinhaDataGrid == 1)
                {
                    _indicesVisiveis.Add(i);//index da linha no cache caso exibir
                }
            }
        }

        /// <summary>
        /// Carrega todas as paginas de forma sincrona.
        /// </summary>
        /// <param name="filtro">Filtro opcional da busca.</param>
        private void cargarVirtualPaginado(string filtro = "")
        {
            // --- Teste/diagnostico (TESTE NIVEL_1): inicia relatorio de diagnostico da visibilidade das linhas.
            IniciarDiagnosticoVisibilidade(filtro, "SINCRONO paginado (fallback)");
            _rankingPorAreaAcessoCache.Clear();//Guarda resultado usado pelo método ObterPosicaoRanking chamado dentro de ProcessarPaginaVirtual
            _totalRegistrosPaginado = mclassTblModelo_1.consultaTotal(filtro);
            int offset = 0;
            List<GetSetGlobal> pagina;

            do
            {
                pagina = mclassTblModelo_1.consultaPaginada(filtro, _pageSizeVirtual, offset);//Consulta paginada, retornando registros e posição inicial a partir da página consultada
                if (pagina.Count == 0)
                    break;

                ProcessarPaginaVirtual(pagina, offset);
                offset += pagina.Count;
            }
            while (pagina.Count >= _pageSizeVirtual);

            dgvDatos.RowCount = _indicesVisiveis.Count;
            dgvDatos.Invalidate();

            toolStripProgressBar.Value = 100;
            toolStripLabel.Text = "100%";
            tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + _indicesVisiveis.Count.ToString();
            FinalizarDiagnosticoVisibilidade(); // diagnostico/TESTE
        }

        /// <summary>
        /// Converte uma pagina da grade em cache virtual e linhas visiveis.
        /// Mantem a mesma regra de permissao usada em getVisibilidadeLinhaDataGrid.
        /// </summary>
        private void ProcessarPaginaVirtual(List<GetSetGlobal> pagina, int offset)
        {
            complexClass complexClassInstance = new complexClass();

            for (int i = 0; i < pagina.Count; i++)
            {
                GetSetGlobal item = pagina[i];
                int indiceOriginal = offset + i;
                int id_area_acesso = item.id_area_acesso;

                if (!_rankingPorAreaAcessoCache.TryGetValue(id_area_acesso, out int ranking))
                {
                    ranking = complexClassInstance.ObterPosicaoRanking(id_area_acesso);
                    _rankingPorAreaAcessoCache[id_area_acesso] = ranking;
                }

                int fmaq_excluir = item.fmaq_excluir;
                int fmaq_ativo = item.fmaq_ativo;
                int contadorVisiveis = _indicesVisiveis.Count;
                GetSetGlobal elementLinhaColor = complexClassInstance.getVisibilidadeLinhaDataGrid(indiceOriginal, ranking, fmaq_excluir, fmaq_ativo, contadorVisiveis, _posicaoMatrizParteSistemaFamiliaMaquina);
                DiagnosticarVisibilidadeLinhaGrid(indiceOriginal, ranking, item, contadorVisiveis, elementLinhaColor.visibilidadeLinhaDataGrid);

                _cacheGridVirtual.Add(MontarLinhaCacheVirtual(item));
                _coresGridVirtual.Add(elementLinhaColor.statusLinhaColor);

                if (elementLinhaColor.visibilidadeLinhaDataGrid == 1)
                    _indicesVisiveis.Add(indiceOriginal);
            }
        }
        #region metodos executados em background

        /// <summary>
        /// Carrega as paginas em background e aplica cada pagina no grid com MethodInvoker.
        /// Controla geracao e encerramento do form para evitar apply stale ou controle descartado.
        /// </summary>
        /// <param name="filtro">Filtro da busca atual.</param>
        private void cargarVirtualAssincrono(string filtro = "")
        {
            // Fallback defensivo: sem handle, usa caminho paginado sincrono.
            if (!dgvDatos.IsHandleCreated)
            {
                cargarVirtualPaginado(filtro);
                return;
            }

            bool devePararExecucao = false;//true quando esta chamada deve iniciar o worker

            lock (_lockCargaVirtual)//evita que multiplas threads acessem e modifiquem uma variável ao mesmo tempo causando condição de corrida
            {
                if (_formEncerradoVirtual)
                    return;

                // Invalida tudo que o worker antigo ainda fizer para este form.
                _geracaoCargaVirtual += 1;
                _filtroPendenteVirtual = filtro;

                if (!_cargaVirtualEmAndamento)
                {
                    _cargaVirtualEmAndamento = true;
                    devePararExecucao = true;//indica que pode iniciar o Task.Run
                }
                // Se já existir worker em execução, ele lê o filtro novo no próximo
                // ciclo. Não inicia thread paralela (evita concorrência no
                // mclassFamiliaMaquinaAsync).
            }

            if (devePararExecucao)
            {
                Task.Run(() => ExecutarCargaVirtualWorker());
            }
        }

        /// <summary>
        /// Executa o loop do worker. Le _filtroPendenteVirtual a cada ciclo e so
        /// encerra quando a geracao nao muda apos a ultima carga.
        /// </summary>
        private void ExecutarCargaVirtualWorker()
        {
            try
            {
                // Loop mantem um unico worker por Modelo_1: a cada ciclo le o filtro pendente, processa a carga completa e
                // verifica se a geracao mudou apos o termino da carga.
                // Se mudou (novo filtro chegou durante a execucao), repete o loop; caso contrario encerra a thread.
                while (true)
                {
                    string filtro;
                    int geracao;

                    lock (_lockCargaVirtual)
                    {
                        filtro = _filtroPendenteVirtual;
                        geracao = _geracaoCargaVirtual;
                    }

                    ProcessarCargaCompletaAssincrona(filtro, geracao);

                    lock (_lockCargaVirtual)
                    {
                        if (_formEncerradoVirtual || geracao == _geracaoCargaVirtual)
                        {
                            _cargaVirtualEmAndamento = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Falha na carga assincrona do grid: " + ex.Message);
                lock (_lockCargaVirtual)
                {
                    _cargaVirtualEmAndamento = false;
                }
            }
        }

        /// <summary>
        /// Percorre todas as paginas em background e aplica progresso no form.
        /// Recebe filtro e geracao por parametro para evitar truques de fechamento (closure).
        /// </summary>
        /// <param name="filtro">Filtro desta execucao do worker.</param>
        /// <param name="geracao">Geracao usada para descartar resultados stale.</param>
        private void ProcessarCargaCompletaAssincrona(string filtro, int geracao)
        {
            Dictionary<int, int> rankingPorAreaAcesso = new Dictionary<int, int>();
            complexClass complexClassInstance = new complexClass();
            IniciarDiagnosticoVisibilidade(filtro, "ASSINCRONO paginado (Task.Run + BeginInvoke)"); // diagnostico/TESTE NIVEL_1
            int totalRegistros = mclassFamiliaMaquinaAsync.consultaTotal(filtro);
            int offset = 0;
            int visiveisAcumulados = 0;

            AtualizarProgressoCargaVirtual(5, geracao);

            List<GetSetGlobal> pagina;
            do
            {
                lock (_lockCargaVirtual)
                {
                    if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                        return;
                }

                pagina = mclassFamiliaMaquinaAsync.consultaPaginada(filtro, _pageSizeVirtual, offset);
                if (pagina.Count == 0)
                    break;

                double percentualInicioPagina = 5 + (offset * 90.0 / Math.Max(1, totalRegistros));
                double percentualPagina = (pagina.Count * 90.0) / Math.Max(1, totalRegistros);
                AtualizarProgressoCargaVirtual((int)(percentualInicioPagina + (percentualPagina * 0.2)), geracao);

                List<String[]> linhasPagina = new List<String[]>(pagina.Count);
                List<Color> coresPagina = new List<Color>(pagina.Count);
                List<int> visiveisPagina = new List<int>();

                for (int i = 0; i < pagina.Count; i++)
                {
                    GetSetGlobal item = pagina[i];
                    int indiceOriginal = offset + i;
                    int id_area_acesso = item.id_area_acesso;

                    if (!rankingPorAreaAcesso.TryGetValue(id_area_acesso, out int ranking))
                    {
                        ranking = complexClassInstance.ObterPosicaoRanking(id_area_acesso);
                        rankingPorAreaAcesso[id_area_acesso] = ranking;
                    }

                    GetSetGlobal elementLinhaColor = complexClassInstance.getVisibilidadeLinhaDataGrid(indiceOriginal, ranking, item.fmaq_excluir, item.fmaq_ativo, visiveisAcumulados, _posicaoMatrizParteSistemaFamiliaMaquina);
                    DiagnosticarVisibilidadeLinhaGrid(indiceOriginal, ranking, item, visiveisAcumulados, elementLinhaColor.visibilidadeLinhaDataGrid); // diagnostico/TESTE NIVEL_1

                    //preenche Array com os valores das linhas, para usar na exibição no grid

                    linhasPagina.Add(MontarLinhaCacheVirtual(item));
                    coresPagina.Add(elementLinhaColor.statusLinhaColor);

                    if (elementLinhaColor.visibilidadeLinhaDataGrid == 1)
                    {
                        visiveisPagina.Add(indiceOriginal);//Linhas a exibir
                        visiveisAcumulados += 1;
                    }
                }

                AplicarPaginaVirtualNaUI(linhasPagina, coresPagina, visiveisPagina, geracao);
                AtualizarProgressoCargaVirtual((int)(percentualInicioPagina + percentualPagina), geracao);
                offset += pagina.Count;
            }
            while (pagina.Count >= _pageSizeVirtual);

            FinalizarDiagnosticoVisibilidade(); // diagnostico/TESTE NIVEL_1
            AtualizarProgressoCargaVirtual(100, geracao);
        }

        /// <summary>
        /// Aplica uma pagina no grid via BeginInvoke (assincrono).
        /// Recebe geracao por parametro e valida no BeginInvoke que o resultado ainda
        /// pertence a geracao vigente, descartando pagina stale de busca rapida.
        /// </summary>
        /// <param name="linhas">Cache das linhas da pagina.</param>
        /// <param name="cores">Cores correspondentes as linhas.</param>
        /// <param name="visiveis">Indices visiveis apos aplicar permissoes.</param>
        /// <param name="geracao">Geracao que originou a carga.</param>
        private void AplicarPaginaVirtualNaUI(List<String[]> linhas, List<Color> cores, List<int> visiveis, int geracao)
        {
            if (!dgvDatos.IsHandleCreated || dgvDatos.IsDisposed)
                return;

            try
            {
                dgvDatos.BeginInvoke((MethodInvoker)delegate ()
                {
                    lock (_lockCargaVirtual)//se geracao velha, ignora operação
                    {
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                            return;
                    }

                    int indiceInicialVisivel = _indicesVisiveis.Count;
                    _cacheGridVirtual.AddRange(linhas);//Valores nas células
                    _coresGridVirtual.AddRange(cores);//Cor das linhas
                    _indicesVisiveis.AddRange(visiveis);//Linhas a exibir

                    dgvDatos.RowCount = _indicesVisiveis.Count;//Linhas visiveis, na mesma ordem de _indicesVisiveis
                    for (int linha = indiceInicialVisivel; linha < _indicesVisiveis.Count && linha < dgvDatos.RowCount; linha++)//Atualiza as linhas novas no grid
                    {
                        if (linha >= 0)
                        {
                            dgvDatos.InvalidateRow(linha);
                        }
                    }

                    tslTotalResultado.Text = LanguageManager.T("comum_total_prefijo") + _indicesVisiveis.Count.ToString();
                });
            }
            catch (ObjectDisposedException ex)
            {
                Console.WriteLine("Apply de pagina virtual ignorado (objeto descartado): " + ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine("Apply de pagina virtual ignorado (UI indisponivel): " + ex.Message);
            }
        }

        // Atualiza o progresso no form via BeginInvoke para evitar cross-thread.
        private void AtualizarProgressoCargaVirtual(int percentual, int geracao)
        {
            if (percentual < 0)
                percentual = 0;
            if (percentual > 100)
                percentual = 100;

            if (!this.IsHandleCreated || this.IsDisposed)
                return;

            try
            {
                this.BeginInvoke((MethodInvoker)delegate ()
                {
                    lock (_lockCargaVirtual)
                    {
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                            return;
                    }

                    if (toolStripProgressBar.Value != percentual)
                        toolStripProgressBar.Value = percentual;

                    toolStripLabel.Text = percentual.ToString() + "%";
                });
            }
            catch (ObjectDisposedException)
            {
                // Form descartado durante a carga.
            }
            catch (InvalidOperationException)
            {
                // Fechamento em andamento pode tornar invocacao invalida.
            }
        }

        /// <summary>
        /// Marca o form como encerrado para o worker nao disparar BeginInvoke tardio.
        /// </summary>
        private void Modelo_1_FormClosedVirtual(object sender, FormClosedEventArgs e)
        {
            lock (_lockCargaVirtual)
            {
                _formEncerradoVirtual = true;
            }
        }

        #endregion

        // Monta a linha em formato array, na ordem das colunas do grid.
        private String[] MontarLinhaCacheVirtual(GetSetGlobal item)
        {
            return new string[]
            {
                item.id_familia_maquina.ToString(),
                item.fmaq_nome,
                item.fmaq_comentario??"",
                item.id_area_acesso.ToString(),
                item.id_posto_acesso.ToString(),
                item.id_grupo_acesso.ToString()
            };
        }

        // Fornece os valores da linha pedida pelo grid.
        // indice visivel e convertido para o indice original antes de ler o cache.
        private void dgvDatos_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (!_usarGridVirtual) return;
            if (e.RowIndex < 0 || e.RowIndex >= _indicesVisiveis.Count) return;

            int indiceOriginal = _indicesVisiveis[e.RowIndex];
            if (indiceOriginal < 0 || indiceOriginal >= _cacheGridVirtual.Count) return;

            string[] linha = _cacheGridVirtual[indiceOriginal];
            if (linha == null) return;//Linha nula no cache, sem valor a atribuir
            if (e.ColumnIndex < 0 || e.ColumnIndex >= linha.Length) return;//Coluna fora do array da linha
            e.Value = linha[e.ColumnIndex];//Atribui o valor da coluna
        }

        // Aplica cor da linha pela mesma definicao de status/permissao do fluxo antigo.
        // indice visivel e convertido para o indice original antes de ler a cor.
        private void dgvDatos_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (!_usarGridVirtual) return;
            if (e.RowIndex < 0 || e.RowIndex >= _indicesVisiveis.Count) return;

            int indiceOriginal = _indicesVisiveis[e.RowIndex];
            if (indiceOriginal < 0 || indiceOriginal >= _coresGridVirtual.Count) return;

            e.CellStyle.BackColor = _coresGridVirtual[indiceOriginal];
        }

        // Debounce de busca: cancela a espera anterior e inicia uma nova contagem.
        private void ReiniciarDebounceBusca()
        {
            if (_timerBuscaVirtual == null)
                ConfigurarGridVirtual();

            _timerBuscaVirtual.Stop();
            _timerBuscaVirtual.Start();
        }

        // Executa a busca somente apos a janela de debounce expirar.
        private void timerBuscaVirtual_Tick(object sender, EventArgs e)
        {
            _timerBuscaVirtual.Stop();
            cargar(txt_buscar.Text.Trim());
        }

        // Ativacao da propriedade protected DoubleBuffered (risco baixo, reflection obrigatoria).
        private void AtivarDoubleBufferGrid()
        {
            try
            {
                typeof(DataGridView).InvokeMember("DoubleBuffered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.SetProperty, null, dgvDatos, new object[] { true });
            }
            catch (Exception ex)
            {
                Console.WriteLine("Falha ao ativar DoubleBuffered no dgvDatos: " + ex.Message);
            }
        }
        /// <summary>
        /// Retorna a permissao de botoes considerando o cache por area.
        /// </summary>
        /// <param name="complexClassInstance">Instancia do pacote de calculos.</param>
        /// <param name="posicaoIDFomularioMatrizParteSistema">Posicao no Array.</param>
        /// <param name="posicaoColunaLeituraPermissaoSistema">Coluna de leitura do sistema.</param>
        /// <param name="posicaoColunaLeituraPostoAcesso">Coluna de leitura do posto.</param>
        /// <param name="idAreaAcesso">Id da area de acesso do usuario.</param>
        /// <returns>Resultado final de permissao de botoes.</returns>
        private GetSetGlobal ResolverPermissaoBotoesCRUD(complexClass complexClassInstance, int posicaoIDFomularioMatrizParteSistema, int posicaoColunaLeituraPermissaoSistema, int posicaoColunaLeituraPostoAcesso, int idAreaAcesso)
        {
            // Sem cache, apenas delega para preservar a regra original.
            if (!_usarCachePermissaoBotoes)
            {
                return complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema, posicaoColunaLeituraPostoAcesso, idAreaAcesso);
            }

            if (!_permissaoBotoesPorAreaCache.TryGetValue(idAreaAcesso, out GetSetGlobal elementPermission))
            {
                elementPermission = complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema, posicaoColunaLeituraPostoAcesso, idAreaAcesso);
                _permissaoBotoesPorAreaCache[idAreaAcesso] = elementPermission;
            }
            return elementPermission;
        }

        #region Registro diagnostico da visibilidade do grid (ferramenta de TESTE NIVEL_1)

        // Inicia o relatorio do diagnostico (nos forms paginados/assincronos) logando os insumos globais da sessao.
        private void IniciarDiagnosticoVisibilidade(string filtro, string pipeline)
        {
            if (!_diagnosticoVisibilidadeAtivo) return;
            lock (_lockDiagnosticoVisibilidade)
            {
                _sbDiagnosticoVisibilidade = new System.Text.StringBuilder();
                _diagTotalVisiveis = 0;
                _diagTotalOcultas = 0;
                _diagMotivosOcultacao.Clear();
                System.Text.StringBuilder sb = _sbDiagnosticoVisibilidade;

                sb.AppendLine("================================================================");
                sb.AppendLine("DIAGNOSTICO DE VISIBILIDADE DO GRID - Modelo_1 (TESTE)");
                sb.AppendLine("================================================================");
                sb.AppendLine("Data/hora......: " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
                sb.AppendLine("Pipeline.......: " + pipeline);
                sb.AppendLine("Filtro busca...: '" + filtro + "'");
                sb.AppendLine("Usuario logado.: id=" + GlobalVariables.idUsuarioLogado + " | id_area_acesso do usuario=" + GlobalVariables.g_IdAreaAcesso);
                sb.AppendLine("Empresa grid...: id_empresaUsuarioLogado=" + GlobalVariables.id_empresaUsuarioLogado + " (WHERE das consultas do grid)");
                sb.AppendLine("Empresa ranking: g_LoginPasswordIdEmpresa=" + GlobalVariables.g_LoginPasswordIdEmpresa + " (WHERE de ObterPosicaoRanking)");
                if (Convert.ToString(GlobalVariables.id_empresaUsuarioLogado) != Convert.ToString(GlobalVariables.g_LoginPasswordIdEmpresa))
                {
                    sb.AppendLine("*** ALERTA: as duas empresas acima DIVERGEM. O ranking (j) e calculado sobre outra empresa e tende a retornar j=-1, ocultando TODAS as linhas. ***");
                }
                try
                {
                    sb.AppendLine();
                    int[] sis = LerLinhaMatrizSegura(GlobalVariables.g_MatrizRole, _diagLinhaMatrizSistema, 6);
                    if (sis == null)
                    {
                        sb.AppendLine("[SISTEMA] g_MatrizRole NAO possui a linha " + _diagLinhaMatrizSistema + " (matriz nula ou menor) -> toda linha ficaria oculta.");
                    }
                    else
                    {
                        sb.AppendLine("[SISTEMA] g_MatrizRole[" + _diagLinhaMatrizSistema + ",*]: acessar=" + sis[0] + " somenteLeitura=" + sis[1] + " agregar=" + sis[2] + " alterar=" + sis[3] + " excluir=" + sis[4] + " excluirPerm=" + sis[5]);
                    }
                    int[,] posto = GlobalVariables.g_MatrizRolePermissaoPosto;
                    if (posto == null)
                    {
                        sb.AppendLine("[POSTO] g_MatrizRolePermissaoPosto e NULA -> qualquer acesso lancaria excecao.");
                    }
                    else
                    {
                        sb.AppendLine("[POSTO] g_MatrizRolePermissaoPosto (" + posto.GetLength(0) + " linhas x " + posto.GetLength(1) + " colunas). A linha usada por registro e o ranking j da area do CRIADOR:");
                        for (int r = 0; r < posto.GetLength(0); r++)
                        {
                            int[] l = LerLinhaMatrizSegura(posto, r, 8);
                            sb.AppendLine("  j=" + r + ": acessar=" + l[0] + " somenteLeitura=" + l[1] + " agregar=" + l[2] + " alterar=" + l[3] + " excluir=" + l[4] + " excluirPerm=" + l[5] + " acessarNaoAtivo=" + l[6] + " leituraNaoAtivo=" + l[7]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    sb.AppendLine("(Falha ao ler matrizes globais: " + ex.Message + ")");
                }
                sb.AppendLine();
                sb.AppendLine("---- ANALISE LINHA A LINHA ----");
            }
        }

        // Reproduz passo a passo a re-execucao de cada if do metodo REAL getVisibilidadeLinhaDataGrid, gravando os insumos
        // reais e em qual decisao cada linha parou (OCULTADA) ou foi exibida (EXIBIDA). Tambem detecta a inconsistencia
        // "simulacao vs decisao real": qualquer divergencia e apontada explicitamente.
        private void DiagnosticarVisibilidadeLinhaGrid(int i, int j, GetSetGlobal item, int listaRowsCount, int resultadoReal)
        {
            if (!_diagnosticoVisibilidadeAtivo) return;
            lock (_lockDiagnosticoVisibilidade)
            {
                System.Text.StringBuilder sb = _sbDiagnosticoVisibilidade;
                try
                {
                    int simulacaoExibir = -1;
                    string motivo = "";
                    string chaveMotivo = "";

                    sb.AppendLine("----------------------------------------------------------------");
                    sb.AppendLine("Registro i=" + i + " | id_familia_maquina=" + item.id_familia_maquina
                        + " | fmaq_nome='" + item.fmaq_nome + "'");
                    sb.AppendLine("  Insumos: id_area_acesso(criador)=" + item.id_area_acesso + " -> ranking j=" + j
                        + " | fmaq_excluir=" + item.fmaq_excluir + " | fmaq_ativo=" + item.fmaq_ativo
                        + " | listaRowsCount=" + listaRowsCount);

                    // Simula a decisao passo a passo (mesma logica do metodo real, ESTRITAMENTE sequencial com return)
                    if (j < 0)
                    {
                        motivo = "ObterPosicaoRanking retornou j=-1: a area id=" + item.id_area_acesso + " NAO foi encontrada entre as areas da empresa " + GlobalVariables.g_LoginPasswordIdEmpresa + " (area de outra empresa, excluida, ou falha na consulta). O metodo real nem avalia as permissoes (estadoIF=0).";
                        chaveMotivo = "j=-1 (area do criador fora do ranking da empresa)";
                    }
                    else
                    {
                        int[] sis = LerLinhaMatrizSegura(GlobalVariables.g_MatrizRole, _diagLinhaMatrizSistema, 6);
                        if (sis == null)
                        {
                            motivo = "g_MatrizRole nao possui a linha " + _diagLinhaMatrizSistema + " -> o acesso real lancaria excecao / linha oculta.";
                            chaveMotivo = "g_MatrizRole sem a linha " + _diagLinhaMatrizSistema;
                        }
                        else
                        {
                            bool temSis = (sis[0] == 1 || sis[1] == 1 || sis[2] == 1 || sis[3] == 1 || sis[4] == 1 || sis[5] == 1);
                            sb.AppendLine("  [SISTEMA linha " + _diagLinhaMatrizSistema + "] acessar=" + sis[0] + " somenteLeitura=" + sis[1] + " agregar=" + sis[2] + " alterar=" + sis[3] + " excluir=" + sis[4] + " excluirPerm=" + sis[5] + " => " + (temSis ? "OK (ao menos uma = 1)" : "BLOQUEADO (todas = 0)"));
                            if (!temSis)
                            {
                                motivo = "Usuario sem NENHUMA permissao de SISTEMA (g_MatrizRole linha " + _diagLinhaMatrizSistema + " toda zerada). Decisao para no estadoIF=1.";
                                chaveMotivo = "sem permissao de SISTEMA (linha " + _diagLinhaMatrizSistema + " zerada)";
                            }
                            else
                            {
                                int[] posto = LerLinhaMatrizSegura(GlobalVariables.g_MatrizRolePermissaoPosto, j, 8);
                                if (posto == null)
                                {
                                    int linhas = GlobalVariables.g_MatrizRolePermissaoPosto == null ? 0 : GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(0);
                                    motivo = "Ranking j=" + j + " esta FORA dos limites de g_MatrizRolePermissaoPosto (" + linhas + " linhas). Indica DESALINHAMENTO entre o ranking de areas (ORDER BY id_area_acesso) e as linhas carregadas na matriz de permissao do posto.";
                                    chaveMotivo = "j fora dos limites da matriz de POSTO (desalinhamento)";
                                }
                                else
                                {
                                    bool temPosto = (posto[0] == 1 || posto[1] == 1 || posto[2] == 1 || posto[3] == 1 || posto[4] == 1 || posto[5] == 1);
                                    sb.AppendLine("  [POSTO linha j=" + j + "] acessar=" + posto[0] + " somenteLeitura=" + posto[1] + " agregar=" + posto[2] + " alterar=" + posto[3] + " excluir=" + posto[4] + " excluirPerm=" + posto[5] + " acessarNaoAtivo=" + posto[6] + " leituraNaoAtivo=" + posto[7] + " => " + (temPosto ? "OK (ao menos uma = 1)" : "BLOQUEADO (colunas 0..5 = 0)"));
                                    if (!temPosto)
                                    {
                                        motivo = "POSTO do usuario sem nenhuma permissao (colunas 0..5) para a area de ranking j=" + j + " (area id=" + item.id_area_acesso + "). Decisao para no estadoIF=2. ATENCAO: se o usuario DEVERIA ter permissao para esta area, conferir no dump do cabecalho se a linha j da matriz corresponde de fato a esta area (possivel desalinhamento de ordenacao entre a carga da matriz e ObterPosicaoRanking).";
                                        chaveMotivo = "sem permissao de POSTO para a area (linha j zerada/desalinhada)";
                                    }
                                    else if (item.fmaq_excluir == 1)
                                    {
                                        if (sis[5] != 1)
                                        {
                                            motivo = "Registro EXCLUIDO logicamente (fmaq_excluir=1) e usuario SEM 'Excluir Permanente' de sistema (g_MatrizRole[" + _diagLinhaMatrizSistema + ",5]=0). Decisao para no estadoIF=4.";
                                            chaveMotivo = "excluido logicamente sem permissao ExcluirPermanente";
                                        }
                                        else if (item.fmaq_ativo == 0)
                                        {
                                            if (posto[7] == 1)
                                            {
                                                simulacaoExibir = 1;
                                                motivo = "Excluido + nao ativo, mas o posto tem 'somente leitura de nao ativos' ([j,7]=1). estadoIF=7.";
                                                chaveMotivo = "exibida (estadoIF=7)";
                                            }
                                            else
                                            {
                                                motivo = "Excluido + NAO ATIVO (fmaq_ativo=0) e posto SEM 'somente leitura de nao ativos' ([j,7]=0). estadoIF=8.";
                                                chaveMotivo = "nao ativo sem permissao de leitura de nao ativos ([j,7]=0)";
                                            }
                                        }
                                        else // excluido + ativo + ExcluirPerm
                                        {
                                            simulacaoExibir = 1;
                                            motivo = "Excluido logicamente porem ativo e usuario com 'Excluir Permanente'. estadoIF=9.";
                                            chaveMotivo = "exibida (estadoIF=9)";
                                        }
                                    }
                                    else if (item.fmaq_ativo == 0)
                                    {
                                        if (posto[7] == 1)
                                        {
                                            simulacaoExibir = 1;
                                            motivo = "NAO ATIVO, mas o posto tem 'somente leitura de nao ativos' ([j,7]=1). estadoIF=12.";
                                            chaveMotivo = "exibida (estadoIF=12)";
                                        }
                                        else
                                        {
                                            motivo = "Registro NAO ATIVO (fmaq_ativo=0) e posto SEM 'somente leitura de nao ativos' ([j,7]=0). estadoIF=13.";
                                            chaveMotivo = "nao ativo sem permissao de leitura de nao ativos ([j,7]=0)";
                                        }
                                    }
                                    else
                                    {
                                        simulacaoExibir = 1;
                                        motivo = "Registro ativo, nao excluido, com permissao de SISTEMA e de POSTO. estadoIF=14.";
                                        chaveMotivo = "exibida (estadoIF=14)";
                                    }
                                }
                            }
                        }
                    }

                    bool visivelReal = (resultadoReal == 1);
                    sb.AppendLine("  DECISAO SIMULADA: " + (simulacaoExibir == 1 ? "EXIBIR" : "OCULTAR") + " | MOTIVO: " + motivo);
                    sb.AppendLine("  DECISAO REAL (getVisibilidadeLinhaDataGrid=" + resultadoReal + "): " + (visivelReal ? "EXIBIDA" : "OCULTADA") + (((simulacaoExibir == 1) == visivelReal) ? " (coincide com a simulacao)" : " *** INCONSISTENCIA: a simulacao divergiu do metodo real - investigar ***"));

                    if (visivelReal)
                    {
                        _diagTotalVisiveis++;
                    }
                    else
                    {
                        _diagTotalOcultas++;
                        if ((simulacaoExibir == 1) != visivelReal)
                            chaveMotivo = "INCONSISTENCIA simulacao x real (ver detalhe no relatorio)";
                        _diagMotivosOcultacao.TryGetValue(chaveMotivo, out int prev);
                        _diagMotivosOcultacao[chaveMotivo] = prev + 1;
                    }
                }
                catch (Exception ex)
                {
                    sb.AppendLine("  (Falha ao diagnosticar esta linha: " + ex.Message + ")");
                }
            }
        }

        // Finaliza: escreve o resumo + detalhes em arquivo na pasta de saida e exibe um MessageBox de resumo (ferramenta de teste).
        private void FinalizarDiagnosticoVisibilidade()
        {
            if (!_diagnosticoVisibilidadeAtivo) return;
            string detalhe;
            System.Text.StringBuilder resumoBuilder = new System.Text.StringBuilder();
            lock (_lockDiagnosticoVisibilidade)
            {
                System.Text.StringBuilder sb = _sbDiagnosticoVisibilidade;
                sb.AppendLine("================================================================");
                sb.AppendLine("RESUMO FINAL: exibidas=" + _diagTotalVisiveis + " | ocultadas=" + _diagTotalOcultas);
                foreach (KeyValuePair<string, int> kv in _diagMotivosOcultacao)
                    sb.AppendLine("  - " + kv.Value + " linha(s) ocultada(s) por: " + kv.Key);
                detalhe = sb.ToString();

                resumoBuilder.AppendLine("Diagnostico de visibilidade do grid (ferramenta de TESTE)");
                resumoBuilder.AppendLine("Linhas exibidas..: " + _diagTotalVisiveis);
                resumoBuilder.AppendLine("Linhas ocultadas.: " + _diagTotalOcultas);
                if (_diagMotivosOcultacao.Count > 0)
                {
                    resumoBuilder.AppendLine();
                    resumoBuilder.AppendLine("Motivos de ocultacao:");
                    foreach (KeyValuePair<string, int> kv in _diagMotivosOcultacao)
                        resumoBuilder.AppendLine("  - " + kv.Value + "x " + kv.Key);
                }
            }

            string caminho;
            try
            {
                caminho = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "diagnostico_visibilidade_Modelo_1.txt");
                System.IO.File.WriteAllText(caminho, detalhe);
            }
            catch (Exception ex)
            {
                caminho = "(falha ao gravar o arquivo: " + ex.Message + ")";
            }

            Console.WriteLine(detalhe);

            resumoBuilder.AppendLine();
            resumoBuilder.AppendLine("Relatorio completo: " + caminho);
            string resumo = resumoBuilder.ToString();

            try
            {
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke((MethodInvoker)delegate ()
                    {
                        MessageBox.Show(resumo, "Diagnostico visibilidade grid - TESTE", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    });
                }
                else
                {
                    MessageBox.Show(resumo, "Diagnostico visibilidade grid - TESTE", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Falha ao exibir o resumo do diagnostico: " + ex.Message);
            }
        }

        // Le uma linha inteira de uma matriz int[,] (pad com -9 se a coluna estiver fora dos limites) - nao lanca excecao.
        private static int[] LerLinhaMatrizSegura(int[,] matriz, int linha, int colunas)
        {
            if (matriz == null || linha < 0 || linha >= matriz.GetLength(0)) return null;
            int colunasMatriz = matriz.GetLength(1);
            int[] valores = new int[colunas];
            for (int c = 0; c < colunas; c++)
                valores[c] = (c < colunasMatriz) ? matriz[linha, c] : -9;
            return valores;
        }

        #endregion

        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            complexClass _complexClass = new complexClass();//Class usada para pegar todas as configurações de habilitação dos botões  Adicinar, Alterar, Excluir, ExcluirPerm, RecuperarExcluido de acordo com configuração de acesso da área e do posto do usuário.
            int posicaoIDFomularioMatrizParteSistema = 3;//Passa a os dados a posição no Array referente a cada funcionalidade do sistema onde estão contidos os dados contendo a configuração do acesso do usuário para a referente funcionalidade
            int posicaoColunaLeituraPermissaoSistema = 1;//Posição da matriz que contêm as configurações dos botões para a funcionalidade referente a área, dos botões Adicinar, Alterar, Excluir, ExcluirPerm, RecuperarExcluido
            int posicaoColunaLeituraPostoAcesso = 1;//Posição da matriz que contêm as configurações dos botões para a funcionalidade referente ao posto, dos botões Adicinar, Alterar, Excluir, ExcluirPerm, RecuperarExcluido
            if (e.RowIndex >= 0)
            {
                DataGridViewRow row = dgvDatos.Rows[e.RowIndex];
                this.txt_Id.Text = Convert.ToString(row.Cells["Col1"].Value);
                this.txt_Descricao.Text = Convert.ToString(row.Cells["Col2"].Value);
                this.txt_Comentario.Text = Convert.ToString(row.Cells["Col3"].Value);

                int id_area_acesso = Convert.ToInt32(row.Cells["lp_fk_id_area_acesso"].Value);
                elementList.id_familia_maquina = Convert.ToInt32(row.Cells["Col1"].Value);
                GetSetGlobal elementPermission = ResolverPermissaoBotoesCRUD(
                    _complexClass,
                    posicaoIDFomularioMatrizParteSistema,
                    posicaoColunaLeituraPermissaoSistema,
                    posicaoColunaLeituraPostoAcesso,
                    id_area_acesso);
                tsbAdicinar.Visible = elementPermission.visibilidadeTSBbAdicinar;
                tsbAlterar.Visible = elementPermission.visibilidadeTSBAlterar;
                tsbExcluir.Visible = elementPermission.visibilidadeTSBExcluir;
                tsbExcluirPerm.Visible = elementPermission.visibilidadeTSBExcluirPerm;
                tsbRecuperarExcluido.Visible = elementPermission.visibilidadeTSBRecuperarExcluido;
            }
        }

        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(LanguageManager.T("mb_19dbfdaab8"), LanguageManager.T("comum_confirm_title"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
            {
                cargarDatos();
                var criterios = new List<Tuple<string, string, string>>
                    {
                        Tuple.Create("fmaq_nome", "=", elementList.fmaq_nome)
                    };
                criterios.Add(Tuple.Create("fmaq_fk_id_company", "=", GlobalVariables.id_empresaUsuarioLogado.ToString()));
                bool entityExist = new complexClass().fa_EntidadeExiste("familia_maquina", criterios);
                bool entityExistLevenshtein = new complexClass().fa_EntidadeExisteTesteLevenshtein("familia_maquina", criterios);
                if (entityExist == false && entityExistLevenshtein == false)
                {
                    if (mclassTblModelo_1.agregar(elementList) == true)
                    {
                        cargar();
                        limparDatos();
                    }
                    else
                    {
                        MessageBox.Show(LanguageManager.T("mb_0923e7a7c4"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show(LanguageManager.T("familia_maquina_msg_nome_duplicado"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        void cargarDatos()
        {
            if (txt_Id.Text.Trim() != "")
            {
                elementList.id_familia_maquina = Int32.Parse(txt_Id.Text.Trim());//Este valor deve ser convertido em número "int" do C#
            }
            else
            {
                elementList.id_familia_maquina = 0;
            }
            elementList.fmaq_nome = txt_Descricao.Text.Trim();
            elementList.fmaq_comentario = txt_Comentario.Text.Trim();

        }

        void limparDatos()
        {
            this.txt_Id.Text = "";
            this.txt_Descricao.Text = "";
            this.txt_Comentario.Text = "";
        }

        private void tsbAtualizar_Click(object sender, EventArgs e)
        {
            cargar(txt_buscar.Text.Trim());
        }

        private void tsbSair_Click(object sender, EventArgs e)
        {

            this.Close();
        }

        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            this.txt_Id.Text = "";
            this.txt_Descricao.Text = "";
            this.txt_Comentario.Text = "";
        }

        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (!validaDados())
                return;
            if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), LanguageManager.T("comum_confirm_title"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
            {
                this.cargarDatos();
                complexClass _complexClass = new complexClass();
                var criterios = new List<Tuple<string, string, string>>
                    {
                        Tuple.Create("fmaq_nome", "=", elementList.fmaq_nome),
                        Tuple.Create("id_familia_maquina", "!=", elementList.id_familia_maquina.ToString())
                    };
                criterios.Add(Tuple.Create("fmaq_fk_id_company", "=", GlobalVariables.id_empresaUsuarioLogado.ToString()));
                bool entity_exist = _complexClass.fa_EntidadeExiste("familia_maquina", criterios);
                bool entity_exist_Levenshtein = _complexClass.fa_EntidadeExisteTesteLevenshtein("familia_maquina", criterios);
                if (entity_exist == false && entity_exist_Levenshtein == false)
                {
                    if (mclassTblModelo_1.alterar(elementList) == true)
                    {
                        cargar();
                        limparDatos();
                    }
                    else
                    {
                        MessageBox.Show(LanguageManager.T("mb_0923e7a7c4"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show(LanguageManager.T("familia_maquina_msg_nome_duplicado"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

            }
        }

        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (!validaDados())
                return;
            if (MessageBox.Show(LanguageManager.T("mb_9632af4e1c"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
            {
                this.cargarDatos();
                if (mclassTblModelo_1.excluir(elementList) == true)
                {
                    cargar();
                    limparDatos();
                }
                else
                {
                    MessageBox.Show(LanguageManager.T("mb_afeed2ebb3"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

        }

        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            if (txt_Id.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T("mb_11286bc617"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            this.cargarDatos();

            int idRegistro = elementList.id_familia_maquina;
            GetSetGlobal registroDetalhes = mclassTblModelo_1.consultarRegistroPorId(idRegistro);

            if (registroDetalhes == null)
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (registroDetalhes.fmaq_excluir != 1)
            {
                MessageBox.Show(LanguageManager.T("familia_maquina_msg_recuperar_nao_excluido"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (mclassTblModelo_1.fa_VerificaDuplicadoRegistroAtivo(idRegistro, registroDetalhes.fmaq_nome))
            {
                DialogResult duplicada = MessageBox.Show(LanguageManager.T("mb_a0578b28ae") + registroDetalhes.fmaq_nome + "'.\n" +
                    LanguageManager.T("registro_msg_opcoes_duplicado_pergunta"),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3);
                if (duplicada == System.Windows.Forms.DialogResult.Yes)
                {
                    RenomearERecuperarRegistro(idRegistro, registroDetalhes.fmaq_nome);
                }
                else if (duplicada == System.Windows.Forms.DialogResult.No)
                {
                    ExcluirPermanenteRegistroRecuperacaoBloqueada(idRegistro);
                }
                return;
            }

            if (MessageBox.Show(LanguageManager.T("mb_a324da4876"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != System.Windows.Forms.DialogResult.Yes)
                return;

            if (mclassTblModelo_1.recuperarExcluidoRegistro(idRegistro))
            {
                cargar();
                limparDatos();
            }
            else
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void RenomearERecuperarRegistro(int idRegistro, string nomeAtual)
        {
            string novoNome;
            while (true)
            {
                novoNome = Microsoft.VisualBasic.Interaction.InputBox("Informe el nuevo nombre para recuperar el registro:", GlobalVariables.g_TextoGeralMensagem, nomeAtual).Trim().ToUpper();
                if (novoNome == "")
                    return;

                if (!mclassTblModelo_1.fa_VerificaDuplicadoRegistroAtivo(idRegistro, novoNome))
                    break;

                MessageBox.Show(LanguageManager.T("familia_maquina_msg_dlg_nome_existe_ativo") + novoNome, GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            if (mclassTblModelo_1.recuperarExcluidoComNovoNomeRegistro(idRegistro, novoNome))
            {
                cargar();
                limparDatos();
            }
            else
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ExcluirPermanenteRegistroRecuperacaoBloqueada(int idRegistro)
        {
            if (MessageBox.Show(LanguageManager.T("registro_msg_confirmar_exclusao_permanente_duplicado"), GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != System.Windows.Forms.DialogResult.Yes)
                return;

            if (new complexClass().excluirPermanenteComGuardaVinculos("familia_maquina", "id_familia_maquina", idRegistro, _mapaVinculosInternosRegistro).Status == StatusExclusaoPermanente.Sucesso)
            {
                cargar();
                limparDatos();
            }
            else
            {
                MessageBox.Show(LanguageManager.T("mb_afeed2ebb3"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private bool validaDados()
        {
            if (txt_Descricao.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T("mb_833c7e5928"));
                return false;
            }

            return true;
        }


        private void txt_Descricao_KeyPress(object sender, KeyPressEventArgs e) //Converter de letras minúsculas para maiúscula
        {
            if (Char.IsLower(e.KeyChar))
            {
                e.KeyChar = Char.ToUpper(e.KeyChar);
            }
        }

        /// <summary>
        /// Mapa dos vinculos INTERNOS verificados antes da exclusao permanente deste registro:
        /// se algo desta base aponta para o registro (ou se a verificacao falhar), o delete nao e executado.
        /// </summary>
        private static readonly LANLENOR.Class.VinculoInternoDef[] _mapaVinculosInternosRegistro = new LANLENOR.Class.VinculoInternoDef[]
        {
            LANLENOR.Class.VinculoInternoDef.Direto("Códigos de producto", "codigo_produto", "cp_fk_id_familia_maquina"),
            LANLENOR.Class.VinculoInternoDef.Direto("Archivos", "arquivo", "arquivo_fk_id_familia_maquina"),
            LANLENOR.Class.VinculoInternoDef.Direto("Diseños técnicos", "desenho_tecnico", "desenho_fk_id_familia_maquina"),
        };

        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            if (!validaDados())
                return;
            this.cargarDatos();

            LANLENOR.Class.ResultadoConsultaVinculos consultaVinculos = new LANLENOR.Class.complexClass().consultarVinculosInternos(
                _mapaVinculosInternosRegistro, elementList.id_familia_maquina);
            if (consultaVinculos.Status != LANLENOR.Class.StatusConsultaVinculos.Sucesso)
            {
                MessageBox.Show(LanguageManager.T("mb_f2ae70bafb"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (consultaVinculos.Vinculos.Count > 0)
            {
                MessageBox.Show(LanguageManager.T("mb_31a288dacf") + LanguageManager.T("mb_98062ca284") + LANLENOR.Class.complexClass.FormatarListaVinculos(consultaVinculos.Vinculos), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (MessageBox.Show(LanguageManager.T("mb_60caf6f013"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
            {
                LANLENOR.Class.ResultadoExclusaoPermanente resultado = new LANLENOR.Class.complexClass().excluirPermanenteComGuardaVinculos(
                    "familia_maquina", "id_familia_maquina", elementList.id_familia_maquina, _mapaVinculosInternosRegistro);
                if (resultado.Status == LANLENOR.Class.StatusExclusaoPermanente.Sucesso)
                {
                    cargar();
                    limparDatos();
                }
                else if (resultado.Status == LANLENOR.Class.StatusExclusaoPermanente.BloqueadoPorVinculos)
                {
                    MessageBox.Show(resultado.Vinculos.Count > 0
                        ? LanguageManager.T("mb_7110f0372c") + LANLENOR.Class.complexClass.FormatarListaVinculos(resultado.Vinculos)
                        : LanguageManager.T("mb_7dab5c58c5"),
                        GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else if (resultado.Status == LANLENOR.Class.StatusExclusaoPermanente.FalhaVerificacao)
                {
                    MessageBox.Show(LanguageManager.T("mb_f2ae70bafb"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show(LanguageManager.T("mb_afeed2ebb3"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Modelo_1));
            this.pnl_toolStrip = new System.Windows.Forms.Panel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.tssTotalResultado = new System.Windows.Forms.ToolStripSeparator();
            this.tslTotalResultado = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbSair = new System.Windows.Forms.ToolStripButton();
            this.tsbAdicinar = new System.Windows.Forms.ToolStripButton();
            this.tsbSalvarEnviar = new System.Windows.Forms.ToolStripButton();
            this.tsbGuardar = new System.Windows.Forms.ToolStripButton();
            this.tsbAlterar = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluirPerm = new System.Windows.Forms.ToolStripButton();
            this.tsbRecuperarExcluido = new System.Windows.Forms.ToolStripButton();
            this.tsbAtualizar = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluir = new System.Windows.Forms.ToolStripButton();
            this.tsbSendUpload = new System.Windows.Forms.ToolStripButton();
            this.tsbClearUpload = new System.Windows.Forms.ToolStripButton();
            this.dgvDatos = new System.Windows.Forms.DataGridView();
            this.lbl_buscar = new System.Windows.Forms.Label();
            this.txt_buscar = new System.Windows.Forms.TextBox();
            this.pnl_edt = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.lbl_Descripcion = new System.Windows.Forms.Label();
            this.txt_Id = new System.Windows.Forms.TextBox();
            this.txt_Comentario = new System.Windows.Forms.TextBox();
            this.txt_Descricao = new System.Windows.Forms.TextBox();
            this.lbl_Identificador = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.Col1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Col2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Col3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_area_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_posto_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lp_fk_id_grupo_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pnl_toolStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).BeginInit();
            this.pnl_edt.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnl_toolStrip
            // 
            this.pnl_toolStrip.BackColor = System.Drawing.SystemColors.Window;
            this.pnl_toolStrip.Controls.Add(this.toolStrip1);
            resources.ApplyResources(this.pnl_toolStrip, "pnl_toolStrip");
            this.pnl_toolStrip.Name = "pnl_toolStrip";
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBar,
            this.toolStripLabel,
            this.tssTotalResultado,
            this.tslTotalResultado,
            this.toolStripSeparator1,
            this.tsbSair,
            this.tsbSalvarEnviar,
            this.tsbGuardar,
            this.tsbAdicinar,
            this.tsbAlterar,
            this.tsbExcluir,
            this.tsbExcluirPerm,
            this.tsbRecuperarExcluido,
            this.tsbAtualizar,
            this.tsbClearUpload,
            this.tsbSendUpload});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            resources.ApplyResources(this.toolStripProgressBar, "toolStripProgressBar");
            // 
            // toolStripLabel
            // 
            this.toolStripLabel.Name = "toolStripLabel";
            resources.ApplyResources(this.toolStripLabel, "toolStripLabel");
            // 
            // tssTotalResultado
            // 
            this.tssTotalResultado.Name = "tssTotalResultado";
            resources.ApplyResources(this.tssTotalResultado, "tssTotalResultado");
            // 
            // tslTotalResultado
            // 
            this.tslTotalResultado.Name = "tslTotalResultado";
            resources.ApplyResources(this.tslTotalResultado, "tslTotalResultado");
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // tsbSair
            // 
            this.tsbSair.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSair.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSair.Image = global::LANLENOR.Properties.Resources.Sair_cancelar;
            resources.ApplyResources(this.tsbSair, "tsbSair");
            this.tsbSair.Name = "tsbSair";
            this.tsbSair.Click += new System.EventHandler(this.tsbSair_Click);
            // 
            // tsbAdicinar
            // 
            this.tsbAdicinar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAdicinar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAdicinar.Image = global::LANLENOR.Properties.Resources.agregar;
            resources.ApplyResources(this.tsbAdicinar, "tsbAdicinar");
            this.tsbAdicinar.Name = "tsbAdicinar";
            this.tsbAdicinar.Click += new System.EventHandler(this.tsbAdicinar_Click);
            // 
            // tsbSalvarEnviar
            // 
            this.tsbSalvarEnviar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSalvarEnviar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSalvarEnviar.Image = global::LANLENOR.Properties.Resources.salvar_enviar;
            resources.ApplyResources(this.tsbSalvarEnviar, "tsbSalvarEnviar");
            this.tsbSalvarEnviar.Name = "tsbSalvarEnviar";
            // 
            // tsbGuardar
            // 
            this.tsbGuardar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbGuardar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbGuardar.Image = global::LANLENOR.Properties.Resources.salvar;
            resources.ApplyResources(this.tsbGuardar, "tsbGuardar");
            this.tsbGuardar.Name = "tsbGuardar";
            // 
            // tsbAlterar
            // 
            this.tsbAlterar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAlterar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAlterar.Image = global::LANLENOR.Properties.Resources.alterar;
            resources.ApplyResources(this.tsbAlterar, "tsbAlterar");
            this.tsbAlterar.Name = "tsbAlterar";
            this.tsbAlterar.Click += new System.EventHandler(this.tsbAlterar_Click);
            // 
            // tsbRecuperarExcluido
            // 
            this.tsbRecuperarExcluido.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbRecuperarExcluido.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRecuperarExcluido.Image = global::LANLENOR.Properties.Resources.icons8_reestablecer_las_bases_de_datos_30;
            resources.ApplyResources(this.tsbRecuperarExcluido, "tsbRecuperarExcluido");
            this.tsbRecuperarExcluido.Name = "tsbRecuperarExcluido";
            this.tsbRecuperarExcluido.Click += new System.EventHandler(this.tsbRecuperarExcluido_Click);
            //
            // tsbAtualizar
            //
            this.tsbAtualizar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAtualizar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAtualizar.Image = global::LANLENOR.Properties.Resources.atualizar;
            resources.ApplyResources(this.tsbAtualizar, "tsbAtualizar");
            this.tsbAtualizar.Name = "tsbAtualizar";
            this.tsbAtualizar.Click += new System.EventHandler(this.tsbAtualizar_Click);
            // 
            // tsbExcluirPerm
            //
            this.tsbExcluirPerm.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluirPerm.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluirPerm.Image = global::LANLENOR.Properties.Resources.deletar_permanente;
            resources.ApplyResources(this.tsbExcluirPerm, "tsbExcluirPerm");
            this.tsbExcluirPerm.Name = "tsbExcluirPerm";
            this.tsbExcluirPerm.Click += new System.EventHandler(this.tsbExcluirPerm_Click);
            // 
            // tsbExcluir
            // 
            this.tsbExcluir.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluir.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluir.Image = global::LANLENOR.Properties.Resources.deletar;
            resources.ApplyResources(this.tsbExcluir, "tsbExcluir");
            this.tsbExcluir.Name = "tsbExcluir";
            this.tsbExcluir.Click += new System.EventHandler(this.tsbExcluir_Click);
            // 
            // tsbSendUpload
            // 
            this.tsbSendUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSendUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSendUpload.Image = global::LANLENOR.Properties.Resources.send_upload;
            resources.ApplyResources(this.tsbSendUpload, "tsbSendUpload");
            this.tsbSendUpload.Name = "tsbSendUpload";
            // 
            // tsbClearUpload
            // 
            this.tsbClearUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbClearUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbClearUpload.Image = global::LANLENOR.Properties.Resources.clear_upload;
            resources.ApplyResources(this.tsbClearUpload, "tsbClearUpload");
            this.tsbClearUpload.Name = "tsbClearUpload";
            this.tsbClearUpload.Click += new System.EventHandler(this.tsbClearUpload_Click);
            // 
            // dgvDatos
            // 
            this.dgvDatos.AllowUserToAddRows = false;
            this.dgvDatos.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.dgvDatos, "dgvDatos");
            this.dgvDatos.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvDatos.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDatos.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Col1,
            this.Col2,
            this.Col3,
            this.lp_fk_id_area_acesso,
            this.lp_fk_id_posto_acesso,
            this.lp_fk_id_grupo_acesso});
            this.dgvDatos.Name = "dgvDatos";
            this.dgvDatos.ReadOnly = true;
            this.dgvDatos.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDatos_CellClick);
            // 
            // lbl_buscar
            // 
            resources.ApplyResources(this.lbl_buscar, "lbl_buscar");
            this.lbl_buscar.Name = "lbl_buscar";
            // 
            // txt_buscar
            // 
            resources.ApplyResources(this.txt_buscar, "txt_buscar");
            this.txt_buscar.Name = "txt_buscar";
            this.txt_buscar.TextChanged += new System.EventHandler(this.txt_buscar_TextChanged);
            // 
            // pnl_edt
            // 
            this.pnl_edt.BackColor = System.Drawing.SystemColors.Window;
            this.pnl_edt.Controls.Add(this.label1);
            this.pnl_edt.Controls.Add(this.lbl_Descripcion);
            this.pnl_edt.Controls.Add(this.txt_Id);
            this.pnl_edt.Controls.Add(this.txt_Comentario);
            this.pnl_edt.Controls.Add(this.txt_Descricao);
            this.pnl_edt.Controls.Add(this.lbl_Identificador);
            resources.ApplyResources(this.pnl_edt, "pnl_edt");
            this.pnl_edt.Name = "pnl_edt";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lbl_Descripcion
            // 
            resources.ApplyResources(this.lbl_Descripcion, "lbl_Descripcion");
            this.lbl_Descripcion.Name = "lbl_Descripcion";
            // 
            // txt_Id
            // 
            resources.ApplyResources(this.txt_Id, "txt_Id");
            this.txt_Id.Name = "txt_Id";
            this.txt_Id.ReadOnly = true;
            // 
            // txt_Comentario
            // 
            resources.ApplyResources(this.txt_Comentario, "txt_Comentario");
            this.txt_Comentario.Name = "txt_Comentario";
            this.txt_Comentario.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_Descricao_KeyPress);
            // 
            // txt_Descricao
            // 
            resources.ApplyResources(this.txt_Descricao, "txt_Descricao");
            this.txt_Descricao.Name = "txt_Descricao";
            this.txt_Descricao.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_Descricao_KeyPress);
            // 
            // lbl_Identificador
            // 
            resources.ApplyResources(this.lbl_Identificador, "lbl_Identificador");
            this.lbl_Identificador.Name = "lbl_Identificador";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.Controls.Add(this.dgvDatos);
            this.panel1.Controls.Add(this.lbl_buscar);
            this.panel1.Controls.Add(this.txt_buscar);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // Col1
            // 
            resources.ApplyResources(this.Col1, "Col1");
            this.Col1.Name = "Col1";
            this.Col1.ReadOnly = true;
            // 
            // Col2
            // 
            resources.ApplyResources(this.Col2, "Col2");
            this.Col2.Name = "Col2";
            this.Col2.ReadOnly = true;
            // 
            // Col3
            // 
            resources.ApplyResources(this.Col3, "Col3");
            this.Col3.Name = "Col3";
            this.Col3.ReadOnly = true;
            // 
            // lp_fk_id_area_acesso
            // 
            resources.ApplyResources(this.lp_fk_id_area_acesso, "lp_fk_id_area_acesso");
            this.lp_fk_id_area_acesso.Name = "lp_fk_id_area_acesso";
            this.lp_fk_id_area_acesso.ReadOnly = true;
            // 
            // lp_fk_id_posto_acesso
            // 
            resources.ApplyResources(this.lp_fk_id_posto_acesso, "lp_fk_id_posto_acesso");
            this.lp_fk_id_posto_acesso.Name = "lp_fk_id_posto_acesso";
            this.lp_fk_id_posto_acesso.ReadOnly = true;
            // 
            // lp_fk_id_grupo_acesso
            // 
            resources.ApplyResources(this.lp_fk_id_grupo_acesso, "lp_fk_id_grupo_acesso");
            this.lp_fk_id_grupo_acesso.Name = "lp_fk_id_grupo_acesso";
            this.lp_fk_id_grupo_acesso.ReadOnly = true;
            // 
            // Modelo_1
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnl_toolStrip);
            this.Controls.Add(this.pnl_edt);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Modelo_1";
            this.Opacity = 0.95;
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.frmModelo_Load);
            this.pnl_toolStrip.ResumeLayout(false);
            this.pnl_toolStrip.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).EndInit();
            this.pnl_edt.ResumeLayout(false);
            this.pnl_edt.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.ToolStripLabel toolStripLabel;
        private System.Windows.Forms.ToolStripLabel tslTotalResultado;
        private System.Windows.Forms.ToolStripSeparator tssTotalResultado;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tsbSair;
        private System.Windows.Forms.ToolStripButton tsbSalvarEnviar;
        private System.Windows.Forms.ToolStripButton tsbGuardar;
        private System.Windows.Forms.ToolStripButton tsbAdicinar;
        private System.Windows.Forms.ToolStripButton tsbSendUpload;
        private System.Windows.Forms.ToolStripButton tsbClearUpload;
        private System.Windows.Forms.DataGridView dgvDatos;
        private System.Windows.Forms.Label lbl_buscar;
        private System.Windows.Forms.TextBox txt_buscar;
        private System.Windows.Forms.Panel pnl_edt;
        private System.Windows.Forms.Label lbl_Descripcion;
        private System.Windows.Forms.TextBox txt_Id;
        private System.Windows.Forms.TextBox txt_Descricao;
        private System.Windows.Forms.Label lbl_Identificador;
        private System.Windows.Forms.Panel pnl_toolStrip;
        private System.Windows.Forms.ToolStripButton tsbAlterar;
        private System.Windows.Forms.ToolStripButton tsbExcluir;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txt_Comentario;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolStripButton tsbExcluirPerm;
        private System.Windows.Forms.ToolStripButton tsbRecuperarExcluido;
        private System.Windows.Forms.ToolStripButton tsbAtualizar;
        private System.Windows.Forms.DataGridViewTextBoxColumn Col1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Col2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Col3;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_area_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_posto_acesso;
        private System.Windows.Forms.DataGridViewTextBoxColumn lp_fk_id_grupo_acesso;
    }
}
