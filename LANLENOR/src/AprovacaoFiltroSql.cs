using System;

namespace LANLENOR
{
    /// <summary>
    /// Fragmento SQL que implementa o filtro global de Arquivos
    /// nao liberados. Predicado unico reutilizado pelos
    /// pontos canonicos homologados da area de Arquivos.
    /// </summary>
    public static class AprovacaoFiltroSql
    {
        /// <summary>
        /// Retorna o fragmento SQL " AND &lt;alias&gt;.arquivo_estado_liberacao = 'LIBERADO'
        /// AND &lt;alias&gt;.arquivo_revisao_obsoleta = 0 " quando
        /// gv.GlobalVariables.g_FiltrarArquivosNaoLiberados esta ativo;
        /// caso contrario retorna string vazio. O parametro alias
        /// identifica a tabela/alias da query consumidora e deve ser
        /// um dos aliases homologados.
        /// </summary>
        public static string PredicadoLiberacao(string alias)
        {
            if (!gv.GlobalVariables.g_FiltrarArquivosNaoLiberados)
            {
                return string.Empty;
            }
            if (!AliasHomologado(alias))
            {
                throw new ArgumentException(
                    "Alias nao homologado para o filtro de liberacao: " + alias);
            }
            return " AND " + alias + ".arquivo_estado_liberacao = 'LIBERADO'"
                + " AND " + alias + ".arquivo_revisao_obsoleta = 0 ";
        }

        private static bool AliasHomologado(string alias)
        {
            if (string.IsNullOrEmpty(alias))
            {
                return false;
            }
            foreach (string homologado in ALIASES_HOMOLOGADOS)
            {
                if (string.Equals(alias, homologado, StringComparison.Ordinal))
                {
                    return true;
                }
            }
            return false;
        }

        // Aliases de tabela homologados nos pontos canonicos de Arquivos.
        private static readonly string[] ALIASES_HOMOLOGADOS =
            { "arquivo", "arquivo_geral_oc", "dt" };
    }
}
