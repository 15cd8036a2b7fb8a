using System.Collections.Generic;

namespace LANLENOR
{
    /// <summary>
    /// Implementacao provisoria usada ate que a camada de dados da
    /// aprovacao seja integrada. Toda operacao falha de forma explicita
    /// e sem efeito colateral, de modo que a tela nunca finja ter
    /// gravado uma aprovacao.
    /// </summary>
    public class AprovacaoServicoNaoIntegrado : IAprovacaoServico
    {
        private const string MENSAGEM_SEM_CAMADA_DADOS = "La capa de datos de aprobación todavía no está integrada. La operación no fue registrada.";

        public IList<AprovacaoGrupoResumo> ConsultarGruposDoUsuario(int idUsuario)
        {
            return new List<AprovacaoGrupoResumo>();
        }

        public IList<AprovacaoItem> ConsultarAprovacoes(AprovacaoFiltro filtro)
        {
            return new List<AprovacaoItem>();
        }

        public AprovacaoDetalhe ConsultarDetalhe(int idResponsabilidade)
        {
            return null;
        }

        public AprovacaoResultado Aprovar(int idResponsabilidade, int idUsuario, string observacao)
        {
            return AprovacaoResultado.Erro(Class.LanguageManager.T(MENSAGEM_SEM_CAMADA_DADOS));
        }

        public AprovacaoResultado Rejeitar(int idResponsabilidade, int idUsuario, string justificativa)
        {
            return AprovacaoResultado.Erro(Class.LanguageManager.T(MENSAGEM_SEM_CAMADA_DADOS));
        }

        public AprovacaoResultado AbrirArquivo(int idArquivo)
        {
            return AprovacaoResultado.Erro(Class.LanguageManager.T(MENSAGEM_SEM_CAMADA_DADOS));
        }
    }
}
