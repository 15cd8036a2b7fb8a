/*
 * Reads three catalogue lists from PostgreSQL. Each list has a fixed query, and the shared Ler
 * helper opens a connection for it, walks the rows with a reader and maps each row through a
 * per-query lambda into an ItemCatalogo4X. Texto and Inteiro turn NULL columns into an empty
 * string or zero. Flag columns count as true only when they equal 1. Criar is a replaceable
 * factory that returns the IFonteCatalogo4X implementation.
 */
namespace LANLENOR
{
    /// <summary>Fonte dos cadastros de catalogo, lidos do PostgreSQL.</summary>
    internal sealed class CatalogoDados4X : IFonteCatalogo4X
    {
        /// <summary>
        /// The fifth column counts only models whose md_excluir is 0. Rows sort by name without
        /// regard to case, and the id breaks ties so equal names keep a stable order.
        /// </summary>
        private const string SQL_TIPOS = @"
            SELECT td.id_tipo_dispositivo, td.td_nome, td.td_ativar, td.td_excluir,
                   (SELECT COUNT(*) FROM modelo_dispositivo md
                     WHERE md.md_fk_id_tipo_dispositivo = td.id_tipo_dispositivo AND md.md_excluir = 0)
              FROM tipo_dispositivo td
             ORDER BY UPPER(td.td_nome), td.id_tipo_dispositivo";

        /// <summary>
        /// The LATERAL subquery gathers each model's input names and ids into two arrays, both
        /// ordered by mde_numero, so index i in both arrays refers to the same input. LEFT JOIN ...
        /// ON TRUE keeps models that have no inputs, and for those both arrays come back NULL.
        /// </summary>
        private const string SQL_MODELOS = @"
            SELECT md.id_modelo_dispositivo, md.md_nome, md.md_ativar, md.md_excluir,
                   md.md_fk_id_tipo_dispositivo, td.td_nome, md.md_quantidade_entradas,
                   e.nomes, e.ids
              FROM modelo_dispositivo md
              JOIN tipo_dispositivo td ON td.id_tipo_dispositivo = md.md_fk_id_tipo_dispositivo
              LEFT JOIN LATERAL (
                   SELECT array_agg(gr.gr_nome ORDER BY mde.mde_numero) AS nomes,
                          array_agg(gr.id_grandeza ORDER BY mde.mde_numero) AS ids
                     FROM modelo_dispositivo_entrada mde
                     JOIN grandeza gr ON gr.id_grandeza = mde.mde_fk_id_grandeza
                    WHERE mde.mde_fk_id_modelo_dispositivo = md.id_modelo_dispositivo) e ON TRUE
             ORDER BY UPPER(md.md_nome), md.id_modelo_dispositivo";

        private const string SQL_MODELOS_SONDA = @"
            SELECT ms.id_modelo_sonda, ms.ms_nome, ms.ms_ativar, ms.ms_excluir,
                   ms.ms_fk_id_tipo_sonda, ts.ts_nome, ms.ms_resumo
              FROM modelo_sonda ms
              JOIN tipo_sonda ts ON ts.id_tipo_sonda = ms.ms_fk_id_tipo_sonda
             ORDER BY UPPER(ms.ms_nome), ms.id_modelo_sonda";

        public System.Collections.Generic.List<ItemCatalogo4X> TiposDispositivo()
        {
            return Ler(SQL_TIPOS, r => new ItemCatalogo4X
            {
                Id = r.GetInt32(0),
                Nome = Texto(r, 1),
                Ativo = Inteiro(r, 2) == 1,
                Excluido = Inteiro(r, 3) == 1,
                Modelos = Inteiro(r, 4)
            });
        }

        public System.Collections.Generic.List<ItemCatalogo4X> ModelosDispositivo()
        {
            return Ler(SQL_MODELOS, r =>
            {
                var item = new ItemCatalogo4X
                {
                    Id = r.GetInt32(0),
                    Nome = Texto(r, 1),
                    Ativo = Inteiro(r, 2) == 1,
                    Excluido = Inteiro(r, 3) == 1,
                    IdTipo = r.GetInt32(4),
                    NomeTipo = Texto(r, 5),
                    Entradas = Inteiro(r, 6)
                };
                // A model with no inputs yields NULL arrays, so these checks skip the AddRange
                // calls instead of casting null.
                if (!r.IsDBNull(7))
                {
                    item.Grandezas.AddRange((string[])r.GetValue(7));
                }
                if (!r.IsDBNull(8))
                {
                    item.IdsGrandeza.AddRange((int[])r.GetValue(8));
                }
                return item;
            });
        }

        public System.Collections.Generic.List<ItemCatalogo4X> ModelosSonda()
        {
            return Ler(SQL_MODELOS_SONDA, r => new ItemCatalogo4X
            {
                Id = r.GetInt32(0),
                Nome = Texto(r, 1),
                Ativo = Inteiro(r, 2) == 1,
                Excluido = Inteiro(r, 3) == 1,
                IdTipo = r.GetInt32(4),
                NomeTipo = Texto(r, 5),
                Resumo = Texto(r, 6)
            });
        }

        private static System.Collections.Generic.List<ItemCatalogo4X> Ler(
            string sql, System.Func<Npgsql.NpgsqlDataReader, ItemCatalogo4X> linha)
        {
            // Declared outside try so the finally block can close it; if the constructor throws,
            // it stays null and nothing is closed.
            BD.ConexionNpgsqlPostgreSQL conexao = null;
            try
            {
                conexao = new BD.ConexionNpgsqlPostgreSQL();
                var lista = new System.Collections.Generic.List<ItemCatalogo4X>();
                // The using blocks dispose the command and reader before the finally block closes
                // the connection. An exception thrown by the mapping lambda still passes through
                // finally.
                using (var cmd = new Npgsql.NpgsqlCommand(sql, conexao.getConexionPostgreSQL()))
                using (var leitor = cmd.ExecuteReader())
                {
                    while (leitor.Read())
                    {
                        lista.Add(linha(leitor));
                    }
                }
                return lista;
            }
            finally
            {
                if (conexao != null) { conexao.closeConexionPostgreSQL(); }
            }
        }

        private static string Texto(Npgsql.NpgsqlDataReader r, int i)
        {
            return r.IsDBNull(i)
                ? string.Empty
                : System.Convert.ToString(r.GetValue(i), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// NULL becomes 0, so a NULL flag reads as false and a NULL count as zero models.
        /// </summary>
        private static int Inteiro(Npgsql.NpgsqlDataReader r, int i)
        {
            return r.IsDBNull(i) ? 0 : System.Convert.ToInt32(r.GetValue(i), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Static and assignable, so other code can set a different factory to swap the source; by
        /// default each call builds a new CatalogoDados4X.
        /// </summary>
        internal static System.Func<IFonteCatalogo4X> Criar = () => new CatalogoDados4X();
    }
}
