/*
 * Declares the state enums for approval groups and for per-user responsibilities, along with three
 * contracts used by the approval screen. The first is a basic service that lists, details,
 * approves and rejects items by numeric id. The second is an internal flow service that works per
 * process and cycle, and also covers observation attachments, downloads, substitution and the
 * recovery of stored cycles. The third is an authorization check on group composition. Only
 * signatures are declared here. Every result comes from an implementer, and callers pass user and
 * company ids explicitly on each call.
 */
namespace LANLENOR
{
    /// <summary>
    /// Members take the implicit values 0 to 4 in declaration order, so inserting or reordering a
    /// member changes the number that every later member converts to.
    /// </summary>
    public enum EstadoGrupoAprovacao
    {
        Aguardando,
        EmAndamento,
        Aprovado,
        Observado,
        Cancelado
    }

    /// <summary>
    /// Values 0 to 4 line up by number with EstadoGrupoAprovacao: 2 is Aprovado there and Aprovada
    /// here. Value 1 differs in meaning between the two, and 5 (Substituida) has no counterpart, so
    /// a numeric cast from this enum gives a group value with no name.
    /// </summary>
    public enum EstadoResponsabilidadeAprovacao
    {
        Aguardando,
        Disponivel,
        Aprovada,
        Observada,
        Cancelada,
        Substituida
    }

    public interface IAprovacaoServico
    {
        System.Collections.Generic.IList<AprovacaoGrupoResumo> ConsultarGruposDoUsuario(int idUsuario);

        System.Collections.Generic.IList<AprovacaoItem> ConsultarAprovacoes(AprovacaoFiltro filtro);

        AprovacaoDetalhe ConsultarDetalhe(int idResponsabilidade);

        AprovacaoResultado Aprovar(int idResponsabilidade, int idUsuario, string observacao);

        AprovacaoResultado Rejeitar(
            int idResponsabilidade,
            int idUsuario,
            string justificativa);

        AprovacaoResultado AbrirArquivo(int idArquivo);
    }

    /// <summary>
    /// Fluxo por processo e ciclo que a tela de aprovacao usa quando o servico o implementa.
    /// </summary>
    internal interface IAprovacaoServicoFluxo
    {
        int ContarFluxo(AprovacaoFiltroFluxo filtro);
        AprovacaoPagina<AprovacaoItemFluxo> ConsultarFluxo(AprovacaoFiltroFluxo filtro);
        AprovacaoDetalheFluxo ConsultarDetalheFluxo(int idProcesso, int idCiclo, int idUsuario, int idEmpresa);
        AprovacaoResultado AprovarResponsabilidade(int idResponsabilidade, int idUsuario, string observacao);
        AprovacaoResultado Observar(int idResponsabilidade, int idUsuario, string observacao);
        AprovacaoResultado Observar(int idResponsabilidade, int idUsuario, string observacao, System.Collections.Generic.IList<int> idsAnexos);
        AprovacaoResultado IniciarCorrecao(int idProcesso, int idUsuario);
        AprovacaoResultado AtivarCicloPreparado(int idCiclo, int idUsuario, string resposta);
        AprovacaoResultado Cancelar(int idProcesso, int idUsuario, string justificativa);
        AprovacaoResultado Substituir(int idResponsabilidade, int idSubstituto, int idAdministrador, string justificativa);
        AprovacaoDownloadInfo ObterDownloadRevisao(int idCiclo, int idUsuario, int idEmpresa);
        AprovacaoDiagnosticoPreparacao PrepararDiagnosticoRecuperacao(int idCiclo, int idUsuario);
        AprovacaoPreparacaoResultado ConfirmarArmazenamentoRecuperado(int idCiclo, int idAdministrador, string hashCalculado);
        AprovacaoResultado CompensarPreparacaoAbandonada(int idCiclo, int idAdministrador);
        AprovacaoCadeiaArquivos ResolverArquivosDaCadeia(int idProcesso, int idCicloObservado, int idArquivoObservado, int idUsuario, int idEmpresa);
        AprovacaoObservacaoCorrecao ConsultarObservacaoDaCorrecao(int idProcesso, int idCicloObservado, int idUsuario, int idEmpresa);
        AprovacaoArquivosDaLista ObterArquivosDaListaDoArquivo(int idArquivo, int idUsuario, int idEmpresa);
        AprovacaoDownloadInfo ObterDownloadAnexo(int idAnexo, int idUsuario, int idEmpresa);
        AprovacaoAnexoPreparado PrepararAnexoDaObservacao(AprovacaoAnexoMedido anexo, int idResponsabilidade, int idUsuario, int idEmpresa);
        AprovacaoResultado ConfirmarArmazenamentoAnexo(int idAnexo, int idUsuario, string hashEnviado, long tamanhoEnviado);
        AprovacaoResultado CancelarAnexoPreparado(int idAnexo, int idUsuario, string motivo);
        AprovacaoAnexoEstado ConsultarEstadoAnexo(int idAnexo, int idUsuario);
        /// <summary>
        /// Batch form of ConsultarEstadoAnexo: a list of ids goes in as a single call, and the
        /// answer is a dictionary keyed by int instead of one result per call.
        /// </summary>
        System.Collections.Generic.IDictionary<int, AprovacaoAnexoEstado> ConsultarEstadoAnexos(System.Collections.Generic.IList<int> ids, int idUsuario);
        System.Collections.Generic.IList<AprovacaoAnexoObservacao> ListarAnexosParaCompensar(int idUsuario, int idEmpresa);
        System.Collections.Generic.IList<AprovacaoAnexoObservacao> CompensarAnexosAbandonados(int idAdministrador, int idEmpresa);
        AprovacaoResultado MarcarRemocaoRemotoConcluida(int idAnexo, int idUsuario);
        bool EhAdministradorDaCentral(int idUsuario, int idEmpresa);
    }

    /// <summary>
    /// Decide, pelo ranking da area do criador, se a composicao de grupos do ciclo pode mudar.
    /// </summary>
    internal interface IAutorizacaoComposicaoGrupos
    {
        /// <summary>
        /// Only the ranking position of the access area is passed, with no user, process or cycle
        /// id, so the answer can depend on that number alone.
        /// </summary>
        bool PermiteAlterarComposicao(int posicaoRankingAreaAcesso);
    }
}
