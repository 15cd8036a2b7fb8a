using MySql.Data.Types; // Adicionado para reconhecer MySqlDateTime

namespace LANLENOR
{
    /// <summary>
    /// Uma classe auxiliar (helper) para centralizar a lógica de conversão de dados.
    /// Isso ajuda a evitar erros comuns de tipo de dado ao interagir com diferentes bancos.
    /// </summary>
    public static class DataHelper
    {
        /// <summary>
        /// Converte o tipo de dado MySqlDateTime (usado nas ordens de compra)
        /// para uma string no formato dd/MM/yyyy, que pode ser exibida na interface.
        /// </summary>
        /// <param name="mysqlDateTime">Objeto de data e hora retornado pelo conector MySQL.</param>
        /// <returns>Uma string representando a data, ou uma string vazia se a data for nula ou inválida.</returns>
        public static string ProcessarDataOrdemCompra(MySqlDateTime mysqlDateTime)
        {
            // Verifica se o valor não é nulo e se é uma data válida
            if (mysqlDateTime.IsNull || !mysqlDateTime.IsValidDateTime)
            {
                // Null and invalid dates both give empty text, so callers never receive null.
                return ""; // Retorna uma string vazia para evitar valores nulos indesejados
            }
            // GetDateTime is only reached after the check above, because zero or invalid MySQL
            // dates cannot become a DateTime. The time part is dropped. The "/" in the format is
            // replaced by the current culture's date separator, and day and month are zero-padded.
            return mysqlDateTime.GetDateTime().ToString("dd/MM/yyyy");
        }
    }
}
