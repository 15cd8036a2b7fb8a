// Stand-in for the host contract of the program's own build of the Braincase.GanttChart library
// (namespace Braincase.GanttChart), which can't be had: the host-services interface that
// LANLENOR.Class.ServicosHospedeiroGantt implements, the data it exchanges with the chart, the
// static ServicosGantt entry point and CompatibilidadeArquivosSalvos. Written from the host's side
// of the code; the chart window itself is frmGraficoGantt beside this file.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Braincase.GanttChart
{
    /// <summary>What the chart asks of the program that hosts it (pickers, queries, schedule versions).</summary>
    public interface IServicosHospedeiroGantt
    {
        String Traduzir(String chave, String textoPadrao);
        IList<ResponsavelGantt> SelecionarResponsaveis(IWin32Window owner);
        TarefaCronogramaGantt SelecionarTarefaCronograma(IWin32Window owner);
        OrdemCompraGantt SelecionarOrdemCompra(IWin32Window owner);
        Int32 ContarProdutosDaOrdemCompra(Int32 idOrdemCompra);
        ProdutoOrdemCompraGantt SelecionarProdutoDaOrdemCompra(IWin32Window owner, Int32 idOrdemCompra);
        ProdutoOrdemCompraGantt ObterProdutoDaOrdemCompra(Int32 idProdutoOrdemCompra);
        String RotuloCodigoProduto1();
        void MostrarErro(Exception ex, String contexto, IWin32Window owner);
        Boolean DefinirVisibilidadeVersaoCronograma(Int32 idCronogramaVersao, Boolean visivel);
        IList<CronogramaVersaoResumoGantt> ListarVersoesCronograma(Int32 idOrdemCompra, Int32 idProdutoOrdemCompra);
        Int32 GravarVersaoCronograma(CronogramaVersaoGantt versao);
        Boolean PublicarVersaoCronograma(Int32 idCronogramaVersao);
        Boolean AlterarVersaoCronograma(CronogramaVersaoGantt versao);
        CronogramaVersaoGantt CarregarVersaoCronograma(Int32 idCronogramaVersao);
    }

    /// <summary>The host the chart windows use; the program sets it before opening a chart.</summary>
    public static class ServicosGantt
    {
        public static IServicosHospedeiroGantt Atual { get; set; }

        /// <summary>Raised when the host's language changes, so open charts redo their texts.</summary>
        public static event EventHandler IdiomaAlterado;

        public static void NotificarIdiomaAlterado()
        {
            IdiomaAlterado?.Invoke(null, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Registration of the readers for schedules saved by older chart versions. This stand-in saves
    /// its schedules only as version rows through the host (no snapshot file of its own), so there is
    /// no older format to register; the call is kept so the host's start sequence stays as written.
    /// </summary>
    public static class CompatibilidadeArquivosSalvos
    {
        public static void Registrar()
        {
        }
    }

    public class ResponsavelGantt
    {
        public Int32 IdLoginPassword { get; set; }
        public String PessoaNome { get; set; }
        public String PessoaSobrenome { get; set; }
        public String PessoaEmail { get; set; }
    }

    public class TarefaCronogramaGantt
    {
        public Int32 IdTarefaCronograma { get; set; }
        public String Nome { get; set; }
    }

    public class OrdemCompraGantt
    {
        public Int32 IdOrdemCompra { get; set; }
        public String NumeroOrdemCompra { get; set; }
        public String ClienteNome { get; set; }
        public DateTime? DataRecebimento { get; set; }
    }

    public class ProdutoOrdemCompraGantt
    {
        public Int32 IdProdutoOrdemCompra { get; set; }
        public Int32 IdCodigoProduto { get; set; }
        public String CodigoProduto1 { get; set; }
        public String NomeProduto { get; set; }
        public Int32 QuantidadeProduto { get; set; }
        public String NomeMaterialProduto { get; set; }
    }

    public class CronogramaVersaoResumoGantt
    {
        public Int32 IdCronogramaVersao { get; set; }
        public Int32 NumeroVersao { get; set; }
        public DateTime DataGravacao { get; set; }
        public String Comentario { get; set; }
        public String UsuarioLogin { get; set; }
        public Boolean Ativo { get; set; }
        public Boolean Publicado { get; set; }
        public Boolean EhAutor { get; set; }
        public Boolean PodeAlterarVisibilidade { get; set; }
    }

    /// <summary>
    /// One saved schedule. Task times are ticks counted from DataInicioProjeto; AgoraTicks is the
    /// "today" mark on the same scale.
    /// </summary>
    public class CronogramaVersaoGantt
    {
        public Int32 IdCronogramaVersao { get; set; }
        public Int32 NumeroVersao { get; set; }
        public Int32 IdOrdemCompra { get; set; }
        public Int32 IdProdutoOrdemCompra { get; set; }
        public String Comentario { get; set; }
        public DateTime DataInicioProjeto { get; set; }
        public Int64 AgoraTicks { get; set; }
        public Byte[] SnapshotBinario { get; set; }
        public String SnapshotFormato { get; set; }
        public ConfiguracaoVisualGantt Visual { get; set; }
        public List<TarefaVersaoGantt> Tarefas { get; set; } = new List<TarefaVersaoGantt>();
        public List<PrecedenteVersaoGantt> Precedentes { get; set; } = new List<PrecedenteVersaoGantt>();
        public List<RecursoVersaoGantt> Recursos { get; set; } = new List<RecursoVersaoGantt>();
    }

    /// <summary>The order and product the schedule is for, and how the chart window was laid out.</summary>
    public class ConfiguracaoVisualGantt
    {
        public Int32 ParametrosIdOrdemCompra { get; set; }
        public String ParametrosNumeroOrdemCompra { get; set; }
        public String ParametrosClienteNome { get; set; }
        public DateTime? ParametrosDataRecebimentoOrdemCompra { get; set; }
        public Int32 ParametrosIdProdutoOrdemCompra { get; set; }
        public Int32 ParametrosIdCodigoProduto { get; set; }
        public String ParametrosCodigoProduto1 { get; set; }
        public String ParametrosNomeProduto { get; set; }
        public Int32 ParametrosQuantidadeProduto { get; set; }
        public String ParametrosNomeMaterialProduto { get; set; }
        public Int32 JanelaEsquerda { get; set; }
        public Int32 JanelaTopo { get; set; }
        public Int32 JanelaLargura { get; set; }
        public Int32 JanelaAltura { get; set; }
        public Int32 JanelaEstado { get; set; }
        public Int32 DistanciaDivisor { get; set; }
        public Int32 AbaSelecionada { get; set; }
        public Int32 VersaoLayoutAbas { get; set; }
        public Int32 ResolucaoTempo { get; set; }
        public Single Zoom { get; set; }
        public Int32 LarguraMenor { get; set; }
        public Int32 LarguraMaior { get; set; }
        public Boolean MostrarRelacoes { get; set; }
        public Boolean MostrarFolga { get; set; }
        public Boolean MostrarInstrucoes { get; set; }
        public Int32? CorTarefaRotulo { get; set; }
        public Int32? CorTarefaBorda { get; set; }
        public Int32? CorTarefaFundo { get; set; }
        public Int32? CorTarefaProgresso { get; set; }
        public Int32? CorTarefaFolga { get; set; }
        public Int32? CorCriticaRotulo { get; set; }
        public Int32? CorCriticaBorda { get; set; }
        public Int32? CorCriticaFundo { get; set; }
        public Int32? CorCriticaProgresso { get; set; }
        public Int32? CorCriticaFolga { get; set; }
        public Int32? CorCabecalhoTexto { get; set; }
        public Int32? CorCabecalhoBorda { get; set; }
        public Int32? CorCabecalhoClaro { get; set; }
        public Int32? CorCabecalhoEscuro { get; set; }
        public List<ColunaGridGantt> Colunas { get; set; } = new List<ColunaGridGantt>();
    }

    public class TarefaVersaoGantt
    {
        public Int32 IndiceLocal { get; set; }
        public String Nome { get; set; }
        public Int32? IdTarefaCronograma { get; set; }
        public Int64 InicioTicks { get; set; }
        public Int64 FimTicks { get; set; }
        public Int64 DuracaoTicks { get; set; }
        public Int64? DuracaoTrabalhoTicks { get; set; }
        public Single PercentualConcluido { get; set; }
        public Boolean Colapsada { get; set; }
        public Boolean TrabalhaSabado { get; set; }
        public Boolean TrabalhaDomingo { get; set; }
        public Int64? InicioRealTicks { get; set; }
        public Int64? FimRealTicks { get; set; }
        public Int32? Entrega { get; set; }
        public Int32? IndiceGrupo { get; set; }
        public Int32? IndiceSplit { get; set; }
        public Int32? OrdemParte { get; set; }
    }

    /// <summary>IndiceDependente starts after IndicePrecedente ends (task IndiceLocal values).</summary>
    public class PrecedenteVersaoGantt
    {
        public Int32 IndicePrecedente { get; set; }
        public Int32 IndiceDependente { get; set; }
        public Single? Paralelo { get; set; }
    }

    public class RecursoVersaoGantt
    {
        public Int32 IndiceTarefa { get; set; }
        public Int32 Ordem { get; set; }
        public Int32? IdLoginPassword { get; set; }
        public String Nome { get; set; }
    }

    public class ColunaGridGantt
    {
        public String Nome { get; set; }
        public Int32 Largura { get; set; }
        public Int32 OrdemExibicao { get; set; }
    }
}
