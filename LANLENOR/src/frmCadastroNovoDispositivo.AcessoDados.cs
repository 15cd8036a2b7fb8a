/*
 * Reads registro_dispositivo rows for the logged-in user's company from PostgreSQL one page at a
 * time, with an optional file id and an optional free-text filter. A companion method counts the
 * matching rows under the same conditions, so a caller can combine the count with limite to work
 * out how many pages there are. A third method copies one loaded record into a DataGridView row by
 * column position. Each query call opens its own connection and closes it in finally, and no
 * connection is shared between calls. The remaining nested types hold device state,
 * available-device rows and a four-way classification of serial content.
 */
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Ports;
using System.Linq;
using System.Security.Policy;
using System.Text;
using System.Windows.Forms;
using static System.Net.Mime.MediaTypeNames;
using static System.Resources.ResXFileRef;

namespace LANLENOR
{
    public partial class frmCadastroNovoDispositivo : Form, IFormularioTraduzivel, ICanalConfiguracaoDispositivo
    {
        #region methods-carregamento-sondas
        internal partial class classCadastroNovoDispositivo
        {
            /// <summary>
            /// Builds the SELECT text, binds its parameters and maps each row into a GetSetGlobal.
            /// Paging works through limite and offset over rows sorted by descending id: with
            /// limite 5 and offset 10 it returns the 11th to 15th highest ids. A null or empty
            /// filtro or idArquivo drops that condition entirely. The result is never null: on
            /// failure the error is shown and whatever rows were read before the failure are
            /// returned, possibly none.
            /// </summary>
            public List<GetSetGlobal> consultaGetSetGlobal(
                 string filtro,
                 int limite = 5,
                 int offset = 0,
                 string idArquivo = null
                 )
            {
                // The company comes from the global logged-in user, and every query below is
                // restricted to it.
                int empresa = gv.GlobalVariables.id_empresaUsuarioLogado;

                //ATENCAO: usar o mesmo método de conexão dos designs (ConexionPostgreSQL)
                List<GetSetGlobal> registros = new List<GetSetGlobal>();
                // Declared outside the try so finally can close it; if the constructor throws it
                // stays null and the close is skipped.
                ConexionNpgsqlPostgreSQL conTmp = null;

                try
                {
                    conTmp = new ConexionNpgsqlPostgreSQL();
                    // The wrapper is closed explicitly in finally rather than through a using
                    // block on this connection.
                    NpgsqlConnection conGlobal = conTmp.getConexionPostgreSQL();

                    // As duas colunas (rd_id_tipo_sensor, rd_id_modelo_sensor) não
                    // existem mais em registro_dispositivo. O tipo de sensor e o modelo passam a vir de
                    // dispositivo.di_fk_id_tipo_dispositivo / di_fk_id_modelo_dispositivo cruzando pela
                    // coluna já existente rd_id_dispositivo — os aliases de saída são os que a grade usa.
                    string query = @"SELECT
                            rd_id_registro_dispositivo,
                            rd_id_arquivo,
                            rd_id_modelo,
                            rd_id_sonda,
                            rd_nome_sonda,
                            -- tipo e modelo vem da tabela dispositivo (mesmos nomes para a grade)
                            -- o tipo e o modelo so do dispositivo da mesma empresa do registro
                            (SELECT d.di_fk_id_tipo_dispositivo FROM dispositivo d WHERE LOWER(d.id_dispositivo) = LOWER(BTRIM(registro_dispositivo.rd_id_dispositivo))
                                AND d.di_fk_id_company = registro_dispositivo.rd_id_empresa) AS rd_id_tipo_sensor,
                            (SELECT d.di_fk_id_modelo_dispositivo FROM dispositivo d WHERE LOWER(d.id_dispositivo) = LOWER(BTRIM(registro_dispositivo.rd_id_dispositivo))
                                AND d.di_fk_id_company = registro_dispositivo.rd_id_empresa) AS rd_id_modelo_sensor,
                            rd_id_dispositivo,
                            rd_id_ordem_compra,
                            rd_id_codigo_produto,
                            rd_versao_produto,
                            rd_numero_serie,
                            rd_espessura_maxima_mm,
                            rd_espessura_minima_mm,
                            rd_desgaste_maximo_mm,
                            rd_desgaste_maximo_percentual,
                            rd_comentario,
                            rd_timestamp_utc,
                            rd_id_empresa,
                            rd_id_login,
                            rd_ativo,
                            rd_excluir,
                            rd_espessura_nominal_mm,
                            rd_id_perfil_alerta,
                            rd_numero_entrada,
                            (SELECT pa_titulo FROM perfil_alerta WHERE id_perfil_alerta = rd_id_perfil_alerta) AS pa_titulo_perfil_alerta
                        FROM registro_dispositivo";

                    // The file condition is added first and only when idArquivo is given, and the
                    // company condition is always added, so the list is never empty. With
                    // idArquivo "A" the clause becomes "WHERE rd_id_arquivo = @rd_id_arquivo AND
                    // rd_id_empresa = @rd_id_empresa".
                    List<string> where = new List<string>();

                    if (!string.IsNullOrEmpty(idArquivo))
                    {
                        where.Add("rd_id_arquivo = @rd_id_arquivo");
                    }

                    where.Add("rd_id_empresa = @rd_id_empresa");

                    // WHERE is always emitted because the company condition is always present,
                    // which is what lets the filter block below begin with AND.
                    query += "\n WHERE " + string.Join("\n   AND ", where);

                    if (!string.IsNullOrEmpty(filtro))
                    {
                        // The parenthesised OR group keeps the text match inside the company and
                        // file scope; without the parentheses a single matching column would
                        // bypass rd_id_empresa. The numeric id is cast to text so a partial number
                        // also matches, for example filtro "12" matches id 112.
                        query += @" AND (
                        CAST(rd_id_registro_dispositivo AS TEXT) ILIKE @filtro
                        OR rd_id_arquivo ILIKE @filtro
                        OR rd_id_modelo ILIKE @filtro
                        OR rd_id_sonda ILIKE @filtro
                        OR rd_nome_sonda ILIKE @filtro
                        OR rd_id_dispositivo ILIKE @filtro
                        OR rd_versao_produto ILIKE @filtro
                        OR rd_numero_serie ILIKE @filtro
                        OR rd_comentario ILIKE @filtro
                     )";
                    }

                    // A fixed order is needed for LIMIT and OFFSET to give consistent pages; ties
                    // cannot occur because the ordering is on the record id.
                    query += "\n ORDER BY rd_id_registro_dispositivo DESC";
                    query += "\n LIMIT @limite OFFSET @offset";

                    using (NpgsqlCommand cmd = new NpgsqlCommand(query, conGlobal))
                    {
                        // Each parameter is added only when its placeholder appears in the text,
                        // so @rd_id_arquivo and @filtro follow exactly the same conditions used to
                        // build the query.
                        cmd.Parameters.AddWithValue("@rd_id_empresa", empresa);
                        cmd.Parameters.AddWithValue("@limite", limite);
                        cmd.Parameters.AddWithValue("@offset", offset);

                        if (!string.IsNullOrEmpty(idArquivo))
                        {
                            cmd.Parameters.AddWithValue("@rd_id_arquivo", idArquivo);
                        }

                        if (!string.IsNullOrEmpty(filtro))
                        {
                            // The value is wrapped in % for a substring match, and ILIKE makes it
                            // case-insensitive; any % or _ typed by the user also acts as a
                            // wildcard.
                            cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                        }

                        // The reader is disposed before finally closes the connection.
                        using (NpgsqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Nulls map by column kind: text becomes an empty string, nullable
                                // ints, decimals and the timestamp become null, company and login
                                // become 0, and the two boolean flags become 1 or 0 with null as
                                // 0. rd_numero_entrada goes through Convert.ToInt32 on the raw
                                // value, so it accepts any numeric column type that fits in an int
                                // rather than requiring an int4 column.
                                GetSetGlobal g = new GetSetGlobal()
                                {
                                    rd_id_registro_dispositivo = !reader.IsDBNull(reader.GetOrdinal("rd_id_registro_dispositivo")) ? reader.GetInt32(reader.GetOrdinal("rd_id_registro_dispositivo")) : (int?)null,
                                    rd_id_arquivo = !reader.IsDBNull(reader.GetOrdinal("rd_id_arquivo")) ? reader.GetString(reader.GetOrdinal("rd_id_arquivo")) : "",
                                    rd_id_modelo = !reader.IsDBNull(reader.GetOrdinal("rd_id_modelo")) ? reader.GetString(reader.GetOrdinal("rd_id_modelo")) : "",
                                    rd_id_sonda = !reader.IsDBNull(reader.GetOrdinal("rd_id_sonda")) ? reader.GetString(reader.GetOrdinal("rd_id_sonda")) : "",
                                    rd_nome_sonda = !reader.IsDBNull(reader.GetOrdinal("rd_nome_sonda")) ? reader.GetString(reader.GetOrdinal("rd_nome_sonda")) : "",
                                    rd_id_tipo_sensor = !reader.IsDBNull(reader.GetOrdinal("rd_id_tipo_sensor")) ? reader.GetInt32(reader.GetOrdinal("rd_id_tipo_sensor")) : (int?)null,
                                    rd_id_modelo_sensor = !reader.IsDBNull(reader.GetOrdinal("rd_id_modelo_sensor")) ? reader.GetInt32(reader.GetOrdinal("rd_id_modelo_sensor")) : (int?)null,
                                    rd_id_dispositivo = !reader.IsDBNull(reader.GetOrdinal("rd_id_dispositivo")) ? reader.GetString(reader.GetOrdinal("rd_id_dispositivo")) : "",
                                    rd_id_ordem_compra = !reader.IsDBNull(reader.GetOrdinal("rd_id_ordem_compra")) ? reader.GetInt32(reader.GetOrdinal("rd_id_ordem_compra")) : (int?)null,
                                    rd_id_codigo_produto = !reader.IsDBNull(reader.GetOrdinal("rd_id_codigo_produto")) ? reader.GetInt32(reader.GetOrdinal("rd_id_codigo_produto")) : (int?)null,
                                    rd_versao_produto = !reader.IsDBNull(reader.GetOrdinal("rd_versao_produto")) ? reader.GetString(reader.GetOrdinal("rd_versao_produto")) : "",
                                    rd_numero_serie = !reader.IsDBNull(reader.GetOrdinal("rd_numero_serie")) ? reader.GetString(reader.GetOrdinal("rd_numero_serie")) : "",
                                    rd_espessura_maxima_mm = !reader.IsDBNull(reader.GetOrdinal("rd_espessura_maxima_mm")) ? reader.GetDecimal(reader.GetOrdinal("rd_espessura_maxima_mm")) : (decimal?)null,
                                    rd_espessura_minima_mm = !reader.IsDBNull(reader.GetOrdinal("rd_espessura_minima_mm")) ? reader.GetDecimal(reader.GetOrdinal("rd_espessura_minima_mm")) : (decimal?)null,
                                    rd_desgaste_maximo_mm = !reader.IsDBNull(reader.GetOrdinal("rd_desgaste_maximo_mm")) ? reader.GetDecimal(reader.GetOrdinal("rd_desgaste_maximo_mm")) : (decimal?)null,
                                    rd_desgaste_maximo_percentual = !reader.IsDBNull(reader.GetOrdinal("rd_desgaste_maximo_percentual")) ? reader.GetDecimal(reader.GetOrdinal("rd_desgaste_maximo_percentual")) : (decimal?)null,
                                    rd_comentario = !reader.IsDBNull(reader.GetOrdinal("rd_comentario")) ? reader.GetString(reader.GetOrdinal("rd_comentario")) : "",
                                    rd_timestamp_utc = !reader.IsDBNull(reader.GetOrdinal("rd_timestamp_utc")) ? reader.GetDateTime(reader.GetOrdinal("rd_timestamp_utc")) : (DateTime?)null,
                                    rd_id_empresa = !reader.IsDBNull(reader.GetOrdinal("rd_id_empresa")) ? reader.GetInt32(reader.GetOrdinal("rd_id_empresa")) : 0,
                                    rd_id_login = !reader.IsDBNull(reader.GetOrdinal("rd_id_login")) ? reader.GetInt32(reader.GetOrdinal("rd_id_login")) : 0,
                                    rd_ativo = !reader.IsDBNull(reader.GetOrdinal("rd_ativo")) ? (reader.GetBoolean(reader.GetOrdinal("rd_ativo")) ? 1 : 0) : 0,
                                    rd_excluir = !reader.IsDBNull(reader.GetOrdinal("rd_excluir")) ? (reader.GetBoolean(reader.GetOrdinal("rd_excluir")) ? 1 : 0) : 0,
                                    rd_espessura_nominal_mm = !reader.IsDBNull(reader.GetOrdinal("rd_espessura_nominal_mm")) ? reader.GetDecimal(reader.GetOrdinal("rd_espessura_nominal_mm")) : (decimal?)null,
                                    rd_id_perfil_alerta = !reader.IsDBNull(reader.GetOrdinal("rd_id_perfil_alerta")) ? reader.GetInt32(reader.GetOrdinal("rd_id_perfil_alerta")) : (int?)null,
                                    pa_titulo_perfil_alerta = !reader.IsDBNull(reader.GetOrdinal("pa_titulo_perfil_alerta")) ? reader.GetString(reader.GetOrdinal("pa_titulo_perfil_alerta")) : string.Empty,
                                    rd_numero_entrada = !reader.IsDBNull(reader.GetOrdinal("rd_numero_entrada")) ? Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rd_numero_entrada"))) : (int?)null,
                                };

                                registros.Add(g);
                            }
                        }
                    }
                }
                catch (NpgsqlException sqle)
                {
                    // Database errors are shown with their own message; the partial list is still
                    // returned below.
                    Class.ErroHelper.Mostrar(sqle, "Erro ao consultar dispositivos no banco de dados");
                }
                catch (Exception ex)
                {
                    // Any other failure, including a missing column name passed to GetOrdinal, is
                    // shown here rather than thrown.
                    Class.ErroHelper.Mostrar(ex, "Erro inesperado ao consultar dispositivos");
                }
                finally
                {
                    // Runs on success and on every error path, so the connection is released even
                    // when the query or the mapping fails.
                    if (conTmp != null)
                        conTmp.closeConexionPostgreSQL();
                }

                return registros;
            }
            /// <summary>
            /// Counts the rows that consultaGetSetGlobal would page through, using the same WHERE
            /// and filter text but without ORDER BY, LIMIT or OFFSET. For example, 23 matches with
            /// limite 5 give five pages. Any error leaves the result at 0, so an empty result and a
            /// failed query return the same value.
            /// </summary>
            public int consultaGetSetGlobalCount(string filtro, string idArquivo = null)
            {
                int empresa = gv.GlobalVariables.id_empresaUsuarioLogado;

                //ATENCAO: usar o mesmo método de conexão dos designs (ConexionPostgreSQL)
                int totalRegistros = 0;
                ConexionNpgsqlPostgreSQL conTmp = null;

                try
                {
                    conTmp = new ConexionNpgsqlPostgreSQL();
                    NpgsqlConnection conGlobal = conTmp.getConexionPostgreSQL();

                    // Contar total de registros com os mesmos filtros
                    string queryCount = @"SELECT COUNT(*) FROM registro_dispositivo";
                    // These conditions must stay identical to the ones in consultaGetSetGlobal; if
                    // they differ, the page count and the pages actually loaded disagree.
                    List<string> whereCount = new List<string>();

                    if (!string.IsNullOrEmpty(idArquivo))
                    {
                        whereCount.Add("rd_id_arquivo = @rd_id_arquivo");
                    }

                    whereCount.Add("rd_id_empresa = @rd_id_empresa");

                    queryCount += "\n WHERE " + string.Join("\n   AND ", whereCount);

                    if (!string.IsNullOrEmpty(filtro))
                    {
                        // The same parenthesised OR block as in the list query, so filtered counts
                        // match the filtered pages.
                        queryCount += @" AND (
                        CAST(rd_id_registro_dispositivo AS TEXT) ILIKE @filtro
                        OR rd_id_arquivo ILIKE @filtro
                        OR rd_id_modelo ILIKE @filtro
                        OR rd_id_sonda ILIKE @filtro
                        OR rd_nome_sonda ILIKE @filtro
                        OR rd_id_dispositivo ILIKE @filtro
                        OR rd_versao_produto ILIKE @filtro
                        OR rd_numero_serie ILIKE @filtro
                        OR rd_comentario ILIKE @filtro
                     )";
                    }

                    using (NpgsqlCommand cmdCount = new NpgsqlCommand(queryCount, conGlobal))
                    {
                        cmdCount.Parameters.AddWithValue("@rd_id_empresa", empresa);

                        if (!string.IsNullOrEmpty(idArquivo))
                        {
                            cmdCount.Parameters.AddWithValue("@rd_id_arquivo", idArquivo);
                        }

                        if (!string.IsNullOrEmpty(filtro))
                        {
                            cmdCount.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                        }

                        // COUNT(*) returns a bigint, and Convert.ToInt32 narrows it; a count above
                        // int.MaxValue throws OverflowException, which is caught below and leaves
                        // totalRegistros at 0.
                        totalRegistros = Convert.ToInt32(cmdCount.ExecuteScalar());
                    }
                }
                catch (NpgsqlException)
                {
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Closes the connection on every path, with the same null check as in the list
                    // method.
                    if (conTmp != null)
                        conTmp.closeConexionPostgreSQL();
                }

                return totalRegistros;
            }
            /// <summary>
            /// Adds 22 cells in positional order, so the grid's columns must be defined in exactly
            /// this order. Nominal thickness, alert profile id and title, and entry number are
            /// loaded by consultaGetSetGlobal but not placed in the grid here. Nullable fields that
            /// are null are passed to the cell as null.
            /// </summary>
            public void AdicionarLinhaAoDataGridView(DataGridView dgvDatos, GetSetGlobal g)
            {
                dgvDatos.Rows.Add(
                    g.rd_id_registro_dispositivo,
                    g.rd_id_arquivo,
                    g.rd_id_modelo,
                    g.rd_id_sonda,
                    g.rd_nome_sonda,
                    g.rd_id_tipo_sensor,
                    g.rd_id_modelo_sensor,
                    g.rd_id_dispositivo,
                    g.rd_id_ordem_compra,
                    g.rd_id_codigo_produto,
                    g.rd_versao_produto,
                    g.rd_numero_serie,
                    g.rd_espessura_maxima_mm,
                    g.rd_espessura_minima_mm,
                    g.rd_desgaste_maximo_mm,
                    g.rd_desgaste_maximo_percentual,
                    g.rd_comentario,
                    g.rd_timestamp_utc,
                    g.rd_id_empresa,
                    g.rd_id_login,
                    g.rd_ativo,
                    g.rd_excluir
                );
            }
        }
        #endregion methods-carregamento-sondas

        #region estado-dispositivos-disponiveis

        /// <summary>
        /// Pairs a UTC last-seen time with an interval in milliseconds for one device.
        /// </summary>
        private class EstadoDispositivoDispDisp
        {
            public DateTime LastSeenUtc { get; set; }
            public long IntervaloMs { get; set; }
        }

        #endregion estado-dispositivos-disponiveis

        #region dispositivos-disponiveis

        // Modelo tipado dos dispositivos disponiveis — o grid da aba
        // Dispositivos usa DispositivoDisponivelInfo (string DeviceId + Apelido + RssiDbm + SnrDb + PortaSerial).
        private class DispositivoDisponivelInfo
        {
            /// <summary>
            /// The signal readings RssiDbm and SnrDb are held as strings, not numbers, so they are
            /// stored exactly as supplied.
            /// </summary>
            public string DeviceId    { get; set; }
            public string Apelido     { get; set; }
            public string RssiDbm     { get; set; }
            public string SnrDb       { get; set; }
            /// <summary>
            /// Nullable, so a row can carry no interval at all, unlike the non-nullable interval in
            /// EstadoDispositivoDispDisp.
            /// </summary>
            public long?  IntervaloMs { get; set; }
            public string PortaSerial { get; set; }
        }

        #endregion dispositivos-disponiveis

        #region detectar-conteudo-serial

        /// <summary>
        /// Four categories for a piece of serial content: a command, a command response, telemetry
        /// information, or unrecognised.
        /// </summary>
        private enum TipoConteudoSerial
        {
            Comando,
            RespostaComando,
            InfoTelemetria,
            NaoReconhecido
        }
        #endregion detectar-conteudo-serial
    }
}
