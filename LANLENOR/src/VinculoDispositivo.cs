/*
 * For a numeric device id, loads the first non-deleted registration row of the logged-in user's
 * company. The device type and model come from the matching device row, and the product code comes
 * through the purchase-order link. Consultar goes through the replaceable Fonte delegate, which
 * defaults to a PostgreSQL query. Ler maps the single row, turning null text into an empty string
 * and null numbers into null. A static Mudou event, raised by AvisarMudanca, lets screens that
 * show these data refresh.
 */
using System;
using System.Data;
using System.Globalization;
using Npgsql;
using LANLENOR.BD;
using gv;

namespace LANLENOR
{
    /// <summary>
    /// Dados do registro de um dispositivo na empresa do usuário logado: tipo, modelo,
    /// versão do produto, número de série, limites de espessura e desgaste e o código
    /// do produto. Cada campo numérico é nullable porque a coluna também é.
    /// </summary>
    internal sealed class VinculoDispositivo
    {
        /// <summary>
        /// Device ids are compared trimmed and lowercased on both sides. The LEFT JOINs keep the
        /// registration row even without a device or product code, leaving those columns null.
        /// ORDER BY with LIMIT 1 picks the lowest registration id when the same device is
        /// registered more than once.
        /// </summary>
        private const string Sql = @"
            SELECT d.di_fk_id_tipo_dispositivo AS rd_id_tipo_sensor, d.di_fk_id_modelo_dispositivo AS rd_id_modelo_sensor,
                   rd.rd_versao_produto, rd.rd_numero_serie,
                   rd.rd_espessura_maxima_mm, rd.rd_desgaste_maximo_mm, rd.rd_desgaste_maximo_percentual,
                   cp.cp_codigo_produto_1
              FROM registro_dispositivo rd
              LEFT JOIN dispositivo d ON LOWER(d.id_dispositivo) = LOWER(BTRIM(rd.rd_id_dispositivo))
                                     AND d.di_fk_id_company = rd.rd_id_empresa
              LEFT JOIN produto_ordem_compra poc ON poc.id_produto_ordem_compra = rd.rd_id_codigo_produto
              LEFT JOIN codigo_produto cp ON cp.cp_id_codigo_produto = poc.poc_fk_id_codigo_produto
             WHERE LOWER(TRIM(rd.rd_id_dispositivo)) = LOWER(@rd_id_dispositivo)
               AND rd.rd_id_empresa = @rd_id_empresa
               AND rd.rd_excluir = false
             ORDER BY rd.rd_id_registro_dispositivo
             LIMIT 1";

        // Fonte trocável, para o teste não depender de existir banco.
        internal static Func<long, VinculoDispositivo> Fonte = ConsultarBanco;

        public int? TipoDispositivo { get; private set; }

        public int? ModeloDispositivo { get; private set; }

        public string VersaoProduto { get; private set; }

        public string CodigoProduto { get; private set; }

        public decimal? EspessuraMaximaMm { get; private set; }

        public string NumeroSerie { get; private set; }
        public decimal? DesgasteMaximoMm { get; private set; }
        public decimal? DesgasteMaximoPercentual { get; private set; }

        /// <summary>Disparado por AvisarMudanca. Quem mostra esses dados se inscreve aqui.</summary>
        public static event EventHandler Mudou;

        /// <summary>
        /// Avisa os inscritos em Mudou de que os dados do vínculo mudaram.
        /// </summary>
        public static void AvisarMudanca()
        {
            // The delegate is copied before the null check so that an unsubscribe in between
            // cannot cause a call on null. The sender is null because the event is static.
            EventHandler temp = Mudou;
            if (temp != null)
            {
                temp(null, EventArgs.Empty);
            }
        }

        public static VinculoDispositivo Consultar(long deviceId)
        {
            return Fonte(deviceId);
        }

        private static VinculoDispositivo ConsultarBanco(long deviceId)
        {
            ConexionNpgsqlPostgreSQL conexao = null;
            try
            {
                conexao = new ConexionNpgsqlPostgreSQL();
                using (NpgsqlCommand cmd = new NpgsqlCommand(Sql, conexao.getConexionPostgreSQL()))
                {
                    // The id is sent as invariant text, so 1234 becomes "1234" and is compared
                    // against the trimmed text column.
                    cmd.Parameters.AddWithValue("@rd_id_dispositivo", deviceId.ToString(CultureInfo.InvariantCulture));
                    cmd.Parameters.AddWithValue("@rd_id_empresa", GlobalVariables.id_empresaUsuarioLogado);
                    using (NpgsqlDataReader reader = cmd.ExecuteReader())
                    {
                        // Returns null when the company has no matching row. Only the first row is
                        // read.
                        return reader.Read() ? Ler(reader) : null;
                    }
                }
            }
            finally
            {
                // The connection is closed on both success and exception, and exceptions still
                // propagate to the caller.
                if (conexao != null)
                {
                    conexao.closeConexionPostgreSQL();
                }
            }
        }

        private static VinculoDispositivo Ler(NpgsqlDataReader reader)
        {
            return new VinculoDispositivo
            {
                TipoDispositivo = Inteiro(reader, "rd_id_tipo_sensor"),
                ModeloDispositivo = Inteiro(reader, "rd_id_modelo_sensor"),
                VersaoProduto = Texto(reader, "rd_versao_produto"),
                NumeroSerie = Texto(reader, "rd_numero_serie"),
                EspessuraMaximaMm = Decimal(reader, "rd_espessura_maxima_mm"),
                DesgasteMaximoMm = Decimal(reader, "rd_desgaste_maximo_mm"),
                DesgasteMaximoPercentual = Decimal(reader, "rd_desgaste_maximo_percentual"),
                CodigoProduto = Texto(reader, "cp_codigo_produto_1"),
            };
        }

        private static string Texto(NpgsqlDataReader reader, string coluna)
        {
            int indice = reader.GetOrdinal(coluna);
            // A null column becomes an empty string, never null, and the text is trimmed.
            return reader.IsDBNull(indice) ? string.Empty : Convert.ToString(reader.GetValue(indice), CultureInfo.InvariantCulture).Trim();
        }

        private static int? Inteiro(NpgsqlDataReader reader, string coluna)
        {
            int indice = reader.GetOrdinal(coluna);
            // A null column becomes null. Any other value is converted to int with invariant
            // culture.
            return reader.IsDBNull(indice) ? (int?)null : Convert.ToInt32(reader.GetValue(indice), CultureInfo.InvariantCulture);
        }

        private static decimal? Decimal(NpgsqlDataReader reader, string coluna)
        {
            int indice = reader.GetOrdinal(coluna);
            return reader.IsDBNull(indice) ? (decimal?)null : Convert.ToDecimal(reader.GetValue(indice), CultureInfo.InvariantCulture);
        }
    }
}
