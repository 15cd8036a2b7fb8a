using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LANLENOR
{
    public partial class frmFamiliaProduto : Form, LANLENOR.Class.IFormularioTraduzivel
    {

        // LANLENOR GetSetGlobal
        classTablesFamiliaProduto mclassTblFamiliaProduto;
        LANLENOR.GetSetManagement.GetSetGlobal elementList;
        //GetSetGlobal
        List<LANLENOR.GetSetManagement.GetSetGlobal> vGetSetG = new List<LANLENOR.GetSetManagement.GetSetGlobal>();

        //DATA GRID ROW HEIGHT
        public static int ROW_HEIGTH = 20;

        /// <summary>
        /// Vínculos internos desta família de produto. Compartilhado entre a verificação e
        /// a exclusão em <c>tsbExcluirPerm_Click</c>. Usa semântica DIRETA (contagem
        /// intersistema por coluna bruta). Cada entrada cita a coluna correspondente de
        /// cada tabela consumidora: <c>codigo_produto.cp_fk_id_familia_produto</c>,
        /// <c>arquivo.arquivo_fk_id_familia_produto</c> e
        /// <c>desenho_tecnico.desenho_fk_id_familia_produto</c>.
        /// </summary>
        private static readonly Class.VinculoInternoDef[] _mapaVinculosInternosFamiliaProduto = new[]
        {
            Class.VinculoInternoDef.Direto(
                Class.LanguageManager.T("RO_Familia_Codigo_Label"),
                "codigo_produto", "cp_fk_id_familia_produto"),
            Class.VinculoInternoDef.Direto(
                Class.LanguageManager.T("RO_Familia_Arquivo_Label"),
                "arquivo", "arquivo_fk_id_familia_produto"),
            Class.VinculoInternoDef.Direto(
                Class.LanguageManager.T("RO_Familia_Desenho_Label"),
                "desenho_tecnico", "desenho_fk_id_familia_produto")
        };

        public frmFamiliaProduto()
        {
            InitializeComponent();
            LANLENOR.Class.complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);
            dgvDatos.CellDoubleClick += dgv_CellDoubleClick;
            mclassTblFamiliaProduto = new classTablesFamiliaProduto();
            elementList = new LANLENOR.GetSetManagement.GetSetGlobal();
            vGetSetG = new List<LANLENOR.GetSetManagement.GetSetGlobal>();
        }

        // Caches de permissao CRUD e ranking por id_area_acesso.
        private Dictionary<int, LANLENOR.GetSetManagement.GetSetGlobal> _cachePermissaoCRUDPorAreaAcesso = new Dictionary<int, LANLENOR.GetSetManagement.GetSetGlobal>();
        private Dictionary<int, int> _cachePosicaoRankingPorAreaAcesso = new Dictionary<int, int>();

        // Virtualizacao de linhas do DataGridView para reduzir custo de renderizacao.
        private bool _virtualModoAtivo = true;
        private bool _virtualModoEventosRegistrados;
        private List<object[]> _cacheLinhasGrid = new List<object[]>();
        private List<System.Drawing.Color> _cacheCoresLinhas = new List<System.Drawing.Color>();

        // Debouncing de busca para reducir consultas ao banco durante digitacao.
        // Mantem o valor digitado no indicador imediatamente e executa cargar(...) ao fim do intervalo de inatividade.
        private System.Windows.Forms.Timer _debounceBuscaTimer;
        private string _debounceUltimoTexto = string.Empty;
        private const int DEBOUNCE_BUSCA_INTERVALO_MS = 300;

        // Carga paginada virtual para reduzir memoria em bases grandes.
        private bool _modoPaginado = true;
        private bool _modoAssincrono = true;
        private const int _pageSizeVirtual = 200;
        private int _totalRegistrosPaginado;

        private readonly object _lockCargaVirtual = new object();
        private int _geracaoCargaVirtual;
        private string _filtroPendenteVirtual = "";
        private bool _cargaVirtualEmAndamento;
        private bool _formEncerradoVirtual;
        private classTablesFamiliaProduto mclassFamiliaProdutoAsync = new classTablesFamiliaProduto();

        // Posicao no matriz usada em ParteSistema ("Familia de Produto").
        private const int _posicaoMatrizParteSistemaFamiliaProduto = 4;

        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }
        // Flag publico para suprimir o evento CellDoubleClick quando o usuario pressiona a seta de
        // expansao do nodo na coluna pai do DataGridView. Com o padrao true o comportamento
        // de selecao por duplo clique e preservado.
        public bool ExecuteCellDoubleClick { get; set; } = true;

        private void frmFamiliaProduto_Load(object sender, EventArgs e)
        {
            //Habilita virtualModo antes da carga inicial para reduzir consumo de memoria.
            AplicarOtimizacoesVisuaisDgv();
            ConfigurarVirtualModeSeAtivo();
            InicializarDebounceBusca();

            cargarBotao(); //Carregamento precoce
            cargar("");

            if (ChildFormOpacity > 0)
            {
                Opacity = ChildFormOpacity;
                pnl_edt.Visible = PanelEditVisible;
                pnl_toolStrip.Visible = PanelToolStripVisible;
            }

            RemoverBotoesGravacaoSeletor();
        }

        /// <summary>
        /// No modo seletor (ChildFormOpacity > 0), os 8 botoes de gravacao da
        /// ToolStrip do filho sao redundantes com os da ToolStrip do pai e sao removidos
        /// em tempo de execucao, preservando integralmente o comportamento no modo
        /// independente (menu / aba), em que ChildFormOpacity permanece no default (0).
        /// </summary>
        private void RemoverBotoesGravacaoSeletor()
        {
            if (ChildFormOpacity <= 0)
            {
                return; // modo independente (menu / aba): preserva o comportamento atual do frmFamiliaProduto.
            }

            foreach (ToolStripItem btn in new ToolStripItem[]
            {
                tsbAdicinar,
                tsbAlterar,
                tsbExcluir,
                tsbExcluirPerm,
                tsbRecuperarExcluido,
                tsbSalvarEnviar,
                tsbGuardar,
                tsbSendUpload
            })
            {
                if (btn != null && toolStrip1.Items.Contains(btn))
                {
                    toolStrip1.Items.Remove(btn);
                }
            }
        }

        // INICIO DO BLOCO DE CODIGO PARA COLOCAR NA OPCAO 'CONTROLE DE ACESSO'

        // Carrega os botões conforme permissões
        private void cargarBotao()
        {
            // Chamada do método para verificar as permissões de Salvar, Salvar e Enviar, Guardar, Alterar e Excluir para cada usuário
            // Obtém as permissões com base nos inputs: área e posição (ler/executar)
            int posicaoIDFomularioMatrizParteSistema = _posicaoMatrizParteSistemaFamiliaProduto;
            int posicaoColunaLeituraPermissaoSistema = 1;//1    Leitura
            int posicaoColunaLeituraPostoAcesso = 1;//1          Leitura
            int idAreaAcesso = gv.GlobalVariables.g_IdAreaAcesso;
            LANLENOR.GetSetManagement.GetSetGlobal _Data = ResolverPermissaoCRUDPorAreaAcesso(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema, posicaoColunaLeituraPostoAcesso, idAreaAcesso);

            // Atribuição e configuração da visibilidade dos botões
            tsbAdicinar.Visible = _Data.visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = _Data.visibilidadeTSBAlterar;
            tsbExcluir.Visible = _Data.visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = _Data.visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = _Data.visibilidadeTSBRecuperarExcluido;
        }

        /// <summary>
        /// Encapsula a consulta de permissao CRUD por (area de acesso, ParteSistema),
        /// reaproveitando o dicionario por id_area_acesso em <see cref="_cachePermissaoCRUDPorAreaAcesso"/>.
        /// Evita recalcular <c>getVisibilidadeBotoesCRUDSistema</c>
        /// a cada celula clicada de uma area de acesso repetida e a cada Load do form.
        /// </summary>
        private LANLENOR.GetSetManagement.GetSetGlobal ResolverPermissaoCRUDPorAreaAcesso(
            int posicaoIDFomularioMatrizParteSistema,
            int posicaoColunaLeituraPermissaoSistema,
            int posicaoColunaLeituraPostoAcesso,
            int idAreaAcesso)
        {
            // Cache hit antes de instanciar complexClass: evita alocacao desnecessaria em cenarios repetidos.
            if (_cachePermissaoCRUDPorAreaAcesso.TryGetValue(idAreaAcesso, out var dataCacheada))
            {
                return dataCacheada;
            }

            var complexClassInstance = new LANLENOR.Class.complexClass();
            var data = complexClassInstance.getVisibilidadeBotoesCRUDSistema(
                posicaoIDFomularioMatrizParteSistema,
                posicaoColunaLeituraPermissaoSistema,
                posicaoColunaLeituraPostoAcesso,
                idAreaAcesso);

            _cachePermissaoCRUDPorAreaAcesso[idAreaAcesso] = data;
            return data;
        }

        /// <summary>
        /// Preaquecimento do cache de permissao CRUD aproveitando o lote ja carregado em
        /// <c>vGetSetG</c>. Executado ao final de <c>cargar</c> para amortizar a primeira consulta agrupada por
        /// area de acesso em vez de fazê-la sob demanda no primeiro <c>CellClick</c>.
        /// </summary>
        private void PreaquecerCachePermissaoCRUD(List<LANLENOR.GetSetManagement.GetSetGlobal> listaElementos)
        {
            if (listaElementos == null)
            {
                return;
            }

            int posicaoIDFomularioMatrizParteSistema = _posicaoMatrizParteSistemaFamiliaProduto;
            int posicaoColunaLeituraPermissaoSistema = 1;
            int posicaoColunaLeituraPostoAcesso = 1;

            for (int i = 0; i < listaElementos.Count; i++)
            {
                int idAreaAcesso = listaElementos[i].id_area_acesso;
                if (_cachePermissaoCRUDPorAreaAcesso.ContainsKey(idAreaAcesso))
                {
                    continue;
                }
                ResolverPermissaoCRUDPorAreaAcesso(
                    posicaoIDFomularioMatrizParteSistema,
                    posicaoColunaLeituraPermissaoSistema,
                    posicaoColunaLeituraPostoAcesso,
                    idAreaAcesso);
            }
        }

        /// <summary>
        /// Encapsula a consulta de ranking por area de acesso (<c>ObterPosicaoRanking</c>,
        /// usada em cargar), reaproveitando o dicionario por
        /// id_area_acesso para evitar recomputo a cada linha.
        /// </summary>
        private int ResolverPosicaoRankingPorAreaAcesso(int idAreaAcesso)
        {
            if (_cachePosicaoRankingPorAreaAcesso.TryGetValue(idAreaAcesso, out var posicaoCacheada))
            {
                return posicaoCacheada;
            }

            var complexClassInstance = new LANLENOR.Class.complexClass();
            int posicao = complexClassInstance.ObterPosicaoRanking(idAreaAcesso);
            _cachePosicaoRankingPorAreaAcesso[idAreaAcesso] = posicao;
            return posicao;
        }

        // FIM DO BLOCO DE CODIGO PARA COLOCAR NA OPCAO 'CONTROLE DE ACESSO'

        //INICIO DO MÉTODO DE CONTROLE DE EVENTOS

        /// <summary>
        /// Habilita DoubleBuffered e ajusta configuracoes do DataGridView para paint mais leve.
        /// </summary>
        private void AplicarOtimizacoesVisuaisDgv()
        {
            try
            {
                typeof(System.Windows.Forms.DataGridView).InvokeMember(
                    "DoubleBuffered",
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.SetProperty,
                    null,
                    dgvDatos,
                    new object[] { true });
            }
            catch (Exception ex)
            {
                Console.WriteLine("Falha ao habilitar DoubleBuffered no dgvDatos: " + ex.Message);
            }

            dgvDatos.RowTemplate.Height = ROW_HEIGTH;
        }

        /// <summary>
        /// Registra eventos do VirtualMode apenas se o flag estiver ativo.
        /// Com o flag desligado, o grid opera exatamente como a versao atual.
        /// </summary>
        private void ConfigurarVirtualModeSeAtivo()
        {
            if (!_virtualModoAtivo)
            {
                return;
            }

            if (!_virtualModoEventosRegistrados)
            {
                dgvDatos.VirtualMode = true;
                dgvDatos.CellValueNeeded += DgvDatos_CellValueNeeded;
                dgvDatos.RowPrePaint += DgvDatos_RowPrePaint;
                this.FormClosed += frmFamiliaProduto_FormClosedVirtual;
                _virtualModoEventosRegistrados = true;
            }
        }

        /// <summary>
        /// Zera cache e linhas antes de uma nova carga.
        /// </summary>
        private void PrepararCacheGridFamiliaProdutoSeAtivo()
        {
            if (!_virtualModoAtivo)
            {
                return;
            }

            if (dgvDatos.RowCount > 0)
            {
                dgvDatos.RowCount = 0;
            }
            _cacheLinhasGrid.Clear();
            _cacheCoresLinhas.Clear();
        }

        /// <summary>
        /// Adiciona uma linha ao cache em memoria (chamado pelo fluxo de carga quando filtro passa).
        /// </summary>
        private void AdicionarLinhaAoCacheFamiliaProduto(object[] valores, System.Drawing.Color cor)
        {
            _cacheLinhasGrid.Add(valores);
            _cacheCoresLinhas.Add(cor);
        }

        /// <summary>
        /// Aplica o cache acumulado no grid apos o final do laco de carga.
        /// </summary>
        private void AplicarCacheNoGridSeAtivo()
        {
            if (!_virtualModoAtivo)
            {
                return;
            }

            dgvDatos.RowCount = _cacheLinhasGrid.Count;
            dgvDatos.Invalidate();
        }

        /// <summary>
        /// Handler de VirtualMode — fornece o valor da celula em <c>(e.RowIndex, e.ColumnIndex)</c>.
        /// </summary>
        private void DgvDatos_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (!_virtualModoAtivo)
            {
                return;
            }

            if (e.RowIndex < 0 || e.RowIndex >= _cacheLinhasGrid.Count)
            {
                return;
            }

            object[] valores = _cacheLinhasGrid[e.RowIndex];
            if (valores == null || e.ColumnIndex < 0 || e.ColumnIndex >= valores.Length)
            {
                return;
            }

            e.Value = valores[e.ColumnIndex];
        }

        /// <summary>
        /// Aplica cor de fundo da linha apenas quando difere do valor atual,
        /// reduzindo invalidacoes desnecessarias durante o scroll.
        /// </summary>
        private void DgvDatos_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            if (!_virtualModoAtivo)
            {
                return;
            }

            if (e.RowIndex < 0 || e.RowIndex >= _cacheCoresLinhas.Count)
            {
                return;
            }

            System.Drawing.Color cor = _cacheCoresLinhas[e.RowIndex];
            if (dgvDatos.Rows[e.RowIndex].DefaultCellStyle.BackColor != cor)
            {
                dgvDatos.Rows[e.RowIndex].DefaultCellStyle.BackColor = cor;
            }
        }

        /// <summary>
        /// Inicializa o timer de debounce da busca.
        /// Cada <c>tick</c> do timer dispara <c>cargar(texto)</c> com o ultimo valor observado,
        /// evitando consultas em cada pressionamento de tecla.
        /// </summary>
        private void InicializarDebounceBusca()
        {
            _debounceBuscaTimer = new System.Windows.Forms.Timer();
            _debounceBuscaTimer.Interval = DEBOUNCE_BUSCA_INTERVALO_MS;
            _debounceBuscaTimer.Tick += DebounceBuscaTimer_Tick;
        }

        private void DebounceBuscaTimer_Tick(object sender, EventArgs e)
        {
            _debounceBuscaTimer.Stop();
            cargar(_debounceUltimoTexto);
        }

        private bool DeveUsarCargaPaginadaVirtual()
        {
            return _virtualModoAtivo && _modoPaginado;
        }

        private void cargarVirtualFamiliaProduto(string filtro)
        {
            PrepararCacheGridFamiliaProdutoSeAtivo();
            dgvDatos.Refresh();
            vGetSetG.Clear();
            toolStripProgressBar.Value = 0;
            toolStripLabel.Text = "0%";
            tslTotalResultado.Text = LANLENOR.Class.LanguageManager.T("comum_total_prefijo") + "0";

            if (_modoAssincrono)
            {
                cargarVirtualAssincrono(filtro);
                return;
            }

            cargarVirtualPaginado(filtro);
        }

        private void cargarVirtualPaginado(string filtro)
        {
            var rankingPorAreaAcesso = new Dictionary<int, int>();
            var complexClassInstance = new LANLENOR.Class.complexClass();

            _totalRegistrosPaginado = mclassTblFamiliaProduto.consultaGetSetGlobalCount(filtro);
            Console.WriteLine("frmFamiliaProduto: carga paginada sincrona, total bruto = " + _totalRegistrosPaginado);

            int offsetAtual = 0;
            List<LANLENOR.GetSetManagement.GetSetGlobal> pagina;
            do
            {
                pagina = mclassTblFamiliaProduto.consultaGetSetGlobalPaginadoStr(offsetAtual, _pageSizeVirtual, filtro);
                if (pagina.Count == 0) break;

                ProcessarPaginaFamiliaProduto(pagina, offsetAtual, rankingPorAreaAcesso, complexClassInstance);

                vGetSetG.AddRange(pagina);
                offsetAtual += pagina.Count;
            }
            while (pagina.Count >= _pageSizeVirtual);

            AplicarCacheNoGridSeAtivo();
            PreaquecerCachePermissaoCRUD(vGetSetG);

            toolStripProgressBar.Value = 100;
            toolStripLabel.Text = "100%";
            tslTotalResultado.Text = LANLENOR.Class.LanguageManager.T("comum_total_prefijo") + _cacheLinhasGrid.Count.ToString();
        }

        /// <summary>
        /// Helper do fluxo sincrono:
        /// para cada item da pagina, resolve ranking + visibilidade e acumula a linha no cache.
        /// </summary>
        private void ProcessarPaginaFamiliaProduto(
            List<LANLENOR.GetSetManagement.GetSetGlobal> pagina,
            int offset,
            Dictionary<int, int> rankingPorAreaAcesso,
            LANLENOR.Class.complexClass complexClassInstance)
        {
            for (int i = 0; i < pagina.Count; i++)
            {
                var item = pagina[i];
                int indiceGlobal = offset + i;
                int idAreaAcesso = item.id_area_acesso;
                if (!rankingPorAreaAcesso.TryGetValue(idAreaAcesso, out int posicaoRanking))
                {
                    posicaoRanking = complexClassInstance.ObterPosicaoRanking(idAreaAcesso);
                    rankingPorAreaAcesso[idAreaAcesso] = posicaoRanking;
                }

                int excluir = item.fprod_excluir;
                int ativo = item.fprod_ativo;
                int rowsCount = _cacheLinhasGrid.Count;

                var data = complexClassInstance.getVisibilidadeLinhaDataGrid(indiceGlobal, posicaoRanking, excluir, ativo, rowsCount, _posicaoMatrizParteSistemaFamiliaProduto);
                if (data.visibilidadeLinhaDataGrid == 1)
                {
                    AdicionarLinhaAoCacheFamiliaProduto(MontarLinhaCacheFamiliaProduto(item), data.statusLinhaColor);
                }
            }
        }

        private object[] MontarLinhaCacheFamiliaProduto(LANLENOR.GetSetManagement.GetSetGlobal item)
        {
            return new object[]
            {
                item.id_familia_produto,
                item.fprod_nome,
                item.id_area_acesso,
                item.id_posto_acesso,
                item.id_grupo_acesso
            };
        }

        // ─── Carga virtual assincrona (Task.Run + Invoke incremental) ───
        // As 3 variantes (familia, grupo, subgrupo produto) implementam algo
        // estruturalmente equivalente: mantenha os tres blocos sincronizados quando
        // alterar regras de agendamento, geracao, progresso ou apply incremental.
        private void cargarVirtualAssincrono(string filtro)
        {
            if (!dgvDatos.IsHandleCreated)
            {
                cargarVirtualPaginado(filtro);
                return;
            }

            bool deveIniciarWorker = false;
            lock (_lockCargaVirtual)
            {
                if (_formEncerradoVirtual) return;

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
                Task.Run(new Action(ExecutarCargaVirtualWorker));
            }
        }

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
                Console.WriteLine("Falha na carga assincrona do grid de familia de produto: " + ex.Message);
                lock (_lockCargaVirtual) { _cargaVirtualEmAndamento = false; }
            }
        }

        private void ProcessarCargaCompletaAssincrona(string filtro, int geracao)
        {
            var rankingPorAreaAcesso = new Dictionary<int, int>();
            var complexClassInstance = new LANLENOR.Class.complexClass();
            int total = mclassFamiliaProdutoAsync.consultaGetSetGlobalCount(filtro);

            AtualizarProgressoCargaVirtual(5, geracao);

            int offset = 0;
            int linhasAplicadas = 0;
            List<LANLENOR.GetSetManagement.GetSetGlobal> pagina;
            do
            {
                lock (_lockCargaVirtual) { if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual) return; }

                pagina = mclassFamiliaProdutoAsync.consultaGetSetGlobalPaginadoStr(offset, _pageSizeVirtual, filtro);
                if (pagina.Count == 0) break;

                double fetchPercent = 5 + (90.0 * offset / Math.Max(1, total));
                double processPercent = 90.0 * pagina.Count / Math.Max(1, total);
                AtualizarProgressoCargaVirtual((int)(fetchPercent + processPercent * 0.2), geracao);

                var linhas = new List<object[]>(pagina.Count);
                var cores = new List<System.Drawing.Color>(pagina.Count);

                for (int i = 0; i < pagina.Count; i++)
                {
                    var item = pagina[i];
                    int indiceGlobal = offset + i;
                    int idAreaAcesso = item.id_area_acesso;
                    if (!rankingPorAreaAcesso.TryGetValue(idAreaAcesso, out int posicao))
                    {
                        posicao = complexClassInstance.ObterPosicaoRanking(idAreaAcesso);
                        rankingPorAreaAcesso[idAreaAcesso] = posicao;
                    }

                    var data = complexClassInstance.getVisibilidadeLinhaDataGrid(indiceGlobal, posicao, item.fprod_excluir, item.fprod_ativo, linhasAplicadas, _posicaoMatrizParteSistemaFamiliaProduto);
                    if (data.visibilidadeLinhaDataGrid == 1)
                    {
                        linhas.Add(MontarLinhaCacheFamiliaProduto(item));
                        cores.Add(data.statusLinhaColor);
                        linhasAplicadas++;
                    }
                }

                AplicarPaginaVirtualNaUI(linhas, cores, pagina, geracao);
                AtualizarProgressoCargaVirtual((int)(fetchPercent + processPercent), geracao);
                offset += pagina.Count;
            }
            while (pagina.Count >= _pageSizeVirtual);

            AtualizarProgressoCargaVirtual(100, geracao);
        }

        private void AplicarPaginaVirtualNaUI(List<object[]> linhas, List<System.Drawing.Color> cores, List<LANLENOR.GetSetManagement.GetSetGlobal> paginaOrigem, int geracao)
        {
            if (!dgvDatos.IsHandleCreated || dgvDatos.IsDisposed) return;
            try
            {
                dgvDatos.BeginInvoke((MethodInvoker)delegate
                {
                    lock (_lockCargaVirtual) { if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual) return; }
                    int indiceInicio = _cacheLinhasGrid.Count;
                    _cacheLinhasGrid.AddRange(linhas);
                    _cacheCoresLinhas.AddRange(cores);
                    vGetSetG.AddRange(paginaOrigem);
                    dgvDatos.RowCount = _cacheLinhasGrid.Count;
                    for (int r = indiceInicio; r < dgvDatos.RowCount; r++)
                    {
                        dgvDatos.InvalidateRow(r);
                    }
                    tslTotalResultado.Text = LANLENOR.Class.LanguageManager.T("comum_total_prefijo") + _cacheLinhasGrid.Count.ToString();
                    PreaquecerCachePermissaoCRUD(paginaOrigem);
                });
            }
            catch (ObjectDisposedException objEx)
            {
                Console.WriteLine("Apply de pagina virtual ignorado (objeto descartado): " + objEx.Message);
            }
            catch (InvalidOperationException invEx)
            {
                Console.WriteLine("Apply de pagina virtual ignorado (UI indisponivel): " + invEx.Message);
            }
        }

        private void AtualizarProgressoCargaVirtual(int percentual, int geracao)
        {
            if (percentual < 0) percentual = 0;
            if (percentual > 100) percentual = 100;

            if (!this.IsHandleCreated || this.IsDisposed) return;
            try
            {
                this.BeginInvoke((MethodInvoker)delegate
                {
                    lock (_lockCargaVirtual) { if (_formEncerradoVirtual || geracao != _geracaoCargaVirtual) return; }

                    if (toolStripProgressBar.Value != percentual)
                    {
                        toolStripProgressBar.Value = percentual;
                    }
                    toolStripLabel.Text = percentual + "%";
                });
            }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }

        private void frmFamiliaProduto_FormClosedVirtual(object sender, FormClosedEventArgs e)
        {
            lock (_lockCargaVirtual) { _formEncerradoVirtual = true; }
        }

        private void dgv_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Suprime este handler quando o flag sinaliza que a seta de expansao do nodo pai
            // foi o que disparou o evento.
            if (!ExecuteCellDoubleClick)
            {
                return;
            }

            // Verifica se o clique foi em uma linha válida e não no cabeçalho
            // e = -1 é o cabeçalho e = 0 é a primeira linha
            if (e.RowIndex >= 0)
            {
                // Obtém os valores das células na linha clicada
                string value1 = dgvDatos.Rows[e.RowIndex].Cells[0].Value.ToString();
                string value2 = dgvDatos.Rows[e.RowIndex].Cells[1].Value.ToString();

                // Passa o evento para o formulário assinante
                OnClientSelected(new ClientSelectedEventArgs
                {
                    dgvCell_0 = value1,
                    dgvCell_1 = value2
                });

                this.Close(); // Fecha o formulário
            }
        }

        // Define o evento
        public event ClientSelectedEventHandler rowSelected;

        // Classe para passar os dados do evento
        public class ClientSelectedEventArgs : EventArgs
        {
            public string dgvCell_0 { get; set; }
            public string dgvCell_1 { get; set; }
        }

        // Método para disparar o evento
        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            rowSelected?.Invoke(this, e);
        }

        // Delegate que define a assinatura do método do evento
        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);

        // INICIO DOS MÉTODOS DE CONTROLE DE EVENTOS

        private void cargar(string filtro = "")
        {
            // Carga paginada virtual quando habilitado.
            if (DeveUsarCargaPaginadaVirtual())
            {
                cargarVirtualFamiliaProduto(filtro);
                return;
            }

            int excluir = 0;
            int ativo = 0;

            // Prepara cache virtual antes de iniciar a carga.
            if (_virtualModoAtivo)
            {
                PrepararCacheGridFamiliaProdutoSeAtivo();
            }
            else
            {
                dgvDatos.Rows.Clear();
            }

            dgvDatos.Refresh();
            vGetSetG.Clear();
            vGetSetG = mclassTblFamiliaProduto.consulta(filtro);

            LANLENOR.Class.complexClass complexClassInstance = new LANLENOR.Class.complexClass();
            for (int i = 0; i < vGetSetG.Count(); i++)
            {
                //#Data Grid Line Heigth
                dgvDatos.RowTemplate.Height = ROW_HEIGTH;

                //Ranking de acesso
                int idAreaAcesso = vGetSetG[i].id_area_acesso;
                int posicaoRanking = ResolverPosicaoRankingPorAreaAcesso(idAreaAcesso);

                //Ativa ou Inativa a linha do DataGrid
                var _dataGetGlobal = vGetSetG[i];

                //Lista de Excluidos na Tabela
                excluir = vGetSetG[i].fprod_excluir;
                //Lista de Excluidos no Registro
                ativo = vGetSetG[i].fprod_ativo;

                // Usa rowsCount do cache quando virtual mode ativo, evitando acesso a dgvDatos.Rows.RowCount por iteracao.
                int rowsCount = _virtualModoAtivo ? _cacheLinhasGrid.Count : dgvDatos.Rows.Count;

                //Recupera a painel de identificaçao do status pela cor do background da linha do grid
                var _dataGetSetGlobal = complexClassInstance.getVisibilidadeLinhaDataGrid(i, posicaoRanking, excluir, ativo, rowsCount, _posicaoMatrizParteSistemaFamiliaProduto);
                if (_dataGetSetGlobal.visibilidadeLinhaDataGrid == 1)
                {
                    if (_virtualModoAtivo)
                    {
                        // Armazena em cache em vez de inserir direto no dgvDatos.Rows.
                        object[] valoresLinha = new object[]
                        {
                            _dataGetGlobal.id_familia_produto,
                            _dataGetGlobal.fprod_nome,
                            _dataGetGlobal.id_area_acesso,
                            _dataGetGlobal.id_posto_acesso,
                            _dataGetGlobal.id_grupo_acesso
                        };
                        AdicionarLinhaAoCacheFamiliaProduto(valoresLinha, _dataGetSetGlobal.statusLinhaColor);
                    }
                    else
                    {
                        mclassTblFamiliaProduto.AdicionarLinhaAoDataGridView(dgvDatos, _dataGetGlobal);
                        dgvDatos.Rows[i].DefaultCellStyle.BackColor = _dataGetSetGlobal.statusLinhaColor;
                    }
                }
            }

            // Aplica cache virtual ao grid e invalida para repaint unico.
            AplicarCacheNoGridSeAtivo();

            // Preaquece cache de permissao CRUD a partir do lote ja carregado em vGetSetG.
            PreaquecerCachePermissaoCRUD(vGetSetG);
        }
        
        // Guarda o texto digitado e reinicia o timer de debounce;
        // a carga ocorre ao fim do intervalo de inatividade.
        private void txt_buscar_TextChanged(object sender, EventArgs e)
        {
            _debounceUltimoTexto = txt_buscar.Text.Trim();

            if (_debounceBuscaTimer == null)
            {
                cargar(_debounceUltimoTexto);
                return;
            }

            _debounceBuscaTimer.Stop();
            _debounceBuscaTimer.Start();
        }

        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // GetSetGlobal
            LANLENOR.GetSetManagement.GetSetGlobal _Data = null;

            // Configuração da leitura de permissões
            int posicaoIDFomularioMatrizParteSistema = _posicaoMatrizParteSistemaFamiliaProduto;
            int posicaoColunaLeituraPermissaoSistema = 1;//1    Leitura
            int posicaoColunaLeituraPostoAcesso = 1;//1          Leitura

            if (e.RowIndex >= 0)
            {
                DataGridViewRow row = dgvDatos.Rows[e.RowIndex];
                txt_Id.Text = Convert.ToString(row.Cells["Id"].Value);
                txt_Descricao.Text = Convert.ToString(row.Cells["familiaProduto"].Value);
                // id_area_acesso direto da linha.
                int idAreaAcesso = Convert.ToInt32(row.Cells["id_area_acesso"].Value);
                _Data = ResolverPermissaoCRUDPorAreaAcesso(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema, posicaoColunaLeituraPostoAcesso, idAreaAcesso);

                // Atribuição e configuração da visibilidade dos botões
                tsbAdicinar.Visible = _Data.visibilidadeTSBbAdicinar;
                tsbAlterar.Visible = _Data.visibilidadeTSBAlterar;
                tsbExcluir.Visible = _Data.visibilidadeTSBExcluir;
                tsbExcluirPerm.Visible = _Data.visibilidadeTSBExcluirPerm;
                tsbRecuperarExcluido.Visible = _Data.visibilidadeTSBRecuperarExcluido;
            }
        }
        // FIM DOS MÉTODOS DE CONTROLE DE EVENTOS

        // INICIO DOS MÉTODOS DE CONTROLE DE AÇÕES

        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            // Valida se algum dado foi inserido
            if (!validaDados()) return;

            if (MessageBox.Show(Class.LanguageManager.T("mb_19dbfdaab8"),
                Class.LanguageManager.T(""),
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2).Equals(DialogResult.Yes))
            {
                cargarDatos();

                //Validacao de duplicidade.
                Class.complexClass c = new Class.complexClass();

                //Lista de elementos de validacao: verifica se a familia ja existe
                List<System.Tuple<string, string, string>> parametrosDuplicidade =
                    new List<System.Tuple<string, string, string>>
                {
                    //1    tupla
                    new Tuple<string, string, string>("fprod_nome", "=", elementList.fprod_nome)
                    ,
                    //2    tupla de empresa do usuario
                    new Tuple<string, string, string>("fprod_fk_id_empresa", "=",gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };

                bool _jaExiste = c.fa_EntidadeExiste("familia_produto", parametrosDuplicidade);
                bool _jaExiste_ap = c.fa_EntidadeExisteTesteLevenshtein("familia_produto", parametrosDuplicidade);

                if (!_jaExiste && !_jaExiste_ap)
                {
                    if (mclassTblFamiliaProduto.agregar(elementList))
                    {
                        cargar("");
                        limparDatos();
                    }
                    else
                    {
                        MessageBox.Show(Class.LanguageManager.T(""),
                                        gv.GlobalVariables.g_TextoGeralMensagem,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show(Class.LanguageManager.T(""),
                            gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        private void cargarDatos()
        {
            //ID
            if (this.txt_Id.Text.Trim() != "")
                elementList.id_familia_produto = int.Parse(txt_Id.Text.Trim());
            else
                elementList.id_familia_produto = 0;
                        
            //Nome da familia de produtos
            elementList.fprod_nome = txt_Descricao.Text.Trim();
        }

        private void limparDatos()
        {
            txt_Id.Text = "";
            txt_Descricao.Text = "";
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
            txt_Id.Text = "";
            txt_Descricao.Text = "";
        }

        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            // Valida se algum dado foi inserido
            if (!validaDados()) return;

            if (MessageBox.Show(Class.LanguageManager.T("mb_6682612c56"),
                Class.LanguageManager.T(""),
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2).Equals(DialogResult.Yes))
            {
                cargarDatos();

                //Validacao de duplicidade.
                Class.complexClass c = new Class.complexClass();

                //Lista de elementos de validacao: verifica se a familia ja existe
                List<System.Tuple<string, string, string>> parametrosDuplicidade =
                    new List<System.Tuple<string, string, string>>
                {
                    //1    tupla
                    new Tuple<string, string, string>("fprod_nome", "=", elementList.fprod_nome),
                    //2    
                    new Tuple<string, string, string>("id_familia_produto", "!=", elementList.id_familia_produto.ToString()),
                    //3    tupla de empresa do usuario
                    new Tuple<string, string, string>("fprod_fk_id_empresa", "=",gv.GlobalVariables.id_empresaUsuarioLogado.ToString())
                };

                bool _jaExiste = c.fa_EntidadeExiste("familia_produto", parametrosDuplicidade);
                bool _jaExiste_ap = c.fa_EntidadeExisteTesteLevenshtein("familia_produto", parametrosDuplicidade);

                if (!_jaExiste && !_jaExiste_ap)
                {
                    if (mclassTblFamiliaProduto.alterar(elementList))
                    {
                        cargar("");
                        limparDatos();
                    }
                    else
                    {
                        MessageBox.Show(Class.LanguageManager.T(""),
                            gv.GlobalVariables.g_TextoGeralMensagem,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show(Class.LanguageManager.T(""),
                        gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            // Valida se algum dado foi inserido
            if (!validaDados()) return;

            if (MessageBox.Show(Class.LanguageManager.T(""),
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2).Equals(DialogResult.Yes))
            {
                cargarDatos();
                if (mclassTblFamiliaProduto.excluir(elementList))
                {
                    cargar("");
                    limparDatos();
                }
                else
                {
                    MessageBox.Show(Class.LanguageManager.T(""),
                        gv.GlobalVariables.g_TextoGeralMensagem,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txt_Id.Text))
            {
                MessageBox.Show(Class.LanguageManager.T("mb_11286bc617"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            cargarDatos();
            int idFamiliaProduto = elementList.id_familia_produto;
            LANLENOR.GetSetManagement.GetSetGlobal registro = mclassTblFamiliaProduto.consultarFamiliaProdutoPorId(idFamiliaProduto);
            if (registro == null)
            {
                MessageBox.Show(Class.LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (registro.fprod_excluir != 1)
            {
                MessageBox.Show(Class.LanguageManager.T("mb_8e567731f2"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            bool possuiDuplicidade = mclassTblFamiliaProduto.fa_VerificaDuplicadoFamiliaProdutoAtivo(idFamiliaProduto, registro.fprod_nome);
            if (!possuiDuplicidade)
            {
                DialogResult resultadoRecuperarSimples = MessageBox.Show(
                    Class.LanguageManager.T("mb_a324da4876"),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                if (resultadoRecuperarSimples != DialogResult.Yes)
                {
                    return;
                }

                if (mclassTblFamiliaProduto.recuperarExcluidoFamiliaProduto(idFamiliaProduto))
                {
                    cargar("");
                    limparDatos();
                }
                else
                {
                    MessageBox.Show(Class.LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return;
            }

            DialogResult resultadoRecuperar = MessageBox.Show(
                Class.LanguageManager.T("mb_a0578b28ae") + registro.fprod_nome + "'." + "\n" +
                Class.LanguageManager.T("mb_2d1a80fa53") + Class.LanguageManager.T("mb_2d1a80fa53") + "\n" +
                Class.LanguageManager.T("mb_09f58262ff"),
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3);

            if (resultadoRecuperar == DialogResult.Yes)
            {
                RenomearERecuperarFamiliaProduto(idFamiliaProduto, registro.fprod_nome);
                return;
            }

            if (resultadoRecuperar == DialogResult.No)
            {
                ExcluirPermanenteFamiliaProdutoRecuperacaoBloqueada(idFamiliaProduto);
            }
        }

        private void RenomearERecuperarFamiliaProduto(int idFamiliaProduto, string nomeAtual)
        {
            string novoNome = string.Empty;
            bool duplicidadeNoNovoNome = true;

            while (duplicidadeNoNovoNome)
            {
                novoNome = Microsoft.VisualBasic.Interaction.InputBox(
                    Class.LanguageManager.T("mb_e80cf7991e"),
                    gv.GlobalVariables.g_TextoGeralMensagem, nomeAtual).Trim().ToUpper();

                if (novoNome == "")
                {
                    return;
                }

                duplicidadeNoNovoNome = mclassTblFamiliaProduto.fa_VerificaDuplicadoFamiliaProdutoAtivo(idFamiliaProduto, novoNome);
                if (duplicidadeNoNovoNome)
                {
                    MessageBox.Show(Class.LanguageManager.T("mb_28c3c9f7d3") + novoNome + Class.LanguageManager.T("mb_4102750bd2"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            if (mclassTblFamiliaProduto.recuperarExcluidoComNovoNomeFamiliaProduto(idFamiliaProduto, novoNome))
            {
                cargar("");
                limparDatos();
            }
            else
            {
                MessageBox.Show(Class.LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ExcluirPermanenteFamiliaProdutoRecuperacaoBloqueada(int idFamiliaProduto)
        {
            DialogResult resultado = MessageBox.Show(
                Class.LanguageManager.T("mb_9f5e6cd753"),
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

            if (resultado != DialogResult.Yes)
            {
                return;
            }

            LANLENOR.Class.complexClass c = new LANLENOR.Class.complexClass();
            if (c.excluirPermanenteComGuardaVinculos("familia_produto", "id_familia_produto", idFamiliaProduto, _mapaVinculosInternosFamiliaProduto).Status == LANLENOR.Class.StatusExclusaoPermanente.Sucesso)
            {
                cargar("");
                limparDatos();
            }
            else
            {
                MessageBox.Show(Class.LanguageManager.T("mb_84bbc5e5ea"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Valida se os dados necessários foram preenchidos ou inseridos
        /// </summary>
        /// <returns>True se os dados forem válidos. False caso contrário.</returns>
        private bool validaDados()
        {
            if (txt_Descricao.Text.Trim() == "")
            {
                MessageBox.Show(Class.LanguageManager.T("mb_f956bdf760"));
                return false;
            }
            return true;
        }

        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            // Valida se algum dado foi inserido
            if (!validaDados()) return;

            cargarDatos();

            // Uso do verificador de vínculos antes de excluir permanentemente a familia de produto.
            LANLENOR.Class.complexClass c = new LANLENOR.Class.complexClass();

            LANLENOR.Class.ResultadoConsultaVinculos resultadoVinculos = c.consultarVinculosInternos(
                _mapaVinculosInternosFamiliaProduto, elementList.id_familia_produto);

            if (resultadoVinculos.Status != LANLENOR.Class.StatusConsultaVinculos.Sucesso)
            {
                MessageBox.Show(
                    Class.LanguageManager.T("mb_c59105156d"),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (resultadoVinculos.Vinculos.Count > 0)
            {
                MessageBox.Show(
                    Class.LanguageManager.T("mb_c6c76d3a8f") + LANLENOR.Class.complexClass.FormatarListaVinculos(resultadoVinculos.Vinculos),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (MessageBox.Show(Class.LanguageManager.T("mb_dae9cb0d3c"),
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2).Equals(DialogResult.Yes))
            {
                LANLENOR.Class.ResultadoExclusaoPermanente resultado = new LANLENOR.Class.complexClass().excluirPermanenteComGuardaVinculos(
                    "familia_produto",
                    "id_familia_produto",
                    elementList.id_familia_produto,
                    _mapaVinculosInternosFamiliaProduto);

                if (resultado.Status == LANLENOR.Class.StatusExclusaoPermanente.Sucesso)
                {
                    cargar("");
                    limparDatos();
                    return;
                }

                if (resultado.Status == LANLENOR.Class.StatusExclusaoPermanente.BloqueadoPorVinculos)
                {
                    string resumoVinculos = resultado.Vinculos.Count > 0
                        ? Class.LanguageManager.T("mb_7110f0372c") + LANLENOR.Class.complexClass.FormatarListaVinculos(resultado.Vinculos)
                        : Class.LanguageManager.T("mb_0c3c8ba2c2");
                    MessageBox.Show(resumoVinculos, gv.GlobalVariables.g_TextoGeralMensagem,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (resultado.Status == LANLENOR.Class.StatusExclusaoPermanente.FalhaVerificacao)
                {
                    MessageBox.Show(Class.LanguageManager.T("mb_93a3b7732d"),
                        gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                MessageBox.Show(Class.LanguageManager.T("mb_84bbc5e5ea"),
                    gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }
    }
}
