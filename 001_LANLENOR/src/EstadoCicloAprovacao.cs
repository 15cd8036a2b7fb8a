namespace LANLENOR
{
    internal enum CotaEditavel4X
    {
        Desgaste,
        Minima,
        Real
    }

    public enum EstadoParametro
    {
        Vazio,
        Lendo,
        Lido,
        Alterado,
        Enviando,
        Confirmado,
        Gravado,
        Recusado,
        SemResposta,
        NaFila,
        SoEscrita,
        Erro,
        Pendente,
        Inalterado
    }

    public enum EstadoCicloAprovacao
    {
        AguardandoArmazenamento,
        Preparado,
        Ativo,
        Observado,
        Aprovado,
        Cancelado
    }

    public enum EstadoProcessoAprovacao
    {
        AguardandoArmazenamento,
        EmRevisao,
        Observado,
        EmCorrecao,
        Aprovado,
        Cancelado
    }

    public enum EstadoAnexoObservacao
    {
        AguardandoArmazenamento,
        Armazenado,
        Vinculado,
        Cancelado
    }

    public enum EstadoLiberacaoArquivo
    {
        Bloqueado,
        Liberado
    }

    internal enum FalhaContextoCorretivo
    {
        Nenhuma,
        RegistroInexistente,
        NaoAutorizado,
        ContextoExpirado,
        CicloSucessorExistente,
        FalhaTecnica
    }
}
