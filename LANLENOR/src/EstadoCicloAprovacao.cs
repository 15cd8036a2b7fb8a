/*
 * Declares the state and choice enums used by approval cycles, processes, observation attachments,
 * file release, corrective contexts, query profiles, interaction history, local destination
 * checks, parameter reads and writes, and an editable dimension. No logic lives here, and each
 * member's number is its declaration position counted from 0.
 */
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

    /// <summary>
    /// Both this enum and EstadoProcessoAprovacao start with AguardandoArmazenamento at 0 but then
    /// diverge (1 is Preparado here and EmRevisao there), so the same number names different states
    /// in each.
    /// </summary>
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

    public enum PerfilConsultaAprovacao
    {
        PendentesParaMim,
        AprovadasPorMim,
        ObservadasPorMim,
        MinhasSolicitacoes
    }

    public enum TipoInteracaoAprovacao
    {
        NovaRevisao,
        ArmazenamentoConfirmado,
        EnvioRevisao,
        Aprovacao,
        Observacao,
        InicioCorrecao,
        Resposta,
        Cancelamento,
        Substituicao,
        Liberacao,
        RemocaoGrupo,
        AdicaoGrupo,
        ReadicaoGrupo
    }

    internal enum ResultadoDestinoLocal
    {
        Ok,
        NomeInvalido,
        DiretorioInexistente,
        ForaDaPastaAutorizada,
        ErroDeCaminho
    }
}
