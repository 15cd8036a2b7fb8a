using System.ComponentModel;

namespace LANLENOR.Visual
{
    public partial class frmPrincipal
    {
        private void InitializeComponent()
        {
            ComponentResourceManager resources =
                new ComponentResourceManager(typeof(frmPrincipal));

            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.archivoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiTrocarUsuario = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSairTelaPrincipal = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiCadastroBase = new System.Windows.Forms.ToolStripMenuItem();
            this.tecnicoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clienteToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.codigoProdutoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiFamiliaMaquina = new System.Windows.Forms.ToolStripMenuItem();
            this.familiaProductoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.materialInternoToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.tipoDeMaquinaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tipoDePlanoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiListaArquivos = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiCodigoProducto2 = new System.Windows.Forms.ToolStripMenuItem();
            this.químicaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.planoIndividualToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.planoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.produtoToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiOrdemDeCompra2 = new System.Windows.Forms.ToolStripMenuItem();
            this.calculosDeCanaisToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiComercial = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiOrcamento = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiOrdemDeCompra = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiProdutosPorOrdemDeCompra = new System.Windows.Forms.ToolStripMenuItem();
            this.tipoDeMercadoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.direcciónDeEntregaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiLogistica = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiFornecedores = new System.Windows.Forms.ToolStripMenuItem();
            this.planeamientoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gruposDeEtapasDelProcesoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.etapasDoProcesoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cronogramaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiTarefaCronograma = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiGanttChart = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiRevisaoAprovacao = new System.Windows.Forms.ToolStripMenuItem();
            this.sistemaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiAreaAcesso = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiGrupoAcesso = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiPostoDeAcesso = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiGrupoFuncional = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiNivelAcesso = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiAdmistracaoRole = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiPermissaoPorFuncao = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiPermissaoDoSistema = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiPermDoSistema = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiUsuario = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiNomeCodRef = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiMoeda = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiIncoterm = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiUnidade = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiPais = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDispositivo = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiNovoDispositivo = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmi8SIM = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmi4XCAD = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSetupDispositivo = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiPerfilAlerta = new System.Windows.Forms.ToolStripMenuItem();
            this.ubicarSensoresToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.desarrolloToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.produtosEnDesarrolloToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiConfiguracao = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiConexion = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiBaseDeDado = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiFTP = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiIdioma = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiIdiomaEnUS = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiIdiomaFrFR = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiIdiomaDeDE = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiIdiomaHiIN = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiIdiomaIdID = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiIdiomaItIT = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiIdiomaJaJP = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiIdiomaKoKR = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiIdiomaPtBR = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiIdiomaEs419 = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiIdiomaEsES = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiIdiomaZhCN = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiAutor = new System.Windows.Forms.ToolStripMenuItem();
            this.activarProductoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.introduccionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiActualizacaoVideo = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiRenovarSessao = new System.Windows.Forms.ToolStripMenuItem();
            this.cambiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiComunidade = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiNovaAtualizacao2 = new System.Windows.Forms.ToolStripMenuItem();
            this.versionSoftwareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiControle = new System.Windows.Forms.ToolStripMenuItem();
            this.envioDePulsoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiPulsoFecharTodasIntancias = new System.Windows.Forms.ToolStripMenuItem();
            this.ferramentasToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiEncontrarPorta = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiEncontrarIP = new System.Windows.Forms.ToolStripMenuItem();
            this.ioTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiNovoDispositivo2 = new System.Windows.Forms.ToolStripMenuItem();
            this.solicitacionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cotizacionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cotizacionExternaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ordenDeCompraToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fabricaccionExternaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.liberaccionDeModeloToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clienteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.frmClienteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clienteAddToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clienteAdd2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.produtoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clientToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.formTeste1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiFrmMQTT_teste_1 = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiFrmMQTT_teste_2 = new System.Windows.Forms.ToolStripMenuItem();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker2 = new System.ComponentModel.BackgroundWorker();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tlsStatusImgMQTT = new System.Windows.Forms.ToolStripButton();
            this.tlsStatusImgInternet = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.tsllblVersaoSoftware = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tslUsuario = new System.Windows.Forms.ToolStripLabel();
            this.tspbProgressBarPrincipal = new System.Windows.Forms.ToolStripProgressBar();
            this.tslbPercetPrincipal = new System.Windows.Forms.ToolStripLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblRecebeMensagem = new System.Windows.Forms.Label();
            this.lblip = new System.Windows.Forms.Label();
            this.lblPorta = new System.Windows.Forms.Label();
            this.lblVersaoSoftware = new System.Windows.Forms.Label();
            this.menuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.archivoToolStripMenuItem,
            this.tsmiCadastroBase,
            this.desarrolloToolStripMenuItem,
            this.tsmiConfiguracao,
            this.tsmiIdioma,
            this.tsmiHelp,
            this.tsmiNovaAtualizacao2,
            this.tsmiControle,
            this.ioTToolStripMenuItem,
            this.solicitacionToolStripMenuItem,
            this.bDToolStripMenuItem});
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Text = "menuStrip1";
            // 
            // archivoToolStripMenuItem
            // 
            this.archivoToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiTrocarUsuario,
            this.tsmiSairTelaPrincipal});
            this.archivoToolStripMenuItem.Name = "archivoToolStripMenuItem";
            this.archivoToolStripMenuItem.Size = new System.Drawing.Size(32, 24);
            // 
            // tsmiTrocarUsuario
            // 
            this.tsmiTrocarUsuario.Name = "tsmiTrocarUsuario";
            this.tsmiTrocarUsuario.Size = new System.Drawing.Size(162, 22);
            this.tsmiTrocarUsuario.Text = "Cambiar Usuario";
            this.tsmiTrocarUsuario.Click += new System.EventHandler(this.tsmiTrocarUsuario_Click);
            // 
            // tsmiSairTelaPrincipal
            // 
            this.tsmiSairTelaPrincipal.Name = "tsmiSairTelaPrincipal";
            this.tsmiSairTelaPrincipal.Size = new System.Drawing.Size(162, 22);
            this.tsmiSairTelaPrincipal.Text = "Salir";
            this.tsmiSairTelaPrincipal.Click += new System.EventHandler(this.tsmiSairTelaPrincipal_Click);
            // 
            // tsmiCadastroBase
            // 
            this.tsmiCadastroBase.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tecnicoToolStripMenuItem,
            this.tsmiComercial,
            this.tsmiLogistica,
            this.planeamientoToolStripMenuItem,
            this.sistemaToolStripMenuItem,
            this.tsmiDispositivo});
            this.tsmiCadastroBase.Name = "tsmiCadastroBase";
            this.tsmiCadastroBase.Size = new System.Drawing.Size(93, 24);
            this.tsmiCadastroBase.Text = "Cadastro Base";
            // 
            // tecnicoToolStripMenuItem
            // 
            this.tecnicoToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.clienteToolStripMenuItem2,
            this.codigoProdutoToolStripMenuItem,
            this.tsmiFamiliaMaquina,
            this.familiaProductoToolStripMenuItem,
            this.materialInternoToolStripMenuItem1,
            this.tipoDeMaquinaToolStripMenuItem,
            this.tipoDePlanoToolStripMenuItem,
            this.tsmiListaArquivos,
            this.tsmiCodigoProducto2,
            this.químicaToolStripMenuItem,
            this.planoIndividualToolStripMenuItem,
            this.planoToolStripMenuItem,
            this.produtoToolStripMenuItem1,
            this.tsmiOrdemDeCompra2,
            this.calculosDeCanaisToolStripMenuItem});
            this.tecnicoToolStripMenuItem.Name = "tecnicoToolStripMenuItem";
            this.tecnicoToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
            this.tecnicoToolStripMenuItem.Text = "Tecnico";
            // 
            // clienteToolStripMenuItem2
            // 
            this.clienteToolStripMenuItem2.Name = "clienteToolStripMenuItem2";
            this.clienteToolStripMenuItem2.Size = new System.Drawing.Size(238, 22);
            this.clienteToolStripMenuItem2.Text = "Cliente";
            this.clienteToolStripMenuItem2.Click += new System.EventHandler(this.clienteToolStripMenuItem2_Click);
            // 
            // codigoProdutoToolStripMenuItem
            // 
            this.codigoProdutoToolStripMenuItem.Name = "codigoProdutoToolStripMenuItem";
            this.codigoProdutoToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.codigoProdutoToolStripMenuItem.Text = "__Codigo Produto Simplificado";
            this.codigoProdutoToolStripMenuItem.Visible = false;
            this.codigoProdutoToolStripMenuItem.Click += new System.EventHandler(this.codigoProdutoToolStripMenuItem_Click);
            // 
            // tsmiFamiliaMaquina
            // 
            this.tsmiFamiliaMaquina.Name = "tsmiFamiliaMaquina";
            this.tsmiFamiliaMaquina.Size = new System.Drawing.Size(238, 22);
            this.tsmiFamiliaMaquina.Text = "Familia Maquina";
            this.tsmiFamiliaMaquina.Click += new System.EventHandler(this.tsmiFamiliaMaquina_Click);
            // 
            // familiaProductoToolStripMenuItem
            // 
            this.familiaProductoToolStripMenuItem.Name = "familiaProductoToolStripMenuItem";
            this.familiaProductoToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.familiaProductoToolStripMenuItem.Text = "Familia Producto";
            this.familiaProductoToolStripMenuItem.Click += new System.EventHandler(this.familiaProductoToolStripMenuItem_Click);
            // 
            // materialInternoToolStripMenuItem1
            // 
            this.materialInternoToolStripMenuItem1.Name = "materialInternoToolStripMenuItem1";
            this.materialInternoToolStripMenuItem1.Size = new System.Drawing.Size(238, 22);
            this.materialInternoToolStripMenuItem1.Text = "Material Interno";
            this.materialInternoToolStripMenuItem1.Click += new System.EventHandler(this.materialInternoToolStripMenuItem1_Click);
            // 
            // tipoDeMaquinaToolStripMenuItem
            // 
            this.tipoDeMaquinaToolStripMenuItem.Name = "tipoDeMaquinaToolStripMenuItem";
            this.tipoDeMaquinaToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.tipoDeMaquinaToolStripMenuItem.Text = "Tipo de Maquina";
            this.tipoDeMaquinaToolStripMenuItem.Click += new System.EventHandler(this.tipoDeMaquinaToolStripMenuItem_Click);
            // 
            // tipoDePlanoToolStripMenuItem
            // 
            this.tipoDePlanoToolStripMenuItem.Name = "tipoDePlanoToolStripMenuItem";
            this.tipoDePlanoToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.tipoDePlanoToolStripMenuItem.Text = "Tipo de Archivo";
            this.tipoDePlanoToolStripMenuItem.Click += new System.EventHandler(this.tipoDePlanoToolStripMenuItem_Click);
            // 
            // tsmiListaArquivos
            // 
            this.tsmiListaArquivos.Name = "tsmiListaArquivos";
            this.tsmiListaArquivos.Size = new System.Drawing.Size(238, 22);
            this.tsmiListaArquivos.Text = "Lista de Arquivo";
            this.tsmiListaArquivos.Click += new System.EventHandler(this.tsmiListaArquivos_Click);
            // 
            // tsmiCodigoProducto2
            // 
            this.tsmiCodigoProducto2.Name = "tsmiCodigoProducto2";
            this.tsmiCodigoProducto2.Size = new System.Drawing.Size(238, 22);
            this.tsmiCodigoProducto2.Text = "Codigo Producto";
            this.tsmiCodigoProducto2.Click += new System.EventHandler(this.tsmiCodigoProducto2_Click);
            // 
            // químicaToolStripMenuItem
            // 
            this.químicaToolStripMenuItem.Name = "químicaToolStripMenuItem";
            this.químicaToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.químicaToolStripMenuItem.Text = "__Composicion Química";
            this.químicaToolStripMenuItem.Visible = false;
            this.químicaToolStripMenuItem.Click += new System.EventHandler(this.químicaToolStripMenuItem_Click);
            // 
            // planoIndividualToolStripMenuItem
            // 
            this.planoIndividualToolStripMenuItem.Name = "planoIndividualToolStripMenuItem";
            this.planoIndividualToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.planoIndividualToolStripMenuItem.Text = "Archivo";
            this.planoIndividualToolStripMenuItem.Click += new System.EventHandler(this.planoIndividualToolStripMenuItem_Click);
            // 
            // planoToolStripMenuItem
            // 
            this.planoToolStripMenuItem.Name = "planoToolStripMenuItem";
            this.planoToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.planoToolStripMenuItem.Text = "__Archivos Multiplos";
            this.planoToolStripMenuItem.Visible = false;
            this.planoToolStripMenuItem.Click += new System.EventHandler(this.planoToolStripMenuItem_Click);
            // 
            // produtoToolStripMenuItem1
            // 
            this.produtoToolStripMenuItem1.Name = "produtoToolStripMenuItem1";
            this.produtoToolStripMenuItem1.Size = new System.Drawing.Size(238, 22);
            this.produtoToolStripMenuItem1.Text = "Produto";
            this.produtoToolStripMenuItem1.Visible = false;
            this.produtoToolStripMenuItem1.Click += new System.EventHandler(this.produtoToolStripMenuItem1_Click);
            // 
            // tsmiOrdemDeCompra2
            // 
            this.tsmiOrdemDeCompra2.Name = "tsmiOrdemDeCompra2";
            this.tsmiOrdemDeCompra2.Size = new System.Drawing.Size(238, 22);
            this.tsmiOrdemDeCompra2.Text = "Orden de Compra";
            this.tsmiOrdemDeCompra2.Visible = false;
            this.tsmiOrdemDeCompra2.Click += new System.EventHandler(this.tsmiOrdemDeCompra2_Click);
            // 
            // calculosDeCanaisToolStripMenuItem
            // 
            this.calculosDeCanaisToolStripMenuItem.Name = "calculosDeCanaisToolStripMenuItem";
            this.calculosDeCanaisToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.calculosDeCanaisToolStripMenuItem.Text = "Calculos de Canais";
            this.calculosDeCanaisToolStripMenuItem.Click += new System.EventHandler(this.calculosDeCanaisToolStripMenuItem_Click);
            // 
            // tsmiComercial
            // 
            this.tsmiComercial.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiOrcamento,
            this.tsmiOrdemDeCompra,
            this.tsmiProdutosPorOrdemDeCompra,
            this.tipoDeMercadoToolStripMenuItem,
            this.direcciónDeEntregaToolStripMenuItem});
            this.tsmiComercial.Name = "tsmiComercial";
            this.tsmiComercial.Size = new System.Drawing.Size(147, 22);
            this.tsmiComercial.Text = "Comercial";
            // 
            // tsmiOrcamento
            // 
            this.tsmiOrcamento.Name = "tsmiOrcamento";
            this.tsmiOrcamento.Size = new System.Drawing.Size(245, 22);
            this.tsmiOrcamento.Text = "Cotizacion";
            this.tsmiOrcamento.Click += new System.EventHandler(this.tsmiOrcamento_Click);
            // 
            // tsmiOrdemDeCompra
            // 
            this.tsmiOrdemDeCompra.Name = "tsmiOrdemDeCompra";
            this.tsmiOrdemDeCompra.Size = new System.Drawing.Size(245, 22);
            this.tsmiOrdemDeCompra.Text = "Orden de Compra";
            this.tsmiOrdemDeCompra.Click += new System.EventHandler(this.tsmiOrdemDeCompra_Click);
            // 
            // tsmiProdutosPorOrdemDeCompra
            // 
            this.tsmiProdutosPorOrdemDeCompra.Name = "tsmiProdutosPorOrdemDeCompra";
            this.tsmiProdutosPorOrdemDeCompra.Size = new System.Drawing.Size(245, 22);
            this.tsmiProdutosPorOrdemDeCompra.Text = "Produtos por Ordem de Compra";
            this.tsmiProdutosPorOrdemDeCompra.Click += new System.EventHandler(this.tsmiProdutosPorOrdemDeCompra_Click);
            // 
            // tipoDeMercadoToolStripMenuItem
            // 
            this.tipoDeMercadoToolStripMenuItem.Name = "tipoDeMercadoToolStripMenuItem";
            this.tipoDeMercadoToolStripMenuItem.Size = new System.Drawing.Size(245, 22);
            this.tipoDeMercadoToolStripMenuItem.Text = "Tipo de Mercado";
            this.tipoDeMercadoToolStripMenuItem.Visible = false;
            // 
            // direcciónDeEntregaToolStripMenuItem
            // 
            this.direcciónDeEntregaToolStripMenuItem.Name = "direcciónDeEntregaToolStripMenuItem";
            this.direcciónDeEntregaToolStripMenuItem.Size = new System.Drawing.Size(245, 22);
            this.direcciónDeEntregaToolStripMenuItem.Text = "__Dirección de Entrega";
            this.direcciónDeEntregaToolStripMenuItem.Visible = false;
            // 
            // tsmiLogistica
            // 
            this.tsmiLogistica.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiFornecedores});
            this.tsmiLogistica.Name = "tsmiLogistica";
            this.tsmiLogistica.Size = new System.Drawing.Size(147, 22);
            this.tsmiLogistica.Text = "Logística";
            // 
            // tsmiFornecedores
            // 
            this.tsmiFornecedores.Name = "tsmiFornecedores";
            this.tsmiFornecedores.Size = new System.Drawing.Size(139, 22);
            this.tsmiFornecedores.Text = "Proveedores";
            this.tsmiFornecedores.Click += new System.EventHandler(this.tsmiFornecedores_Click);
            // 
            // planeamientoToolStripMenuItem
            // 
            this.planeamientoToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.gruposDeEtapasDelProcesoToolStripMenuItem,
            this.etapasDoProcesoToolStripMenuItem,
            this.cronogramaToolStripMenuItem,
            this.tsmiTarefaCronograma,
            this.tsmiGanttChart,
            this.tsmiRevisaoAprovacao});
            this.planeamientoToolStripMenuItem.Name = "planeamientoToolStripMenuItem";
            this.planeamientoToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
            this.planeamientoToolStripMenuItem.Text = "Planeamiento";
            // 
            // gruposDeEtapasDelProcesoToolStripMenuItem
            // 
            this.gruposDeEtapasDelProcesoToolStripMenuItem.Name = "gruposDeEtapasDelProcesoToolStripMenuItem";
            this.gruposDeEtapasDelProcesoToolStripMenuItem.Size = new System.Drawing.Size(229, 22);
            this.gruposDeEtapasDelProcesoToolStripMenuItem.Text = "Grupos de Etapas del proceso";
            this.gruposDeEtapasDelProcesoToolStripMenuItem.Visible = false;
            // 
            // etapasDoProcesoToolStripMenuItem
            // 
            this.etapasDoProcesoToolStripMenuItem.Name = "etapasDoProcesoToolStripMenuItem";
            this.etapasDoProcesoToolStripMenuItem.Size = new System.Drawing.Size(229, 22);
            this.etapasDoProcesoToolStripMenuItem.Text = "Etapas del proceso";
            this.etapasDoProcesoToolStripMenuItem.Visible = false;
            // 
            // cronogramaToolStripMenuItem
            // 
            this.cronogramaToolStripMenuItem.Name = "cronogramaToolStripMenuItem";
            this.cronogramaToolStripMenuItem.Size = new System.Drawing.Size(229, 22);
            this.cronogramaToolStripMenuItem.Text = "Cronograma";
            this.cronogramaToolStripMenuItem.Visible = false;
            // 
            // tsmiTarefaCronograma
            // 
            this.tsmiTarefaCronograma.Name = "tsmiTarefaCronograma";
            this.tsmiTarefaCronograma.Size = new System.Drawing.Size(229, 22);
            this.tsmiTarefaCronograma.Text = "Tareas de Cronograma";
            this.tsmiTarefaCronograma.Click += new System.EventHandler(this.tsmiTarefaCronograma_Click);
            // 
            // tsmiGanttChart
            // 
            this.tsmiGanttChart.Name = "tsmiGanttChart";
            this.tsmiGanttChart.Size = new System.Drawing.Size(229, 22);
            this.tsmiGanttChart.Text = "Gantt Chart";
            this.tsmiGanttChart.Click += new System.EventHandler(this.tsmiGanttChart_Click);
            // 
            // tsmiRevisaoAprovacao
            // 
            this.tsmiRevisaoAprovacao.Name = "tsmiRevisaoAprovacao";
            this.tsmiRevisaoAprovacao.Size = new System.Drawing.Size(229, 22);
            this.tsmiRevisaoAprovacao.Text = "Revision y Aprovacao";
            this.tsmiRevisaoAprovacao.Click += new System.EventHandler(this.tsmiRevisaoAprovacao_Click);
            // 
            // sistemaToolStripMenuItem
            // 
            this.sistemaToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiAreaAcesso,
            this.tsmiGrupoAcesso,
            this.tsmiPostoDeAcesso,
            this.tsmiGrupoFuncional,
            this.tsmiNivelAcesso,
            this.tsmiAdmistracaoRole,
            this.tsmiUsuario,
            this.tsmiNomeCodRef,
            this.tsmiMoeda,
            this.tsmiIncoterm,
            this.tsmiUnidade,
            this.tsmiPais});
            this.sistemaToolStripMenuItem.Name = "sistemaToolStripMenuItem";
            this.sistemaToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
            this.sistemaToolStripMenuItem.Text = "Sistema";
            // 
            // tsmiAreaAcesso
            // 
            this.tsmiAreaAcesso.Name = "tsmiAreaAcesso";
            this.tsmiAreaAcesso.Size = new System.Drawing.Size(202, 22);
            this.tsmiAreaAcesso.Text = "Area de Acceso";
            this.tsmiAreaAcesso.Click += new System.EventHandler(this.tsmiAreaAcesso_Click);
            // 
            // tsmiGrupoAcesso
            // 
            this.tsmiGrupoAcesso.Name = "tsmiGrupoAcesso";
            this.tsmiGrupoAcesso.Size = new System.Drawing.Size(202, 22);
            this.tsmiGrupoAcesso.Text = "Grupo de Acceso";
            this.tsmiGrupoAcesso.Click += new System.EventHandler(this.tsmiGrupoAcesso_Click);
            // 
            // tsmiPostoDeAcesso
            // 
            this.tsmiPostoDeAcesso.Name = "tsmiPostoDeAcesso";
            this.tsmiPostoDeAcesso.Size = new System.Drawing.Size(202, 22);
            this.tsmiPostoDeAcesso.Text = "Puesto de Acceso";
            this.tsmiPostoDeAcesso.Click += new System.EventHandler(this.tsmiPostoDeAcesso_Click);
            // 
            // tsmiGrupoFuncional
            // 
            this.tsmiGrupoFuncional.Name = "tsmiGrupoFuncional";
            this.tsmiGrupoFuncional.Size = new System.Drawing.Size(202, 22);
            this.tsmiGrupoFuncional.Text = "Grupo Funcional";
            this.tsmiGrupoFuncional.Click += new System.EventHandler(this.tsmiGrupoFuncional_Click);
            // 
            // tsmiNivelAcesso
            // 
            this.tsmiNivelAcesso.Name = "tsmiNivelAcesso";
            this.tsmiNivelAcesso.Size = new System.Drawing.Size(202, 22);
            this.tsmiNivelAcesso.Text = "Role__";
            this.tsmiNivelAcesso.Visible = false;
            this.tsmiNivelAcesso.Click += new System.EventHandler(this.tsmiNivelAcesso_Click);
            // 
            // tsmiAdmistracaoRole
            // 
            this.tsmiAdmistracaoRole.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiPermissaoPorFuncao,
            this.tsmiPermissaoDoSistema,
            this.tsmiPermDoSistema});
            this.tsmiAdmistracaoRole.Name = "tsmiAdmistracaoRole";
            this.tsmiAdmistracaoRole.Size = new System.Drawing.Size(202, 22);
            this.tsmiAdmistracaoRole.Text = "Administración de Roles";
            // 
            // tsmiPermissaoPorFuncao
            // 
            this.tsmiPermissaoPorFuncao.Name = "tsmiPermissaoPorFuncao";
            this.tsmiPermissaoPorFuncao.Size = new System.Drawing.Size(212, 22);
            this.tsmiPermissaoPorFuncao.Text = "Permiso por Puesto";
            this.tsmiPermissaoPorFuncao.Click += new System.EventHandler(this.tsmiPermissaoPorFuncao_Click);
            // 
            // tsmiPermissaoDoSistema
            // 
            this.tsmiPermissaoDoSistema.Name = "tsmiPermissaoDoSistema";
            this.tsmiPermissaoDoSistema.Size = new System.Drawing.Size(212, 22);
            this.tsmiPermissaoDoSistema.Text = "Permiso del Sistema Old__";
            this.tsmiPermissaoDoSistema.Visible = false;
            this.tsmiPermissaoDoSistema.Click += new System.EventHandler(this.tsmiPermissaoDoSistema_Click);
            // 
            // tsmiPermDoSistema
            // 
            this.tsmiPermDoSistema.Name = "tsmiPermDoSistema";
            this.tsmiPermDoSistema.Size = new System.Drawing.Size(212, 22);
            this.tsmiPermDoSistema.Text = "Permiso del Sistema";
            this.tsmiPermDoSistema.Click += new System.EventHandler(this.tsmiPermDoSistema_Click);
            // 
            // tsmiUsuario
            // 
            this.tsmiUsuario.Name = "tsmiUsuario";
            this.tsmiUsuario.Size = new System.Drawing.Size(202, 22);
            this.tsmiUsuario.Text = "Usuario";
            this.tsmiUsuario.Click += new System.EventHandler(this.tsmiUsuario_Click);
            // 
            // tsmiNomeCodRef
            // 
            this.tsmiNomeCodRef.Name = "tsmiNomeCodRef";
            this.tsmiNomeCodRef.Size = new System.Drawing.Size(202, 22);
            this.tsmiNomeCodRef.Text = "Tag Código Producto";
            this.tsmiNomeCodRef.Click += new System.EventHandler(this.tsmiNomeCodRef_Click);
            // 
            // tsmiMoeda
            // 
            this.tsmiMoeda.Name = "tsmiMoeda";
            this.tsmiMoeda.Size = new System.Drawing.Size(202, 22);
            this.tsmiMoeda.Text = "Monedas";
            this.tsmiMoeda.Click += new System.EventHandler(this.tsmiMoeda_Click);
            // 
            // tsmiIncoterm
            // 
            this.tsmiIncoterm.Name = "tsmiIncoterm";
            this.tsmiIncoterm.Size = new System.Drawing.Size(202, 22);
            this.tsmiIncoterm.Text = "Incoterms";
            this.tsmiIncoterm.Click += new System.EventHandler(this.tsmiIncoterm_Click);
            // 
            // tsmiUnidade
            // 
            this.tsmiUnidade.Name = "tsmiUnidade";
            this.tsmiUnidade.Size = new System.Drawing.Size(202, 22);
            this.tsmiUnidade.Text = "Unidades";
            this.tsmiUnidade.Click += new System.EventHandler(this.tsmiUnidade_Click);
            // 
            // tsmiPais
            // 
            this.tsmiPais.Name = "tsmiPais";
            this.tsmiPais.Size = new System.Drawing.Size(202, 22);
            this.tsmiPais.Text = "Países";
            this.tsmiPais.Click += new System.EventHandler(this.tsmiPais_Click);
            // 
            // tsmiDispositivo
            // 
            this.tsmiDispositivo.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiNovoDispositivo,
            this.tsmi4XCAD,
            this.tsmiSetupDispositivo,
            this.tsmiPerfilAlerta,
            this.ubicarSensoresToolStripMenuItem});
            this.tsmiDispositivo.Name = "tsmiDispositivo";
            this.tsmiDispositivo.Size = new System.Drawing.Size(147, 22);
            this.tsmiDispositivo.Text = "Dispositivo";
            // 
            // tsmiNovoDispositivo
            // 
            this.tsmiNovoDispositivo.Name = "tsmiNovoDispositivo";
            this.tsmiNovoDispositivo.Size = new System.Drawing.Size(170, 22);
            this.tsmiNovoDispositivo.Text = "Nuevo Dispositivo";
            this.tsmiNovoDispositivo.Visible = false;
            this.tsmiNovoDispositivo.Click += new System.EventHandler(this.tsmiNovoDispositivo_Click);
            // 
            // tsmi8SIM
            // 
            this.tsmi8SIM.Name = "tsmi8SIM";
            this.tsmi8SIM.Size = new System.Drawing.Size(170, 22);
            this.tsmi8SIM.Text = "8SIM";
            this.tsmi8SIM.Click += new System.EventHandler(this.tsmi8SIM_Click);
            // 
            // tsmi4XCAD
            // 
            this.tsmi4XCAD.Name = "tsmi4XCAD";
            this.tsmi4XCAD.Size = new System.Drawing.Size(170, 22);
            this.tsmi4XCAD.Text = "4XCAD";
            this.tsmi4XCAD.Click += new System.EventHandler(this.tsmi4XCAD_Click);
            // 
            // tsmiSetupDispositivo
            // 
            this.tsmiSetupDispositivo.Name = "tsmiSetupDispositivo";
            this.tsmiSetupDispositivo.Size = new System.Drawing.Size(170, 22);
            this.tsmiSetupDispositivo.Text = "Setup de Dispositivo";
            this.tsmiSetupDispositivo.Click += new System.EventHandler(this.tsmiSetupDispositivo_Click);
            // 
            // tsmiPerfilAlerta
            // 
            this.tsmiPerfilAlerta.Name = "tsmiPerfilAlerta";
            this.tsmiPerfilAlerta.Size = new System.Drawing.Size(170, 22);
            this.tsmiPerfilAlerta.Text = "Perfis de alerta";
            this.tsmiPerfilAlerta.Click += new System.EventHandler(this.tsmiPerfilAlerta_Click);
            // 
            // ubicarSensoresToolStripMenuItem
            // 
            this.ubicarSensoresToolStripMenuItem.Name = "ubicarSensoresToolStripMenuItem";
            this.ubicarSensoresToolStripMenuItem.Size = new System.Drawing.Size(170, 22);
            this.ubicarSensoresToolStripMenuItem.Text = "Posicionar Sondas";
            this.ubicarSensoresToolStripMenuItem.Visible = false;
            // 
            // desarrolloToolStripMenuItem
            // 
            this.desarrolloToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.produtosEnDesarrolloToolStripMenuItem});
            this.desarrolloToolStripMenuItem.Name = "desarrolloToolStripMenuItem";
            this.desarrolloToolStripMenuItem.Size = new System.Drawing.Size(72, 24);
            this.desarrolloToolStripMenuItem.Text = "Desarrollo";
            this.desarrolloToolStripMenuItem.Visible = false;
            // 
            // produtosEnDesarrolloToolStripMenuItem
            // 
            this.produtosEnDesarrolloToolStripMenuItem.Name = "produtosEnDesarrolloToolStripMenuItem";
            this.produtosEnDesarrolloToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
            this.produtosEnDesarrolloToolStripMenuItem.Text = "Produto en Desarrollo";
            // 
            // tsmiConfiguracao
            // 
            this.tsmiConfiguracao.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiConexion});
            this.tsmiConfiguracao.Name = "tsmiConfiguracao";
            this.tsmiConfiguracao.Size = new System.Drawing.Size(95, 24);
            this.tsmiConfiguracao.Text = "Configuración";
            // 
            // tsmiConexion
            // 
            this.tsmiConexion.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiBaseDeDado,
            this.tsmiFTP});
            this.tsmiConexion.Name = "tsmiConexion";
            this.tsmiConexion.Size = new System.Drawing.Size(124, 22);
            this.tsmiConexion.Text = "Conexión";
            // 
            // tsmiBaseDeDado
            // 
            this.tsmiBaseDeDado.Name = "tsmiBaseDeDado";
            this.tsmiBaseDeDado.Size = new System.Drawing.Size(147, 22);
            this.tsmiBaseDeDado.Text = "Base de Datos";
            this.tsmiBaseDeDado.Click += new System.EventHandler(this.tsmiBaseDeDado_Click);
            // 
            // tsmiFTP
            // 
            this.tsmiFTP.Name = "tsmiFTP";
            this.tsmiFTP.Size = new System.Drawing.Size(147, 22);
            this.tsmiFTP.Text = "FTP";
            this.tsmiFTP.Click += new System.EventHandler(this.tsmiFTP_Click);
            // 
            // tsmiIdioma
            // 
            this.tsmiIdioma.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiIdiomaEnUS,
            this.tsmiIdiomaFrFR,
            this.tsmiIdiomaDeDE,
            this.tsmiIdiomaHiIN,
            this.tsmiIdiomaIdID,
            this.tsmiIdiomaItIT,
            this.tsmiIdiomaJaJP,
            this.tsmiIdiomaKoKR,
            this.tsmiIdiomaPtBR,
            this.tsmiIdiomaEs419,
            this.tsmiIdiomaEsES,
            this.tsmiIdiomaZhCN});
            this.tsmiIdioma.Name = "tsmiIdioma";
            this.tsmiIdioma.Size = new System.Drawing.Size(56, 24);
            this.tsmiIdioma.Text = "Idioma";
            // 
            // tsmiIdiomaEnUS
            // 
            this.tsmiIdiomaEnUS.Name = "tsmiIdiomaEnUS";
            this.tsmiIdiomaEnUS.Size = new System.Drawing.Size(201, 22);
            this.tsmiIdiomaEnUS.Tag = "en-US";
            this.tsmiIdiomaEnUS.Text = "English (United States)";
            this.tsmiIdiomaEnUS.Click += new System.EventHandler(this.tsmiIdioma_Click);
            // 
            // tsmiIdiomaFrFR
            // 
            this.tsmiIdiomaFrFR.Name = "tsmiIdiomaFrFR";
            this.tsmiIdiomaFrFR.Size = new System.Drawing.Size(201, 22);
            this.tsmiIdiomaFrFR.Tag = "fr-FR";
            this.tsmiIdiomaFrFR.Text = "Français (France)";
            this.tsmiIdiomaFrFR.Click += new System.EventHandler(this.tsmiIdioma_Click);
            // 
            // tsmiIdiomaDeDE
            // 
            this.tsmiIdiomaDeDE.Name = "tsmiIdiomaDeDE";
            this.tsmiIdiomaDeDE.Size = new System.Drawing.Size(201, 22);
            this.tsmiIdiomaDeDE.Tag = "de-DE";
            this.tsmiIdiomaDeDE.Text = "Deutsch (Deutschland)";
            this.tsmiIdiomaDeDE.Click += new System.EventHandler(this.tsmiIdioma_Click);
            // 
            // tsmiIdiomaHiIN
            // 
            this.tsmiIdiomaHiIN.Name = "tsmiIdiomaHiIN";
            this.tsmiIdiomaHiIN.Size = new System.Drawing.Size(201, 22);
            this.tsmiIdiomaHiIN.Tag = "hi-IN";
            this.tsmiIdiomaHiIN.Text = "हिन्दी (भारत)";
            this.tsmiIdiomaHiIN.Click += new System.EventHandler(this.tsmiIdioma_Click);
            // 
            // tsmiIdiomaIdID
            // 
            this.tsmiIdiomaIdID.Name = "tsmiIdiomaIdID";
            this.tsmiIdiomaIdID.Size = new System.Drawing.Size(201, 22);
            this.tsmiIdiomaIdID.Tag = "id-ID";
            this.tsmiIdiomaIdID.Text = "Indonesia (Indonesia)";
            this.tsmiIdiomaIdID.Click += new System.EventHandler(this.tsmiIdioma_Click);
            // 
            // tsmiIdiomaItIT
            // 
            this.tsmiIdiomaItIT.Name = "tsmiIdiomaItIT";
            this.tsmiIdiomaItIT.Size = new System.Drawing.Size(201, 22);
            this.tsmiIdiomaItIT.Tag = "it-IT";
            this.tsmiIdiomaItIT.Text = "Italiano (Italia)";
            this.tsmiIdiomaItIT.Click += new System.EventHandler(this.tsmiIdioma_Click);
            // 
            // tsmiIdiomaJaJP
            // 
            this.tsmiIdiomaJaJP.Name = "tsmiIdiomaJaJP";
            this.tsmiIdiomaJaJP.Size = new System.Drawing.Size(201, 22);
            this.tsmiIdiomaJaJP.Tag = "ja-JP";
            this.tsmiIdiomaJaJP.Text = "日本語 (日本)";
            this.tsmiIdiomaJaJP.Click += new System.EventHandler(this.tsmiIdioma_Click);
            // 
            // tsmiIdiomaKoKR
            // 
            this.tsmiIdiomaKoKR.Name = "tsmiIdiomaKoKR";
            this.tsmiIdiomaKoKR.Size = new System.Drawing.Size(201, 22);
            this.tsmiIdiomaKoKR.Tag = "ko-KR";
            this.tsmiIdiomaKoKR.Text = "한국어(대한민국)";
            this.tsmiIdiomaKoKR.Click += new System.EventHandler(this.tsmiIdioma_Click);
            // 
            // tsmiIdiomaPtBR
            // 
            this.tsmiIdiomaPtBR.Name = "tsmiIdiomaPtBR";
            this.tsmiIdiomaPtBR.Size = new System.Drawing.Size(201, 22);
            this.tsmiIdiomaPtBR.Tag = "pt-BR";
            this.tsmiIdiomaPtBR.Text = "Português (Brasil)";
            this.tsmiIdiomaPtBR.Click += new System.EventHandler(this.tsmiIdioma_Click);
            // 
            // tsmiIdiomaEs419
            // 
            this.tsmiIdiomaEs419.Name = "tsmiIdiomaEs419";
            this.tsmiIdiomaEs419.Size = new System.Drawing.Size(201, 22);
            this.tsmiIdiomaEs419.Tag = "es-419";
            this.tsmiIdiomaEs419.Text = "Español (Latinoamérica)";
            this.tsmiIdiomaEs419.Click += new System.EventHandler(this.tsmiIdioma_Click);
            // 
            // tsmiIdiomaEsES
            // 
            this.tsmiIdiomaEsES.Name = "tsmiIdiomaEsES";
            this.tsmiIdiomaEsES.Size = new System.Drawing.Size(201, 22);
            this.tsmiIdiomaEsES.Tag = "es-ES";
            this.tsmiIdiomaEsES.Text = "Español (España)";
            this.tsmiIdiomaEsES.Click += new System.EventHandler(this.tsmiIdioma_Click);
            // 
            // tsmiIdiomaZhCN
            // 
            this.tsmiIdiomaZhCN.Name = "tsmiIdiomaZhCN";
            this.tsmiIdiomaZhCN.Size = new System.Drawing.Size(201, 22);
            this.tsmiIdiomaZhCN.Tag = "zh-CN";
            this.tsmiIdiomaZhCN.Text = "中文 (简体)";
            this.tsmiIdiomaZhCN.Click += new System.EventHandler(this.tsmiIdioma_Click);
            // 
            // tsmiHelp
            // 
            this.tsmiHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem,
            this.activarProductoToolStripMenuItem,
            this.introduccionToolStripMenuItem,
            this.tsmiActualizacaoVideo,
            this.tsmiRenovarSessao,
            this.cambiToolStripMenuItem,
            this.tsmiComunidade});
            this.tsmiHelp.Name = "tsmiHelp";
            this.tsmiHelp.Size = new System.Drawing.Size(44, 24);
            this.tsmiHelp.Text = "Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiAutor});
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.aboutToolStripMenuItem.Text = "Sobre";
            // 
            // tsmiAutor
            // 
            this.tsmiAutor.Name = "tsmiAutor";
            this.tsmiAutor.Size = new System.Drawing.Size(104, 22);
            this.tsmiAutor.Text = "Autor";
            this.tsmiAutor.Click += new System.EventHandler(this.tsmiAutor_Click);
            // 
            // activarProductoToolStripMenuItem
            // 
            this.activarProductoToolStripMenuItem.Name = "activarProductoToolStripMenuItem";
            this.activarProductoToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.activarProductoToolStripMenuItem.Text = "Activar Producto";
            this.activarProductoToolStripMenuItem.Click += new System.EventHandler(this.activarProductoToolStripMenuItem_Click);
            // 
            // introduccionToolStripMenuItem
            // 
            this.introduccionToolStripMenuItem.Name = "introduccionToolStripMenuItem";
            this.introduccionToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.introduccionToolStripMenuItem.Text = "Introducción";
            this.introduccionToolStripMenuItem.Visible = false;
            this.introduccionToolStripMenuItem.Click += new System.EventHandler(this.introduccionToolStripMenuItem_Click);
            // 
            // tsmiActualizacaoVideo
            // 
            this.tsmiActualizacaoVideo.Name = "tsmiActualizacaoVideo";
            this.tsmiActualizacaoVideo.Size = new System.Drawing.Size(163, 22);
            this.tsmiActualizacaoVideo.Text = "Actualizacion";
            this.tsmiActualizacaoVideo.Click += new System.EventHandler(this.tsmiActualizacaoVideo_Click);
            // 
            // tsmiRenovarSessao
            // 
            this.tsmiRenovarSessao.Name = "tsmiRenovarSessao";
            this.tsmiRenovarSessao.Size = new System.Drawing.Size(163, 22);
            this.tsmiRenovarSessao.Text = "Renovar sesión";
            this.tsmiRenovarSessao.Click += new System.EventHandler(this.tsmiRenovarSessao_Click);
            // 
            // cambiToolStripMenuItem
            // 
            this.cambiToolStripMenuItem.Name = "cambiToolStripMenuItem";
            this.cambiToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.cambiToolStripMenuItem.Text = "Cambiar Usuario";
            this.cambiToolStripMenuItem.Click += new System.EventHandler(this.tsmiTrocarUsuario_Click);
            // 
            // tsmiComunidade
            // 
            this.tsmiComunidade.Name = "tsmiComunidade";
            this.tsmiComunidade.Size = new System.Drawing.Size(163, 22);
            this.tsmiComunidade.Text = "Comunidad";
            this.tsmiComunidade.Click += new System.EventHandler(this.tsmiComunidade_Click);
            // 
            // tsmiNovaAtualizacao2
            // 
            this.tsmiNovaAtualizacao2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.versionSoftwareToolStripMenuItem});
            this.tsmiNovaAtualizacao2.Name = "tsmiNovaAtualizacao2";
            this.tsmiNovaAtualizacao2.Size = new System.Drawing.Size(161, 24);
            this.tsmiNovaAtualizacao2.Text = "Nuevas actualizaciones";
            // 
            // versionSoftwareToolStripMenuItem
            // 
            this.versionSoftwareToolStripMenuItem.Name = "versionSoftwareToolStripMenuItem";
            this.versionSoftwareToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.versionSoftwareToolStripMenuItem.Text = "Version xx.xx.xx.xx.xx";
            this.versionSoftwareToolStripMenuItem.Click += new System.EventHandler(this.versionSoftwareToolStripMenuItem_Click);
            // 
            // tsmiControle
            // 
            this.tsmiControle.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.envioDePulsoToolStripMenuItem,
            this.ferramentasToolStripMenuItem});
            this.tsmiControle.Name = "tsmiControle";
            this.tsmiControle.Size = new System.Drawing.Size(65, 24);
            this.tsmiControle.Text = "Controle";
            this.tsmiControle.Visible = false;
            // 
            // envioDePulsoToolStripMenuItem
            // 
            this.envioDePulsoToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiPulsoFecharTodasIntancias});
            this.envioDePulsoToolStripMenuItem.Name = "envioDePulsoToolStripMenuItem";
            this.envioDePulsoToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.envioDePulsoToolStripMenuItem.Text = "Envio de Pulso";
            // 
            // tsmiPulsoFecharTodasIntancias
            // 
            this.tsmiPulsoFecharTodasIntancias.Name = "tsmiPulsoFecharTodasIntancias";
            this.tsmiPulsoFecharTodasIntancias.Size = new System.Drawing.Size(196, 22);
            this.tsmiPulsoFecharTodasIntancias.Text = "Fechar todas instâncias";
            this.tsmiPulsoFecharTodasIntancias.Click += new System.EventHandler(this.tsmiPulsoFecharTodasIntancias_Click);
            // 
            // ferramentasToolStripMenuItem
            // 
            this.ferramentasToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiEncontrarPorta,
            this.tsmiEncontrarIP});
            this.ferramentasToolStripMenuItem.Name = "ferramentasToolStripMenuItem";
            this.ferramentasToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.ferramentasToolStripMenuItem.Text = "Ferramentas";
            // 
            // tsmiEncontrarPorta
            // 
            this.tsmiEncontrarPorta.Name = "tsmiEncontrarPorta";
            this.tsmiEncontrarPorta.Size = new System.Drawing.Size(161, 22);
            this.tsmiEncontrarPorta.Text = "Encontrar portas";
            this.tsmiEncontrarPorta.Click += new System.EventHandler(this.tsmiEncontrarPorta_Click);
            // 
            // tsmiEncontrarIP
            // 
            this.tsmiEncontrarIP.Name = "tsmiEncontrarIP";
            this.tsmiEncontrarIP.Size = new System.Drawing.Size(161, 22);
            this.tsmiEncontrarIP.Text = "Encontrar IP";
            this.tsmiEncontrarIP.Click += new System.EventHandler(this.tsmiEncontrarIP_Click);
            // 
            // ioTToolStripMenuItem
            // 
            this.ioTToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiNovoDispositivo2});
            this.ioTToolStripMenuItem.Name = "ioTToolStripMenuItem";
            this.ioTToolStripMenuItem.Size = new System.Drawing.Size(36, 24);
            this.ioTToolStripMenuItem.Text = "IoT";
            this.ioTToolStripMenuItem.Visible = false;
            // 
            // tsmiNovoDispositivo2
            // 
            this.tsmiNovoDispositivo2.Name = "tsmiNovoDispositivo2";
            this.tsmiNovoDispositivo2.Size = new System.Drawing.Size(170, 22);
            this.tsmiNovoDispositivo2.Text = "Nuevo Dispositivo";
            this.tsmiNovoDispositivo2.Click += new System.EventHandler(this.tsmiNovoDispositivo_Click);
            // 
            // solicitacionToolStripMenuItem
            // 
            this.solicitacionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cotizacionToolStripMenuItem,
            this.cotizacionExternaToolStripMenuItem,
            this.ordenDeCompraToolStripMenuItem,
            this.fabricaccionExternaToolStripMenuItem,
            this.liberaccionDeModeloToolStripMenuItem});
            this.solicitacionToolStripMenuItem.Name = "solicitacionToolStripMenuItem";
            this.solicitacionToolStripMenuItem.Size = new System.Drawing.Size(65, 24);
            this.solicitacionToolStripMenuItem.Text = "Servicios";
            this.solicitacionToolStripMenuItem.Visible = false;
            this.solicitacionToolStripMenuItem.Click += new System.EventHandler(this.solicitacionToolStripMenuItem_Click);
            // 
            // cotizacionToolStripMenuItem
            // 
            this.cotizacionToolStripMenuItem.Name = "cotizacionToolStripMenuItem";
            this.cotizacionToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
            this.cotizacionToolStripMenuItem.Text = "Cotizacion Interna";
            this.cotizacionToolStripMenuItem.Click += new System.EventHandler(this.cotizacionToolStripMenuItem_Click);
            // 
            // cotizacionExternaToolStripMenuItem
            // 
            this.cotizacionExternaToolStripMenuItem.Name = "cotizacionExternaToolStripMenuItem";
            this.cotizacionExternaToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
            this.cotizacionExternaToolStripMenuItem.Text = "Cotizacion Externa";
            // 
            // ordenDeCompraToolStripMenuItem
            // 
            this.ordenDeCompraToolStripMenuItem.Name = "ordenDeCompraToolStripMenuItem";
            this.ordenDeCompraToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
            this.ordenDeCompraToolStripMenuItem.Text = "Fabricaccion Interna";
            // 
            // fabricaccionExternaToolStripMenuItem
            // 
            this.fabricaccionExternaToolStripMenuItem.Name = "fabricaccionExternaToolStripMenuItem";
            this.fabricaccionExternaToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
            this.fabricaccionExternaToolStripMenuItem.Text = "Fabricaccion Externa";
            // 
            // liberaccionDeModeloToolStripMenuItem
            // 
            this.liberaccionDeModeloToolStripMenuItem.Name = "liberaccionDeModeloToolStripMenuItem";
            this.liberaccionDeModeloToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
            this.liberaccionDeModeloToolStripMenuItem.Text = "Liberaccion de Modelo";
            // 
            // bDToolStripMenuItem
            // 
            this.bDToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.clienteToolStripMenuItem,
            this.frmClienteToolStripMenuItem,
            this.clienteAddToolStripMenuItem,
            this.clienteAdd2ToolStripMenuItem,
            this.produtoToolStripMenuItem,
            this.clientToolStripMenuItem,
            this.formTeste1ToolStripMenuItem,
            this.tsmiFrmMQTT_teste_1,
            this.tsmiFrmMQTT_teste_2});
            this.bDToolStripMenuItem.Name = "bDToolStripMenuItem";
            this.bDToolStripMenuItem.Size = new System.Drawing.Size(106, 24);
            this.bDToolStripMenuItem.Text = "LISTA DE TESTES";
            this.bDToolStripMenuItem.Visible = false;
            // 
            // clienteToolStripMenuItem
            // 
            this.clienteToolStripMenuItem.Name = "clienteToolStripMenuItem";
            this.clienteToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.clienteToolStripMenuItem.Text = "Cliente";
            this.clienteToolStripMenuItem.Click += new System.EventHandler(this.clienteToolStripMenuItem_Click);
            // 
            // frmClienteToolStripMenuItem
            // 
            this.frmClienteToolStripMenuItem.Name = "frmClienteToolStripMenuItem";
            this.frmClienteToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.frmClienteToolStripMenuItem.Text = "frmCliente";
            this.frmClienteToolStripMenuItem.Click += new System.EventHandler(this.frmClienteToolStripMenuItem_Click);
            // 
            // clienteAddToolStripMenuItem
            // 
            this.clienteAddToolStripMenuItem.Name = "clienteAddToolStripMenuItem";
            this.clienteAddToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.clienteAddToolStripMenuItem.Text = "Cliente Add";
            this.clienteAddToolStripMenuItem.Click += new System.EventHandler(this.clienteAddToolStripMenuItem_Click);
            // 
            // clienteAdd2ToolStripMenuItem
            // 
            this.clienteAdd2ToolStripMenuItem.Name = "clienteAdd2ToolStripMenuItem";
            this.clienteAdd2ToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.clienteAdd2ToolStripMenuItem.Text = "Cliente Add 2";
            this.clienteAdd2ToolStripMenuItem.Click += new System.EventHandler(this.clienteAdd2ToolStripMenuItem_Click);
            // 
            // produtoToolStripMenuItem
            // 
            this.produtoToolStripMenuItem.Name = "produtoToolStripMenuItem";
            this.produtoToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.produtoToolStripMenuItem.Text = "Produto";
            this.produtoToolStripMenuItem.Click += new System.EventHandler(this.produtoToolStripMenuItem_Click);
            // 
            // clientToolStripMenuItem
            // 
            this.clientToolStripMenuItem.Name = "clientToolStripMenuItem";
            this.clientToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.clientToolStripMenuItem.Text = "Client";
            // 
            // formTeste1ToolStripMenuItem
            // 
            this.formTeste1ToolStripMenuItem.Name = "formTeste1ToolStripMenuItem";
            this.formTeste1ToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.formTeste1ToolStripMenuItem.Text = "formTeste_1";
            this.formTeste1ToolStripMenuItem.Click += new System.EventHandler(this.formTeste1ToolStripMenuItem_Click);
            // 
            // tsmiFrmMQTT_teste_1
            // 
            this.tsmiFrmMQTT_teste_1.Name = "tsmiFrmMQTT_teste_1";
            this.tsmiFrmMQTT_teste_1.Size = new System.Drawing.Size(145, 22);
            this.tsmiFrmMQTT_teste_1.Text = "frmMQTT";
            this.tsmiFrmMQTT_teste_1.Click += new System.EventHandler(this.tsmiFrmMQTT_teste_1_Click);
            // 
            // tsmiFrmMQTT_teste_2
            // 
            this.tsmiFrmMQTT_teste_2.Name = "tsmiFrmMQTT_teste_2";
            this.tsmiFrmMQTT_teste_2.Size = new System.Drawing.Size(145, 22);
            this.tsmiFrmMQTT_teste_2.Text = "frmMQTT2";
            this.tsmiFrmMQTT_teste_2.Click += new System.EventHandler(this.tsmiFrmMQTT_teste_2_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlsStatusImgMQTT,
            this.tlsStatusImgInternet,
            this.toolStripLabel2,
            this.toolStripSeparator7,
            this.tsllblVersaoSoftware,
            this.toolStripSeparator3,
            this.tslUsuario,
            this.tspbProgressBarPrincipal,
            this.tslbPercetPrincipal});
            this.toolStrip1.Location = new System.Drawing.Point(0, 599);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(957, 25);
            this.toolStrip1.TabIndex = 6;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tlsStatusImgMQTT
            // 
            this.tlsStatusImgMQTT.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tlsStatusImgMQTT.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsStatusImgMQTT.Image = global::LANLENOR.Properties.Resources.icons8_circulo_25;
            this.tlsStatusImgMQTT.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsStatusImgMQTT.Name = "tlsStatusImgMQTT";
            this.tlsStatusImgMQTT.Size = new System.Drawing.Size(23, 22);
            this.tlsStatusImgMQTT.Visible = false;
            // 
            // tlsStatusImgInternet
            // 
            this.tlsStatusImgInternet.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tlsStatusImgInternet.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsStatusImgInternet.Image = global::LANLENOR.Properties.Resources.icons8_circulo_25;
            this.tlsStatusImgInternet.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsStatusImgInternet.Name = "tlsStatusImgInternet";
            this.tlsStatusImgInternet.Size = new System.Drawing.Size(23, 22);
            this.tlsStatusImgInternet.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(48, 22);
            this.toolStripLabel2.Text = "Internet";
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 25);
            // 
            // tsllblVersaoSoftware
            // 
            this.tsllblVersaoSoftware.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsllblVersaoSoftware.Name = "tsllblVersaoSoftware";
            this.tsllblVersaoSoftware.Size = new System.Drawing.Size(89, 22);
            this.tsllblVersaoSoftware.Text = "versao software";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // tslUsuario
            // 
            this.tslUsuario.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tslUsuario.Name = "tslUsuario";
            this.tslUsuario.Size = new System.Drawing.Size(46, 22);
            this.tslUsuario.Text = "usuario";
            // 
            // tspbProgressBarPrincipal
            // 
            this.tspbProgressBarPrincipal.Name = "tspbProgressBarPrincipal";
            this.tspbProgressBarPrincipal.Size = new System.Drawing.Size(100, 22);
            // 
            // tslbPercetPrincipal
            // 
            this.tslbPercetPrincipal.Name = "tslbPercetPrincipal";
            this.tslbPercetPrincipal.Size = new System.Drawing.Size(17, 22);
            this.tslbPercetPrincipal.Text = "%";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(238)))), ((int)(((byte)(241)))), ((int)(((byte)(245)))));
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 28);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(957, 596);
            this.panel1.TabIndex = 5;
            // 
            // lblRecebeMensagem
            // 
            this.lblRecebeMensagem.Name = "lblRecebeMensagem";
            this.lblRecebeMensagem.Text = "...MQTT...";
            this.lblRecebeMensagem.Visible = false;
            // 
            // lblip
            // 
            this.lblip.Name = "lblip";
            this.lblip.Text = "IP...";
            this.lblip.Visible = false;
            // 
            // lblPorta
            // 
            this.lblPorta.Name = "lblPorta";
            this.lblPorta.Text = "PORTA...";
            this.lblPorta.Visible = false;
            // 
            // lblVersaoSoftware
            // 
            this.lblVersaoSoftware.Name = "lblVersaoSoftware";
            this.lblVersaoSoftware.Text = "Version X.XX.XX.XXXX.XXXXX (BETA)";
            this.lblVersaoSoftware.Visible = false;
            // 
            // frmPrincipal
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(957, 624);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmPrincipal";
            this.Text = "4X";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmPrincipal_FormClosing);
            this.Load += new System.EventHandler(this.frmPrincipal_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }
}
