using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace LANLENOR
{
    public class frmGrupoFuncional
        : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        //criando a variavel de convecao
        classTblGrupoFuncional mclassTblGrupoFuncional;

        LANLENOR.GetSetManagement.GetSetGlobal elementList;

        //Classe que será usado para pegar todos os elementos da tabela banco de dados
        List<LANLENOR.GetSetManagement.GetSetGlobal> vGetSetG;

        // ============================================================
        // INÍCIO - GRID VIRTUAL / NÃO PAGINADO / CACHE / DEBOUNCE
        // Objetivo:
        // Implementar carregamento local, sem paginação no servidor.
        // O clique na linha deve continuar funcionando normalmente pois menu/bd espelhado precisa carregar registro de acordo com id selecionado.
        // Esta alteração não mexe em regra de visibilidade, getVisibilidadeLinhaDataGrid,
        // getVisibilidadeBotoesCRUDSistema, fa_PalavraChaveUsuarioLogado, permissões,
        // licença, banco ou regras de negócio.
        // ============================================================

        /// <summary>
        /// Ativa o uso do Grid Virtual, cache local e debounce em todos os formularios.
        /// Trocar para false volta ao comportamento anterior rapidamente.
        /// </summary>
        private bool _usarGridVirtual = true;

        /// <summary>
        /// Flag que indica se as configurações específicas do grid virtual já foram aplicadas.
        /// É usada para evitar repetir os eventos e configurações do dgvDatos.
        /// </summary>
        private bool _gridVirtualConfigurado = false;

        /// <summary>
        /// Quantidade de colunas da tabela principal da grade cacheada localmente.
        /// Ajustar esta constante formulário por formulário.
        /// </summary>
        private const int _colunasCacheGridVirtual = 6;

        /// <summary>
        /// Cache local de todas as linhas carregadas no formulário.
        /// Cada item é um array de strings na ordem física das colunas do grid.
        /// </summary>
        private List<string[]> _cacheGridVirtual = new List<string[]>();

        /// <summary>
        /// Cor calculada para cada linha do cache.
        /// Guardada separada para não gastar DataGridViewRow.
        /// </summary>
        private List<Color> _coresGridVirtual = new List<Color>();

        /// <summary>
        /// Lista com os índices do cache que estão visíveis no grid.
        /// A lógica de visibilidade é executada na carga, não no método de desenho.
        /// </summary>
        private List<int> _indicesVisiveis = new List<int>();

        /// <summary>
        /// Timer para debounce do campo de busca.
        /// A filtragem só ocorre após parar de digitar por alguns milissegundos.
        /// </summary>
        private System.Windows.Forms.Timer _timerBuscaVirtual;

        /// <summary>
        /// Tempo de espera antes de filtrar após o usuário parar de digitar.
        /// </summary>
        private const int _debounceBuscaMs = 250;

        /// <summary>
        /// Modo paginado.
        /// true  = usa cache paginado, grid virtual, debounce e consultas pequenas por lote.
        /// false = carregamento completo anterior, sem paginação.
        /// </summary>
        private bool _modoPaginado = true;

        /// <summary>
        /// Tamanho da página usada no carregamento paginando por cache (grid virtual).
        /// </summary>
        private const int _pageSizeVirtual = 200;

        /// <summary>
        /// Total de registros encontrados para a busca atual.
        /// </summary>
        private int _totalRegistrosPaginado = 0;

        /// <summary>
        /// Cache local de ranking por area de acesso na carga atual.
        /// Evita consultar o mesmo ranking repetidas vezes durante a leitura das páginas.
        /// </summary>
        private Dictionary<int, int> _rankingPorAreaAcessoCache = new Dictionary<int, int>();

        /// <summary>
        /// Ativa carregamento assíncrono paginado em formulários que já implementam grid virtual paginado.
        /// </summary>
        private bool _modoAssincrono = true;

        /// <summary>
        /// Sequência da carga atual (grid virtual).
        /// </summary>
        private int _geracaoCargaVirtual = 0;

        /// <summary>
        /// Lock simples usado para sincronizar cache e progresso (grid virtual).
        /// </summary>
        private readonly object _lockCargaVirtual = new object();

        /// <summary>
        /// Filtro pendente da carga atual (grid virtual).
        /// </summary>
        private string _filtroPendenteVirtual = "";

        /// <summary>
        /// Controla se a carga assíncrona (grid virtual) está em execução.
        /// </summary>
        private bool _cargaVirtualEmAndamento = false;

        /// <summary>
        /// Marca que o formulário está fechando/descartando controles.
        /// Evita BeginInvoke em handle já destruído e aborta o worker.
        /// </summary>
        private bool _formEncerradoVirtual = false;

        /// <summary>
        /// Instância dedicada ao carregamento assíncrono da carga inicial do grupoIdentificador.
        /// Usa a própria conexão da classe na worker Task para evitar dois estados compartilhados
        /// na mesma conexão do MySQL.
        /// </summary>
        private classTblGrupoFuncional mclassFamiliaMaquinaAsync = new classTblGrupoFuncional();

        /// <summary>
        /// Permite usar cache local para getVisibilidadeBotoesCRUDSistema.
        /// Troque para false para voltar imediatamente ao comportamento antigo.
        /// </summary>
        private bool _usarCachePermissaoBotoes = true;
        private Dictionary<int, LANLENOR.GetSetManagement.GetSetGlobal> _permissaoBotoesPorAreaCache = new Dictionary<int, LANLENOR.GetSetManagement.GetSetGlobal>();

        /// <summary>
        /// DIAGNÓSTICO DE VISIBILIDADE (FERRAMENTA DE TESTE)
        /// Quando true, gera um relatório explicando, linha a linha, o MOTIVO de
        /// exibir ou ocultar cada registro do grid:
        ///  - ObterPosicaoRanking (areaAcesso / classTblAreaAcesso): ranking j da area do criador
        ///    e se a area existe mesmo no conjunto da empresa do usuario logado;
        ///  - getVisibilidadeLinhaDataGrid: qual dos estadoIF retornou visível ou não;
        ///  - comparação entre a decisão simulada e o resultado real.
        /// O conteúdo e exibido em MessageBox ao final da carga e gravado em
        /// diagnostico_visibilidade_frmGrupoFuncional.txt na pasta de execucao.
        /// </summary>
        private bool _diagnosticoVisibilidadeAtivo = false;
        private readonly object _lockDiagnosticoVisibilidade = new object();
        private System.Text.StringBuilder _sbDiagnosticoVisibilidade = new System.Text.StringBuilder();
        private Dictionary<string, int> _diagMotivosOcultacao = new Dictionary<string, int>();
        private int _diagTotalVisiveis = 0;
        private int _diagTotalOcultas = 0;

        /// <summary>
        /// Posição da linha dentro de g_MatrizRole usada nos diagnósticos de visibilidade do SISTEMA
        /// (o grupo funcional exibe permissões resolvidas por parts.formulario_principal = id_familia_maquina).
        /// Ajuste esta constante se o formulário abrir menus para áreas diferentes.
        /// </summary>
        private const int _posicaoMatrizParteSistemaGrupoFuncional = 29;

        /// <summary>
        /// Posição da linha dentro de g_MatrizRole usada nos diagnósticos de visibilidade do SISTEMA
        /// (o grupo funcional exibe permissões resolvidas por parts.formulario_principal = id_familia_maquina).
        /// Ajuste esta constante se o formulário abrir menus para áreas diferentes.
        /// </summary>
        private const int _posicaoMatrizParteSistemaFamiliaMaquina = 29;

        private const int _diagLinhaMatrizSistema = 29;

        private const int _colunasCacheGridGrupoFuncional = 3;

        /// <summary>
        /// Lê uma linha inteira de uma matriz com tamanho VARIÁVEL (colunas dinâmicas), protegendo o
        /// diagnóstico de IndexOutOfRangeException quando a linha não existe na matriz.
        /// Retorna um array de 'colunas' posições preenchidas com -9 para colunas inexistentes.
        /// Método puro/estático e sem efeitos colaterais: serve para ler g_MatrizRole (sistema) e
        /// g_MatrizRolePermissaoPosto (posto) no relatório de diagnóstico de visibilidade.
        /// </summary>
        private static int[] LerLinhaMatrizSegura(int[,] matriz, int linha, int colunas)
        {
            if (matriz == null || linha < 0 || linha >= matriz.GetLength(0)) return null;
            int totalColunas = matriz.GetLength(1);
            int[] resultado = new int[colunas];
            for (int c = 0; c < colunas; c++)
            {
                resultado[c] = c < totalColunas ? matriz[linha, c] : -9;
            }
            return resultado;
        }

        public void AplicarIdioma()
        {
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmGrupoFuncional.AplicarIdioma");
            }
        }

        private void Idioma_AtualizarTextos()
        {
            this.tsbSair.Text = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_tsbSair_Text");
            this.tsbSalvarEnviar.Text = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_tsbSalvarEnviar_Text");
            this.tsbGuardar.Text = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_tsbGuardar_Text");
            this.tsbAdicinar.Text = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_tsbAdicinar_Text");
            this.tsbAdicinar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_tsbAdicinar_ToolTipText");
            this.tsbAlterar.Text = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_tsbAlterar_Text");
            this.tsbAlterar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_tsbAlterar_ToolTipText");
            this.tsbExcluir.Text = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_tsbExcluir_Text");
            this.tsbExcluir.ToolTipText = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_tsbExcluir_ToolTipText");
            this.tsbExcluirPerm.ToolTipText = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_tsbExcluirPerm_ToolTipText");
            this.tsbRecuperarExcluido.ToolTipText = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_tsbRecuperarExcluido_ToolTipText");
            this.tsbAtualizar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_tsbAtualizar_ToolTipText");
            this.tsbClear.Text = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_tsbClear_Text");
            this.tsbClear.ToolTipText = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_tsbClear_ToolTipText");
            this.tsbSendUpload.Text = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_tsbSendUpload_Text");
            this.id_grupo_funcional_tblPrincial.HeaderText = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_id_grupo_funcional_tblPrincial_HeaderText");
            this.nome_grupo_funcional_tblPrincial.HeaderText = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_nome_grupo_funcional_tblPrincial_HeaderText");
            this.objetivo_tblPrincial.HeaderText = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_objetivo_tblPrincial_HeaderText");
            this.lbl_buscar.Text = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_lbl_buscar_Text");
            this.nivel.HeaderText = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_nivel_HeaderText");
            this.nome.HeaderText = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_nome_HeaderText");
            this.sobrenome.HeaderText = LANLENOR.Class.LanguageManager.T("tx_b6c761675d");
            this.email.HeaderText = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_email_HeaderText");
            this.area_acesso.HeaderText = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_area_acesso_HeaderText");
            this.label1.Text = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_label1_Text");
            this.lbl_Descripcion.Text = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_lbl_Descripcion_Text");
            this.lbl_Identificador.Text = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_lbl_Identificador_Text");
            this.Text = LANLENOR.Class.LanguageManager.T("frmGrupoFuncional_Form_Text");
            LANLENOR.Class.complexClass.reemitirTotalResultadoIdioma(this.tslTotalResultado);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }

        /// <summary>
        /// Grupos funcionais não usam menu/licença pesada; somente o servidor.
        /// </summary>
        private bool _usarFluxoGrupoFuncional = true;

        public frmGrupoFuncional()
        {
            InitializeComponent();
            // Padroniza a cor de seleção das linhas do grid (verde claro <-> cinza).
            LANLENOR.Class.complexClass.aplicarCorSelecaoLinhaDataGrid(this.dgvDatos);
            this.txtDescricao.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_Descricao_KeyPress);
            this.dgvDatos.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellDoubleClick);

            mclassTblGrupoFuncional = new classTblGrupoFuncional();

            elementList = new LANLENOR.GetSetManagement.GetSetGlobal();

            vGetSetG = new List<LANLENOR.GetSetManagement.GetSetGlobal>();

            this.agvTemporariaUsuario.KeyDown += new System.Windows.Forms.KeyEventHandler(this.agvTemporariaUsuario_KeyDownRemocao);
            this.dgvDatos.SelectionChanged += new System.EventHandler(this.dgvDatos_SelectionChangedGrupoFuncional);
        }


        public frmGrupoFuncional(bool sendCellValuesToParent)
        {
            InitializeComponent();
            // Padroniza a cor de seleção das linhas do grid (verde claro <-> cinza).
            LANLENOR.Class.complexClass.aplicarCorSelecaoLinhaDataGrid(this.dgvDatos);
            this.SendCellValuesToParent = sendCellValuesToParent;
            this.txtDescricao.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_Descricao_KeyPress);
            this.dgvDatos.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellDoubleClick);
            mclassTblGrupoFuncional = new classTblGrupoFuncional();
            elementList = new LANLENOR.GetSetManagement.GetSetGlobal();
            vGetSetG = new List<LANLENOR.GetSetManagement.GetSetGlobal>();
            this.agvTemporariaUsuario.KeyDown += new System.Windows.Forms.KeyEventHandler(this.agvTemporariaUsuario_KeyDownRemocao);
            this.dgvDatos.SelectionChanged += new System.EventHandler(this.dgvDatos_SelectionChangedGrupoFuncional);
        }


        // Nova propriedade para definir a opacidade da frmLigth filho quando necessario
        public double ChildFormOpacity { get; set; }

        // Nova propriedade para definir a visibilidade do PanelEdit quando necessario
        public bool PanelEditVisible { get; set; }

        // Nova propriedade para definir a visibilidade do PanelToolStrip quando necessario
        public bool PanelToolStripVisible { get; set; }

        public event ClientSelectedEventHandler rowSelected;

        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);

        public class ClientSelectedEventArgs : EventArgs
        {
            public string dgvCell_0 { get; set; }
            public string dgvCell_1 { get; set; }
            public string dgvCell_2 { get; set; }
        }

        //Nova propriedade para determinar se os valores da célula devem ser enviados ao form pai
        public bool SendCellValuesToParent { get; set; } = true;

        //Nova propriedade para determinar se deve executar o evento do double click de colocar
        //os dados no textbox
        public bool ExecuteCellDoubleClick { get; set; } = true;

        private void frmGrupoFuncional_Load(object sender, EventArgs e)
        {
            cargarBotao();
            cargar();
            AplicarModoSelecaoMultiplaSeAtivo();

            // Aplica configurações adicionais se necessário
            if (ChildFormOpacity > 0)
            {
                this.Opacity = ChildFormOpacity;
                pnl_edt.Visible = PanelEditVisible;
                pnl_toolStrip.Visible = PanelToolStripVisible;
            }

            RemoverBotoesGravacaoSeletor();
        }

        /// <summary>
        /// Quando aberto como seletor multi-seleção (Menu.cs), remove dos toolstrips os botões que gravam no
        /// banco (inserir/alterar/excluir/recuperar) independentemente da permissão. Evita poluir o seletor e
        /// garante que nenhuma alteração seja gravada em vínculos múltiplos. Chamado depois do cargarBotao()
        /// (que re-mostra esses itens) e mantém Visible=false por não chamar cargarBotao() de novo.
        /// O formulário fica intacto quando aberto normalmente.
        /// </summary>
        private void RemoverBotoesGravacaoSeletor()
        {
            if (ChildFormOpacity <= 0) return;
            System.Windows.Forms.ToolStripItem[] itens = { tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido, tsbSalvarEnviar, tsbGuardar, tsbSendUpload };
            foreach (System.Windows.Forms.ToolStripItem item in itens)
            {
                if (item != null && toolStrip1.Items.Contains(item)) toolStrip1.Items.Remove(item);
            }
        }

        /// <summary>
        /// Carrega a visibilidade dos botões CRUD do ToolStrip com base nas permissões globais.
        /// </summary>
        private void cargarBotao()
        {
            LANLENOR.Class.complexClass complexClassInstance = new LANLENOR.Class.complexClass();
            int posicaoIDFomularioMatrizParteSistema = _posicaoMatrizParteSistemaFamiliaMaquina;
            int posicaoColunaLeituraPermissaoSistema = 1;
            int posicaoColunaLeituraPostoAcesso = 1;
            int idAreaAcesso = gv.GlobalVariables.g_IdAreaAcesso;

            //Método que obtem os valores relacionados as permissões CREATE (C), UPDATE (U), DELETE (D) do CRUD (Create, Read (R), Update, Delete)
            LANLENOR.GetSetManagement.GetSetGlobal mLANLENOR_PermissoesGlobais = ResolverPermissaoBotoesCRUD(complexClassInstance, posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema, posicaoColunaLeituraPostoAcesso, idAreaAcesso);

            //Atualiza os ítens do ToolStrip de acordo com as permissões globais de botões CRUD
            tsbAdicinar.Visible                = mLANLENOR_PermissoesGlobais.visibilidadeTSBbAdicinar;
            tsbAlterar.Visible                 = mLANLENOR_PermissoesGlobais.visibilidadeTSBAlterar;
            tsbExcluir.Visible                 = mLANLENOR_PermissoesGlobais.visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible             = mLANLENOR_PermissoesGlobais.visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible       = mLANLENOR_PermissoesGlobais.visibilidadeTSBRecuperarExcluido;
        }

        private void dgv_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            //Verificar se é para executar o double click 
            if (!ExecuteCellDoubleClick)
                return;

            if (e.RowIndex >= 0)
            {
                // Obter os valores das células na linha clicada
                string id_area = dgvDatos.Rows[e.RowIndex].Cells[0].Value.ToString();
                string nome_area = dgvDatos.Rows[e.RowIndex].Cells[1].Value.ToString();
                string comentario = dgvDatos.Rows[e.RowIndex].Cells[2].Value.ToString();

                // Verificar se é para fechar e enviar os dados
                if (SendCellValuesToParent == true)
                {
                    // Disparar o evento de seleção de cliente com os valores das células
                    OnClientSelected(new ClientSelectedEventArgs
                    {
                        dgvCell_0 = id_area,
                        dgvCell_1 = nome_area,
                        dgvCell_2 = comentario
                    });
                    // Fechar o formulário atual
                    this.Close();

                }
            }
        }


        /// <summary>
        /// Método protegido e virtual: permite ser sobrescrito em classe derivada, se necessário,
        /// para adicionar funcionalidades extras antes de disparar o evento
        /// principal. Aqui apenas chama o evento se houver inscritos (rowSelected != null).
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            rowSelected?.Invoke(this, e);
        }

        //métodos que serão usados para Adicionar/carregar/pesquisar
        private void cargar(string filtro = "")
        {
            if (_usarGridVirtual)
            {
                cargarVirtual(filtro);
                return;
            }

            int id_posto_acesso;
            int visibilidadeLinhaDataGrid;
            int obterRegistrosNaoExcluidos;
            int fmaqAtivo;
            GetSetManagement.GetSetGlobal mGetSetVisibilidadeLinhaDataGrid;

            dgvDatos.Rows.Clear();
            dgvDatos.Refresh();
            vGetSetG.Clear();

            //Caso não exista paginação, ele retorna lista inteira, do contrario irá limitar os resultados da tela para a quantidade desejada.

                #region AGUARDAR OS REGISTROS

                //Método para retornas os registros da tabela
                vGetSetG = mclassTblGrupoFuncional.consulta(filtro);

                LANLENOR.Class.complexClass complexClassInstance = new LANLENOR.Class.complexClass();

                #endregion


                #region PROCESSAR OS REGISTROS

                for (int i = 0; i < vGetSetG.Count(); i++)
                {
                    this.dgvDatos.RowTemplate.Height = ROW_HEIGTH;

                    int idAreaAcessoEmpresaSelecionada = vGetSetG[i].id_area_acesso;  //=med_fk_id_area_acesso

                    int j = complexClassInstance.ObterPosicaoRanking(idAreaAcessoEmpresaSelecionada);

                    //Linha Atual
                    GetSetManagement.GetSetGlobal item = vGetSetG[i];

                    //Variáveis relacionadas as permissões
                    obterRegistrosNaoExcluidos = vGetSetG[i].fmaq_excluir;
                    fmaqAtivo = vGetSetG[i].fmaq_ativo;
                    id_posto_acesso = dgvDatos.Rows.Count;

                    //Retorno dos valores relacionados a exibição das linhas e coloração
                    mGetSetVisibilidadeLinhaDataGrid = complexClassInstance.getVisibilidadeLinhaDataGrid(i, j, obterRegistrosNaoExcluidos, fmaqAtivo, id_posto_acesso, _posicaoMatrizParteSistemaGrupoFuncional);

                    visibilidadeLinhaDataGrid = mGetSetVisibilidadeLinhaDataGrid.visibilidadeLinhaDataGrid;

                    #region Exibir Linhas do Datagrid adequadas
                    if (visibilidadeLinhaDataGrid == 1)
                    {
                        // Chamar o método para adicionar a linha
                        mclassTblGrupoFuncional.AdicionarLinhaAoDataGridView(dgvDatos, item);

                        // Obter a cor da linha
                        Color statusLinhaColor = mGetSetVisibilidadeLinhaDataGrid.statusLinhaColor;

                        // Definir a cor da linha
                        dgvDatos.Rows[i].DefaultCellStyle.BackColor = statusLinhaColor;

                    }


                    #endregion





                }
                #endregion

        }

        private void txt_buscar_TextChanged(object sender, EventArgs e)
        {
            if (_usarGridVirtual)
            {
                ReiniciarDebounceBusca();
                return;
            }

            cargar(this.txt_buscar.Text.Trim());
        }

        // GRID VIRTUAL - MÉTODOS AUXILIARES

        /// <summary>
        /// Carrega o grid em modo virtual.
        /// Recebe todos os registros encontrados pelo método consulta(filtro), copia os valores
        /// para um cache local e aplica as regras de visibilidade uma única vez na carga.
        /// </summary>
        private void cargarVirtual(string filtro = "")
        {
            ConfigurarGridVirtual();

            // Zera imediatamente para o evento CellValueNeeded não consultar linhas antigas
            // enquanto o novo filtro está sendo carregado.
            dgvDatos.RowCount = 0;
            _cacheGridVirtual.Clear();
            _coresGridVirtual.Clear();
            _indicesVisiveis.Clear();

            toolStripProgressBar.Value = 0;
            toolStripLabel.Text = "0%";

            //Garante que sempre que chamar o metodo do grid virtual que o campo tollstrip seja resetado e não fique informações irrelevantes na tela
            tslTotalResultado.Text = LANLENOR.Class.LanguageManager.T("comum_total_prefijo") + "0";

            if (_modoPaginado && _modoAssincrono)
            {
                cargarVirtualAssincrono(filtro);
                return;
            }

            if (_modoPaginado)
            {
                cargarVirtualPaginado(filtro);
                return;
            }

            vGetSetG.Clear();

            // Método original da classe de negócio/banco.
            // Mantido sem alteração para preservar permissões, filtros e regras do sistema.
            vGetSetG = mclassTblGrupoFuncional.consulta(filtro);

            // Monta o cache local com visibilidade e cor já calculadas.
            MontarCacheVirtual();

            // O Grid passa a ter a quantidade exata de linhas que realmente devem aparecer.
            dgvDatos.RowCount = _indicesVisiveis.Count;

            // Solicita somente o redesenho das células já visíveis na tela.
            dgvDatos.Invalidate();
        }

        /// <summary>
        /// Configura o dgvDatos e os eventos necessários para funcionar em modo virtual.
        /// </summary>
        private void ConfigurarGridVirtual()
        {
            if (_gridVirtualConfigurado)
                return;

            // Fixa as colunas criadas no Designer.
            dgvDatos.AutoGenerateColumns = false;

            // Usa a altura padrão do grupoIdentificador, evitando calcular altura linha por linha.
            dgvDatos.RowTemplate.Height = ROW_HEIGTH;

            // Ativa o modo virtual: o grid não guarda todas as linhas visíveis/ocultas,
            // apenas consulta o cache quando uma célula entra na área visível.
            dgvDatos.VirtualMode = true;

            // Evento disparado pelo grid virtual para buscar o texto da célula na memória.
            dgvDatos.CellValueNeeded += new DataGridViewCellValueEventHandler(dgvDatos_CellValueNeeded);

            // Mantido caso o formulário use cor por linha.
            dgvDatos.CellFormatting += new DataGridViewCellFormattingEventHandler(dgvDatos_CellFormatting);

            // Timer usado pelo debounce do campo de busca.
            if (_timerBuscaVirtual == null)
            {
                _timerBuscaVirtual = new System.Windows.Forms.Timer();
                _timerBuscaVirtual.Interval = _debounceBuscaMs;
                _timerBuscaVirtual.Tick += new EventHandler(timerBuscaVirtual_Tick);
            }

            this.FormClosed += new FormClosedEventHandler(this.frmGrupoFuncional_FormClosedVirtual);
            AtivarDoubleBufferGrid();

            _gridVirtualConfigurado = true;
        }

        /// <summary>
        /// Monta o cache local e a lista de índices visíveis.
        /// </summary>
        private void MontarCacheVirtual()
        {
            LANLENOR.Class.complexClass classInstance = new LANLENOR.Class.complexClass();
            Dictionary<int, int> rankingPorAreaAcessoCache = new Dictionary<int, int>();

            for (int i = 0; i < vGetSetG.Count(); i++)
            {
                // Linha vinda do banco, já retornada pelo método existente consulta(filtro).
                LANLENOR.GetSetManagement.GetSetGlobal item = vGetSetG[i];

                // Ranking/posição da linha, usado pela regra atual de visibilidade.
                int idAreaAcessoEmpresaSelecionada = item.id_area_acesso;  //=med_fk_id_area_acesso
                int rankingIdAreaAcesso;
                if (!rankingPorAreaAcessoCache.TryGetValue(idAreaAcessoEmpresaSelecionada, out rankingIdAreaAcesso))
                {
                    rankingIdAreaAcesso = classInstance.ObterPosicaoRanking(idAreaAcessoEmpresaSelecionada);
                    rankingPorAreaAcessoCache[idAreaAcessoEmpresaSelecionada] = rankingIdAreaAcesso;
                }

                // Dados usados para definir se a linha deve ou não aparecer.
                int fmaqExcluir = item.fmaq_excluir;
                int fmaqAtivo = item.fmaq_ativo;

                // Mantido o comportamento original: id_posto_acesso existe na assinatura,
                // mas o resultado real é usado dentro de getVisibilidadeLinhaDataGrid como quantidade de linhas do Grid montadas até o momento.
                int idPostoAcesso = _indicesVisiveis.Count;

                // Retorno da regra atual de permissão/visibilidade/cor.
                LANLENOR.GetSetManagement.GetSetGlobal mGetSetVisibilidadeLinhaDataGrid = classInstance.getVisibilidadeLinhaDataGrid(i, rankingIdAreaAcesso, fmaqExcluir, fmaqAtivo, idPostoAcesso, _posicaoMatrizParteSistemaGrupoFuncional);

                // Guarda as células da linha em array para renderização rápida.
                _cacheGridVirtual.Add(MontarLinhaCacheVirtual(item));

                // Guarda a cor calculada na carga.
                _coresGridVirtual.Add(mGetSetVisibilidadeLinhaDataGrid.statusLinhaColor);

                // Apenas linhas permitidas entram na lista visível do grid virtual.
                if (mGetSetVisibilidadeLinhaDataGrid.visibilidadeLinhaDataGrid == 1)
                {
                    _indicesVisiveis.Add(i);
                }
            }
        }

        /// <summary>
        /// Método carregamento virtualPaginado.
        /// Usa o método paginado de classTblGrupoFuncional:
        /// consultaTotal(filtro) + consultaPaginada(filtro, limite, offset)
        /// Não altera permissões, filtros, regras de visibilidade, getVisibilidadeLinhaDataGrid,
        /// getVisibilidadeBotoesCRUDSistema ou fa_PalavraChaveUsuarioLogado.
        /// </summary>
        private void cargarVirtualPaginado(string filtro = "")
        {
            IniciarDiagnosticoVisibilidade(filtro, "SINCRONO paginado (fallback)");
            _rankingPorAreaAcessoCache.Clear();

            _totalRegistrosPaginado = mclassTblGrupoFuncional.consultaTotal(filtro);

            int offset = 0;
            int lote = _pageSizeVirtual;

            while (true)
            {
                List<LANLENOR.GetSetManagement.GetSetGlobal> pagina = mclassTblGrupoFuncional.consultaPaginada(filtro, lote, offset);

                if (pagina.Count == 0)
                    break;

                ProcessarPaginaVirtual(pagina, offset);

                offset += pagina.Count;

                if (pagina.Count < lote)
                    break;
            }

            dgvDatos.RowCount = _indicesVisiveis.Count;
            dgvDatos.Invalidate();

            toolStripProgressBar.Value = 100;
            toolStripLabel.Text = "100%";
            tslTotalResultado.Text = LANLENOR.Class.LanguageManager.T("comum_total_prefijo") + _indicesVisiveis.Count.ToString();
            FinalizarDiagnosticoVisibilidade();
        }

        /// <summary>
        /// Processa uma página vinda do banco e adiciona ao cache/grid virtual.
        /// </summary>
        private void ProcessarPaginaVirtual(List<LANLENOR.GetSetManagement.GetSetGlobal> pagina, int offset)
        {
            LANLENOR.Class.complexClass classInstance = new LANLENOR.Class.complexClass();

            for (int paginaIndex = 0; paginaIndex < pagina.Count; paginaIndex++)
            {
                LANLENOR.GetSetManagement.GetSetGlobal item = pagina[paginaIndex];

                int indiceAbsoluto = offset + paginaIndex;

                int rankingIdAreaAcesso;

                if (!_rankingPorAreaAcessoCache.TryGetValue(item.id_area_acesso, out rankingIdAreaAcesso))
                {
                    rankingIdAreaAcesso = classInstance.ObterPosicaoRanking(item.id_area_acesso);
                    _rankingPorAreaAcessoCache[item.id_area_acesso] = rankingIdAreaAcesso;
                }

                int fmaqExcluir = item.fmaq_excluir;
                int fmaqAtivo = item.fmaq_ativo;

                int idPostoAcesso = _indicesVisiveis.Count;

                // Mantém o comportamento atual: visibilidade baseada na quantidade de linhas visíveis carregadas.
                LANLENOR.GetSetManagement.GetSetGlobal mGetSetVisibilidadeLinhaDataGrid = classInstance.getVisibilidadeLinhaDataGrid(indiceAbsoluto, rankingIdAreaAcesso, fmaqExcluir, fmaqAtivo, (_usarFluxoGrupoFuncional ? (indiceAbsoluto + 1) : idPostoAcesso), _posicaoMatrizParteSistemaGrupoFuncional);

                DiagnosticarVisibilidadeLinhaGrid(indiceAbsoluto, rankingIdAreaAcesso, item, idPostoAcesso, mGetSetVisibilidadeLinhaDataGrid.visibilidadeLinhaDataGrid);

                _cacheGridVirtual.Add(MontarLinhaCacheVirtual(item));
                _coresGridVirtual.Add(mGetSetVisibilidadeLinhaDataGrid.statusLinhaColor);

                if (mGetSetVisibilidadeLinhaDataGrid.visibilidadeLinhaDataGrid == 1)
                {
                    _indicesVisiveis.Add(indiceAbsoluto);
                }
            }
        }

        /// <summary>
        /// Carrega a tabela principal do formulário em modo virtual + paginado de forma assíncrona.
        /// Uma task processa as páginas no SQL (cache + visibilidade/cor em memória da UI).
        /// Cada página é injetada na lista do grid via BeginInvoke.
        /// As permissões por linha são sempre reavaliadas.
        /// </summary>
        private void cargarVirtualAssincrono(string filtro = "")
        {
            if (!dgvDatos.IsHandleCreated)
            {
                cargarVirtualPaginado(filtro);
                return;
            }

            bool iniciar = false;

            lock (_lockCargaVirtual)
            {
                if (_formEncerradoVirtual)
                    return;

                _geracaoCargaVirtual++;
                _filtroPendenteVirtual = filtro;

                if (!_cargaVirtualEmAndamento)
                {
                    _cargaVirtualEmAndamento = true;
                    iniciar = true;
                }
            }

            if (iniciar)
            {
                System.Threading.Tasks.Task.Run(new Action(this.ExecutarCargaVirtualWorker));
            }
        }

        /// <summary>
        /// Executa a carga pendente em uma thread worker. Se o usuário mudar o filtro durante a carga,
        /// recomeça a partir do último filtro informado.
        /// </summary>
        private void ExecutarCargaVirtualWorker()
        {
            try
            {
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
                            return;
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
        /// Percorre os registros por página, aplicando filtro, visibilidade e cor em memória.
        /// Nunca consulta dentro do método de desenho do grid.
        /// </summary>
        private void ProcessarCargaCompletaAssincrona(string filtro, int geracao)
        {
            Dictionary<int, int> rankingPorAreaAcessoCache = new Dictionary<int, int>();
            LANLENOR.Class.complexClass classInstance = new LANLENOR.Class.complexClass();

            // Diagnóstico (se ligado): cabe no worker porque usa a instância dedicada e as globais de sistema/empresa do login,
            // que nesse ponto já estão definidas.
            IniciarDiagnosticoVisibilidade(filtro, "ASSINCRONO paginado (Task.Run + BeginInvoke)");

            int totalRegistros = mclassFamiliaMaquinaAsync.consultaTotal(filtro);
            AtualizarProgressoCargaVirtual(5, geracao);

            int offset = 0;
            int indicesVisiveisGeradosGrid = 0;
            List<LANLENOR.GetSetManagement.GetSetGlobal> pagina;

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

                double faixaBase = 5d + (90d * offset / Math.Max(1, totalRegistros));
                double deltaPagina = 90d * pagina.Count / Math.Max(1, totalRegistros);

                // Cacheia a página depois de reavaliar visibilidade/estilo de todos os registros que chegam do SQL da página já filtrada.
                // Assim o grid virtual nunca volta no banco para montar as colunas durante rolagem/renderização, mantendo o mesmo método classTblGrupoFuncional.consultaPaginada(filtro, limite, offset).
                // O filtro, as permissões e as regras visíveis continuam sendo aplicados antes de eventualmente mostrar qualquer linha ao usuário.
                AtualizarProgressoCargaVirtual((int)(faixaBase + (deltaPagina * 0.2)), geracao);

                List<string[]> linhasPagina = new List<string[]>(pagina.Count);
                List<Color> coresPagina = new List<Color>(pagina.Count);
                List<int> visiveisPagina = new List<int>();

                for (int paginaIndex = 0; paginaIndex < pagina.Count; paginaIndex++)
                {
                    LANLENOR.GetSetManagement.GetSetGlobal item = pagina[paginaIndex];

                    int indiceAbsoluto = offset + paginaIndex;

                    int rankingIdAreaAcesso;
                    if (!rankingPorAreaAcessoCache.TryGetValue(item.id_area_acesso, out rankingIdAreaAcesso))
                    {
                        rankingIdAreaAcesso = classInstance.ObterPosicaoRanking(item.id_area_acesso);
                        rankingPorAreaAcessoCache[item.id_area_acesso] = rankingIdAreaAcesso;
                    }

                    int idPostoAcesso = (_usarFluxoGrupoFuncional ? (indiceAbsoluto + 1) : indicesVisiveisGeradosGrid);

                    LANLENOR.GetSetManagement.GetSetGlobal mVisibilidade = classInstance.getVisibilidadeLinhaDataGrid(
                        indiceAbsoluto,
                        rankingIdAreaAcesso,
                        item.fmaq_excluir,
                        item.fmaq_ativo,
                        idPostoAcesso,
                        _posicaoMatrizParteSistemaGrupoFuncional);

                    DiagnosticarVisibilidadeLinhaGrid(indiceAbsoluto, rankingIdAreaAcesso, item, indicesVisiveisGeradosGrid, mVisibilidade.visibilidadeLinhaDataGrid);

                    linhasPagina.Add(MontarLinhaCacheVirtual(item));
                    coresPagina.Add(mVisibilidade.statusLinhaColor);

                    if (mVisibilidade.visibilidadeLinhaDataGrid == 1)
                    {
                        visiveisPagina.Add(indiceAbsoluto);
                        indicesVisiveisGeradosGrid++;
                    }
                }

                AplicarPaginaVirtualNaUI(linhasPagina, coresPagina, visiveisPagina, geracao);

                AtualizarProgressoCargaVirtual((int)(faixaBase + deltaPagina), geracao);

                offset += pagina.Count;
            } while (pagina.Count >= _pageSizeVirtual);

            // Resumo do diagnóstico (se ligado) exibido só depois de todas as linhas exibidas no grid
            FinalizarDiagnosticoVisibilidade();

            AtualizarProgressoCargaVirtual(100, geracao);
        }

        /// <summary>
        /// Injeta a página atual na grade pela thread da interface.
        /// Atualiza apenas o delta e notifica o grid colocar mais uma página.
        /// </summary>
        private void AplicarPaginaVirtualNaUI(List<string[]> linhas, List<Color> cores, List<int> visiveis, int geracao)
        {
            // Protege contra o form fechar/descartar o grid enquanto a task ainda processava a página,
            // evitando crash num objeto destruído; e só atualiza se a carga não foi substituída
            // por outra filtragem (dados desatualizados).
            if (!dgvDatos.IsHandleCreated || dgvDatos.IsDisposed)
                return;
            try
            {
                dgvDatos.BeginInvoke(new MethodInvoker(() =>
                {
                    lock (_lockCargaVirtual)
                    {
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual)
                            return;
                    }

                int inicioDelta = _indicesVisiveis.Count;

                _cacheGridVirtual.AddRange(linhas);
                _coresGridVirtual.AddRange(cores);
                _indicesVisiveis.AddRange(visiveis);

                // Mais dados; a grade relê apenas as linhas tocadas, sem flicker.
                dgvDatos.RowCount = _indicesVisiveis.Count;

                for (int row = inicioDelta; row < _indicesVisiveis.Count && row < dgvDatos.RowCount; row++)
                {
                    if (row < 0)
                        continue;

                    dgvDatos.InvalidateRow(row);
                }

                tslTotalResultado.Text = LANLENOR.Class.LanguageManager.T("comum_total_prefijo") + _indicesVisiveis.Count.ToString();
                }));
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

        /// <summary>
        /// Atualiza a barra de progresso na interface.
        /// </summary>
        private void AtualizarProgressoCargaVirtual(int percentual, int geracao)
        {
            if (percentual < 0) percentual = 0;
            if (percentual > 100) percentual = 100;

            if (!this.IsHandleCreated || this.IsDisposed)
                return;

            try
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    lock (_lockCargaVirtual)
                    {
                        if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual) return;
                    }

                    if (toolStripProgressBar.Value != percentual)
                        toolStripProgressBar.Value = percentual;

                    toolStripLabel.Text = percentual.ToString() + "%";
                }));
            }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// Marca o form como fechado para a carga em andamento abortar e não tentar atualizar a UI destruída.
        /// </summary>
        private void frmGrupoFuncional_FormClosedVirtual(object sender, FormClosedEventArgs e)
        {
            lock (_lockCargaVirtual)
            {
                _formEncerradoVirtual = true;
            }
        }

        /// <summary>
        /// Copia somente as colunas visíveis do grid para um array local.
        /// A ordem do array deve ser EXATAMENTE a mesma ordem física das colunas do dgvDatos.
        /// </summary>
        private string[] MontarLinhaCacheVirtual(LANLENOR.GetSetManagement.GetSetGlobal item)
        {
            if (_usarFluxoGrupoFuncional)
                return MontarLinhaCacheGrupoFuncional(item);

            return new string[]
            {
                item.id_familia_maquina.ToString(),
                item.fmaq_nome,
                item.fmaq_comentario ?? "",
                item.id_area_acesso.ToString(),
                item.id_posto_acesso.ToString(),
                item.id_grupo_acesso.ToString()
            };
        }

        /// <summary>
        /// Evento disparado pelo grid virtual para pedir o valor de uma célula.
        /// Usa os índices visíveis para converter a linha visual da grade
        /// no índice real do cache.
        /// </summary>
        private void dgvDatos_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            // Proteção extra: só responde quando o grid virtual está ativo.
            if (!_usarGridVirtual)
                return;

            // Proteção contra índices inválidos em resize/scroll/filtro.
            if (e.RowIndex < 0 || e.RowIndex >= _indicesVisiveis.Count)
                return;

            // Converte a linha visual do grid no índice real do cache.
            int indiceCache = _indicesVisiveis[e.RowIndex];

            if (indiceCache < 0 || indiceCache >= _cacheGridVirtual.Count)
                return;

            string[] linhaCache = _cacheGridVirtual[indiceCache];

            if (linhaCache == null)
                return;

            // Proteção contra coluna maior que a cacheada, evitando IndexOutOfRange.
            if (e.ColumnIndex < 0 || e.ColumnIndex >= linhaCache.Length)
                return;

            // Entrega somente a célula atualmente solicitada pelo Windows Forms.
            e.Value = linhaCache[e.ColumnIndex];
        }

        /// <summary>
        /// Aplica cor de fundo por linha usando o cache calculado na carga.
        /// </summary>
        private void dgvDatos_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Mantido protegido deste jeito porque poderá ser útil em outros formulários.
            if (!_usarGridVirtual)
                return;

            if (e.RowIndex < 0 || e.RowIndex >= _indicesVisiveis.Count)
                return;

            int indiceCache = _indicesVisiveis[e.RowIndex];

            if (indiceCache < 0 || indiceCache >= _coresGridVirtual.Count)
                return;

            e.CellStyle.BackColor = _coresGridVirtual[indiceCache];
        }

        /// <summary>
        /// Inicia ou reinicia o debounce da busca.
        /// Cada letra digitada cancela o timer anterior e agenda uma nova consulta.
        /// </summary>
        private void ReiniciarDebounceBusca()
        {
            if (_timerBuscaVirtual == null)
                ConfigurarGridVirtual();

            _timerBuscaVirtual.Stop();
            _timerBuscaVirtual.Start();
        }

        /// <summary>
        /// Evento executado somente depois que o usuário parar de digitar.
        /// </summary>
        private void timerBuscaVirtual_Tick(object sender, EventArgs e)
        {
            _timerBuscaVirtual.Stop();

            cargar(this.txt_buscar.Text.Trim());
        }

        /// <summary>
        /// Ativa DoubleBuffered no dgvDatos usando reflexão.
        /// Isso reduz flicker ao redesenhar o grid, sem assinar eventos do designer e sem alterar regras do formulário.
        /// </summary>
        private void AtivarDoubleBufferGrid()
        {
            try
            {
                typeof(DataGridView).InvokeMember("DoubleBuffered", System.Reflection.BindingFlags.SetProperty | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, dgvDatos, new object[] { true });
            }
            catch (Exception ex)
            {
                Console.WriteLine("Falha ao ativar DoubleBuffered no dgvDatos: " + ex.Message);
            }
        }

        // FIM - GRID VIRTUAL / NÃO PAGINADO / CACHE / DEBOUNCE

        // Resolve as permissões dos botões CRUD com cache por área de acesso.
        private LANLENOR.GetSetManagement.GetSetGlobal ResolverPermissaoBotoesCRUD(LANLENOR.Class.complexClass complexClassInstance, int posicaoIDFomularioMatrizParteSistema, int posicaoColunaLeituraPermissaoSistema, int posicaoColunaLeituraPostoAcesso, int idAreaAcesso)
        {
            if (!_usarCachePermissaoBotoes)
                return complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema, posicaoColunaLeituraPostoAcesso, idAreaAcesso);

            LANLENOR.GetSetManagement.GetSetGlobal filtroSistema;
            if (!_permissaoBotoesPorAreaCache.TryGetValue(idAreaAcesso, out filtroSistema))
            {
                filtroSistema = complexClassInstance.getVisibilidadeBotoesCRUDSistema(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema, posicaoColunaLeituraPostoAcesso, idAreaAcesso);
                _permissaoBotoesPorAreaCache[idAreaAcesso] = filtroSistema;
            }
            return filtroSistema;
        }
        // ==========================================
        // INÍCIO - DIAGNÓSTICO DE VISIBILIDADE (TESTE)
        // ==========================================
        // Ferramenta de teste: monta um relatório completo com o motivo
        // de cada linha do grid ser exibida ou ocultada.
        // Liga/desliga pela flag _diagnosticoVisibilidadeAtivo.

        /// <summary>
        /// Inicia o relatório cabeçalho e registra os dados do login (empresa, área de acesso)
        /// incluindo alertas de divergência, e o estado das matrizes globais de permissão.
        /// Executa APÓS os parâmetros do login já terem sido definidos.
        /// </summary>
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
                sb.AppendLine("DIAGNOSTICO DE VISIBILIDADE DO GRID - frmGrupoFuncional (TESTE)");
                sb.AppendLine("================================================================");
                sb.AppendLine("Data/hora......: " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
                sb.AppendLine("Pipeline.......: " + pipeline);
                sb.AppendLine("Filtro busca...: '" + filtro + "'");
                sb.AppendLine("Usuario logado.: id=" + gv.GlobalVariables.idUsuarioLogado + " | id_area_acesso do usuario=" + gv.GlobalVariables.g_IdAreaAcesso);
                sb.AppendLine("Empresa grid...: id_empresaUsuarioLogado=" + gv.GlobalVariables.id_empresaUsuarioLogado + " (WHERE das consultas do grid)");
                sb.AppendLine("Empresa ranking: g_LoginPasswordIdEmpresa=" + gv.GlobalVariables.g_LoginPasswordIdEmpresa + " (WHERE de ObterPosicaoRanking)");
                if (Convert.ToString(gv.GlobalVariables.id_empresaUsuarioLogado) != Convert.ToString(gv.GlobalVariables.g_LoginPasswordIdEmpresa))
                    sb.AppendLine("*** ALERTA: as duas empresas acima DIVERGEM. O ranking (j) e calculado sobre outra empresa e tende a retornar j=-1, ocultando TODAS as linhas. ***");

                try
                {
                    sb.AppendLine();
                    int[] linhaSistema = LerLinhaMatrizSegura(gv.GlobalVariables.g_MatrizRole, _posicaoMatrizParteSistemaGrupoFuncional, 6);
                    if (linhaSistema == null)
                    {
                        sb.AppendLine("[SISTEMA] g_MatrizRole NAO possui a linha " + _posicaoMatrizParteSistemaGrupoFuncional + " (matriz nula ou menor) -> toda linha ficaria oculta.");
                    }
                    else
                    {
                        sb.AppendLine("[SISTEMA] g_MatrizRole[" + _posicaoMatrizParteSistemaGrupoFuncional + ",*]: acessar=" + linhaSistema[0] + " somenteLeitura=" + linhaSistema[1] + " agregar=" + linhaSistema[2] + " alterar=" + linhaSistema[3] + " excluir=" + linhaSistema[4] + " excluirPerm=" + linhaSistema[5]);
                    }

                    int[,] matrizPosto = gv.GlobalVariables.g_MatrizRolePermissaoPosto;
                    if (matrizPosto == null)
                    {
                        sb.AppendLine("[POSTO] g_MatrizRolePermissaoPosto e NULA -> qualquer acesso lancaria excecao.");
                    }
                    else
                    {
                        sb.AppendLine("[POSTO] g_MatrizRolePermissaoPosto (" + matrizPosto.GetLength(0) + " linhas x " + matrizPosto.GetLength(1) + " colunas). A linha usada por registro e o ranking j da area do CRIADOR:");
                        for (int linha = 0; linha < matrizPosto.GetLength(0); linha++)
                        {
                            int[] l = LerLinhaMatrizSegura(matrizPosto, linha, 8);
                            sb.AppendLine("  j=" + linha + ": acessar=" + l[0] + " somenteLeitura=" + l[1] + " agregar=" + l[2] + " alterar=" + l[3] + " excluir=" + l[4] + " excluirPerm=" + l[5] + " acessarNaoAtivo=" + l[6] + " leituraNaoAtivo=" + l[7]);
                        }
                    }
                }
                catch (Exception exMat)
                {
                    sb.AppendLine("(Falha ao ler matrizes globais: " + exMat.Message + ")");
                }
                sb.AppendLine();
                sb.AppendLine("---- ANALISE LINHA A LINHA ----");
            }
        }

        /// <summary>
        /// Linha a linha: mostra a área de acesso DO CRIADOR do registro (criterio do ranking no
        /// getVisibilidadeLinhaDataGrid), o ranking j resultante e o passo a passo simulado,
        /// comparando a decisão simulada com o resultado real.
        /// </summary>
        private void DiagnosticarVisibilidadeLinhaGrid(int i, int j, LANLENOR.GetSetManagement.GetSetGlobal item, int listaRowsCount, int resultadoReal)
        {
            if (!_diagnosticoVisibilidadeAtivo) return;

            lock (_lockDiagnosticoVisibilidade)
            {
                System.Text.StringBuilder sb = _sbDiagnosticoVisibilidade;
                try
                {
                    int simulacaoExibir = -1;
                    string analise = "";
                    string motivoOculto = "";

                    sb.AppendLine("----------------------------------------------------------------");
                    sb.AppendLine("Registro i=" + i + " | id_familia_maquina=" + item.id_familia_maquina + " | fmaq_nome='" + item.fmaq_nome + "'");
                    sb.AppendLine("  Insumos: id_area_acesso(criador)=" + item.id_area_acesso + " -> ranking j=" + j + " | fmaq_excluir=" + item.fmaq_excluir + " | fmaq_ativo=" + item.fmaq_ativo + " | listaRowsCount=" + listaRowsCount);

                    if (j < 0)
                    {
                        analise = "ObterPosicaoRanking retornou j=-1: a area id=" + item.id_area_acesso + " NAO foi encontrada entre as areas da empresa " + gv.GlobalVariables.g_LoginPasswordIdEmpresa + " (area de outra empresa, excluida, ou falha na consulta). O metodo real nem avalia as permissoes (estadoIF=0).";
                        motivoOculto = "j=-1 (area do criador fora do ranking da empresa)";
                    }
                    else
                    {
                        int[] linhaSistema = LerLinhaMatrizSegura(gv.GlobalVariables.g_MatrizRole, _posicaoMatrizParteSistemaGrupoFuncional, 6);
                        if (linhaSistema == null)
                        {
                            analise = "g_MatrizRole nao possui a linha " + _posicaoMatrizParteSistemaGrupoFuncional + " -> o acesso real lancaria excecao / linha oculta.";
                            motivoOculto = "g_MatrizRole sem a linha " + _posicaoMatrizParteSistemaGrupoFuncional;
                        }
                        else
                        {
                            bool okSistema = linhaSistema[0] == 1 || linhaSistema[1] == 1 || linhaSistema[2] == 1 || linhaSistema[3] == 1 || linhaSistema[4] == 1 || linhaSistema[5] == 1;
                            sb.AppendLine("  [SISTEMA linha " + _posicaoMatrizParteSistemaGrupoFuncional + "] acessar=" + linhaSistema[0] + " somenteLeitura=" + linhaSistema[1] + " agregar=" + linhaSistema[2] + " alterar=" + linhaSistema[3] + " excluir=" + linhaSistema[4] + " excluirPerm=" + linhaSistema[5] + " => " + (okSistema ? "OK (ao menos uma = 1)" : "BLOQUEADO (todas = 0)"));
                            if (!okSistema)
                            {
                                analise = "Usuario sem NENHUMA permissao de SISTEMA (g_MatrizRole linha " + _posicaoMatrizParteSistemaGrupoFuncional + " toda zerada). Decisao para no estadoIF=1.";
                                motivoOculto = "sem permissao de SISTEMA (linha " + _posicaoMatrizParteSistemaGrupoFuncional + " zerada)";
                            }
                            else
                            {
                                int[] linhaPosto = LerLinhaMatrizSegura(gv.GlobalVariables.g_MatrizRolePermissaoPosto, j, 8);
                                if (linhaPosto == null)
                                {
                                    int totalLinhasMatrizPosto = gv.GlobalVariables.g_MatrizRolePermissaoPosto == null ? 0 : gv.GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(0);
                                    analise = "Ranking j=" + j + " esta FORA dos limites de g_MatrizRolePermissaoPosto (" + totalLinhasMatrizPosto + " linhas). Indica DESALINHAMENTO entre o ranking de areas (ORDER BY id_area_acesso) e as linhas carregadas na matriz de permissao do posto.";
                                    motivoOculto = "j fora dos limites da matriz de POSTO (desalinhamento)";
                                }
                                else
                                {
                                    bool okPosto = linhaPosto[0] == 1 || linhaPosto[1] == 1 || linhaPosto[2] == 1 || linhaPosto[3] == 1 || linhaPosto[4] == 1 || linhaPosto[5] == 1;
                                    sb.AppendLine("  [POSTO linha j=" + j + "] acessar=" + linhaPosto[0] + " somenteLeitura=" + linhaPosto[1] + " agregar=" + linhaPosto[2] + " alterar=" + linhaPosto[3] + " excluir=" + linhaPosto[4] + " excluirPerm=" + linhaPosto[5] + " acessarNaoAtivo=" + linhaPosto[6] + " leituraNaoAtivo=" + linhaPosto[7] + " => " + (okPosto ? "OK (ao menos uma = 1)" : "BLOQUEADO (colunas 0..5 = 0)"));
                                    if (!okPosto)
                                    {
                                        analise = "POSTO do usuario sem nenhuma permissao (colunas 0..5) para a area de ranking j=" + j + " (area id=" + item.id_area_acesso + "). Decisao para no estadoIF=2. ATENCAO: se o usuario DEVERIA ter permissao para esta area, conferir no dump do cabecalho se a linha j da matriz corresponde de fato a esta area (possivel desalinhamento de ordenacao entre a carga da matriz e ObterPosicaoRanking).";
                                        motivoOculto = "sem permissao de POSTO para a area (linha j zerada/desalinhada)";
                                    }
                                    else if (item.fmaq_excluir == 1)
                                    {
                                        if (linhaSistema[5] != 1)
                                        {
                                            analise = "Registro EXCLUIDO logicamente (fmaq_excluir=1) e usuario SEM 'Excluir Permanente' de sistema (g_MatrizRole[" + _posicaoMatrizParteSistemaGrupoFuncional + ",5]=0). Decisao para no estadoIF=4.";
                                            motivoOculto = "excluido logicamente sem permissao ExcluirPermanente";
                                        }
                                        else if (item.fmaq_ativo == 0)
                                        {
                                            if (linhaPosto[7] == 1)
                                            {
                                                simulacaoExibir = 1;
                                                analise = "Excluido + nao ativo, mas o posto tem 'somente leitura de nao ativos' ([j,7]=1). estadoIF=7.";
                                                motivoOculto = "exibida (estadoIF=7)";
                                            }
                                            else
                                            {
                                                analise = "Excluido + NAO ATIVO (fmaq_ativo=0) e posto SEM 'somente leitura de nao ativos' ([j,7]=0). estadoIF=8.";
                                                motivoOculto = "nao ativo sem permissao de leitura de nao ativos ([j,7]=0)";
                                            }
                                        }
                                        else
                                        {
                                            simulacaoExibir = 1;
                                            analise = "Excluido logicamente porem ativo e usuario com 'Excluir Permanente'. estadoIF=9.";
                                            motivoOculto = "exibida (estadoIF=9)";
                                        }
                                    }
                                    else if (item.fmaq_ativo == 0)
                                    {
                                        if (linhaPosto[7] == 1)
                                        {
                                            simulacaoExibir = 1;
                                            analise = "NAO ATIVO, mas o posto tem 'somente leitura de nao ativos' ([j,7]=1). estadoIF=12.";
                                            motivoOculto = "exibida (estadoIF=12)";
                                        }
                                        else
                                        {
                                            analise = "Registro NAO ATIVO (fmaq_ativo=0) e posto SEM 'somente leitura de nao ativos' ([j,7]=0). estadoIF=13.";
                                            motivoOculto = "nao ativo sem permissao de leitura de nao ativos ([j,7]=0)";
                                        }
                                    }
                                    else
                                    {
                                        simulacaoExibir = 1;
                                        analise = "Registro ativo, nao excluido, com permissao de SISTEMA e de POSTO. estadoIF=14.";
                                        motivoOculto = "exibida (estadoIF=14)";
                                    }
                                }
                            }
                        }
                    }

                    bool foiExibidaNaRealidade = (resultadoReal == 1);
                    sb.AppendLine("  DECISAO SIMULADA: " + (simulacaoExibir == 1 ? "EXIBIR" : "OCULTAR") + " | MOTIVO: " + analise);
                    sb.AppendLine("  DECISAO REAL (getVisibilidadeLinhaDataGrid=" + resultadoReal + "): " + (foiExibidaNaRealidade ? "EXIBIDA" : "OCULTADA") + (simulacaoExibir == 1 == foiExibidaNaRealidade ? " (coincide com a simulacao)" : " *** INCONSISTENCIA: a simulacao divergiu do metodo real - investigar ***"));

                    if (foiExibidaNaRealidade)
                    {
                        _diagTotalVisiveis++;
                    }
                    else
                    {
                        _diagTotalOcultas++;
                        if ((simulacaoExibir == 1) != foiExibidaNaRealidade)
                            motivoOculto = "INCONSISTENCIA simulacao x real (ver detalhe no relatorio)";
                        int jaVistos;
                        _diagMotivosOcultacao.TryGetValue(motivoOculto, out jaVistos);
                        _diagMotivosOcultacao[motivoOculto] = jaVistos + 1;
                    }
                }
                catch (Exception ex)
                {
                    sb.AppendLine("  (Falha ao diagnosticar esta linha: " + ex.Message + ")");
                }
            }
        }

        /// <summary>
        /// Fecha o relatório com o resumo de quantas linhas ficaram visíveis/ocultas (e por quais
        /// motivos), imprime no console e grava no arquivo da pasta de execução.
        /// </summary>
        private void FinalizarDiagnosticoVisibilidade()
        {
            if (!_diagnosticoVisibilidadeAtivo) return;

            string relatorioCompleto;
            System.Text.StringBuilder resumo = new System.Text.StringBuilder();
            lock (_lockDiagnosticoVisibilidade)
            {
                System.Text.StringBuilder sb = _sbDiagnosticoVisibilidade;
                sb.AppendLine("================================================================");
                sb.AppendLine("RESUMO FINAL: exibidas=" + _diagTotalVisiveis + " | ocultadas=" + _diagTotalOcultas);
                foreach (KeyValuePair<string, int> par in _diagMotivosOcultacao)
                    sb.AppendLine("  - " + par.Value + " linha(s) ocultada(s) por: " + par.Key);
                relatorioCompleto = sb.ToString();

                resumo.AppendLine("Diagnostico de visibilidade do grid (ferramenta de TESTE)");
                resumo.AppendLine("Linhas exibidas..: " + _diagTotalVisiveis);
                resumo.AppendLine("Linhas ocultadas.: " + _diagTotalOcultas);
                if (_diagMotivosOcultacao.Count > 0)
                {
                    resumo.AppendLine();
                    resumo.AppendLine("Motivos de ocultacao:");
                    foreach (KeyValuePair<string, int> par in _diagMotivosOcultacao)
                        resumo.AppendLine("  - " + par.Value + "x " + par.Key);
                }
            }

            string arquivoRelatorio;
            try
            {
                arquivoRelatorio = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "diagnostico_visibilidade_frmGrupoFuncional.txt");
                System.IO.File.WriteAllText(arquivoRelatorio, relatorioCompleto);
            }
            catch (Exception exArq)
            {
                arquivoRelatorio = "(falha ao gravar o arquivo: " + exArq.Message + ")";
            }

            Console.WriteLine(relatorioCompleto);
            resumo.AppendLine();
            resumo.AppendLine("Relatorio completo: " + arquivoRelatorio);
            string resumoFinalDiagnostico = resumo.ToString();

            try
            {
                if (this.IsHandleCreated && !this.IsDisposed)
                    this.BeginInvoke(new MethodInvoker(() => MessageBox.Show(resumoFinalDiagnostico, "Diagnostico visibilidade grid - TESTE", MessageBoxButtons.OK, MessageBoxIcon.Information)));
                else
                    MessageBox.Show(resumoFinalDiagnostico, "Diagnostico visibilidade grid - TESTE", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception exMsg)
            {
                Console.WriteLine("Falha ao exibir o resumo do diagnostico: " + exMsg.Message);
            }
        }
        // ==========================================
        // FIM - DIAGNÓSTICO DE VISIBILIDADE (TESTE)
        // ==========================================
        #region Eventos Relacionados as funcionalidades dos botões da aplicação

        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            LANLENOR.Class.complexClass complexClassInstance = new LANLENOR.Class.complexClass();
            int posicaoIDFomularioMatrizParteSistema = _posicaoMatrizParteSistemaFamiliaMaquina;
            int posicaoColunaLeituraPermissaoSistema = 1;
            int posicaoColunaLeituraPostoAcesso = 1;

            if (_usarFluxoGrupoFuncional)
            {
                dgvDatos_CellClickGrupoFuncional(e);
                return;
            }

            if (e.RowIndex >= 0)
            {
                // 3. Carrega os campos de edição com os valores da linha selecionada  
                DataGridViewRow fila = dgvDatos.Rows[e.RowIndex];
                txtId.Text        = Convert.ToString(fila.Cells["Col1"].Value);
                txtDescricao.Text = Convert.ToString(fila.Cells["Col2"].Value);
                txtObjetivo.Text  = Convert.ToString(fila.Cells["Col3"].Value);

                //Area de Acesso
                int idAreaAcessoFilaRowGridAtual = Convert.ToInt32(fila.Cells["lp_fk_id_area_acesso"].Value);

                //id
                elementList.id_familia_maquina = Convert.ToInt32(fila.Cells["Col1"].Value);

                //Método que obtem os valores relacionados as permissões CREATE (C), UPDATE (U), DELETE (D) do CRUD (Create, Read (R), Update, Delete)
                LANLENOR.GetSetManagement.GetSetGlobal mLANLENOR_PermissoesGlobais = ResolverPermissaoBotoesCRUD(complexClassInstance, posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema, posicaoColunaLeituraPostoAcesso, idAreaAcessoFilaRowGridAtual);

                //Atualiza os ítens do ToolStrip de acordo com as permissões globais de botões CRUD
                this.tsbAdicinar.Visible                         = mLANLENOR_PermissoesGlobais.visibilidadeTSBbAdicinar;
                this.tsbAlterar.Visible                          = mLANLENOR_PermissoesGlobais.visibilidadeTSBAlterar;
                this.tsbExcluir.Visible                          = mLANLENOR_PermissoesGlobais.visibilidadeTSBExcluir;
                this.tsbExcluirPerm.Visible                      = mLANLENOR_PermissoesGlobais.visibilidadeTSBExcluirPerm;
                this.tsbRecuperarExcluido.Visible                = mLANLENOR_PermissoesGlobais.visibilidadeTSBRecuperarExcluido;
        }

        }

        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            if (_usarFluxoGrupoFuncional)
            {
                AdicionarGrupoFuncional();
                return;
            }

            DialogResult iRes = MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_19dbfdaab8"), LANLENOR.Class.LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (iRes == DialogResult.Yes)
            {

                //enviando dados ao banco
                cargarDatos();
                var wvconditions = new List<Tuple<string, string, string>>
                {
                    Tuple.Create("fmaq_nome", "=", elementList.fmaq_nome),
                    Tuple.Create("fmaq_fk_id_company", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };
                LANLENOR.Class.complexClass cls = new LANLENOR.Class.complexClass();
                bool mEntidadeExiste = cls.fa_EntidadeExiste("familia_maquina", wvconditions);
                bool mEntidadeExisteTesteLevenshtein = cls.fa_EntidadeExisteTesteLevenshtein("familia_maquina", wvconditions);

                if (mEntidadeExiste != true && mEntidadeExisteTesteLevenshtein != true)
                {
                    if (mclassTblGrupoFuncional.agregar(elementList))
                    {
                        // visualizar dados no datagridview
                        cargar();
                        limparDatos();
                        return;
                    }

                    else
                    {
                        MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
                else
                {
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        private void cargarDatos()
        {
            if (this.txtId.Text.Trim() != "")
            {
                elementList.id_familia_maquina = int.Parse(this.txtId.Text.Trim());
            }

            elementList.fmaq_nome      = this.txtDescricao.Text.Trim();
            elementList.fmaq_comentario = this.txtObjetivo.Text.Trim();
        }

        private void limparDatos()
        {

            this.txtId.Text = "";
            this.txtDescricao.Text = "";
            this.txtObjetivo.Text = "";
        }

        private void tsbSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }


        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            if (_usarFluxoGrupoFuncional)
            {
                LimparDadosGrupoFuncional();
                return;
            }

            this.txtId.Text = "";
            this.txtDescricao.Text = "";
            this.txtObjetivo.Text = "";
        }

        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (_usarFluxoGrupoFuncional)
            {
                AlterarGrupoFuncional();
                return;
            }

            if (!validaDados())
                return;

            DialogResult iRes = MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_6682612c56"), LANLENOR.Class.LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (iRes == DialogResult.Yes)
            {

                //enviando dados ao banco
                cargarDatos();
               LANLENOR.Class.complexClass cls_duplicado = new LANLENOR.Class.complexClass();
                var wvconditions = new List<Tuple<string, string, string>>
                {
                    Tuple.Create("fmaq_nome", "=", elementList.fmaq_nome),
                    Tuple.Create("id_familia_maquina", "!=",elementList.id_familia_maquina.ToString()),
                    Tuple.Create("fmaq_fk_id_company", "=", gv.GlobalVariables.id_empresaUsuarioLogado.ToString()),
                };

                bool mEntidadeExiste = cls_duplicado.fa_EntidadeExiste("familia_maquina", wvconditions);
                bool mEntidadeExisteTesteLevenshtein = cls_duplicado.fa_EntidadeExisteTesteLevenshtein("familia_maquina", wvconditions);

                if (mEntidadeExiste != true && mEntidadeExisteTesteLevenshtein != true)
                {
                    if (mclassTblGrupoFuncional.alterar(elementList))
                    {
                        // visualizar na grid
                        cargar();
                        limparDatos();
                        return;
                    }
                    else
                    {
                        MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
                else
                {
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

            }
        }

        private void tsbExcluir_Click(object sender, EventArgs e)
        {

            if (_usarFluxoGrupoFuncional)
            {
                ExcluirGrupoFuncional();
                return;
            }

            if (!validaDados())
                return;

            DialogResult iRes = MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (iRes == DialogResult.Yes)
            {

                //enviando dados ao banco
                cargarDatos();

                if (mclassTblGrupoFuncional.excluir(elementList))
                {
                    //mostrar dados no datagrid
                    cargar();
                    limparDatos();
                    return;
                }
                else
                {
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
        }

        private bool validaDados()
        {
            if (this.txtDescricao.Text.Trim() == "")
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""));
                return false;
            }
            return true;
        }

        // Manejador del evento KeyPress del formulario
        private void txt_Descricao_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Verificar si el carácter es minúscula (a-z o acentos y diéresis en español)
            if (char.IsLower(e.KeyChar))
            {
                // Convertir el carácter a mayúscula usando Char.ToUpper
                e.KeyChar = char.ToUpper(e.KeyChar);
            }
        }

        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            if (_usarFluxoGrupoFuncional)
            {
                ExcluirPermanenteGrupoFuncional();
                return;
            }

            if (!validaDados())
                return;

            DialogResult iRes = MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (iRes == DialogResult.Yes)
            {
                //enviando dados ao banco
                cargarDatos();

                LANLENOR.Class.complexClass LoGINInstancia = new LANLENOR.Class.complexClass();

                if (LoGINInstancia.excluirPermanente("familia_maquina", "id_familia_maquina", elementList.id_familia_maquina))
                {
                    cargar();
                    limparDatos();
                    return;
                }
                else
                {
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
        }

        private string[] MontarLinhaCacheGrupoFuncional(LANLENOR.GetSetManagement.GetSetGlobal item)
        {
            return new string[] { item.id_grupo_funcional.ToString(), item.gf_nome_grupo_funcional ?? "", item.gf_objetivo ?? "" };
        }

        private void dgvDatos_CellClickGrupoFuncional(DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;
            CarregarGrupoDaLinhaSelecionada(dgvDatos.Rows[e.RowIndex]);
        }

        private void dgvDatos_SelectionChangedGrupoFuncional(object sender, EventArgs e)
        {
            if (!_usarFluxoGrupoFuncional) return;
            if (dgvDatos.CurrentRow == null || dgvDatos.CurrentRow.Index < 0) return;
            CarregarGrupoDaLinhaSelecionada(dgvDatos.CurrentRow);
        }

        private void CarregarGrupoDaLinhaSelecionada(DataGridViewRow fila)
        {
            int idGrupo;
            if (!int.TryParse(Convert.ToString(fila.Cells["id_grupo_funcional_tblPrincial"].Value), out idGrupo) || idGrupo <= 0) return;
            if (idGrupo == _idGrupoCarregadoGradeAux) return;

            _idGrupoCarregadoGradeAux = idGrupo;
            txtId.Text = idGrupo.ToString();
            txtDescricao.Text = Convert.ToString(fila.Cells["nome_grupo_funcional_tblPrincial"].Value);

            LANLENOR.GetSetManagement.GetSetGlobal grupo = mclassTblGrupoFuncional.consultarGrupoFuncionalPorId(idGrupo);
            if (grupo != null)
            {
                txtObjetivo.Text = grupo.gf_objetivo ?? "";
                elementList.id_grupo_funcional = idGrupo;

                LANLENOR.Class.complexClass complexClassInstance = new LANLENOR.Class.complexClass();
                LANLENOR.GetSetManagement.GetSetGlobal perm = ResolverPermissaoBotoesCRUD(complexClassInstance,
                    _posicaoMatrizParteSistemaFamiliaMaquina, 1, 1, grupo.id_area_acesso);
                this.tsbAdicinar.Visible = perm.visibilidadeTSBbAdicinar;
                this.tsbAlterar.Visible = perm.visibilidadeTSBAlterar;
                this.tsbExcluir.Visible = perm.visibilidadeTSBExcluir;
                this.tsbExcluirPerm.Visible = perm.visibilidadeTSBExcluirPerm;
                this.tsbRecuperarExcluido.Visible = perm.visibilidadeTSBRecuperarExcluido;
            }

            CarregarUsuariosDoGrupoNaGradeTemporaria(idGrupo);
        }

        #region TabelaTemporariaUsuarios

        private void CarregarUsuariosDoGrupoNaGradeTemporaria(int idGrupo)
        {
            agvTemporariaUsuario.Rows.Clear();
            List<LANLENOR.GetSetManagement.GetSetGlobal> lista = mclassTblGrupoFuncional.consultaUsuariosDoGrupo(idGrupo);
            for (int i = 0; i < lista.Count; i++)
            {
                AdicionarUsuarioNaGradeTemporaria(
                    lista[i].gfu_id_login_password,
                    lista[i].gfu_pessoa_nome,
                    lista[i].gfu_pessoa_sobrenome,
                    lista[i].gfu_pessoa_email,
                    lista[i].gfu_id_area_acesso,
                    lista[i].gfu_aa_nome,
                    lista[i].gfu_nivel);
            }
        }

        private bool AdicionarUsuarioNaGradeTemporaria(int idUsuario, string nome, string sobrenome, string email, int idAreaAcesso, string aaNome, int nivel)
        {
            foreach (DataGridViewRow row in agvTemporariaUsuario.Rows)
            {
                if (Convert.ToString(row.Cells["id"].Value) == idUsuario.ToString())
                    return false;
            }
            agvTemporariaUsuario.Rows.Add(idUsuario, nivel, nome, sobrenome, email, idAreaAcesso, aaNome);
            return true;
        }

        #endregion

        #region SeletorUsuariosGrupoFuncional

        private void btnOpenFrmUsuarioSimples_Click(object sender, EventArgs e)
        {
            AbrirFrmUsuarioSimplesSelecaoMultipla();
        }

        /// <summary>
        /// Abre frmUsuarioSimples no modo light para selecionar e incluir usuarios no grupo funcional (nivel = 0).
        /// O form filho emite o evento usuariosSelecionados (Enter/listagem) e fecha; os usuarios vao para a grade temporaria.
        /// A gravacao na tabela "grupo_funcional_usuario" so ocorre quando o Salvar do form pai e pressionado.
        /// As classes frmUsuarioSimples/frmGrupoFuncional sao compartilhadas - nao mexer nelas (vinculo simples/multiplo preservado).
        /// </summary>
        private void AbrirFrmUsuarioSimplesSelecaoMultipla()
        {
            try
            {
                using (frmUsuarioSimples frmSelecionavel = new frmUsuarioSimples())
                {
                    frmSelecionavel.ModoSelecaoMultipla = true;
                    frmSelecionavel.ExecuteCellDoubleClick = false;
                    frmSelecionavel.ChildFormOpacity = 0.90;
                    frmSelecionavel.PanelEditVisible = false;
                    frmSelecionavel.PanelToolStripVisible = true;
                    frmSelecionavel.usuariosSelecionados += new EventHandler<frmUsuarioSimples.UsuariosSelecionadosEventArgs>(ChildForm_UsuariosSelecionados);
                    frmSelecionavel.ShowDialog(this);
                    frmSelecionavel.usuariosSelecionados -= new EventHandler<frmUsuarioSimples.UsuariosSelecionadosEventArgs>(ChildForm_UsuariosSelecionados);
                }
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao abrir a selecao de usuarios");
            }
        }

        // Recebe os usuarios previamente escolhidos no form filho e os adiciona a grade temporaria (sem regravar).
        private void ChildForm_UsuariosSelecionados(object sender, frmUsuarioSimples.UsuariosSelecionadosEventArgs e)
        {
            if (e == null || e.Usuarios == null) return;

            int qtdIgnoradasDuplicados = 0;
            foreach (frmUsuarioSimples.UsuarioSelecionadoInfo u in e.Usuarios)
            {
                if (!AdicionarUsuarioNaGradeTemporaria(u.IdLoginPassword, u.PessoaNome, u.PessoaSobrenome, u.PessoaEmail, u.IdAreaAcesso, u.AaNome, 0))
                    qtdIgnoradasDuplicados++;
            }

            if (qtdIgnoradasDuplicados > 0)
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_d7271a880d") + qtdIgnoradasDuplicados + LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Remove da grade temporaria as linhas marcadas (seleção por célula/linha ou multi-seleção) ao pressionar Delete.
        /// Opera apenas em memória/interface - a remoção no banco só é aplicada no Salvar.
        /// </summary>
        private void agvTemporariaUsuario_KeyDownRemocao(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Delete) return;

            e.Handled = true;
            List<DataGridViewRow> linhasRemover = new List<DataGridViewRow>();
            foreach (DataGridViewCell cell in agvTemporariaUsuario.SelectedCells)
            {
                if (cell.RowIndex >= 0 && !linhasRemover.Contains(agvTemporariaUsuario.Rows[cell.RowIndex]))
                    linhasRemover.Add(agvTemporariaUsuario.Rows[cell.RowIndex]);
            }
            foreach (DataGridViewRow r in linhasRemover)
                agvTemporariaUsuario.Rows.Remove(r);
        }

        #endregion

        #endregion

        public class GruposSelecionadosEventArgs : EventArgs
        {
            public List<GrupoSelecionadoInfo> Grupos { get; set; }
        }

        public class GrupoSelecionadoInfo
        {
            public int IdGrupoFuncional { get; set; }
            public string NomeGrupoFuncional { get; set; }
            public string Objetivo { get; set; }
        }

        public bool ModoSelecaoMultipla { get; set; }
        public event EventHandler<GruposSelecionadosEventArgs> gruposSelecionados;
        internal static readonly Class.VinculoInternoDef[] _mapaVinculosInternosGrupoFuncional =
        {
            Class.VinculoInternoDef.Direto(Class.LanguageManager.T(""), "arquivo_grupo_funcional", "agf_fk_id_grupo_funcional"),
            Class.VinculoInternoDef.Direto(Class.LanguageManager.T(""), "arquivo_aprovacao_grupo", "aag_fk_id_grupo_funcional"),
        };
        internal static readonly Class.AssociacaoExclusaoDef[] _associacoesExclusaoGrupoFuncional =
        {
            Class.AssociacaoExclusaoDef.Por("grupo_funcional_usuario", "gfu_fk_id_grupo_funcional"),
        };

        private void AplicarModoSelecaoMultiplaSeAtivo()
        {
            if (!ModoSelecaoMultipla)
                return;

            this.dgvDatos.MultiSelect = true;
            this.dgvDatos.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvDatos.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgvDatos_KeyDownSelecaoMultipla);
        }

        private void dgvDatos_KeyDownSelecaoMultipla(object sender, KeyEventArgs e)
        {
            if (!ModoSelecaoMultipla || e.KeyCode != Keys.Return)
                return;

            // Multi seleção usa Enter listar selecionados; duplo clique e coluna Selecionar mantêm envio mesmo durante multi seleção.
            e.Handled = true;
            e.SuppressKeyPress = true;
            EnviarGruposSelecionados();
        }

        private void EnviarGruposSelecionados()
        {
            List<GrupoSelecionadoInfo> lista = new List<GrupoSelecionadoInfo>();
            HashSet<int> ids = new HashSet<int>();

            HashSet<int> linhasSelecionadas = new HashSet<int>();
            foreach (DataGridViewRow fila in dgvDatos.SelectedRows)
                linhasSelecionadas.Add(fila.Index);
            foreach (DataGridViewCell cell in dgvDatos.SelectedCells)
            {
                if (cell.RowIndex >= 0) linhasSelecionadas.Add(cell.RowIndex);
            }

            foreach (int idx in linhasSelecionadas)
            {
                DataGridViewRow fila = dgvDatos.Rows[idx];
                int idGrupo;
                if (!int.TryParse(Convert.ToString(fila.Cells["id_grupo_funcional_tblPrincial"].Value), out idGrupo) || idGrupo <= 0 || ids.Contains(idGrupo)) continue;
                ids.Add(idGrupo);
                lista.Add(new GrupoSelecionadoInfo
                {
                    IdGrupoFuncional = idGrupo,
                    NomeGrupoFuncional = Convert.ToString(fila.Cells["nome_grupo_funcional_tblPrincial"].Value),
                    Objetivo = Convert.ToString(fila.Cells["objetivo_tblPrincial"].Value)
                });
            }

            if (lista.Count == 0)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            gruposSelecionados?.Invoke(this, new GruposSelecionadosEventArgs { Grupos = lista });
            this.Close();
        }

        private List<int> ObterIdsUsuariosGradeTemporaria()
        {
            List<int> ids = new List<int>();
            foreach (DataGridViewRow row in agvTemporariaUsuario.Rows)
            {
                int idUsuario;
                if (int.TryParse(Convert.ToString(row.Cells["id"].Value), out idUsuario) && idUsuario > 0 && !ids.Contains(idUsuario))
                    ids.Add(idUsuario);
            }
            return ids;
        }

        private Dictionary<int, int> ObterUsuariosNiveisGradeTemporaria()
        {
            agvTemporariaUsuario.EndEdit();
            Dictionary<int, int> niveisPorUsuario = new Dictionary<int, int>();
            foreach (DataGridViewRow row in agvTemporariaUsuario.Rows)
            {
                int idUsuario;
                if (int.TryParse(Convert.ToString(row.Cells["id"].Value), out idUsuario) && idUsuario > 0)
                {
                    int nivelUsuario;
                    if (!int.TryParse(Convert.ToString(row.Cells["nivel"].Value), out nivelUsuario))
                        nivelUsuario = 0;

                    if (!niveisPorUsuario.ContainsKey(idUsuario))
                        niveisPorUsuario.Add(idUsuario, nivelUsuario);
                }
            }
            return niveisPorUsuario;
        }

        private bool ValidarDadosGrupoFuncional(bool exigirIdSelecionado)
        {
            if (this.txtDescricao.Text.Trim() == "")
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_a205d38124"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            if (exigirIdSelecionado && this.txtId.Text.Trim() == "")
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_11286bc617"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            return true;
        }

        private void CargarDadosGrupoFuncional()
        {
            if (this.txtId.Text.Trim() != "")
            {
                elementList.id_grupo_funcional = int.Parse(this.txtId.Text.Trim());
            }

            elementList.gf_nome_grupo_funcional = this.txtDescricao.Text.Trim();
            elementList.gf_objetivo = this.txtObjetivo.Text.Trim();
        }

        private void LimparDadosGrupoFuncional()
        {
            this.txtId.Text = "";
            this.txtDescricao.Text = "";
            this.txtObjetivo.Text = "";
            agvTemporariaUsuario.Rows.Clear();
            elementList.id_grupo_funcional = 0;
            _idGrupoCarregadoGradeAux = 0;
        }

        private void AdicionarGrupoFuncional()
        {
            if (!ValidarDadosGrupoFuncional(false))
                return;

            DialogResult iRes = MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_19dbfdaab8"), LANLENOR.Class.LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (iRes != DialogResult.Yes)
                return;

            elementList.id_grupo_funcional = 0;
            this.txtId.Text = "";
            CargarDadosGrupoFuncional();

            if (mclassTblGrupoFuncional.fa_VerificaDuplicadoGrupoFuncional(0, elementList.gf_nome_grupo_funcional))
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("") + elementList.gf_nome_grupo_funcional + LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            int idGrupo = mclassTblGrupoFuncional.agregarGrupoFuncional(elementList, ObterUsuariosNiveisGradeTemporaria());
            if (idGrupo > 0)
            {
                cargar();
                LimparDadosGrupoFuncional();
                return;
            }

            MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void AlterarGrupoFuncional()
        {
            if (!ValidarDadosGrupoFuncional(true))
                return;

            DialogResult iRes = MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_6682612c56"), LANLENOR.Class.LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (iRes != DialogResult.Yes)
                return;

            CargarDadosGrupoFuncional();

            if (mclassTblGrupoFuncional.fa_VerificaDuplicadoGrupoFuncional(elementList.id_grupo_funcional, elementList.gf_nome_grupo_funcional))
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("") + elementList.gf_nome_grupo_funcional + LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (mclassTblGrupoFuncional.alterarGrupoFuncional(elementList, ObterUsuariosNiveisGradeTemporaria()))
            {
                cargar();
                LimparDadosGrupoFuncional();
                return;
            }

            MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void ExcluirGrupoFuncional()
        {
            if (!ValidarDadosGrupoFuncional(true))
                return;

            DialogResult iRes = MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (iRes != DialogResult.Yes)
                return;

            CargarDadosGrupoFuncional();
            if (mclassTblGrupoFuncional.excluirGrupoFuncional(elementList.id_grupo_funcional))
            {
                cargar();
                LimparDadosGrupoFuncional();
                return;
            }

            MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void ExcluirPermanenteGrupoFuncional()
        {
            if (!ValidarDadosGrupoFuncional(true))
                return;

            CargarDadosGrupoFuncional();

            // ------------------------------------------------------------
            // Antes de apagar permanente, mostra o que bloqueia
            // a exclusão em outra tela/cadastro para o usuário agir primeiro.
            // ------------------------------------------------------------
            Class.complexClass complexClassInstance = new Class.complexClass();
            Class.ResultadoConsultaVinculos mResultadoVinculos = complexClassInstance.consultarVinculosInternos(_mapaVinculosInternosGrupoFuncional, elementList.id_grupo_funcional);
            if (mResultadoVinculos.Status != Class.StatusConsultaVinculos.Sucesso)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (mResultadoVinculos.Vinculos.Count > 0)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("") + LANLENOR.Class.LanguageManager.T("") + Class.complexClass.FormatarListaVinculos(mResultadoVinculos.Vinculos), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            DialogResult iRes = MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (iRes != DialogResult.Yes)
                return;

            // Excluir Permanente remove os registros da tabela de associação de usuários ligados ao grupo funcional antes de remover o grupo.
            Class.ResultadoExclusaoPermanente mResultado = complexClassInstance.excluirPermanenteComGuardaVinculos(
                "grupo_funcional",
                "id_grupo_funcional",
                elementList.id_grupo_funcional,
                _mapaVinculosInternosGrupoFuncional,
                _associacoesExclusaoGrupoFuncional);

            if (mResultado.Status == Class.StatusExclusaoPermanente.Sucesso)
            {
                cargar();
                LimparDadosGrupoFuncional();
                return;
            }

            if (mResultado.Status == Class.StatusExclusaoPermanente.BloqueadoPorVinculos)
            {
                string mensagem = mResultado.Vinculos.Count > 0
                    ? LANLENOR.Class.LanguageManager.T("mb_7110f0372c") + Class.complexClass.FormatarListaVinculos(mResultado.Vinculos)
                    : LANLENOR.Class.LanguageManager.T("");
                MessageBox.Show(mensagem, gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (mResultado.Status == Class.StatusExclusaoPermanente.FalhaVerificacao)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void tsbAtualizar_Click(object sender, EventArgs e)
        {
            if (!_usarFluxoGrupoFuncional)
                return;

            cargar(this.txt_buscar.Text.Trim());
        }

        /// <summary>
        /// Recupera um grupo funcional excluído logicamente. Se já existir outro grupo com o mesmo nome,
        /// oferece renomear antes de recuperar ou excluir permanentemente.
        /// </summary>
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            if (!_usarFluxoGrupoFuncional)
                return;

            if (this.txtId.Text.Trim() == "")
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_11286bc617"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            CargarDadosGrupoFuncional();
            int idGrupo = elementList.id_grupo_funcional;

            LANLENOR.GetSetManagement.GetSetGlobal grupo = mclassTblGrupoFuncional.consultarGrupoFuncionalPorId(idGrupo);
            if (grupo == null)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (grupo.gf_excluir != 1)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (!mclassTblGrupoFuncional.fa_VerificaDuplicadoGrupoFuncional(idGrupo, grupo.gf_nome_grupo_funcional))
            {
                DialogResult iRes = MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_a324da4876"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (iRes != DialogResult.Yes)
                    return;

                if (mclassTblGrupoFuncional.recuperarExcluidoGrupoFuncional(idGrupo))
                {
                    cargar();
                    LimparDadosGrupoFuncional();
                    return;
                }

                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Já existe outro grupo com o mesmo nome: Sim = renomear e recuperar, Não = excluir permanente, Cancelar = nada.
            DialogResult escolha = MessageBox.Show(LANLENOR.Class.LanguageManager.T("") + grupo.gf_nome_grupo_funcional + "'.\n" + LANLENOR.Class.LanguageManager.T("") + LANLENOR.Class.LanguageManager.T("") + LANLENOR.Class.LanguageManager.T("") + LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3);
            if (escolha == DialogResult.Yes)
            {
                RenomearERecuperarGrupoFuncional(idGrupo, grupo.gf_nome_grupo_funcional);
                return;
            }

            if (escolha == DialogResult.No)
            {
                ExcluirPermanenteGrupoRecuperacaoBloqueada(idGrupo);
            }
        }

        private void RenomearERecuperarGrupoFuncional(int idGrupo, string nomeAtual)
        {
            string novoNome;
            while (true)
            {
                novoNome = Microsoft.VisualBasic.Interaction.InputBox(LANLENOR.Class.LanguageManager.T("mb_a4837bb624"), gv.GlobalVariables.g_TextoGeralMensagem, nomeAtual, -1, -1).Trim().ToUpper();
                if (novoNome == "")
                    return;

                if (!mclassTblGrupoFuncional.fa_VerificaDuplicadoGrupoFuncional(idGrupo, novoNome))
                    break;

                MessageBox.Show(LANLENOR.Class.LanguageManager.T("") + novoNome + LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            if (mclassTblGrupoFuncional.recuperarExcluidoComNovoNomeGrupoFuncional(idGrupo, novoNome))
            {
                cargar();
                LimparDadosGrupoFuncional();
                return;
            }

            MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void ExcluirPermanenteGrupoRecuperacaoBloqueada(int idGrupo)
        {
            DialogResult iRes = MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (iRes != DialogResult.Yes)
                return;

            if (mclassTblGrupoFuncional.excluirPermanenteGrupoFuncional(idGrupo))
            {
                cargar();
                LimparDadosGrupoFuncional();
                return;
            }

            MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmGrupoFuncional));
            this.pnl_toolStrip = new System.Windows.Forms.Panel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.tssTotalResultado = new System.Windows.Forms.ToolStripSeparator();
            this.tslTotalResultado = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbSair = new System.Windows.Forms.ToolStripButton();
            this.tsbSalvarEnviar = new System.Windows.Forms.ToolStripButton();
            this.tsbGuardar = new System.Windows.Forms.ToolStripButton();
            this.tsbAdicinar = new System.Windows.Forms.ToolStripButton();
            this.tsbAlterar = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluir = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluirPerm = new System.Windows.Forms.ToolStripButton();
            this.tsbRecuperarExcluido = new System.Windows.Forms.ToolStripButton();
            this.tsbAtualizar = new System.Windows.Forms.ToolStripButton();
            this.tsbClear = new System.Windows.Forms.ToolStripButton();
            this.tsbSendUpload = new System.Windows.Forms.ToolStripButton();
            this.dgvDatos = new System.Windows.Forms.DataGridView();
            this.id_grupo_funcional_tblPrincial = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.nome_grupo_funcional_tblPrincial = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.objetivo_tblPrincial = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lbl_buscar = new System.Windows.Forms.Label();
            this.txt_buscar = new System.Windows.Forms.TextBox();
            this.pnl_edt = new System.Windows.Forms.Panel();
            this.btnOpenFrmUsuarioSimples = new System.Windows.Forms.Button();
            this.agvTemporariaUsuario = new System.Windows.Forms.DataGridView();
            this.id = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.nivel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.nome = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sobrenome = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.email = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.agv_id_area_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.area_acesso = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label1 = new System.Windows.Forms.Label();
            this.lbl_Descripcion = new System.Windows.Forms.Label();
            this.txtId = new System.Windows.Forms.TextBox();
            this.txtObjetivo = new System.Windows.Forms.TextBox();
            this.txtDescricao = new System.Windows.Forms.TextBox();
            this.lbl_Identificador = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pnl_toolStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).BeginInit();
            this.pnl_edt.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.agvTemporariaUsuario)).BeginInit();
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
            this.tsbClear,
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
            // tsbAdicinar
            // 
            this.tsbAdicinar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAdicinar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAdicinar.Image = global::LANLENOR.Properties.Resources.agregar;
            resources.ApplyResources(this.tsbAdicinar, "tsbAdicinar");
            this.tsbAdicinar.Name = "tsbAdicinar";
            this.tsbAdicinar.Click += new System.EventHandler(this.tsbAdicinar_Click);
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
            // tsbExcluir
            // 
            this.tsbExcluir.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluir.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluir.Image = global::LANLENOR.Properties.Resources.deletar;
            resources.ApplyResources(this.tsbExcluir, "tsbExcluir");
            this.tsbExcluir.Name = "tsbExcluir";
            this.tsbExcluir.Click += new System.EventHandler(this.tsbExcluir_Click);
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
            // tsbClear
            // 
            this.tsbClear.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbClear.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbClear.Image = global::LANLENOR.Properties.Resources.clear_upload;
            resources.ApplyResources(this.tsbClear, "tsbClear");
            this.tsbClear.Name = "tsbClear";
            this.tsbClear.Click += new System.EventHandler(this.tsbClearUpload_Click);
            // 
            // tsbSendUpload
            // 
            this.tsbSendUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSendUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSendUpload.Image = global::LANLENOR.Properties.Resources.send_upload;
            resources.ApplyResources(this.tsbSendUpload, "tsbSendUpload");
            this.tsbSendUpload.Name = "tsbSendUpload";
            // 
            // dgvDatos
            // 
            this.dgvDatos.AllowUserToAddRows = false;
            this.dgvDatos.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.dgvDatos, "dgvDatos");
            this.dgvDatos.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvDatos.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDatos.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.id_grupo_funcional_tblPrincial,
            this.nome_grupo_funcional_tblPrincial,
            this.objetivo_tblPrincial});
            this.dgvDatos.Name = "dgvDatos";
            this.dgvDatos.ReadOnly = true;
            this.dgvDatos.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDatos_CellClick);
            // 
            // id_grupo_funcional_tblPrincial
            // 
            resources.ApplyResources(this.id_grupo_funcional_tblPrincial, "id_grupo_funcional_tblPrincial");
            this.id_grupo_funcional_tblPrincial.Name = "id_grupo_funcional_tblPrincial";
            this.id_grupo_funcional_tblPrincial.ReadOnly = true;
            // 
            // nome_grupo_funcional_tblPrincial
            // 
            resources.ApplyResources(this.nome_grupo_funcional_tblPrincial, "nome_grupo_funcional_tblPrincial");
            this.nome_grupo_funcional_tblPrincial.Name = "nome_grupo_funcional_tblPrincial";
            this.nome_grupo_funcional_tblPrincial.ReadOnly = true;
            // 
            // objetivo_tblPrincial
            // 
            resources.ApplyResources(this.objetivo_tblPrincial, "objetivo_tblPrincial");
            this.objetivo_tblPrincial.Name = "objetivo_tblPrincial";
            this.objetivo_tblPrincial.ReadOnly = true;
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
            this.pnl_edt.Controls.Add(this.btnOpenFrmUsuarioSimples);
            this.pnl_edt.Controls.Add(this.label1);
            this.pnl_edt.Controls.Add(this.lbl_Descripcion);
            this.pnl_edt.Controls.Add(this.txtId);
            this.pnl_edt.Controls.Add(this.txtObjetivo);
            this.pnl_edt.Controls.Add(this.txtDescricao);
            this.pnl_edt.Controls.Add(this.lbl_Identificador);
            resources.ApplyResources(this.pnl_edt, "pnl_edt");
            this.pnl_edt.Name = "pnl_edt";
            // 
            // btnOpenFrmUsuarioSimples
            // 
            resources.ApplyResources(this.btnOpenFrmUsuarioSimples, "btnOpenFrmUsuarioSimples");
            this.btnOpenFrmUsuarioSimples.Name = "btnOpenFrmUsuarioSimples";
            this.btnOpenFrmUsuarioSimples.UseVisualStyleBackColor = true;
            this.btnOpenFrmUsuarioSimples.Click += new System.EventHandler(this.btnOpenFrmUsuarioSimples_Click);
            // 
            // agvTemporariaUsuario
            // 
            this.agvTemporariaUsuario.AllowUserToAddRows = false;
            this.agvTemporariaUsuario.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.agvTemporariaUsuario, "agvTemporariaUsuario");
            this.agvTemporariaUsuario.BackgroundColor = System.Drawing.SystemColors.Window;
            this.agvTemporariaUsuario.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.agvTemporariaUsuario.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.id,
            this.nivel,
            this.nome,
            this.sobrenome,
            this.email,
            this.agv_id_area_acesso,
            this.area_acesso});
            this.agvTemporariaUsuario.Name = "agvTemporariaUsuario";
            // 
            // id
            // 
            resources.ApplyResources(this.id, "id");
            this.id.Name = "id";
            this.id.ReadOnly = true;
            // 
            // nivel
            // 
            resources.ApplyResources(this.nivel, "nivel");
            this.nivel.Name = "nivel";
            // 
            // nome
            // 
            resources.ApplyResources(this.nome, "nome");
            this.nome.Name = "nome";
            this.nome.ReadOnly = true;
            // 
            // sobrenome
            // 
            resources.ApplyResources(this.sobrenome, "sobrenome");
            this.sobrenome.Name = "sobrenome";
            this.sobrenome.ReadOnly = true;
            // 
            // email
            // 
            resources.ApplyResources(this.email, "email");
            this.email.Name = "email";
            this.email.ReadOnly = true;
            // 
            // agv_id_area_acesso
            // 
            resources.ApplyResources(this.agv_id_area_acesso, "agv_id_area_acesso");
            this.agv_id_area_acesso.Name = "agv_id_area_acesso";
            this.agv_id_area_acesso.ReadOnly = true;
            // 
            // area_acesso
            // 
            resources.ApplyResources(this.area_acesso, "area_acesso");
            this.area_acesso.Name = "area_acesso";
            this.area_acesso.ReadOnly = true;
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
            // txtId
            // 
            resources.ApplyResources(this.txtId, "txtId");
            this.txtId.Name = "txtId";
            this.txtId.ReadOnly = true;
            // 
            // txtObjetivo
            // 
            resources.ApplyResources(this.txtObjetivo, "txtObjetivo");
            this.txtObjetivo.Name = "txtObjetivo";
            this.txtObjetivo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_Descricao_KeyPress);
            // 
            // txtDescricao
            // 
            resources.ApplyResources(this.txtDescricao, "txtDescricao");
            this.txtDescricao.Name = "txtDescricao";
            this.txtDescricao.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_Descricao_KeyPress);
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
            this.panel1.Controls.Add(this.agvTemporariaUsuario);
            this.panel1.Controls.Add(this.lbl_buscar);
            this.panel1.Controls.Add(this.txt_buscar);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // frmGrupoFuncional
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnl_toolStrip);
            this.Controls.Add(this.pnl_edt);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmGrupoFuncional";
            this.Opacity = 0.95D;
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.frmGrupoFuncional_Load);
            this.pnl_toolStrip.ResumeLayout(false);
            this.pnl_toolStrip.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).EndInit();
            this.pnl_edt.ResumeLayout(false);
            this.pnl_edt.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.agvTemporariaUsuario)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        public static int ROW_HEIGTH= 20;
        private int _idGrupoCarregadoGradeAux = 0;
        private IContainer components;
        private ToolStrip toolStrip1;
        private ToolStripProgressBar toolStripProgressBar;
        private ToolStripLabel toolStripLabel;
        private ToolStripLabel tslTotalResultado;
        private ToolStripSeparator tssTotalResultado;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton tsbSair;
        private ToolStripButton tsbSalvarEnviar;
        private ToolStripButton tsbGuardar;
        private ToolStripButton tsbAdicinar;
        private ToolStripButton tsbSendUpload;
        private ToolStripButton tsbClear;
        private DataGridView dgvDatos;
        private Label lbl_buscar;
        private TextBox txt_buscar;
        private Panel pnl_edt;
        private Label lbl_Descripcion;
        private TextBox txtId;
        private TextBox txtDescricao;
        private Label lbl_Identificador;
        private Panel pnl_toolStrip;
        private ToolStripButton tsbAlterar;
        private ToolStripButton tsbExcluir;
        private Label label1;
        private TextBox txtObjetivo;
        private Panel panel1;
        private ToolStripButton tsbExcluirPerm;
        private DataGridView agvTemporariaUsuario;
        private Button btnOpenFrmUsuarioSimples;
        private ToolStripButton tsbRecuperarExcluido;
        private ToolStripButton tsbAtualizar;
        private DataGridViewTextBoxColumn id;
        private DataGridViewTextBoxColumn nivel;
        private DataGridViewTextBoxColumn nome;
        private DataGridViewTextBoxColumn sobrenome;
        private DataGridViewTextBoxColumn email;
        private DataGridViewTextBoxColumn agv_id_area_acesso;
        private DataGridViewTextBoxColumn area_acesso;
        private DataGridViewTextBoxColumn id_grupo_funcional_tblPrincial;
        private DataGridViewTextBoxColumn nome_grupo_funcional_tblPrincial;
        private DataGridViewTextBoxColumn objetivo_tblPrincial;
    }
}
