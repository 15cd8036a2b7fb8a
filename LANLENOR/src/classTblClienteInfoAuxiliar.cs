/*
 * Reads and saves the single active auxiliary client-information row kept per client for the
 * company of the logged-in user, whose id comes from global variables on every call. Each public
 * method gets a connection through mConexion, runs one parameterized statement and closes it in
 * finally, so no connection stays open between calls. Reading maps database NULL to empty text, or
 * to null for numbers. Saving maps blank text and null numbers back to NULL, so empty text
 * round-trips as NULL. Only NpgsqlException is caught and passed to ErroHelper.Mostrar, after
 * which the caller sees null or false.
 */
using System;
using Npgsql;

namespace LANLENOR
{
    class classTblClienteInfoAuxiliar
    {
        /// <summary>
        /// Connection helper created once per instance and reused; each method takes a connection
        /// from it and closes it when done.
        /// </summary>
        private LANLENOR.BD.ConexionNpgsqlPostgreSQL mConexion;

        public classTblClienteInfoAuxiliar()
        {
            mConexion = new LANLENOR.BD.ConexionNpgsqlPostgreSQL();
        }

        // Le o registro vinculado ao cliente pela empresa logada.
        public LANLENOR.GetSetManagement.GetSetGlobal consultarPorCliente(int idCliente)
        {
            // Stays null when no active row matches or a database error is caught, which is how
            // callers tell a missing record from a loaded one.
            LANLENOR.GetSetManagement.GetSetGlobal info = null;
            // Filters by client, by the logged-in company and by cia_excluir = 0, so rows marked
            // deleted are ignored; LIMIT 1 takes just the first match. The column list must keep
            // these names because the reads below look each one up by name.
            string query = @"SELECT id_cliente_info_auxiliar, cia_fk_id_client,
                                       cia_contato_nome, cia_contato_email, cia_contato_telefone,
                                       cia_referencia_cliente, cia_local_entrega, cia_garantia,
                                       cia_prazo_entrega_dias, cia_fk_id_moeda, cia_moeda,
                                       cia_taxa_cambio, cia_condicao_pagamento,
                                       cia_fk_id_incoterm, cia_incoterm
                                FROM cliente_info_auxiliar
                                WHERE cia_fk_id_client = @idCliente
                                  AND cia_fk_id_empresa = @idEmpresa
                                  AND cia_excluir = 0
                                LIMIT 1";

            NpgsqlDataReader mReader = null;
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query) { Connection = mConexion.getConexionPostgreSQL() };
                cmd.Parameters.AddWithValue("@idCliente", idCliente);
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                // Only the first row is read. If the read or a typed getter throws anything other
                // than NpgsqlException, the exception reaches the caller after finally still
                // closes the connection.
                mReader = cmd.ExecuteReader();
                if (mReader.Read())
                {
                    info = new LANLENOR.GetSetManagement.GetSetGlobal();
                    // The key and client id are read directly with GetInt32, so they must not be
                    // NULL; the other columns go through the helpers that accept NULL.
                    info.id_cliente_info_auxiliar = mReader.GetInt32(mReader.GetOrdinal("id_cliente_info_auxiliar"));
                    info.cia_fk_id_client = mReader.GetInt32(mReader.GetOrdinal("cia_fk_id_client"));
                    info.cia_contato_nome = LerTexto(mReader, "cia_contato_nome");
                    info.cia_contato_email = LerTexto(mReader, "cia_contato_email");
                    info.cia_contato_telefone = LerTexto(mReader, "cia_contato_telefone");
                    info.cia_referencia_cliente = LerTexto(mReader, "cia_referencia_cliente");
                    info.cia_local_entrega = LerTexto(mReader, "cia_local_entrega");
                    info.cia_garantia = LerTexto(mReader, "cia_garantia");
                    info.cia_prazo_entrega_dias = LerInteiroOpcional(mReader, "cia_prazo_entrega_dias");
                    info.cia_fk_id_moeda = LerInteiroOpcional(mReader, "cia_fk_id_moeda");
                    info.cia_moeda = LerTexto(mReader, "cia_moeda");
                    info.cia_taxa_cambio = LerDecimalOpcional(mReader, "cia_taxa_cambio");
                    info.cia_condicao_pagamento = LerTexto(mReader, "cia_condicao_pagamento");
                    info.cia_fk_id_incoterm = LerInteiroOpcional(mReader, "cia_fk_id_incoterm");
                    info.cia_incoterm = LerTexto(mReader, "cia_incoterm");
                }
                // The reader is closed here, before the finally block closes the connection.
                mReader.Close();
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "classTblClienteInfoAuxiliar.consultarPorCliente");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return info;
        }

        // Upsert puro: o "nao excluido" (cia_excluir = 0) faz parte do indice unico
        // parcial, entao entra como condicao no ON CONFLICT e a clausula DO UPDATE
        // so atua sobre linhas ativas.
        public bool gravarOuAtualizar(LANLENOR.GetSetManagement.GetSetGlobal info)
        {
            // Stays false when the statement affects no row or a database error is caught.
            bool retorno = false;
            // On insert the row starts active (cia_ativo = 1, cia_excluir = 0), with company and
            // user taken from global variables. On conflict, client, company, cia_ativo and
            // cia_excluir keep their stored values. Every other data column and the user id take
            // the new values, with blank ones becoming NULL, and cia_timestamp is set to the
            // server's current time.
            string query = @"INSERT INTO cliente_info_auxiliar
                             (cia_fk_id_client, cia_contato_nome, cia_contato_email, cia_contato_telefone,
                              cia_referencia_cliente, cia_local_entrega, cia_garantia, cia_prazo_entrega_dias,
                              cia_fk_id_moeda, cia_moeda, cia_taxa_cambio, cia_condicao_pagamento,
                              cia_fk_id_incoterm, cia_incoterm,
                              cia_fk_id_empresa, cia_fk_id_login_password, cia_ativo, cia_excluir)
                           VALUES
                             (@idCliente, @contatoNome, @contatoEmail, @contatoTelefone,
                              @referencia, @localEntrega, @garantia, @prazo,
                              @idMoeda, @moeda, @taxaCambio, @condicaoPagamento,
                              @idIncoterm, @incoterm,
                              @idEmpresa, @idUsuario, 1, 0)
                           ON CONFLICT (cia_fk_id_client, cia_fk_id_empresa) WHERE cia_excluir = 0
                           DO UPDATE SET
                              cia_contato_nome = EXCLUDED.cia_contato_nome,
                              cia_contato_email = EXCLUDED.cia_contato_email,
                              cia_contato_telefone = EXCLUDED.cia_contato_telefone,
                              cia_referencia_cliente = EXCLUDED.cia_referencia_cliente,
                              cia_local_entrega = EXCLUDED.cia_local_entrega,
                              cia_garantia = EXCLUDED.cia_garantia,
                              cia_prazo_entrega_dias = EXCLUDED.cia_prazo_entrega_dias,
                              cia_fk_id_moeda = EXCLUDED.cia_fk_id_moeda,
                              cia_moeda = EXCLUDED.cia_moeda,
                              cia_taxa_cambio = EXCLUDED.cia_taxa_cambio,
                              cia_condicao_pagamento = EXCLUDED.cia_condicao_pagamento,
                              cia_fk_id_incoterm = EXCLUDED.cia_fk_id_incoterm,
                              cia_incoterm = EXCLUDED.cia_incoterm,
                              cia_fk_id_login_password = EXCLUDED.cia_fk_id_login_password,
                              cia_timestamp = CURRENT_TIMESTAMP";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query) { Connection = mConexion.getConexionPostgreSQL() };
                // The client id is sent as is, while every optional field passes through
                // ValorOuNulo, so blank text and absent numbers are stored as SQL NULL.
                cmd.Parameters.AddWithValue("@idCliente", info.cia_fk_id_client);
                cmd.Parameters.AddWithValue("@contatoNome", ValorOuNulo(info.cia_contato_nome));
                cmd.Parameters.AddWithValue("@contatoEmail", ValorOuNulo(info.cia_contato_email));
                cmd.Parameters.AddWithValue("@contatoTelefone", ValorOuNulo(info.cia_contato_telefone));
                cmd.Parameters.AddWithValue("@referencia", ValorOuNulo(info.cia_referencia_cliente));
                cmd.Parameters.AddWithValue("@localEntrega", ValorOuNulo(info.cia_local_entrega));
                cmd.Parameters.AddWithValue("@garantia", ValorOuNulo(info.cia_garantia));
                cmd.Parameters.AddWithValue("@prazo", ValorOuNulo(info.cia_prazo_entrega_dias));
                cmd.Parameters.AddWithValue("@idMoeda", ValorOuNulo(info.cia_fk_id_moeda));
                cmd.Parameters.AddWithValue("@moeda", ValorOuNulo(info.cia_moeda));
                cmd.Parameters.AddWithValue("@taxaCambio", ValorOuNulo(info.cia_taxa_cambio));
                cmd.Parameters.AddWithValue("@condicaoPagamento", ValorOuNulo(info.cia_condicao_pagamento));
                cmd.Parameters.AddWithValue("@idIncoterm", ValorOuNulo(info.cia_fk_id_incoterm));
                cmd.Parameters.AddWithValue("@incoterm", ValorOuNulo(info.cia_incoterm));
                // Company and user come from the session globals, not from info. The same company
                // value therefore fills the inserted row and decides which active row the conflict
                // matches.
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@idUsuario", gv.GlobalVariables.idUsuarioLogado);

                // PostgreSQL reports one affected row for either the insert or the update branch
                // of the upsert, so true means the record now holds these values.
                retorno = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "classTblClienteInfoAuxiliar.gravarOuAtualizar");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return retorno;
        }

        // --- helpers locais de leitura/escrita de tipos anulaveis ---

        private string LerTexto(NpgsqlDataReader mReader, string coluna)
        {
            int indice = mReader.GetOrdinal(coluna);
            // NULL is returned as an empty string, so callers cannot tell a NULL column from one
            // holding empty text.
            return mReader.IsDBNull(indice) ? "" : mReader.GetString(indice);
        }

        private int? LerInteiroOpcional(NpgsqlDataReader mReader, string coluna)
        {
            int indice = mReader.GetOrdinal(coluna);
            // Convert.ToInt32 on the raw value accepts any integer column type; a bigint value
            // beyond the int range throws OverflowException.
            return mReader.IsDBNull(indice) ? (int?)null : Convert.ToInt32(mReader.GetValue(indice));
        }

        private decimal? LerDecimalOpcional(NpgsqlDataReader mReader, string coluna)
        {
            int indice = mReader.GetOrdinal(coluna);
            // Convert.ToDecimal accepts numeric as well as floating-point columns, so the exchange
            // rate loads from either column type.
            return mReader.IsDBNull(indice) ? (decimal?)null : Convert.ToDecimal(mReader.GetValue(indice));
        }

        private object ValorOuNulo(string valor)
        {
            // Null, empty and whitespace-only text all become DBNull.Value, the ADO.NET marker for
            // SQL NULL. Other text is stored untrimmed, so " ABC " keeps its spaces.
            return string.IsNullOrWhiteSpace(valor) ? (object)DBNull.Value : valor;
        }

        private object ValorOuNulo(int? valor)
        {
            // A present value is boxed as its number: 30 stays 30 and 0 stays 0 rather than
            // becoming NULL. Only a missing value becomes DBNull.Value.
            return valor.HasValue ? valor.Value : (object)DBNull.Value;
        }

        private object ValorOuNulo(decimal? valor)
        {
            // Decimals follow the same rule: an exchange rate of 0 is written as 0, and only a
            // null rate becomes NULL.
            return valor.HasValue ? valor.Value : (object)DBNull.Value;
        }
    }
}
