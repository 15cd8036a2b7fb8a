/*
 * Loads one company's search aliases into a case-insensitive map from menu item to its alias
 * terms. Only active, non-deleted rows are read, and only those for the current UI language or
 * with no language set. Carregar hands the map to LerDoBanco, which streams rows into Acumular. On
 * any failure the error is logged and an empty map is returned instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Npgsql;
using LANLENOR.BD;

namespace LANLENOR.Class
{
    /// <summary>
    /// Carrega os apelidos de busca por item de menu, da empresa e do idioma atual.
    /// </summary>
    public static class ApelidosBuscaSistema
    {
        private const string CONSULTA = "SELECT scba_item_menu, scba_termo FROM sia_controle_busca_apelido WHERE scba_excluir = FALSE   AND scba_ativo = TRUE   AND scba_id_empresa = @idEmpresa   AND (scba_idioma IS NULL OR scba_idioma = '' OR scba_idioma = @idioma)";

        public static Dictionary<string, List<string>> Carregar(int idEmpresa)
        {
            // With OrdinalIgnoreCase, "Clientes" and "clientes" share one key and one list.
            Dictionary<string, List<string>> apelidos = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            try
            {
                LerDoBanco(idEmpresa, apelidos);
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "ApelidosBuscaSistema.Carregar");
                // A fresh empty map is returned rather than the partly filled one, so a failure
                // midway never yields only some of the aliases.
                return new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            }
            return apelidos;
        }

        private static void LerDoBanco(int idEmpresa, Dictionary<string, List<string>> apelidos)
        {
            ConexionNpgsqlPostgreControle conexao = new ConexionNpgsqlPostgreControle();
            using (NpgsqlCommand comando = new NpgsqlCommand(CONSULTA, conexao.getConexionPostgreControle()))
            {
                comando.Parameters.AddWithValue("@idEmpresa", idEmpresa);
                // The culture name is something like "pt-BR". The invariant culture's name is "",
                // which matches only rows with no language.
                comando.Parameters.AddWithValue("@idioma", CultureInfo.CurrentUICulture.Name);

                using (NpgsqlDataReader leitor = comando.ExecuteReader(CommandBehavior.Default))
                {
                    int colunaItemMenu = leitor.GetOrdinal("scba_item_menu");
                    int colunaTermo = leitor.GetOrdinal("scba_termo");
                    while (leitor.Read())
                    {
                        // Rows with a null item or term are skipped, since GetString throws on
                        // DBNull.
                        if (!leitor.IsDBNull(colunaItemMenu) && !leitor.IsDBNull(colunaTermo))
                        {
                            Acumular(apelidos, leitor.GetString(colunaItemMenu), leitor.GetString(colunaTermo));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keys and terms are trimmed first, so " Vendas " and "vendas" land in the same list.
        /// Duplicate terms are kept as separate entries.
        /// </summary>
        private static void Acumular(Dictionary<string, List<string>> apelidos, string itemMenu, string termo)
        {
            string item = (itemMenu ?? string.Empty).Trim();
            string apelido = (termo ?? string.Empty).Trim();
            if (item.Length == 0 || apelido.Length == 0)
            {
                return;
            }

            List<string> lista;
            if (!apelidos.TryGetValue(item, out lista))
            {
                lista = new List<string>();
                apelidos[item] = lista;
            }
            lista.Add(apelido);
        }
    }
}
