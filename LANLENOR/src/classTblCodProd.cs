/*
 * Reads and writes rows of the PostgreSQL table codigo_produto through Npgsql, and scopes every
 * statement to a company id taken from gv.GlobalVariables. Each database method gets its
 * connection from mConexion and calls closeConexionPostgreSQL in a finally block. A spreadsheet
 * import first rejects values repeated inside the DataTable, then asks the database about each
 * row, and only then inserts all rows in one transaction. Around it sit single-row insert, update,
 * soft delete, restore and hard delete, three list queries, a count, and a LIMIT/OFFSET page query
 * whose running command another caller can cancel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LANLENOR.BD;
using LANLENOR.GetSetManagement;
using gv;
using System.Windows.Forms;
using Npgsql;
using LANLENOR.Class;

namespace LANLENOR
{
    /// <summary>
    /// Keeps only the connection helper, the last non-paged list result and the running page
    /// command as state. Each public method builds its own command and parameters, so one instance
    /// serves any number of calls made one after another.
    /// </summary>
    internal class classTblCodProd
    {
        /// <summary>
        /// Each method asks this helper for a connection while it builds its command, and calls
        /// closeConexionPostgreSQL on it in finally. The import keeps the one connection it fetched
        /// for its whole transaction.
        /// </summary>
        private ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// Holds the result of the two non-paged list queries. Each of them assigns a fresh list
        /// before reading, so a later call never clears or refills a list returned by an earlier
        /// one. The page query uses its own local list instead.
        /// </summary>
        private List<GetSetGlobal> vGetSetG;

        /// <summary>
        /// Creates the helper and an empty list, so vGetSetG is not null even before any list query
        /// has run.
        /// </summary>
        public classTblCodProd()
        {
            mConexion = new ConexionNpgsqlPostgreSQL();
            vGetSetG = new List<GetSetGlobal>();
        }

        /// <summary>
        /// Holds the command of the page query now running, or null. It is set just before
        /// ExecuteReader and cleared in that method's finally. The volatile keyword makes a write
        /// from the loading thread visible to a thread that calls CancelarConsultaPaginadaAtual.
        /// </summary>
        private volatile NpgsqlCommand _comandoPaginadoAtual;

        /// <summary>
        /// Asks the server to stop the page query in flight, if there is one. It does nothing when
        /// no page query is running and never throws, because any error from Cancel is written to
        /// the console and dropped. The stopped query then ends in the 57014 catch of
        /// consultaGetSetGlobalPaginadoStr.
        /// </summary>
        public void CancelarConsultaPaginadaAtual()
        {
            try
            {
                // Reads the field once into a local. The null test and the Cancel call then see
                // the same command, even if the page query's finally sets the field to null in
                // between.
                var cmd = _comandoPaginadoAtual;
                cmd?.Cancel();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Cancelamento de consulta paginada ignorado: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns true when any of the five code columns holds the same non-empty value in two or
        /// more rows. Blank and DBNull cells are ignored, because DBNull.ToString() gives an empty
        /// string. Each column is checked on its own, so the same code under two different columns
        /// does not count. All five columns must exist in dt, or the row indexer throws.
        /// </summary>
        public bool CheckForDuplicateValuesFile(DataTable dt)
        {
            List<string> columns = new List<string>
                    {
                        "codigo_produto_fabricante",
                        "codigo_produto_fab_secundario",
                        "codigo_produto_sap",
                        "codigo_produto_antigo",
                        "codigo_produto_cliente"
                    };

            foreach (var columnName in columns)
            {
                // Groups the rows by this column's value and keeps the keys seen more than once.
                // Example: the values "A1", "A1", "" and "B2" form groups A1 (2 rows), empty (1)
                // and B2 (1), so only A1 is reported. Two blank cells would form a group of 2, but
                // the IsNullOrEmpty test drops that group.
                var duplicates = dt.AsEnumerable()
                    .GroupBy(r => r[columnName])
                    .Where(gr => gr.Count() > 1 && !string.IsNullOrEmpty(gr.Key.ToString()))
                    .Select(gr => gr.Key)
                    .ToList();

                // Stops at the first column that has a duplicate. The result is only a yes or no
                // and does not say which column or value repeated.
                if (duplicates.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Counts the company's rows that match any of the five codes, each compared only with its
        /// own column, and returns true above zero. The parameter order is 1, 3, 4, 5, 2.
        /// InsertExcelDataToDB passes the fabricante, secondary fabricante, SAP, old and client
        /// codes in that order, which is the same mapping its INSERT uses. On an NpgsqlException
        /// the error goes to ErroHelper.Mostrar and the result stays false.
        /// </summary>
        public bool CheckForDuplicateValuesDatabase(string cp_codigo_produto_1, string cp_codigo_produto_3, string cp_codigo_produto_4, string cp_codigo_produto_5, string cp_codigo_produto_2, int idEmpresa)
        {
            int count = 0;
            bool hasDuplicate = false;

            // A match on any one of the five codes counts as a duplicate, but only within the
            // given company. The same code may exist under another company. An empty string
            // parameter matches no existing row, so blank codes never count as duplicates.
            string sqlCount = @"SELECT COUNT(cp_id_codigo_produto) 
                            FROM codigo_produto 
                            WHERE cp_fk_id_company = @idEmpresa AND (
                                cp_codigo_produto_1 = NULLIF(@cp_codigo_produto_1, '') OR 
                                cp_codigo_produto_3 = NULLIF(@cp_codigo_produto_3, '') OR
                                cp_codigo_produto_4 = NULLIF(@cp_codigo_produto_4, '') OR
                                cp_codigo_produto_5 = NULLIF(@cp_codigo_produto_5, '') OR
                                cp_codigo_produto_2 = NULLIF(@cp_codigo_produto_2, ''))";

            try
            {
                NpgsqlConnection connection = mConexion.getConexionPostgreSQL();
                using (NpgsqlCommand command = new NpgsqlCommand(sqlCount, connection))
                {
                    command.Parameters.AddWithValue("@idEmpresa", idEmpresa);
                    command.Parameters.AddWithValue("@cp_codigo_produto_1", cp_codigo_produto_1);
                    command.Parameters.AddWithValue("@cp_codigo_produto_3", cp_codigo_produto_3);
                    command.Parameters.AddWithValue("@cp_codigo_produto_4", cp_codigo_produto_4);
                    command.Parameters.AddWithValue("@cp_codigo_produto_5", cp_codigo_produto_5);
                    command.Parameters.AddWithValue("@cp_codigo_produto_2", cp_codigo_produto_2);
                    // PostgreSQL returns COUNT as a 64-bit value, and Convert.ToInt32 narrows it.
                    // Example: two rows of the company match on cp_codigo_produto_4, so count is 2
                    // and the method returns true.
                    count = Convert.ToInt32(command.ExecuteScalar());
                }
                hasDuplicate = count > 0;
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao contar registros");
            }
            finally
            {
                // Runs on success and on error alike. The import calls this method once per row,
                // so each check gets and closes its connection before the import fetches the
                // connection for its transaction.
                mConexion.closeConexionPostgreSQL();
            }

            return hasDuplicate;
        }

        /// <summary>
        /// Imports a DataTable read from a spreadsheet. Any code repeated inside the table, or any
        /// row whose codes already exist for the company, makes the method return false without
        /// writing anything. Otherwise every row is inserted in one transaction, so either all rows
        /// are stored or none are and a DataUploadException is thrown. Besides the five code
        /// columns, the table needs nome_produto, qnt_produto_maquina, vida_util_hora, comentario,
        /// id_cliente, id_familia_produto, id_tipo_maquina and id_familia_maquina.
        /// </summary>
        public bool InsertExcelDataToDB(DataTable dt)
        {
            // These are the values written to cp_excluir and cp_ativo for each imported row. An
            // excluir of 0 is the state that excluirGetSetGlobal changes to 1 and
            // recuperarExcluidoCodigoProduto restores, and agregar writes the same pair.
            int cpe = 0;
            int cpact = 1;
            bool success = true;
            bool allInserted = true;
            NpgsqlConnection connection = null;
            NpgsqlTransaction transaction = null;

            // Checked once for the whole table before any database query. Its result steers every
            // pass of the loop below.
            bool hasDuplicates = CheckForDuplicateValuesFile(dt);

            foreach (DataRow row in dt.Rows)
            {
                if (!hasDuplicates)
                {
                    // Runs the database check for this row with the company in
                    // g_LoginPasswordIdEmpresa, the same id the insert below writes into
                    // cp_fk_id_company. A DBNull cell becomes an empty string here and so takes
                    // the query's blank path.
                    if (!CheckForDuplicateValuesDatabase(
                                                row["codigo_produto_fabricante"].ToString(),
                                                row["codigo_produto_fab_secundario"].ToString(),
                                                row["codigo_produto_sap"].ToString(),
                                                row["codigo_produto_antigo"].ToString(),
                                                row["codigo_produto_cliente"].ToString(),
                                                gv.GlobalVariables.g_LoginPasswordIdEmpresa))
                    {
                        success = true;
                    }
                    else
                    {
                        success = false;
                        // The first row whose codes already exist ends validation. Later rows are
                        // not checked, and success stays false, so nothing is inserted.
                        break;
                    }
                }
                else
                {
                    // With duplicates inside the file, no row is sent to the database. The loop
                    // keeps running without queries, and success ends false.
                    success = false;
                }
            }

            // An empty table skips the loop and leaves success true. The method then opens and
            // commits a transaction with no inserts, and returns true.
            if (success == true)
            {
                try
                {
                    // Obtenha a conexão com o banco de dados usando sua classe de conexão existente
                    connection = mConexion.getConexionPostgreSQL();

                    // Inicie a transação
                    transaction = connection.BeginTransaction();

                    // Crie o comando SQL com a query parametrizada
                    NpgsqlCommand command = new NpgsqlCommand
                    {
                        Connection = connection,
                        Transaction = transaction,
                        CommandText = @"INSERT INTO codigo_produto (cp_codigo_produto_1, 
                                                                    cp_codigo_produto_3, 
                                                                    cp_codigo_produto_4, 
                                                                    cp_codigo_produto_5, 
                                                                    cp_codigo_produto_2, 
                                                                    cp_nome_produto, 
                                                                    cp_qnt_produto_maquina, 
                                                                    cp_vida_util_hora, 
                                                                    cp_comentario, 
                                                                    cp_data_criacao, 
                                                                    cp_hora_criacao, 
                                                                    cp_ativo, 
                                                                    cp_excluir, 
                                                                    cp_fk_id_cliente, 
                                                                    cp_fk_id_familia_produto, 
                                                                    cp_fk_id_tipo_maquina, 
                                                                    cp_fk_id_familia_maquina, 
                                                                    cp_fk_id_login_password, 
                                                                    cp_fk_id_company) 
                                                                    VALUES 
                                                                    (@cpf, @cpfs, @cpsap, @cpa, @cpc, 
                                                                    @cpn, @cpq, @cpv, @cpcmt, @cpdc, 
                                                                    @cphc, @cpact, @cpe, @cpic, @cpifp, 
                                                                    @cpitm, @cpifm, @cpilp, @cpicm)"
                    };

                    // Iterar sobre as linhas do DataTable e executar o comando para cada linha
                    foreach (DataRow row in dt.Rows)
                    {
                        // The same command object is reused for every row, so the previous row's
                        // parameters must be removed first. Without this, adding the names again
                        // would leave two parameters for each name.
                        command.Parameters.Clear(); // Limpar os parâmetros anteriores
                        command.Parameters.AddWithValue("@cpf", row["codigo_produto_fabricante"]);
                        command.Parameters.AddWithValue("@cpfs", row["codigo_produto_fab_secundario"]);
                        command.Parameters.AddWithValue("@cpsap", row["codigo_produto_sap"]);
                        command.Parameters.AddWithValue("@cpa", row["codigo_produto_antigo"]);
                        command.Parameters.AddWithValue("@cpc", row["codigo_produto_cliente"]);
                        command.Parameters.AddWithValue("@cpn", row["nome_produto"]);
                        // Convert.ToInt32 throws on DBNull or on text that is not a whole number.
                        // That exception reaches the catch below, which rolls back the rows this
                        // transaction already inserted.
                        command.Parameters.AddWithValue("@cpq", Convert.ToInt32(row["qnt_produto_maquina"]));
                        command.Parameters.AddWithValue("@cpv", row["vida_util_hora"]);
                        command.Parameters.AddWithValue("@cpcmt", row["comentario"]);
                        // The creation date and time are read from getServerTime for each row, so
                        // rows of one import can carry different times. GetLocalData must give
                        // text that Convert.ToDateTime accepts, and GetLocalHora text that
                        // TimeSpan.Parse accepts; otherwise the whole import rolls back.
                        command.Parameters.AddWithValue("@cpdc", Convert.ToDateTime(getServerTime.GetLocalData()));
                        command.Parameters.AddWithValue("@cphc", TimeSpan.Parse(getServerTime.GetLocalHora()));
                        command.Parameters.AddWithValue("@cpact", cpact);
                        command.Parameters.AddWithValue("@cpe", cpe);
                        command.Parameters.AddWithValue("@cpic", Convert.ToInt32(row["id_cliente"]));
                        command.Parameters.AddWithValue("@cpifp", Convert.ToInt32(row["id_familia_produto"]));
                        command.Parameters.AddWithValue("@cpitm", Convert.ToInt32(row["id_tipo_maquina"]));
                        command.Parameters.AddWithValue("@cpifm", Convert.ToInt32(row["id_familia_maquina"]));
                        // The creator and the company come from the logged-in globals, not from
                        // the table, so the spreadsheet has no way to set them.
                        command.Parameters.AddWithValue("@cpilp", gv.GlobalVariables.g_IdLoginPassword);
                        command.Parameters.AddWithValue("@cpicm", gv.GlobalVariables.g_LoginPasswordIdEmpresa);

                        // Runs inside the transaction. A failure here on any row is caught below
                        // and undoes every earlier row of this import.
                        command.ExecuteNonQuery();
                    }

                    // Commit da transação
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    allInserted = false; // Marca que alguma inserção falhou
                    // The null check covers failures that happen before BeginTransaction returns,
                    // such as getting the connection, when there is nothing to roll back.
                    transaction?.Rollback(); // Rollback se houver erro
                    // Wraps the original error as InnerException. Insert failures are therefore
                    // reported by throwing, and false is returned only when validation rejects the
                    // data.
                    throw new DataUploadException("Falha ao inserir dados no banco de dados.", ex);
                }
                finally
                {
                    // Closes the connection after the commit, and also after the rollback while
                    // the exception is on its way out.
                    mConexion.closeConexionPostgreSQL();
                }
            }
            else
            {
                allInserted = false;
            }

            // True after a commit and false when validation failed. This line is not reached after
            // an insert error, because that case throws.
            return allInserted;
        }

        /// <summary>
        /// Inserts one product code from a filled GetSetGlobal and returns true if a row was added.
        /// It runs no duplicate check; CheckForDuplicateValuesDatabase is a separate call.
        /// Exceptions are not caught here, and they reach the caller after finally has closed the
        /// connection.
        /// </summary>
        public bool agregar(GetSetGlobal elementList)
        {
            int cp_excluir = 0;
            int cp_ativo = 1;

            // Writes the creation date and time back into the caller's object, so after the call
            // the object holds the values that were stored.
            elementList.cp_data_criacao = getServerTime.GetLocalData();
            elementList.cp_hora_criacao = getServerTime.GetLocalHora();

            // The creator and company come from idUsuarioLogado and id_empresaUsuarioLogado, not
            // from elementList. Every new row gets cp_ativo 1 and cp_excluir 0. Convert.ToDateTime
            // and TimeSpan.Parse throw here, before any SQL runs, if they cannot read the text.
            NpgsqlCommand comandoINSERT = new NpgsqlCommand("INSERT INTO codigo_produto (cp_codigo_produto_1, cp_codigo_produto_3, cp_codigo_produto_4, cp_codigo_produto_5, cp_codigo_produto_2, cp_nome_produto, cp_qnt_produto_maquina, cp_vida_util_hora, cp_comentario, cp_data_criacao, cp_hora_criacao, cp_ativo, cp_excluir, cp_fk_id_cliente, cp_fk_id_familia_produto, cp_fk_id_tipo_maquina, cp_fk_id_familia_maquina, cp_fk_id_login_password, cp_fk_id_company ) values (@cp_codigo_produto_1, @cp_codigo_produto_3, @cp_codigo_produto_4, @cp_codigo_produto_5, @cp_codigo_produto_2, @cp_nome_produto, @cp_qnt_produto_maquina, @cp_vida_util_hora, @cp_comentario, @cp_data_criacao, @cp_hora_criacao, @cp_ativo, @cp_excluir, @cp_fk_id_cliente, @cp_fk_id_familia_produto, @cp_fk_id_tipo_maquina, @cp_fk_id_familia_maquina, @cp_fk_id_login_password, @cp_fk_id_company)", mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@cp_codigo_produto_1", elementList.cp_codigo_produto_1),
                    new NpgsqlParameter("@cp_codigo_produto_3", elementList.cp_codigo_produto_3),
                    new NpgsqlParameter("@cp_codigo_produto_4", elementList.cp_codigo_produto_4),
                    new NpgsqlParameter("@cp_codigo_produto_5", elementList.cp_codigo_produto_5),
                    new NpgsqlParameter("@cp_codigo_produto_2", elementList.cp_codigo_produto_2),
                    new NpgsqlParameter("@cp_nome_produto", elementList.cp_nome_produto),
                    new NpgsqlParameter("@cp_qnt_produto_maquina", elementList.cp_qnt_produto_maquina),
                    new NpgsqlParameter("@cp_vida_util_hora", elementList.cp_vida_util_hora),
                    new NpgsqlParameter("@cp_comentario", elementList.cp_comentario),
                    new NpgsqlParameter("@cp_data_criacao", Convert.ToDateTime(elementList.cp_data_criacao)),
                    new NpgsqlParameter("@cp_hora_criacao", TimeSpan.Parse(elementList.cp_hora_criacao)),
                    new NpgsqlParameter("@cp_ativo", cp_ativo),
                    new NpgsqlParameter("@cp_excluir", cp_excluir),
                    new NpgsqlParameter("@cp_fk_id_cliente", elementList.cp_fk_id_cliente),
                    new NpgsqlParameter("@cp_fk_id_familia_produto", elementList.cp_fk_id_familia_produto),
                    new NpgsqlParameter("@cp_fk_id_tipo_maquina", elementList.cp_fk_id_tipo_maquina),
                    new NpgsqlParameter("@cp_fk_id_familia_maquina", elementList.cp_fk_id_familia_maquina),
                    new NpgsqlParameter("@cp_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado),
                    new NpgsqlParameter("@cp_fk_id_company", gv.GlobalVariables.id_empresaUsuarioLogado)
                }
            };

            // The connection is closed in finally, as in the query methods of this class.
            try
            {
                // ExecuteNonQuery returns the number of rows inserted, which is 1 for this
                // single-row INSERT. The result is therefore true unless the statement added
                // nothing.
                return comandoINSERT.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Overwrites the editable fields of one product code: the five codes, name, quantity, life
        /// hours, comment, client, product family, machine type and machine family. Creation date
        /// and time, cp_ativo, cp_excluir, the creator and the company are left unchanged. Returns
        /// false when the company of the logged-in user has no row with that id.
        /// </summary>
        public bool alteraGetSetGlobal(GetSetGlobal elementList)
        {
            NpgsqlCommand comandoALTERAR = new NpgsqlCommand(" UPDATE codigo_produto SET cp_codigo_produto_1 = @cp_codigo_produto_1, cp_codigo_produto_3 = @cp_codigo_produto_3, cp_codigo_produto_4 = @cp_codigo_produto_4, cp_codigo_produto_5 = @cp_codigo_produto_5, cp_codigo_produto_2 = @cp_codigo_produto_2, cp_fk_id_cliente = @cp_fk_id_cliente, cp_nome_produto = @cp_nome_produto, cp_qnt_produto_maquina = @cp_qnt_produto_maquina, cp_vida_util_hora = @cp_vida_util_hora, cp_fk_id_familia_produto = @cp_fk_id_familia_produto, cp_fk_id_tipo_maquina = @cp_fk_id_tipo_maquina, cp_fk_id_familia_maquina = @cp_fk_id_familia_maquina, cp_comentario = @cp_comentario WHERE cp_id_codigo_produto = @cp_id_codigo_produto AND cp_fk_id_company = @idEmpresaLogada", mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@cp_id_codigo_produto", elementList.cp_id_codigo_produto)
                }
            };
            // Because of the company condition in WHERE, an id belonging to another company
            // updates nothing. Npgsql binds these parameters by name, so the order in which they
            // are added does not matter.
            comandoALTERAR.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
            comandoALTERAR.Parameters.Add(new NpgsqlParameter("@cp_codigo_produto_1", elementList.cp_codigo_produto_1));
            comandoALTERAR.Parameters.Add(new NpgsqlParameter("@cp_codigo_produto_3", elementList.cp_codigo_produto_3));
            comandoALTERAR.Parameters.Add(new NpgsqlParameter("@cp_codigo_produto_4", elementList.cp_codigo_produto_4));
            comandoALTERAR.Parameters.Add(new NpgsqlParameter("@cp_codigo_produto_5", elementList.cp_codigo_produto_5));
            comandoALTERAR.Parameters.Add(new NpgsqlParameter("@cp_codigo_produto_2", elementList.cp_codigo_produto_2));
            comandoALTERAR.Parameters.Add(new NpgsqlParameter("@cp_fk_id_cliente", elementList.cp_fk_id_cliente));
            comandoALTERAR.Parameters.Add(new NpgsqlParameter("@cp_nome_produto", elementList.cp_nome_produto));
            comandoALTERAR.Parameters.Add(new NpgsqlParameter("@cp_qnt_produto_maquina", elementList.cp_qnt_produto_maquina));
            comandoALTERAR.Parameters.Add(new NpgsqlParameter("@cp_vida_util_hora", elementList.cp_vida_util_hora));
            comandoALTERAR.Parameters.Add(new NpgsqlParameter("@cp_fk_id_familia_produto", elementList.cp_fk_id_familia_produto));
            comandoALTERAR.Parameters.Add(new NpgsqlParameter("@cp_fk_id_tipo_maquina", elementList.cp_fk_id_tipo_maquina));
            comandoALTERAR.Parameters.Add(new NpgsqlParameter("@cp_fk_id_familia_maquina", elementList.cp_fk_id_familia_maquina));
            comandoALTERAR.Parameters.Add(new NpgsqlParameter("@cp_comentario", elementList.cp_comentario));

            try
            {
                // Exceptions are not caught here. The finally still closes the connection before
                // they reach the caller.
                return comandoALTERAR.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Soft delete: sets cp_excluir to 1 and keeps the row, so recuperarExcluidoCodigoProduto
        /// can set it back to 0. Only cp_id_codigo_produto is read from elementList. Returns true
        /// when a row of the logged-in company with that id was changed.
        /// </summary>
        public bool excluirGetSetGlobal(GetSetGlobal elementList)
        {
            int excluir = 1;
            NpgsqlCommand duplicateCheckCmd = new NpgsqlCommand(" UPDATE codigo_produto SET cp_excluir = @excluirValor WHERE cp_id_codigo_produto = @cp_id_codigo_produto AND cp_fk_id_company = @idEmpresaLogada", mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@excluirValor", excluir),
                    new NpgsqlParameter("@cp_id_codigo_produto", elementList.cp_id_codigo_produto)
                }
            };
            duplicateCheckCmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

            try
            {
                // As in agregar and alteraGetSetGlobal, exceptions reach the caller. Only the
                // connection is closed here.
                return duplicateCheckCmd.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Looks up one product code of the logged-in company and fills only its id, cp_ativo and
        /// cp_excluir, leaving the other fields at their defaults. Returns null both when no such
        /// row exists and when an NpgsqlException occurs, so the result alone does not tell the two
        /// apart.
        /// </summary>
        public GetSetGlobal consultarCodigoProdutoPorId(int idCodigoProduto)
        {
            GetSetGlobal elementList = null;

            string selectQuery = @"SELECT
                                  codigo_produto.cp_id_codigo_produto,
                                  codigo_produto.cp_ativo,
                                  codigo_produto.cp_excluir
                                FROM codigo_produto
                                WHERE codigo_produto.cp_id_codigo_produto = @id
                                  AND codigo_produto.cp_fk_id_company = @idEmpresaLogada";

            NpgsqlDataReader dr = null;
            try
            {
                NpgsqlCommand comandoCONSULTA = new NpgsqlCommand(selectQuery)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                comandoCONSULTA.Parameters.AddWithValue("@id", idCodigoProduto);
                comandoCONSULTA.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                dr = comandoCONSULTA.ExecuteReader(CommandBehavior.Default);

                // Reads at most one row. When the query finds nothing, elementList stays null.
                if (dr.Read())
                {
                    elementList = new GetSetGlobal();
                    elementList.cp_id_codigo_produto = dr.GetInt32(dr.GetOrdinal("cp_id_codigo_produto"));
                    // A NULL flag reads as 0. Convert.ToInt32 accepts the 16-bit value that the
                    // list queries read from these columns with GetInt16.
                    elementList.cp_ativo = dr.IsDBNull(dr.GetOrdinal("cp_ativo")) ? 0 : Convert.ToInt32(dr.GetValue(dr.GetOrdinal("cp_ativo")));
                    elementList.cp_excluir = dr.IsDBNull(dr.GetOrdinal("cp_excluir")) ? 0 : Convert.ToInt32(dr.GetValue(dr.GetOrdinal("cp_excluir")));
                }

                dr.Close();
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao consultar codigo de produto");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return elementList;
        }

        /// <summary>
        /// Undoes a soft delete by setting cp_excluir back to 0 for the given id within the
        /// logged-in company. A row already at 0 still counts as changed, so that case also returns
        /// true. Returns false when the id is missing or belongs to another company, or when a
        /// database error was passed to ErroHelper.Mostrar.
        /// </summary>
        public bool recuperarExcluidoCodigoProduto(int idCodigoProduto)
        {
            bool recuperado = false;

            string updateQuery = @"UPDATE codigo_produto
                              SET cp_excluir = 0
                              WHERE cp_id_codigo_produto = @id
                                AND cp_fk_id_company = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand commandRecuperar = new NpgsqlCommand(updateQuery, mConexion.getConexionPostgreSQL());
                commandRecuperar.Parameters.AddWithValue("@id", idCodigoProduto);
                commandRecuperar.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                recuperado = commandRecuperar.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao recuperar codigo de produto excluido");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return recuperado;
        }

        /// <summary>
        /// Removes the row for good, unlike excluirGetSetGlobal, which only flags it. Scoped to the
        /// logged-in company. Returns false when nothing was deleted or when a database error
        /// occurred.
        /// </summary>
        public bool excluirPermanenteCodigoProduto(int idCodigoProduto)
        {
            bool excluido = false;
            string deleteQuery = @"DELETE FROM codigo_produto
                              WHERE cp_id_codigo_produto = @id
                                AND cp_fk_id_company = @idEmpresa;";

            try
            {
                NpgsqlCommand commandExcluir = new NpgsqlCommand(deleteQuery, mConexion.getConexionPostgreSQL());
                commandExcluir.Parameters.AddWithValue("@id", idCodigoProduto);
                commandExcluir.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                excluido = commandExcluir.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao excluir permanentemente codigo de produto");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return excluido;
        }

        /// <summary>
        /// Inner joins drop any code whose client, product or machine family, or machine type row
        /// is missing. Results go to the shared vGetSetG list, which each call starts anew.
        /// </summary>
        public List<GetSetGlobal> consultaGetSetGlobal___(string filtro)
        {
            // Assigns a new list rather than clearing the old one, so any list already returned to
            // a caller keeps its rows.
            vGetSetG = new List<GetSetGlobal>();
            int excluir = 0;
            int ativar = 1;

            string selectQuery = "SELECT codigo_produto.cp_id_codigo_produto, codigo_produto.cp_codigo_produto_1, " +
                                "codigo_produto.cp_codigo_produto_3, codigo_produto.cp_codigo_produto_4, " +
                                "codigo_produto.cp_codigo_produto_5, codigo_produto.cp_codigo_produto_2, " +
                                "codigo_produto.cp_nome_produto, codigo_produto.cp_qnt_produto_maquina, " +
                                "codigo_produto.cp_vida_util_hora, codigo_produto.cp_comentario, " +
                                "client.cli_nome, familia_produto.fprod_nome, tipo_maquina.tima_nome, " +
                                "familia_maquina.fmaq_nome, codigo_produto.cp_data_criacao, " +
                                "codigo_produto.cp_hora_criacao, codigo_produto.cp_fk_id_cliente, " +
                                "codigo_produto.cp_fk_id_familia_produto, codigo_produto.cp_fk_id_tipo_maquina, " +
                                "codigo_produto.cp_fk_id_familia_maquina, codigo_produto.cp_ativo, " +
                                "codigo_produto.cp_excluir, codigo_produto.cp_fk_id_company " +
                                "FROM codigo_produto " +
                                "INNER JOIN client ON codigo_produto.cp_fk_id_cliente = client.cli_id_client " +
                                "INNER JOIN familia_produto ON codigo_produto.cp_fk_id_familia_produto = familia_produto.id_familia_produto " +
                                "INNER JOIN tipo_maquina ON codigo_produto.cp_fk_id_tipo_maquina = tipo_maquina.id_tipo_maquina " +
                                "INNER JOIN familia_maquina ON codigo_produto.cp_fk_id_familia_maquina = familia_maquina.id_familia_maquina " +
                                "INNER JOIN company ON codigo_produto.cp_fk_id_company = company.id_company ";

            NpgsqlDataReader dr = null;
            try
            {
                // Only the empty string skips the filter. A null filtro also takes this branch,
                // and "%" + null + "%" gives "%%". That pattern matches any non-null text, so the
                // id test alone keeps every row of the company.
                if (filtro != "")
                {
                    // Matches a substring in the id as text, the five codes and the name. Example:
                    // filtro "23" becomes "%23%", which matches id 1234 through the cast and a
                    // code such as "X23Y". PostgreSQL LIKE is case-sensitive, and any % or _ typed
                    // by the user acts as a wildcard.
                    selectQuery += "WHERE (" +
                        "CAST(codigo_produto.cp_id_codigo_produto AS TEXT) LIKE @filtro OR " +
                        "codigo_produto.cp_codigo_produto_1 LIKE @filtro OR " +
                        "codigo_produto.cp_codigo_produto_3 LIKE @filtro OR " +
                        "codigo_produto.cp_codigo_produto_4 LIKE @filtro OR " +
                        "codigo_produto.cp_codigo_produto_5 LIKE @filtro OR " +
                        "codigo_produto.cp_codigo_produto_2 LIKE @filtro OR " +
                        "codigo_produto.cp_nome_produto LIKE @filtro)" +
                        "AND codigo_produto.cp_fk_id_company = @idEmpresaLogada";
                }
                else
                {
                    // Without a filter the rows come newest id first. The filtered branch above
                    // appends no ORDER BY, so its order is left to the database.
                    selectQuery += "WHERE codigo_produto.cp_fk_id_company = @idEmpresaLogada ORDER BY codigo_produto.cp_id_codigo_produto DESC ";
                }
                NpgsqlCommand comandoCONSULTA = new NpgsqlCommand(selectQuery)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters =
                    {
                        new NpgsqlParameter("@excluir", excluir),
                        new NpgsqlParameter("@ativar", ativar)
                    }
                };
                comandoCONSULTA.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                // The company id here is id_empresaUsuarioLogado, the same global that the
                // single-row methods use.
                comandoCONSULTA.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                dr = comandoCONSULTA.ExecuteReader(CommandBehavior.Default);

                while (dr.Read())
                {
                    GetSetGlobal elementList = new GetSetGlobal();

                    elementList.cp_id_codigo_produto = dr.GetInt32(dr.GetOrdinal("cp_id_codigo_produto"));
                    elementList.cp_codigo_produto_1 = dr.GetString(dr.GetOrdinal("cp_codigo_produto_1"));
                    // Optional codes turn a database NULL into an empty string, so callers get ""
                    // rather than null.
                    if (!dr.IsDBNull(dr.GetOrdinal("cp_codigo_produto_3")))
                    {
                        elementList.cp_codigo_produto_3 = dr.GetString(dr.GetOrdinal("cp_codigo_produto_3"));
                    }
                    else
                    {
                        elementList.cp_codigo_produto_3 = string.Empty;
                    }
                    if (!dr.IsDBNull(dr.GetOrdinal("cp_codigo_produto_4")))
                    {
                        elementList.cp_codigo_produto_4 = dr.GetString(dr.GetOrdinal("cp_codigo_produto_4"));
                    }
                    else
                    {
                        elementList.cp_codigo_produto_4 = string.Empty;
                    }
                    if (!dr.IsDBNull(dr.GetOrdinal("cp_codigo_produto_5")))
                    {
                        elementList.cp_codigo_produto_5 = dr.GetString(dr.GetOrdinal("cp_codigo_produto_5"));
                    }
                    else
                    {
                        elementList.cp_codigo_produto_5 = string.Empty;
                    }
                    if (!dr.IsDBNull(dr.GetOrdinal("cp_codigo_produto_2")))
                    {
                        elementList.cp_codigo_produto_2 = dr.GetString(dr.GetOrdinal("cp_codigo_produto_2"));
                    }
                    else
                    {
                        elementList.cp_codigo_produto_2 = string.Empty;
                    }
                    elementList.cp_nome_produto = dr.GetString(dr.GetOrdinal("cp_nome_produto"));
                    // A NULL quantity becomes 0.
                    if (!dr.IsDBNull(dr.GetOrdinal("cp_qnt_produto_maquina")))
                    {
                        elementList.cp_qnt_produto_maquina = dr.GetInt32(dr.GetOrdinal("cp_qnt_produto_maquina"));
                    }
                    else
                    {
                        elementList.cp_qnt_produto_maquina = 0;
                    }
                    if (!dr.IsDBNull(dr.GetOrdinal("cp_vida_util_hora")))
                    {
                        elementList.cp_vida_util_hora = dr.GetString(dr.GetOrdinal("cp_vida_util_hora"));
                    }
                    else
                    {
                        elementList.cp_vida_util_hora = string.Empty;
                    }
                    if (!dr.IsDBNull(dr.GetOrdinal("cp_comentario")))
                    {
                        elementList.cp_comentario = dr.GetString(dr.GetOrdinal("cp_comentario"));
                    }
                    else
                    {
                        elementList.cp_comentario = string.Empty;
                    }
                    elementList.cli_nome = dr.GetString(dr.GetOrdinal("cli_nome"));
                    elementList.fprod_nome = dr.GetString(dr.GetOrdinal("fprod_nome"));
                    elementList.tima_nome = dr.GetString(dr.GetOrdinal("tima_nome"));
                    elementList.fmaq_nome = dr.GetString(dr.GetOrdinal("fmaq_nome"));
                    // The date is turned into text as day/month/four-digit year. The time on the
                    // next line is kept as the default string of whatever value the reader returns
                    // for that column.
                    elementList.cp_data_criacao = dr.GetDateTime(dr.GetOrdinal("cp_data_criacao")).ToString("dd/MM/yyyy");
                    elementList.cp_hora_criacao = Convert.ToString(dr.GetValue(dr.GetOrdinal("cp_hora_criacao")));
                    elementList.cp_fk_id_cliente = dr.GetInt32(dr.GetOrdinal("cp_fk_id_cliente"));
                    elementList.cp_fk_id_familia_produto = dr.GetInt32(dr.GetOrdinal("cp_fk_id_familia_produto"));
                    elementList.cp_fk_id_tipo_maquina = dr.GetInt32(dr.GetOrdinal("cp_fk_id_tipo_maquina"));
                    elementList.cp_fk_id_familia_maquina = dr.GetInt32(dr.GetOrdinal("cp_fk_id_familia_maquina"));
                    // GetInt16 expects these flags to be stored as 16-bit integers. The inserts in
                    // this class write 1 and 0 into them.
                    elementList.cp_ativo = dr.GetInt16(dr.GetOrdinal("cp_ativo"));
                    elementList.cp_excluir = dr.GetInt16(dr.GetOrdinal("cp_excluir"));
                    elementList.cp_fk_id_company = dr.GetInt32(dr.GetOrdinal("cp_fk_id_company"));

                    vGetSetG.Add(elementList);
                }

                dr.Close();
            }
            catch (NpgsqlException ex)
            {
                // Errors go to ErroHelper.Mostrar, and any rows read before the error stay in the
                // returned list.
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vGetSetG;
        }

        /// <summary>
        /// Left joins keep codes whose related rows are missing or belong to another company; their
        /// names come back as empty strings. The results go to the shared vGetSetG list, which
        /// each call starts anew.
        /// </summary>
        public List<GetSetGlobal> consultaGetSetGlobal(string filtro)
        {
            vGetSetG = new List<GetSetGlobal>();
            int excluir = 0;
            int ativar = 1;

            string selectQuery = "SELECT codigo_produto.cp_id_codigo_produto, codigo_produto.cp_codigo_produto_1, " +
                                "codigo_produto.cp_codigo_produto_3, codigo_produto.cp_codigo_produto_4, " +
                                "codigo_produto.cp_codigo_produto_5, codigo_produto.cp_codigo_produto_2, " +
                                "codigo_produto.cp_nome_produto, codigo_produto.cp_qnt_produto_maquina, " +
                                "codigo_produto.cp_vida_util_hora, codigo_produto.cp_comentario, " +
                                "client.cli_nome, familia_produto.fprod_nome, tipo_maquina.tima_nome, " +
                                "familia_maquina.fmaq_nome, codigo_produto.cp_data_criacao, " +
                                "codigo_produto.cp_hora_criacao, codigo_produto.cp_fk_id_cliente, " +
                                "codigo_produto.cp_fk_id_familia_produto, codigo_produto.cp_fk_id_tipo_maquina, " +
                                "codigo_produto.cp_fk_id_familia_maquina, codigo_produto.cp_ativo, " +
                                "codigo_produto.cp_excluir, codigo_produto.cp_fk_id_company " +
                                "FROM codigo_produto " +
                                "LEFT JOIN client ON codigo_produto.cp_fk_id_cliente = client.cli_id_client AND client.cli_fk_empresa = @idEmpresaLogada " +
                                "LEFT JOIN familia_produto ON codigo_produto.cp_fk_id_familia_produto = familia_produto.id_familia_produto AND familia_produto.fprod_fk_id_empresa = @idEmpresaLogada " +
                                "LEFT JOIN tipo_maquina ON codigo_produto.cp_fk_id_tipo_maquina = tipo_maquina.id_tipo_maquina AND tipo_maquina.tima_fk_id_company = @idEmpresaLogada " +
                                "LEFT JOIN familia_maquina ON codigo_produto.cp_fk_id_familia_maquina = familia_maquina.id_familia_maquina AND familia_maquina.fmaq_fk_id_company = @idEmpresaLogada " +
                                "LEFT JOIN company ON codigo_produto.cp_fk_id_company = company.id_company ";

            NpgsqlDataReader dr = null;
            try
            {
                // Both branches end with ORDER BY id descending, so the newest codes come first
                // whether or not a filter is given. A null filtro behaves as in
                // consultaGetSetGlobal___.
                if (filtro != "")
                {
                    selectQuery += "WHERE (" +
                        "CAST(codigo_produto.cp_id_codigo_produto AS TEXT) LIKE @filtro OR " +
                        "codigo_produto.cp_codigo_produto_1 LIKE @filtro OR " +
                        "codigo_produto.cp_codigo_produto_3 LIKE @filtro OR " +
                        "codigo_produto.cp_codigo_produto_4 LIKE @filtro OR " +
                        "codigo_produto.cp_codigo_produto_5 LIKE @filtro OR " +
                        "codigo_produto.cp_codigo_produto_2 LIKE @filtro OR " +
                        "codigo_produto.cp_nome_produto LIKE @filtro)" +
                        "AND codigo_produto.cp_fk_id_company = @idEmpresaLogada ORDER BY codigo_produto.cp_id_codigo_produto DESC ";
                }
                else
                {
                    selectQuery += "WHERE codigo_produto.cp_fk_id_company = @idEmpresaLogada ORDER BY codigo_produto.cp_id_codigo_produto DESC ";
                }
                NpgsqlCommand comandoCONSULTA = new NpgsqlCommand(selectQuery)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters =
                    {
                        new NpgsqlParameter("@excluir", excluir),
                        new NpgsqlParameter("@ativar", ativar)
                    }
                };
                // The same @idEmpresaLogada value appears four times in the join conditions and
                // once in WHERE. One named parameter serves every occurrence.
                comandoCONSULTA.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                comandoCONSULTA.Parameters.AddWithValue("@filtro", "%" + filtro + "%");

                dr = comandoCONSULTA.ExecuteReader(CommandBehavior.Default);

                // Looks up the column positions once after ExecuteReader instead of on every row.
                // They stay valid for all rows because the select list is fixed.
                int idOrd = dr.GetOrdinal("cp_id_codigo_produto");
                int cp1 = dr.GetOrdinal("cp_codigo_produto_1");
                int cp3 = dr.GetOrdinal("cp_codigo_produto_3");
                int cp4 = dr.GetOrdinal("cp_codigo_produto_4");
                int cp5 = dr.GetOrdinal("cp_codigo_produto_5");
                int cp2 = dr.GetOrdinal("cp_codigo_produto_2");
                int cpName = dr.GetOrdinal("cp_nome_produto");
                int qnt = dr.GetOrdinal("cp_qnt_produto_maquina");
                int vida = dr.GetOrdinal("cp_vida_util_hora");
                int comm = dr.GetOrdinal("cp_comentario");
                int cliN = dr.GetOrdinal("cli_nome");
                int fpN = dr.GetOrdinal("fprod_nome");
                int tmN = dr.GetOrdinal("tima_nome");
                int fmN = dr.GetOrdinal("fmaq_nome");
                int cdOrd = dr.GetOrdinal("cp_data_criacao");
                int chOrd = dr.GetOrdinal("cp_hora_criacao");
                int cpcOrd = dr.GetOrdinal("cp_fk_id_cliente");
                int cpfpOrd = dr.GetOrdinal("cp_fk_id_familia_produto");
                int cptmOrd = dr.GetOrdinal("cp_fk_id_tipo_maquina");
                int cpfmOrd = dr.GetOrdinal("cp_fk_id_familia_maquina");
                int aOrd = dr.GetOrdinal("cp_ativo");
                int eOrd = dr.GetOrdinal("cp_excluir");
                int cmOrd = dr.GetOrdinal("cp_fk_id_company");

                while (dr.Read())
                {
                    var elementList = new GetSetGlobal();

                    elementList.cp_id_codigo_produto = dr.GetInt32(idOrd);
                    // Every column except the id has a NULL fallback here: text becomes an empty
                    // string and numbers become 0.
                    elementList.cp_codigo_produto_1 = dr.IsDBNull(cp1) ? string.Empty : dr.GetString(cp1);
                    elementList.cp_codigo_produto_3 = dr.IsDBNull(cp3) ? string.Empty : dr.GetString(cp3);
                    elementList.cp_codigo_produto_4 = dr.IsDBNull(cp4) ? string.Empty : dr.GetString(cp4);
                    elementList.cp_codigo_produto_5 = dr.IsDBNull(cp5) ? string.Empty : dr.GetString(cp5);
                    elementList.cp_codigo_produto_2 = dr.IsDBNull(cp2) ? string.Empty : dr.GetString(cp2);
                    elementList.cp_nome_produto = dr.IsDBNull(cpName) ? string.Empty : dr.GetString(cpName);
                    elementList.cp_qnt_produto_maquina = dr.IsDBNull(qnt) ? 0 : dr.GetInt32(qnt);
                    elementList.cp_vida_util_hora = dr.IsDBNull(vida) ? string.Empty : dr.GetString(vida);
                    elementList.cp_comentario = dr.IsDBNull(comm) ? string.Empty : dr.GetString(comm);
                    elementList.cli_nome = dr.IsDBNull(cliN) ? "" : dr.GetString(cliN);
                    elementList.fprod_nome = dr.IsDBNull(fpN) ? "" : dr.GetString(fpN);
                    elementList.tima_nome = dr.IsDBNull(tmN) ? "" : dr.GetString(tmN);
                    elementList.fmaq_nome = dr.IsDBNull(fmN) ? "" : dr.GetString(fmN);
                    elementList.cp_data_criacao = dr.IsDBNull(cdOrd) ? "" : dr.GetDateTime(cdOrd).ToString("dd/MM/yyyy");
                    elementList.cp_hora_criacao = dr.IsDBNull(chOrd) ? "" : Convert.ToString(dr.GetValue(chOrd));
                    elementList.cp_fk_id_cliente = dr.IsDBNull(cpcOrd) ? 0 : dr.GetInt32(cpcOrd);
                    elementList.cp_fk_id_familia_produto = dr.IsDBNull(cpfpOrd) ? 0 : dr.GetInt32(cpfpOrd);
                    elementList.cp_fk_id_tipo_maquina = dr.IsDBNull(cptmOrd) ? 0 : dr.GetInt32(cptmOrd);
                    elementList.cp_fk_id_familia_maquina = dr.IsDBNull(cpfmOrd) ? 0 : dr.GetInt32(cpfmOrd);
                    elementList.cp_ativo = dr.IsDBNull(aOrd) ? (short)0 : dr.GetInt16(aOrd);
                    elementList.cp_excluir = dr.IsDBNull(eOrd) ? (short)0 : dr.GetInt16(eOrd);
                    elementList.cp_fk_id_company = dr.IsDBNull(cmOrd) ? 0 : dr.GetInt32(cmOrd);

                    vGetSetG.Add(elementList);
                }

                dr.Close();
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vGetSetG;
        }

        public string MontarWhereConsulta(string filtro)
        {
            if (filtro != "")
            {
                return " WHERE (" +
                "CAST(codigo_produto.cp_id_codigo_produto AS TEXT) LIKE @filtro OR " +
                "codigo_produto.cp_codigo_produto_1 LIKE @filtro OR " +
                "codigo_produto.cp_codigo_produto_3 LIKE @filtro OR " +
                "codigo_produto.cp_codigo_produto_4 LIKE @filtro OR " +
                "codigo_produto.cp_codigo_produto_5 LIKE @filtro OR " +
                "codigo_produto.cp_codigo_produto_2 LIKE @filtro OR " +
                "codigo_produto.cp_nome_produto LIKE @filtro) " +
                "AND codigo_produto.cp_fk_id_company = @idEmpresa ";
            }
            return " WHERE codigo_produto.cp_fk_id_company = @idEmpresa ";
        }

        private string MontarJoinsConsulta()
        {
            return
                "FROM codigo_produto " +
                "LEFT JOIN client ON codigo_produto.cp_fk_id_cliente = client.cli_id_client AND client.cli_fk_empresa = @idEmpresa " +
                "LEFT JOIN familia_produto ON codigo_produto.cp_fk_id_familia_produto = familia_produto.id_familia_produto AND familia_produto.fprod_fk_id_empresa = @idEmpresa " +
                "LEFT JOIN tipo_maquina ON codigo_produto.cp_fk_id_tipo_maquina = tipo_maquina.id_tipo_maquina AND tipo_maquina.tima_fk_id_company = @idEmpresa " +
                "LEFT JOIN familia_maquina ON codigo_produto.cp_fk_id_familia_maquina = familia_maquina.id_familia_maquina AND familia_maquina.fmaq_fk_id_company = @idEmpresa " +
                "LEFT JOIN company ON codigo_produto.cp_fk_id_company = company.id_company " +
                "INNER JOIN login_password ON codigo_produto.cp_fk_id_login_password = login_password.id_login_password " +
                "INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso " +
                "INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso " +
                "INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso ";
        }

        /// <summary>
        /// Counts the product codes that consultaGetSetGlobalPaginadoStr would return across all
        /// pages for the same filtro. Returns 0 when the result is NULL or when an NpgsqlException
        /// occurs.
        /// </summary>
        public int consultaGetSetGlobalCount(string filtro)
        {
            int excluir = 0;
            int ativar = 1;
            int count = 0;

            string selectQuery = "SELECT COUNT(*) " + MontarJoinsConsulta();
            selectQuery += MontarWhereConsulta(filtro);

            try
            {
                NpgsqlCommand comandoCONSULTA = new NpgsqlCommand(selectQuery)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                comandoCONSULTA.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                comandoCONSULTA.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                comandoCONSULTA.Parameters.AddWithValue("@excluir", excluir);
                comandoCONSULTA.Parameters.AddWithValue("@ativar", ativar);

                object result = comandoCONSULTA.ExecuteScalar();
                // COUNT(*) yields one row, so the null and DBNull tests only guard the conversion.
                // Convert.ToInt32 narrows the 64-bit count.
                if (result != null && result != DBNull.Value)
                {
                    count = Convert.ToInt32(result);
                }
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return count;
        }

        /// <summary>
        /// Returns one page of the rows the count method counts, newest id first, together with the
        /// access area, group and post ids of the creating login. While the command runs it sits in
        /// _comandoPaginadoAtual, so CancelarConsultaPaginadaAtual can stop it. After a cancel or
        /// an NpgsqlException, the method returns the rows read so far, possibly none, instead of
        /// throwing.
        /// </summary>
        public List<GetSetGlobal> consultaGetSetGlobalPaginadoStr(int offset, int limit, string filtro)
        {
            int excluir = 0;
            int ativar = 1;

            List<GetSetGlobal> lista = new List<GetSetGlobal>();

            string selectQuery = "SELECT codigo_produto.cp_id_codigo_produto, codigo_produto.cp_codigo_produto_1, " +
                                "codigo_produto.cp_codigo_produto_3, codigo_produto.cp_codigo_produto_4, " +
                                "codigo_produto.cp_codigo_produto_5, codigo_produto.cp_codigo_produto_2, " +
                                "codigo_produto.cp_nome_produto, codigo_produto.cp_qnt_produto_maquina, " +
                                "codigo_produto.cp_vida_util_hora, codigo_produto.cp_comentario, " +
                                "client.cli_nome, familia_produto.fprod_nome, tipo_maquina.tima_nome, " +
                                "familia_maquina.fmaq_nome, codigo_produto.cp_data_criacao, " +
                                "codigo_produto.cp_hora_criacao, codigo_produto.cp_fk_id_cliente, " +
                                "codigo_produto.cp_fk_id_familia_produto, codigo_produto.cp_fk_id_tipo_maquina, " +
                                "codigo_produto.cp_fk_id_familia_maquina, codigo_produto.cp_ativo, " +
                                "codigo_produto.cp_excluir, codigo_produto.cp_fk_id_company, " +
                                "area_acesso.id_area_acesso, grupo_acesso.id_grupo_acesso, posto_acesso.id_posto_acesso " + MontarJoinsConsulta();

            selectQuery += MontarWhereConsulta(filtro);
            // LIMIT and OFFSET apply after the id ordering. Example: offset 50 and limit 25 over
            // ids 100 down to 1 skip ids 100 to 51 and return ids 50 down to 26. An offset past
            // the last row gives an empty list.
            selectQuery += " ORDER BY codigo_produto.cp_id_codigo_produto DESC LIMIT @limit OFFSET @offset ";

            NpgsqlDataReader dr = null;
            try
            {
                GetSetGlobal elementList;

                NpgsqlCommand comandoCONSULTA = new NpgsqlCommand(selectQuery);
                comandoCONSULTA.Connection = mConexion.getConexionPostgreSQL();
                comandoCONSULTA.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                comandoCONSULTA.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                comandoCONSULTA.Parameters.AddWithValue("@excluir", excluir);
                comandoCONSULTA.Parameters.AddWithValue("@ativar", ativar);
                comandoCONSULTA.Parameters.AddWithValue("@limit", limit);
                comandoCONSULTA.Parameters.AddWithValue("@offset", offset);

                // Published before ExecuteReader, so a cancel request can reach the command while
                // the server is still working on it.
                _comandoPaginadoAtual = comandoCONSULTA;
                dr = comandoCONSULTA.ExecuteReader(CommandBehavior.Default);

                int idOrd = dr.GetOrdinal("cp_id_codigo_produto");
                int cp1 = dr.GetOrdinal("cp_codigo_produto_1");
                int cp3 = dr.GetOrdinal("cp_codigo_produto_3");
                int cp4 = dr.GetOrdinal("cp_codigo_produto_4");
                int cp5 = dr.GetOrdinal("cp_codigo_produto_5");
                int cp2 = dr.GetOrdinal("cp_codigo_produto_2");
                int cpName = dr.GetOrdinal("cp_nome_produto");
                int qnt = dr.GetOrdinal("cp_qnt_produto_maquina");
                int vida = dr.GetOrdinal("cp_vida_util_hora");
                int comm = dr.GetOrdinal("cp_comentario");
                int cliN = dr.GetOrdinal("cli_nome");
                int fpN = dr.GetOrdinal("fprod_nome");
                int tmN = dr.GetOrdinal("tima_nome");
                int fmN = dr.GetOrdinal("fmaq_nome");
                int cdOrd = dr.GetOrdinal("cp_data_criacao");
                int chOrd = dr.GetOrdinal("cp_hora_criacao");
                int cpcOrd = dr.GetOrdinal("cp_fk_id_cliente");
                int cpfpOrd = dr.GetOrdinal("cp_fk_id_familia_produto");
                int cptmOrd = dr.GetOrdinal("cp_fk_id_tipo_maquina");
                int cpfmOrd = dr.GetOrdinal("cp_fk_id_familia_maquina");
                int aOrd = dr.GetOrdinal("cp_ativo");
                int eOrd = dr.GetOrdinal("cp_excluir");
                int cmOrd = dr.GetOrdinal("cp_fk_id_company");
                // The access ids come through inner joins on equal keys, so they cannot be NULL
                // and are read without a fallback.
                int areaOrd = dr.GetOrdinal("id_area_acesso");
                int grupoOrd = dr.GetOrdinal("id_grupo_acesso");
                int postoOrd = dr.GetOrdinal("id_posto_acesso");

                while (dr.Read())
                {
                    elementList = new GetSetGlobal();

                    elementList.cp_id_codigo_produto = dr.GetInt32(idOrd);
                    elementList.cp_codigo_produto_1 = dr.IsDBNull(cp1) ? string.Empty : dr.GetString(cp1);
                    elementList.cp_codigo_produto_3 = dr.IsDBNull(cp3) ? string.Empty : dr.GetString(cp3);
                    elementList.cp_codigo_produto_4 = dr.IsDBNull(cp4) ? string.Empty : dr.GetString(cp4);
                    elementList.cp_codigo_produto_5 = dr.IsDBNull(cp5) ? string.Empty : dr.GetString(cp5);
                    elementList.cp_codigo_produto_2 = dr.IsDBNull(cp2) ? string.Empty : dr.GetString(cp2);
                    elementList.cp_nome_produto = dr.IsDBNull(cpName) ? string.Empty : dr.GetString(cpName);
                    elementList.cp_qnt_produto_maquina = dr.IsDBNull(qnt) ? 0 : dr.GetInt32(qnt);
                    elementList.cp_vida_util_hora = dr.IsDBNull(vida) ? string.Empty : dr.GetString(vida);
                    elementList.cp_comentario = dr.IsDBNull(comm) ? string.Empty : dr.GetString(comm);
                    elementList.cli_nome = dr.IsDBNull(cliN) ? "" : dr.GetString(cliN);
                    elementList.fprod_nome = dr.IsDBNull(fpN) ? "" : dr.GetString(fpN);
                    elementList.tima_nome = dr.IsDBNull(tmN) ? "" : dr.GetString(tmN);
                    elementList.fmaq_nome = dr.IsDBNull(fmN) ? "" : dr.GetString(fmN);
                    elementList.cp_data_criacao = dr.IsDBNull(cdOrd) ? "" : dr.GetDateTime(cdOrd).ToString("dd/MM/yyyy");
                    elementList.cp_hora_criacao = dr.IsDBNull(chOrd) ? "" : Convert.ToString(dr.GetValue(chOrd));
                    elementList.cp_fk_id_cliente = dr.IsDBNull(cpcOrd) ? 0 : dr.GetInt32(cpcOrd);
                    elementList.cp_fk_id_familia_produto = dr.IsDBNull(cpfpOrd) ? 0 : dr.GetInt32(cpfpOrd);
                    elementList.cp_fk_id_tipo_maquina = dr.IsDBNull(cptmOrd) ? 0 : dr.GetInt32(cptmOrd);
                    elementList.cp_fk_id_familia_maquina = dr.IsDBNull(cpfmOrd) ? 0 : dr.GetInt32(cpfmOrd);
                    elementList.cp_ativo = dr.IsDBNull(aOrd) ? (short)0 : dr.GetInt16(aOrd);
                    elementList.cp_excluir = dr.IsDBNull(eOrd) ? (short)0 : dr.GetInt16(eOrd);
                    elementList.cp_fk_id_company = dr.IsDBNull(cmOrd) ? 0 : dr.GetInt32(cmOrd);
                    // These three ids are the only fields the paged query fills beyond what
                    // consultaGetSetGlobal fills.
                    elementList.id_area_acesso = dr.GetInt32(areaOrd);
                    elementList.id_grupo_acesso = dr.GetInt32(grupoOrd);
                    elementList.id_posto_acesso = dr.GetInt32(postoOrd);

                    lista.Add(elementList);
                }

                dr.Close();
            }
            catch (PostgresException pgEx) when (pgEx.SqlState == "57014")
            {
                // SQLSTATE 57014 is PostgreSQL's query_canceled code. A cancel from
                // CancelarConsultaPaginadaAtual ends up here: it is logged to the console, and the
                // partly filled list is returned without showing an error.
                System.Console.WriteLine("Consulta paginada de codigo de produto cancelada (carga obsoleta).");
            }
            catch (NpgsqlException ex)
            {
                // PostgresException derives from NpgsqlException, so the narrower 57014 catch
                // above must come first. Every other Npgsql error goes to ErroHelper.Mostrar.
                Class.ErroHelper.Mostrar(ex);
            }
            finally
            {
                // Cleared before the connection is closed, so a later cancel call finds no command
                // and does nothing instead of targeting a finished one.
                _comandoPaginadoAtual = null;
                mConexion.closeConexionPostgreSQL();
            }

            return lista;
        }

        /// <summary>
        /// Exception type nested in classTblCodProd. InsertExcelDataToDB throws it with the
        /// database or conversion error as InnerException, after the transaction has been rolled
        /// back.
        /// </summary>
        public class DataUploadException : Exception
        {
            public DataUploadException() { }
            public DataUploadException(string message) : base(message) { }
            public DataUploadException(string message, Exception inner) : base(message, inner) { }
        }
    }
}
