/*
 * Reads which items belong to a file list, and which of them have already been stored against a
 * given file, from lista_arquivo_item and arquivo_lista_item. Every query is parameterized and
 * also filtered by the logged-in company from gv.GlobalVariables.id_empresaUsuarioLogado, so rows
 * of other companies are not returned. Each method gets the connection from the shared mConexion,
 * runs one command and closes the connection in its finally block, so the methods can be called in
 * any order. On NpgsqlException the methods report the error and return what they collected so far
 * instead of throwing.
 */
using Npgsql;
using LANLENOR.BD;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using static LANLENOR.frmListaArquivoEnvio;

namespace LANLENOR
{
    internal class classTblListaArquivoEnvio
    {
        /// <summary>
        /// One connection helper per instance serves all three methods; each call gets the
        /// connection and closes it again in finally.
        /// </summary>
        private readonly ConexionNpgsqlPostgreSQL mConexion = new ConexionNpgsqlPostgreSQL();

        /// <summary>
        /// Retorna os itens de uma lista de forma parametrizada.
        /// </summary>
        public List<ArquivoDeItemInfo> consultaItensDaLista(int idListaArquivo)
        {
            List<ArquivoDeItemInfo> lista = new List<ArquivoDeItemInfo>();

            // Ordering by sequence and then by item id keeps the order stable when two items share
            // the same lai_sequencia.
            string sql = @"SELECT
                                  lista_arquivo_item.id_lista_arquivo_item,
                                  lista_arquivo_item.lai_sequencia,
                                  lista_arquivo_item.lai_nome_arquivo
                                FROM lista_arquivo_item
                                WHERE lista_arquivo_item.lai_fk_id_lista_arquivo = @id
                                  AND lista_arquivo_item.lai_fk_id_company = @idEmpresaLogada
                                ORDER BY lista_arquivo_item.lai_sequencia ASC,
                                         lista_arquivo_item.id_lista_arquivo_item ASC";

            NpgsqlDataReader dr = null;

            try
            {
                NpgsqlCommand comando = new NpgsqlCommand(sql)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };

                comando.Parameters.AddWithValue("@id", idListaArquivo);
                comando.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                dr = comando.ExecuteReader();
                while (dr.Read())
                {
                    ArquivoDeItemInfo item = new ArquivoDeItemInfo();
                    item.IdListaArquivoItem = dr.GetInt32(dr.GetOrdinal("id_lista_arquivo_item"));
                    item.Sequencia = dr.GetInt32(dr.GetOrdinal("lai_sequencia"));
                    item.NomeItem = dr.GetString(dr.GetOrdinal("lai_nome_arquivo"));
                    // Only id, sequence and item name come from the database here.
                    // consultaArquivosEnviados returns separate objects with NomeArquivo filled
                    // for items already stored.
                    item.NomeArquivo = "";
                    item.CaminhoLocal = "";
                    lista.Add(item);
                }
                dr.Close();
            }
            catch (NpgsqlException ex)
            {
                // The error is shown and the method still returns the list, empty or holding the
                // rows read before the failure, so the result alone does not tell a failed read
                // from an empty list.
                Class.ErroHelper.Mostrar(ex, "Erro ao consultar os itens da lista");
            }
            finally
            {
                // The finally block runs on success and on failure, so the connection is closed
                // even when the command or the reader throws.
                mConexion.closeConexionPostgreSQL();
            }

            return lista;
        }

        /// <summary>
        /// Consulta os itens que ja foram enviados para um arquivo.
        /// </summary>
        public Dictionary<int, ArquivoDeItemInfo> consultaArquivosEnviados(int idArquivo)
        {
            // The dictionary is keyed by ali_fk_id_lista_arquivo_item, so a caller can look up by
            // list item id whether that item already has a stored file.
            Dictionary<int, ArquivoDeItemInfo> lista = new Dictionary<int, ArquivoDeItemInfo>();

            string sql = @"SELECT
                                  arquivo_lista_item.ali_fk_id_lista_arquivo_item,
                                  arquivo_lista_item.ali_nome_arquivo,
                                  arquivo_lista_item.ali_tamanho_arquivo
                                FROM arquivo_lista_item
                                WHERE arquivo_lista_item.ali_fk_id_arquivo = @id
                                  AND arquivo_lista_item.ali_fk_id_company = @idEmpresaLogada";

            NpgsqlDataReader dr = null;

            try
            {
                NpgsqlCommand comando = new NpgsqlCommand(sql)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };

                comando.Parameters.AddWithValue("@id", idArquivo);
                comando.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                dr = comando.ExecuteReader();
                // Column ordinals are looked up once, before the loop, instead of once per row.
                int colItemId = dr.GetOrdinal("ali_fk_id_lista_arquivo_item");
                int colNome = dr.GetOrdinal("ali_nome_arquivo");
                int colTamanho = dr.GetOrdinal("ali_tamanho_arquivo");

                while (dr.Read())
                {
                    ArquivoDeItemInfo item = new ArquivoDeItemInfo();
                    item.IdListaArquivoItem = dr.GetInt32(colItemId);
                    item.NomeArquivo = dr.GetString(colNome);
                    item.TamanhoMb = dr.IsDBNull(colTamanho) ? 0 : Convert.ToDouble(dr.GetValue(colTamanho));
                    item.CaminhoLocal = "";
                    // Every item returned here is flagged as already stored, unlike the items
                    // built by consultaItensDaLista.
                    item.JaGravado = true;

                    // If the same list item appears in several rows, the first row read is kept
                    // and later ones are ignored. With no ORDER BY, the database decides which row
                    // comes first.
                    if (!lista.ContainsKey(item.IdListaArquivoItem))
                    {
                        lista.Add(item.IdListaArquivoItem, item);
                    }
                }
                dr.Close();
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao consultar os archivos ya enviados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return lista;
        }

        /// <summary>
        /// Le o nome do arquivo gravado para um item de lista ja enviado.
        /// </summary>
        public string nomeArquivoGravado(int idArquivo, int idListaArquivoItem)
        {
            string nome = "";

            string sql = @"SELECT ali_nome_arquivo
                                FROM arquivo_lista_item
                                WHERE ali_fk_id_arquivo = @idArquivo
                                  AND ali_fk_id_lista_arquivo_item = @idItem
                                  AND ali_fk_id_company = @idEmpresaLogada";

            try
            {
                NpgsqlCommand comando = new NpgsqlCommand(sql)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };

                comando.Parameters.AddWithValue("@idArquivo", idArquivo);
                comando.Parameters.AddWithValue("@idItem", idListaArquivoItem);
                comando.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                // ExecuteScalar returns the first column of the first row. No matching row gives
                // null and a NULL name gives DBNull, and both leave nome empty.
                object valor = comando.ExecuteScalar();
                if (valor != null && valor != DBNull.Value)
                {
                    nome = Convert.ToString(valor);
                }
            }
            catch (NpgsqlException ex)
            {
                // This method uses ErroHelper.Registrar rather than Mostrar and then returns an
                // empty name, just as when no row exists.
                Class.ErroHelper.Registrar(ex, "Erro ao reler o nome do arquivo gravado do item");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return nome;
        }
    }
}
