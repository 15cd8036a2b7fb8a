namespace LANLENOR
{
    public enum EstadoGrupoAprovacao
    {
        Aguardando,
        EmAndamento,
        Aprovado,
        Observado,
        Cancelado
    }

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
}
