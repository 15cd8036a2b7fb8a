/*
 * Stores, edits, lists and checks supplier addresses in the fornecedor_endereco table, always
 * limited to the logged-in company and, for inserts, listings and the duplicate check, to the
 * supplier held in _idFornecedorDono. Insert and update both fill their parameters through
 * PreencherParametrosEndereco, so blank text is turned into the same stored values on both paths.
 * Reads go back through Txt, Num and LerCamposEndereco, and the country name is worked out inside
 * the SQL by SELECT_PAIS_NOME, which needs the culture parameters from
 * AdicionarParametrosDerivados. Paged screens call consultaGetSetGlobalCount and then a paged
 * query, and both build the same WHERE clause through MontarWhereConsulta. Deleting normally only
 * sets the fen_excluir flag, which the recuperar methods clear again, while excluirPermanente
 * removes the row. Most methods take the connection from the shared mConexion object and release
 * it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Npgsql;
using LANLENOR.GetSetManagement;

namespace LANLENOR
{
    /// <summary>
    /// Addresses for one supplier at a time: the owner id in _idFornecedorDono is shared state that
    /// the caller sets before it inserts, lists or checks for duplicates.
    /// </summary>
    internal class classTblFornecedorEnderecoCad
    {
        /// <summary>
        /// Shared connection helper used by every method; each method gets its connection from here
        /// and then releases it before it returns.
        /// </summary>
        private BD.ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// Holds the list built by the last consultaGetSetGlobal call; that method swaps in a new
        /// list on every call and returns this same instance.
        /// </summary>
        private List<GetSetGlobal> mGetSetGlobal;
        /// <summary>
        /// Owning supplier id; it is written into inserted rows and used as a filter in the
        /// duplicate check and in every listing, and it stays 0 until the caller sets it.
        /// </summary>
        public int _idFornecedorDono;

        /// <summary>
        /// Only creates the connection helper and an empty list; no database work happens until a
        /// method is called.
        /// </summary>
        public classTblFornecedorEnderecoCad()
        {
            mConexion = new BD.ConexionNpgsqlPostgreSQL();
            mGetSetGlobal = new List<GetSetGlobal>();
        }

        /// <summary>
        /// Adiciona parâmetros necessários para resolver os campos derivados de tradução da tabela país
        /// </summary>
        private static void AdicionarParametrosDerivados(NpgsqlCommand mCommand)
        {
            // Feeds the three parameters that SELECT_PAIS_NOME refers to, so every query that uses
            // that fragment must call this method too. The culture comes from the current UI
            // thread, which makes the country name follow the user's language.
            string cultura = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
            // An empty name such as the invariant culture falls back to en-US, so the
            // exact-culture lookup always gets a real tag.
            if (string.IsNullOrEmpty(cultura)) cultura = "en-US";
            // Takes the two-letter language part for the second lookup level, for example pt-BR
            // gives pt and en-US gives en; a one-character name falls back to en.
            string idioma = cultura.Length >= 2 ? cultura.Substring(0, 2).ToLowerInvariant() : "en";

            // Full culture tag, compared with ptr_cultura in the first translation lookup.
            mCommand.Parameters.AddWithValue("@cultura", cultura);
            // Language-only tag, used when there is no translation for the exact culture.
            mCommand.Parameters.AddWithValue("@idioma", idioma);
            // Company id for the translation and country rows, so company-specific rows and shared
            // rows (company 0) are both found.
            mCommand.Parameters.AddWithValue("@idEmpresaDerivados", gv.GlobalVariables.id_empresaUsuarioLogado);
        }

        /// <summary>
        /// SELECT derivado do nome do país resolvido a partir da tabela pais + pais_traducao.
        /// </summary>
        private const string SELECT_PAIS_NOME =
            " COALESCE((SELECT COALESCE(" +
            "   (SELECT t1.ptr_nome FROM pais_traducao t1 WHERE t1.ptr_fk_id_pais = pe.id_pais AND t1.ptr_cultura = @cultura AND t1.ptr_excluir = 0 AND (t1.ptr_fk_id_empresa = @idEmpresaDerivados OR t1.ptr_fk_id_empresa = 0) ORDER BY t1.ptr_fk_id_empresa DESC LIMIT 1)," +
            "   (SELECT t2.ptr_nome FROM pais_traducao t2 WHERE t2.ptr_fk_id_pais = pe.id_pais AND t2.ptr_cultura = @idioma  AND t2.ptr_excluir = 0 AND (t2.ptr_fk_id_empresa = @idEmpresaDerivados OR t2.ptr_fk_id_empresa = 0) ORDER BY t2.ptr_fk_id_empresa DESC LIMIT 1)," +
            "   pe.pai_nome) " +
            " FROM pais pe WHERE pe.id_pais = fornecedor_endereco.fen_fk_id_pais AND (pe.pai_fk_id_empresa = @idEmpresaDerivados OR pe.pai_fk_id_empresa = 0)), '') AS fen_pais_nome ";

        /// <summary>
        /// Converte para DBNull se a string estiver vazia ou nula.
        /// </summary>
        private static object TextoOuDBNull(string valor)
        {
            // Trims surrounding spaces; an empty or whitespace-only value becomes SQL NULL, so "
            // " is stored as NULL and not as an empty string.
            return string.IsNullOrWhiteSpace(valor) ? (object)DBNull.Value : valor.Trim();
        }

        /// <summary>
        /// Converte int? para DBNull se for null.
        /// </summary>
        private static object ValorOuDBNull(int? valor)
        {
            // A missing id is sent as SQL NULL, so fen_fk_id_pais can be left empty.
            return valor.HasValue ? (object)valor.Value : (object)DBNull.Value;
        }

        /// <summary>
        /// Lê campo TEXT do reader de forma segura (retorna "" se NULL).
        /// </summary>
        private static string Txt(NpgsqlDataReader r, string coluna)
        {
            // Looks up the column by name, so the query must return a column with exactly this
            // name or GetOrdinal throws.
            int ordinal = r.GetOrdinal(coluna);
            // NULL becomes "", and any other type is turned into text, so callers never get a null
            // string from this helper.
            return r.IsDBNull(ordinal) ? "" : Convert.ToString(r.GetValue(ordinal));
        }

        /// <summary>
        /// Lê campo INTEGER do reader de forma segura (retorna null se NULL).
        /// </summary>
        private static int? Num(NpgsqlDataReader r, string coluna)
        {
            // Same lookup by name as Txt, but it keeps NULL as null and does not replace it with
            // 0.
            int ordinal = r.GetOrdinal(coluna);
            // Convert.ToInt32 also accepts other number types that the driver returns, as long as
            // the value fits in an int.
            return r.IsDBNull(ordinal) ? (int?)null : Convert.ToInt32(r.GetValue(ordinal));
        }

        /// <summary>
        /// Lê os campos comuns do endereço do reader e preenche o GetSetGlobal.
        /// </summary>
        private static void LerCamposEndereco(NpgsqlDataReader r, GetSetGlobal e)
        {
            // Reads every shared address column, so any query passed in must select all of these
            // columns, including fen_pais_nome built by SELECT_PAIS_NOME.
            e.fen_tipo         = Txt(r, "fen_tipo");
            e.fen_endereco     = Txt(r, "fen_endereco");
            e.fen_complemento  = Txt(r, "fen_complemento");
            e.fen_cidade       = Txt(r, "fen_cidade");
            e.fen_estado       = Txt(r, "fen_estado");
            e.fen_distrito     = Txt(r, "fen_distrito");
            e.fen_codigo_postal = Txt(r, "fen_codigo_postal");
            // The country id stays nullable so "no country" can be told apart from id 0.
            e.fen_fk_id_pais   = Num(r, "fen_fk_id_pais");
            // fen_principal is read straight with GetInt32 and has no DBNull guard, so the
            // selected value must never be NULL.
            e.fen_principal    = r.GetInt32(r.GetOrdinal("fen_principal"));
            // The text already resolved by the country subquery, which is '' when there is no
            // matching country row.
            e.fen_pais_nome    = Txt(r, "fen_pais_nome");
        }

        /// <summary>
        /// Adiciona no NpgsqlCommand os parâmetros dos campos comuns do endereço.
        /// </summary>
        private void PreencherParametrosEndereco(NpgsqlCommand cmd, GetSetGlobal e)
        {
            // An empty type is stored as "fiscal", so insert and update never write a blank type.
            cmd.Parameters.AddWithValue("@fen_tipo",         string.IsNullOrEmpty(e.fen_tipo) ? "fiscal" : e.fen_tipo);
            // The address line itself is never NULL: null becomes "", while the optional columns
            // below become NULL when they are blank.
            cmd.Parameters.AddWithValue("@fen_endereco",     e.fen_endereco ?? "");
            // Optional text columns are trimmed, and a blank value becomes NULL through
            // TextoOuDBNull.
            cmd.Parameters.AddWithValue("@fen_complemento",  TextoOuDBNull(e.fen_complemento));
            cmd.Parameters.AddWithValue("@fen_cidade",       TextoOuDBNull(e.fen_cidade));
            cmd.Parameters.AddWithValue("@fen_estado",       TextoOuDBNull(e.fen_estado));
            cmd.Parameters.AddWithValue("@fen_distrito",     TextoOuDBNull(e.fen_distrito));
            cmd.Parameters.AddWithValue("@fen_codigo_postal", TextoOuDBNull(e.fen_codigo_postal));
            // A null country id is stored as NULL and not as 0.
            cmd.Parameters.AddWithValue("@fen_fk_id_pais",  ValorOuDBNull(e.fen_fk_id_pais));
            // Passed as given; the read side treats 1 as the main address, as the paged string
            // query shows.
            cmd.Parameters.AddWithValue("@fen_principal",   e.fen_principal);
            // Both the INSERT and the UPDATE refer to @fen_observacao, so this parameter is needed
            // on both paths.
            cmd.Parameters.AddWithValue("@fen_observacao",  TextoOuDBNull(e.fen_observacao));
        }

        //insert padrão
        public bool agregarFornecedorEndereco(GetSetGlobal elementList)
        {
            // Full insert: the shared columns come from PreencherParametrosEndereco, and the
            // owner, status, company and user columns are added below. The column list and the
            // parameter names must stay in step with that helper.
            string strRegEnt = "INSERT INTO fornecedor_endereco " +
                               "( fen_fk_id_fornecedor, fen_tipo, fen_endereco, fen_complemento, fen_cidade, fen_estado, " +
                               "  fen_distrito, fen_codigo_postal, fen_fk_id_pais, fen_principal, fen_observacao, " +
                               "  fen_ativo, fen_excluir, fen_fk_id_empresa, fen_fk_id_login_password) " +
                               "VALUES ( @fen_fk_id_fornecedor, @fen_tipo, @fen_endereco, @fen_complemento, @fen_cidade, @fen_estado, " +
                               "         @fen_distrito, @fen_codigo_postal, @fen_fk_id_pais, @fen_principal, @fen_observacao, " +
                               "         @fen_ativo, @fen_excluir, @fen_fk_id_empresa, @fen_fk_id_login_password);";
            try
            {
                // The command uses the shared connection, which is released in the finally block
                // whether the insert succeeds or not.
                NpgsqlCommand mCommand = new NpgsqlCommand(strRegEnt, mConexion.getConexionPostgreSQL());

                // Campos comuns
                PreencherParametrosEndereco(mCommand, elementList);

                // Campos exclusivos do endereço de fornecedor
                mCommand.Parameters.AddWithValue("@fen_fk_id_fornecedor", _idFornecedorDono);
                // New rows start active (1) and not deleted (0).
                mCommand.Parameters.AddWithValue("@fen_ativo", 1);
                mCommand.Parameters.AddWithValue("@fen_excluir", 0);
                // The company and the user come from the logged-in session and not from
                // elementList, so a caller cannot insert into another company.
                mCommand.Parameters.AddWithValue("@fen_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                mCommand.Parameters.AddWithValue("@fen_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado);

                // Returns the number of rows inserted, which is 1 for this single-row VALUES
                // insert.
                int result = mCommand.ExecuteNonQuery();

                // True only when a row was written; a database error is caught below and also
                // gives false.
                return result > 0 ? true : false;

            }
            catch (NpgsqlException ex)
            {
                // Database errors are shown to the user through ErroHelper and turned into a false
                // result; other exception types still reach the caller.
                Class.ErroHelper.Mostrar(ex, "Erro ao inserir no banco de dados");
                return false;
            }
            finally
            {
                // Runs on every path, including the return inside try, so the connection is always
                // released.
                mConexion.closeConexionPostgreSQL();
            }
        }
        //insert OPTIMIZED
        public bool agregarFornecedorEndereco__(GetSetGlobal elementList)
        {
            // Shorter insert that writes only the address line, the city, the status flags, the
            // company and the user; fen_fk_id_fornecedor, fen_tipo and the other address columns
            // are left to their table defaults.
            string strRegEnt1 = "INSERT INTO " +
                                "fornecedor_endereco (fen_endereco, fen_cidade, fen_ativo, fen_excluir, fen_fk_id_empresa, fen_fk_id_login_password) values" +
                                " (@fen_endereco, @fen_cidade, @fen_ativo, @fen_excluir, @fen_fk_id_empresa, @fen_fk_id_login_password);";

            // Parameters are set in the object initializer; the city is passed as given, so a null
            // value is not turned into DBNull here.
            NpgsqlCommand mCommand = new NpgsqlCommand(strRegEnt1, mConexion.getConexionPostgreSQL())
            {
                Parameters = {
                new NpgsqlParameter("@fen_endereco", elementList.fen_endereco),
                new NpgsqlParameter("@fen_cidade", elementList.fen_cidade),
                new NpgsqlParameter("@fen_ativo", 1),
                new NpgsqlParameter("@fen_excluir", (object)0),
                new NpgsqlParameter("@fen_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado),
                new NpgsqlParameter("@fen_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado)
        }
            };

            // There is no catch here, so an NpgsqlException reaches the caller; the finally block
            // still releases the connection.
            try
            {
                int result = mCommand.ExecuteNonQuery();

                // True when one row was inserted.
                return result > 0 ? true : false;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

        }
        // update
        public bool alteraFornecedorEndereco(GetSetGlobal elementList)
        {
            // Changes the editable address columns of one row, found by its id and by the
            // logged-in company; the status, owner and audit columns stay as they are.
            using (NpgsqlCommand mCommand = new NpgsqlCommand(
                " UPDATE fornecedor_endereco SET " +
                " fen_tipo = @fen_tipo, " +
                " fen_endereco = @fen_endereco, " +
                " fen_complemento = @fen_complemento, " +
                " fen_cidade = @fen_cidade, " +
                " fen_estado = @fen_estado, " +
                " fen_distrito = @fen_distrito, " +
                " fen_codigo_postal = @fen_codigo_postal, " +
                " fen_fk_id_pais = @fen_fk_id_pais, " +
                " fen_principal = @fen_principal, " +
                " fen_observacao = @fen_observacao " +
                " WHERE id_fornecedor_endereco = @id_fornecedor_endereco AND fen_fk_id_empresa = @idEmpresaLogada",
                mConexion.getConexionPostgreSQL()))
            {
                // The shared parameters are filled the same way as on insert, so an empty fen_tipo
                // also becomes "fiscal" on update.
                PreencherParametrosEndereco(mCommand, elementList);
                // The row is found by id_fornecedor_endereco, so elementList must carry the id of
                // an existing row.
                mCommand.Parameters.AddWithValue("@id_fornecedor_endereco", elementList.id_fornecedor_endereco);
                // The company filter means an id from another company changes 0 rows and the
                // method returns false.
                mCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                // There is no catch: database errors reach the caller, and the using block
                // disposes the command after the finally block releases the connection.
                try
                {
                    // False when no row matched the id and company.
                    return mCommand.ExecuteNonQuery() > 0;
                }
                finally
                {
                    mConexion.closeConexionPostgreSQL();
                }
            }

        }
        //delete
        public bool excluirFornecedorEndereco(GetSetGlobal elementList)
        {
            // Soft delete: the row stays in the table with fen_excluir set to 1, so
            // recuperarExcluidoFornecedorEndereco can bring it back later.
            int excluirFornecedorEndereco = 1;

            // The WHERE clause uses only the row id and the company, not the owning supplier.
            NpgsqlCommand mCommand = new NpgsqlCommand()
            {
                CommandText = " UPDATE fornecedor_endereco SET fen_excluir = @excluirFornecedorEndereco" +
                " WHERE id_fornecedor_endereco = @id_fornecedor_endereco AND fen_fk_id_empresa = @idEmpresaLogada",
                Parameters = { new NpgsqlParameter("@excluirFornecedorEndereco", excluirFornecedorEndereco),
                    new NpgsqlParameter("@id_fornecedor_endereco", elementList.id_fornecedor_endereco)
        },
                Connection = mConexion.getConexionPostgreSQL()
            };
            // The company parameter is added after the object initializer; the order does not
            // matter because the parameters are matched by name.
            mCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
            // No catch block, so database errors reach the caller while the connection is still
            // released.
            try
            {
                int result = mCommand.ExecuteNonQuery();

                // False when the id did not match a row of this company.
                return result > 0 ? true : false;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }



        }

        // select para UM elemento com PreparedStatement
        public GetSetGlobal consultarFornecedorEnderecoPorId(int idFornecedorEndereco)
        {
            // Stays null when no row matches or a database error occurs, so callers must check for
            // null.
            GetSetGlobal elementoLP = null;
            // Selects every column plus fen_pais_nome. The country subquery tries the translation
            // for the exact culture first, then the one for the language alone, then
            // pais.pai_nome. Within each translation level, ORDER BY ptr_fk_id_empresa DESC with
            // LIMIT 1 picks the company's own translation over the shared one with id 0. The outer
            // COALESCE gives '' when no country row exists for the company.
            string strRegGetSetG = "SELECT fornecedor_endereco.*, " + SELECT_PAIS_NOME +
                               " FROM fornecedor_endereco" +
                               " WHERE fornecedor_endereco.id_fornecedor_endereco = @id" +
                               "   AND fornecedor_endereco.fen_fk_id_empresa = @idEmpresaLogada";
            // The reader is declared outside try; it is closed on the success path after reading.
            NpgsqlDataReader mDataReader = null;


            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(strRegGetSetG)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                // Looked up by id and company only, so a soft-deleted row or a row of another
                // supplier of the same company is still returned.
                mCommand.Parameters.AddWithValue("@id", idFornecedorEndereco);
                mCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                // Needed because SELECT_PAIS_NOME refers to @cultura, @idioma and
                // @idEmpresaDerivados.
                AdicionarParametrosDerivados(mCommand);
                mDataReader = mCommand.ExecuteReader();
                // The id is the primary key, so at most one row is read; an empty result leaves
                // elementoLP null.
                if (mDataReader.Read())
                {
                    elementoLP = new GetSetGlobal();

                    elementoLP.id_fornecedor_endereco = mDataReader.GetInt32(mDataReader.GetOrdinal("id_fornecedor_endereco"));
                    // Null-safe read of the address line; LerCamposEndereco below sets it again
                    // with the same null-to-empty rule.
                    elementoLP.fen_endereco = mDataReader.IsDBNull(mDataReader.GetOrdinal("fen_endereco")) ? "" : mDataReader.GetString(mDataReader.GetOrdinal("fen_endereco"));
                    elementoLP.fen_cidade = mDataReader.IsDBNull(mDataReader.GetOrdinal("fen_cidade")) ? "" : mDataReader.GetString(mDataReader.GetOrdinal("fen_cidade"));
                    // Fills the shared columns, including fen_pais_nome from the subquery.
                    LerCamposEndereco(mDataReader, elementoLP);
                    // Status flags are read without a null guard, so they must not be NULL in the
                    // table.
                    elementoLP.fen_ativo = mDataReader.GetInt32(mDataReader.GetOrdinal("fen_ativo"));
                    elementoLP.fen_excluir = mDataReader.GetInt32(mDataReader.GetOrdinal("fen_excluir"));
                }
                mDataReader.Close();

            }
            catch (NpgsqlException ex)
            {
                // The error is shown to the user and the method returns whatever elementoLP holds,
                // which is normally null.
                Class.ErroHelper.Mostrar(ex, "Erro ao consultar fornecedorEndereco");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // Returns the filled object, or null when nothing was found or the query failed.
            return elementoLP;
        }
        //verificar se a duplicidade de elemento ativo no db
        public bool fa_VerificaDuplicadoFornecedorEnderecoAtivo(int idFornecedorEnderecoIgnorar, string nomeFornecedorEndereco)
        {
            // Counts matching rows that are not deleted for the same company and owning supplier.
            bool isDuplicated = false;

            // Both sides go through the database function f_norm_texto, so the comparison uses
            // whatever form that function gives and not the raw text.
            string strRegEnt =
                @"SELECT COUNT(*)
                                FROM fornecedor_endereco
                                WHERE f_norm_texto(fornecedor_endereco.fen_endereco) = f_norm_texto(@nome)
                                  AND fornecedor_endereco.fen_fk_id_empresa = @idEmpresa
                                  AND fornecedor_endereco.fen_fk_id_fornecedor = @idFornecedorDono
                                  AND fornecedor_endereco.fen_excluir = 0";

            // On edit the caller passes the row's own id so the row does not count as its own
            // duplicate; 0 or less means a new row and skips this filter.
            if (idFornecedorEnderecoIgnorar > 0)
            {
                // Adds the exclusion; the parameter is added below only under the same condition,
                // so the SQL text and the parameters stay in step.
                strRegEnt += " AND fornecedor_endereco.id_fornecedor_endereco != @idIgnorar";
            }

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(strRegEnt)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                mCommand.Parameters.AddWithValue("@nome", nomeFornecedorEndereco);
                mCommand.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                // Uses the shared owner id, so the same address line under another supplier is not
                // a duplicate.
                mCommand.Parameters.AddWithValue("@idFornecedorDono", _idFornecedorDono);

                if (idFornecedorEnderecoIgnorar > 0)
                {
                    mCommand.Parameters.AddWithValue("@idIgnorar", idFornecedorEnderecoIgnorar);
                }

                // COUNT(*) returns a bigint, which Convert.ToInt32 turns into an int.
                int result = Convert.ToInt32(mCommand.ExecuteScalar());
                // Any count above zero is a duplicate; for example, two live rows that normalize
                // to the same text give a count of 2 and true.
                isDuplicated = result > 0;

            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao verificar duplicidade del fornecedorEndereco");
                // On a database error the result is reported as a duplicate, so a caller that
                // blocks saving on true will not save.
                isDuplicated = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return isDuplicated;
        }
        //recuperar um fornecedorEndereco excluido
        public bool recuperarExcluidoFornecedorEndereco(int idFornecedorEndereco)
        {
            // Stays false when no row matched or an error occurred.
            bool sucesso = false;

            // Clears the delete flag so the row shows up again in queries that filter fen_excluir
            // = 0, such as the duplicate check.
            string strRegEnt = @"UPDATE fornecedor_endereco
                              SET fen_excluir = 0
                              WHERE id_fornecedor_endereco = @id
                                AND fen_fk_id_empresa = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(strRegEnt, mConexion.getConexionPostgreSQL());
                mCommand.Parameters.AddWithValue("@id", idFornecedorEndereco);
                mCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                // True when one row of this company had its flag cleared; a row that was not
                // deleted is still counted as updated.
                sucesso = mCommand.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao recuperar fornecedorEndereco excluido");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return sucesso;


        }
        //recuperar um fornecedorEndereco excluido com um novo Nome, mantendo as referências a ele já existentes
        public bool recuperarExcluidoComNovoNomeFornecedorEndereco(int idFornecedorEndereco, string novoNome)
        {
            // Same restore as recuperarExcluidoFornecedorEndereco, but it also replaces the
            // address line in the same statement.
            bool sucesso = false;

            // The row keeps its id, so rows that point to this id still point to the restored row.
            string strRegEnt = @"UPDATE fornecedor_endereco
                              SET fen_excluir = 0,
                                  fen_endereco = @novoNome
                              WHERE id_fornecedor_endereco = @id
                                AND fen_fk_id_empresa = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(strRegEnt, mConexion.getConexionPostgreSQL());
                // The new text is stored as given, with no trimming or empty-to-NULL rule.
                mCommand.Parameters.AddWithValue("@novoNome", novoNome);
                mCommand.Parameters.AddWithValue("@id", idFornecedorEndereco);
                mCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                // True when a row of this company was updated.
                sucesso = mCommand.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao recuperar fornecedorEndereco con nuevo nombre");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return sucesso;


        }

        // select TUDO com PreparedStatement
        public List<GetSetGlobal> consultaGetSetGlobal(string filtro)
        {
            // Passed as a parameter below, but the WHERE clauses built here filter only by company
            // and owner, so soft-deleted rows are listed too.
            int excluirFornecedorEndereco = 0;
            // Joins the user who created the row through login_password and then the access
            // tables; the LEFT JOINs keep addresses with no matching user, and COALESCE gives 0 or
            // '' for the missing values.
            string strRegGetSetG = @"SELECT
                                  COALESCE(login_password.id_login_password, 0) AS id_login_password,
                                  fornecedor_endereco.id_fornecedor_endereco,
                                  fornecedor_endereco.fen_tipo,
                                  fornecedor_endereco.fen_endereco,
                                  fornecedor_endereco.fen_complemento,
                                  fornecedor_endereco.fen_cidade,
                                  fornecedor_endereco.fen_estado,
                                  fornecedor_endereco.fen_distrito,
                                  fornecedor_endereco.fen_codigo_postal,
                                  fornecedor_endereco.fen_fk_id_pais,
                                  fornecedor_endereco.fen_principal,
                                  fornecedor_endereco.fen_ativo,
                                  fornecedor_endereco.fen_excluir,
                                  fornecedor_endereco.fen_timestamp,
                                  fornecedor_endereco.fen_fk_id_empresa,
                                  fornecedor_endereco.fen_fk_id_login_password,
                                  COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso,
                                  COALESCE(area_acesso.aa_nome, '') AS aa_nome,
                                  COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso,
                                  COALESCE(grupo_acesso.ga_nome, '') AS ga_nome,
                                  COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso,
                                  COALESCE(posto_acesso.pa_nome, '') AS pa_nome, " + SELECT_PAIS_NOME +
                                @"
                                FROM fornecedor_endereco
                                  LEFT JOIN login_password ON fornecedor_endereco.fen_fk_id_login_password = login_password.id_login_password
                                  LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                  LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso
                                  LEFT JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso";

            NpgsqlDataReader mDataReader = null;

            try
            {
                // A new list is made on each call, so the result of an earlier call is not changed
                // by this one.
                mGetSetGlobal = new List<GetSetGlobal>();
                // Only the empty string skips the text filter; null takes the filtered branch,
                // where the pattern becomes "%%" and every row of the owner matches.
                if (filtro != "")
                {
                    // The filter matches part of the id as text, or a case-insensitive match on
                    // the address line or the city. For example, filtro "12" finds ids 12, 112 and
                    // 120.
                    strRegGetSetG += @" WHERE fornecedor_endereco.fen_fk_id_empresa = @idEmpresa
                                    AND fornecedor_endereco.fen_fk_id_fornecedor = @idFornecedorDono
                                    AND (CAST(fornecedor_endereco.id_fornecedor_endereco AS TEXT) LIKE @filtro
                                      OR fornecedor_endereco.fen_endereco ILIKE @filtro
                                      OR fornecedor_endereco.fen_cidade   ILIKE @filtro)";
                }
                else
                {
                    // No filter: every address of the owning supplier in this company.
                    strRegGetSetG += @" WHERE fornecedor_endereco.fen_fk_id_empresa = @idEmpresa
                                    AND fornecedor_endereco.fen_fk_id_fornecedor = @idFornecedorDono";
                }
                NpgsqlCommand mCommand = new NpgsqlCommand(strRegGetSetG)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters = { new NpgsqlParameter("@excluirFornecedorEndereco", excluirFornecedorEndereco) }
                };
                // @idEmpresa and @idFornecedorDono are used by both branches.
                mCommand.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                mCommand.Parameters.AddWithValue("@idFornecedorDono", _idFornecedorDono);
                // Always added; the unfiltered SQL does not refer to it. The percent signs make
                // this a substring search.
                mCommand.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                // Needed for the country-name subquery in the select list.
                AdicionarParametrosDerivados(mCommand);
                mDataReader = mCommand.ExecuteReader();

                // Each row becomes a new GetSetGlobal object added to the shared list.
                while (mDataReader.Read())
                {

                    GetSetGlobal    elementoLP = new GetSetGlobal();

                    elementoLP.id_fornecedor_endereco = mDataReader.GetInt32(mDataReader.GetOrdinal("id_fornecedor_endereco"));
                    elementoLP.fen_endereco = mDataReader.IsDBNull(mDataReader.GetOrdinal("fen_endereco")) ? "" : mDataReader.GetString(mDataReader.GetOrdinal("fen_endereco"));
                    elementoLP.fen_cidade = mDataReader.IsDBNull(mDataReader.GetOrdinal("fen_cidade")) ? "" : mDataReader.GetString(mDataReader.GetOrdinal("fen_cidade"));
                    // Reads the shared columns, including fen_pais_nome.
                    LerCamposEndereco(mDataReader, elementoLP);
                    elementoLP.fen_excluir = mDataReader.GetInt32(mDataReader.GetOrdinal("fen_excluir"));
                    elementoLP.fen_ativo = mDataReader.GetInt32(mDataReader.GetOrdinal("fen_ativo"));
                    // The company column is read with a null guard, and a missing value becomes 0.
                    elementoLP.fen_fk_id_empresa = mDataReader.IsDBNull(mDataReader.GetOrdinal("fen_fk_id_empresa")) ? 0 : mDataReader.GetInt32(mDataReader.GetOrdinal("fen_fk_id_empresa"));

                    // These ids are never NULL here because the query wraps them in COALESCE(...,
                    // 0) for rows with no linked user.
                    elementoLP.id_area_acesso = mDataReader.GetInt32(mDataReader.GetOrdinal("id_area_acesso"));
                    elementoLP.id_grupo_acesso = mDataReader.GetInt32(mDataReader.GetOrdinal("id_grupo_acesso"));
                    elementoLP.id_posto_acesso = mDataReader.GetInt32(mDataReader.GetOrdinal("id_posto_acesso"));

                    // The same access ids are copied into the lp_ fields, which
                    // AdicionarLinhaAoDataGridView puts into grid columns.
                    elementoLP.lp_fk_id_area_acesso = elementoLP.id_area_acesso;
                    elementoLP.lp_fk_id_posto_acesso = elementoLP.id_posto_acesso;
                    elementoLP.lp_fk_id_grupo_acesso = elementoLP.id_grupo_acesso;

                    mGetSetGlobal.Add(elementoLP);

                }

                // Only reached on success; on an error the catch shows the message and the list
                // may be partly filled.
                mDataReader.Close();
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // Returns the shared field, which may be empty or partly filled after an error.
            return mGetSetGlobal;
        }

        /// <summary>
        /// Monta o WHERE e os parâmetros da consulta, compartilhado entre COUNT e dados.
        /// </summary>
        private Tuple<string, List<NpgsqlParameter>> MontarWhereConsulta(string filtro)
        {
            // Builds a new parameter list on every call, so the count query and the data query
            // each get their own parameter objects.
            List<NpgsqlParameter> parametros = new List<NpgsqlParameter>();
            // Added to the list, but neither WHERE text below refers to it.
            parametros.Add(new NpgsqlParameter("@excluirFornecedorEndereco", (object)0));
            parametros.Add(new NpgsqlParameter("@idEmpresaUsuario", gv.GlobalVariables.id_empresaUsuarioLogado));
            parametros.Add(new NpgsqlParameter("@idFornecedorDono", _idFornecedorDono));

            string where;
            // Null and "" both mean no text filter here, unlike consultaGetSetGlobal, which checks
            // only for "".
            if (!string.IsNullOrEmpty(filtro))
            {
                where = @" WHERE (CAST(fornecedor_endereco.id_fornecedor_endereco AS TEXT) LIKE @filtroLike    OR fornecedor_endereco.fen_endereco      ILIKE @filtroLike    OR fornecedor_endereco.fen_cidade        ILIKE @filtroLike    OR fornecedor_endereco.fen_estado        ILIKE @filtroLike    OR fornecedor_endereco.fen_codigo_postal ILIKE @filtroLike) AND fornecedor_endereco.fen_fk_id_fornecedor = @idFornecedorDono AND fornecedor_endereco.fen_fk_id_empresa = @idEmpresaUsuario";
                // Substring pattern; for example, filtro "rua" gives "%rua%", which ILIKE matches
                // in any case inside the address line, city, state or postal code, while the id is
                // matched with LIKE on its text.
                parametros.Add(new NpgsqlParameter("@filtroLike", "%" + filtro + "%"));
            }
            else
            {
                where = " WHERE fornecedor_endereco.fen_fk_id_fornecedor = @idFornecedorDono   AND fornecedor_endereco.fen_fk_id_empresa = @idEmpresaUsuario";
            }

            // Item1 is the WHERE clause that goes after the FROM clause, and Item2 holds the
            // parameters the caller must add to its command.
            return Tuple.Create(where, parametros);
        }

        /// <summary>
        /// Total number of rows for the paged screen, using the same FROM and WHERE as the paged
        /// queries so the count matches the pages.
        /// </summary>
        public int consultaGetSetGlobalCount(string filtro)
        {
            // Same LEFT JOINs as the paged queries; with LEFT JOINs on login_password and the
            // access tables, each address should stay one row as long as the joined ids are
            // unique.
            string fromClause = @" FROM fornecedor_endereco LEFT JOIN login_password ON fornecedor_endereco.fen_fk_id_login_password = login_password.id_login_password LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso LEFT JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso";
            var filtroInfo = MontarWhereConsulta(filtro);
            // The count does not need the culture parameters, because SELECT_PAIS_NOME is not used
            // here.
            string sql = "SELECT COUNT(*)" + fromClause + filtroInfo.Item1;
            int total = 0;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                // Moves the parameters built by MontarWhereConsulta into this command.
                foreach (NpgsqlParameter param in filtroInfo.Item2)
                    cmd.Parameters.Add(param);

                object result = cmd.ExecuteScalar();
                // Guards against an empty result; COUNT(*) itself always returns one row.
                if (result != null && result != System.DBNull.Value)
                    total = Convert.ToInt32(result);
            }
            catch (NpgsqlException ex)
            {
                // On an error the total stays 0, so the screen shows no pages.
                Class.ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return total;
        }

        /// <summary>
        /// Returns each row as 11 strings for display. Note the argument order is (filtro, offset,
        /// limit), the reverse of consultaGetSetGlobalPaginado.
        /// </summary>
        public List<string[]> consultaGetSetGlobalPaginadoStr(string filtro, int offset, int limit)
        {
            // Starts empty, so an error before reading returns an empty list.
            List<string[]> lista = new List<string[]>();

            // Mesmos JOINs da tela: login_password -> grupo_acesso, posto_acesso, area_acesso.
            // Precisa dos ids de nível (id_area_acesso/id_posto_acesso/id_grupo_acesso).
            string sqlSelect = @"SELECT " +
                @"  fornecedor_endereco.id_fornecedor_endereco, " +
                @"  fornecedor_endereco.fen_tipo, " +
                @"  fornecedor_endereco.fen_endereco, " +
                @"  fornecedor_endereco.fen_complemento, " +
                @"  fornecedor_endereco.fen_cidade, " +
                @"  fornecedor_endereco.fen_estado, " +
                @"  fornecedor_endereco.fen_distrito, " +
                @"  fornecedor_endereco.fen_codigo_postal, " +
                @"  fornecedor_endereco.fen_fk_id_pais, " +
                @"  fornecedor_endereco.fen_principal, " +
                SELECT_PAIS_NOME + ", " +
                @"  COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso, " +
                @"  COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso, " +
                @"  COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso, " +
                @"COALESCE(fornecedor_endereco.fen_fk_id_empresa, 0) AS fen_fk_id_empresa ";

            // Same joins as the count query so each page comes from the same set of rows that was
            // counted.
            string fromClause = @" FROM fornecedor_endereco LEFT JOIN login_password ON fornecedor_endereco.fen_fk_id_login_password = login_password.id_login_password LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso LEFT JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso";

            var filtroInfo = MontarWhereConsulta(filtro);
            // A stable order by id makes LIMIT/OFFSET pages fit together; for example, page 3 with
            // 20 rows per page uses offset 40 and limit 20 and returns the 41st to the 60th rows.
            string sql = sqlSelect + fromClause + filtroInfo.Item1 +
                         " ORDER BY fornecedor_endereco.id_fornecedor_endereco ASC LIMIT @limit OFFSET @offset";

            NpgsqlDataReader dataReader = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                foreach (var p in filtroInfo.Item2)
                    cmd.Parameters.Add(p);
                cmd.Parameters.Add(new NpgsqlParameter("@limit", limit));
                // Offset and limit are sent as parameters and not pasted into the text.
                cmd.Parameters.Add(new NpgsqlParameter("@offset", offset));
                // Needed because SELECT_PAIS_NOME is in the select list.
                AdicionarParametrosDerivados(cmd);

                dataReader = cmd.ExecuteReader();
                while (dataReader.Read())
                {
                    // Fixed layout: 0 id, 1 type, 2 address line, 3 city, 4 state, 5 country name,
                    // 6 postal code, 7 main flag, 8 to 10 area, post and group ids. Complement,
                    // district and country id are selected but not placed in the row.
                    string[] row = new string[11];
                    row[0]  = dataReader.GetInt32(dataReader.GetOrdinal("id_fornecedor_endereco")).ToString();
                    row[1]  = Txt(dataReader, "fen_tipo");
                    row[2]  = Txt(dataReader, "fen_endereco");
                    row[3]  = Txt(dataReader, "fen_cidade");
                    row[4]  = Txt(dataReader, "fen_estado");
                    row[5]  = Txt(dataReader, "fen_pais_nome");
                    row[6]  = Txt(dataReader, "fen_codigo_postal");
                    // Only the value 1 gives "1"; any other value gives "", so only the main
                    // address is marked.
                    row[7]  = (dataReader.GetInt32(dataReader.GetOrdinal("fen_principal")) == 1) ? "1" : "";
                    // Never NULL, because COALESCE in the select gives 0 when no user is linked.
                    row[8]  = dataReader.GetInt32(dataReader.GetOrdinal("id_area_acesso")).ToString();
                    row[9]  = dataReader.GetInt32(dataReader.GetOrdinal("id_posto_acesso")).ToString();
                    row[10] = dataReader.GetInt32(dataReader.GetOrdinal("id_grupo_acesso")).ToString();
                    lista.Add(row);
                }
                // Normal close; the finally block below also closes the reader if an error left it
                // open.
                dataReader.Close();
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex);
            }
            finally
            {
                // Closes the reader before the connection is released, including on the error
                // path.
                if (dataReader != null && !dataReader.IsClosed)
                    dataReader.Close();
                mConexion.closeConexionPostgreSQL();
            }

            return lista;
        }

        /// <summary>
        /// Same page as consultaGetSetGlobalPaginadoStr but as GetSetGlobal objects; here the
        /// arguments are (filtro, limit, offset).
        /// </summary>
        public List<GetSetGlobal> consultaGetSetGlobalPaginado(string filtro, int limit, int offset)
        {
            // A local list, so unlike consultaGetSetGlobal this does not replace the shared
            // mGetSetGlobal field.
            List<GetSetGlobal> lista = new List<GetSetGlobal>();

            // Selects the status flags as well, which the string version leaves out.
            string sqlSelect = @"SELECT " +
                @"  fornecedor_endereco.id_fornecedor_endereco, " +
                @"  fornecedor_endereco.fen_tipo, " +
                @"  fornecedor_endereco.fen_endereco, " +
                @"  fornecedor_endereco.fen_complemento, " +
                @"  fornecedor_endereco.fen_cidade, " +
                @"  fornecedor_endereco.fen_estado, " +
                @"  fornecedor_endereco.fen_distrito, " +
                @"  fornecedor_endereco.fen_codigo_postal, " +
                @"  fornecedor_endereco.fen_fk_id_pais, " +
                @"  fornecedor_endereco.fen_principal, " +
                SELECT_PAIS_NOME + ", " +
                @"  fornecedor_endereco.fen_ativo, " +
                @"  fornecedor_endereco.fen_excluir, " +
                @"  COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso, " +
                @"  COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso, " +
                @"  COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso, " +
                @"COALESCE(fornecedor_endereco.fen_fk_id_empresa, 0) AS fen_fk_id_empresa ";

            string fromClause = @" FROM fornecedor_endereco LEFT JOIN login_password ON fornecedor_endereco.fen_fk_id_login_password = login_password.id_login_password LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso LEFT JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso";

            var filtroInfo = MontarWhereConsulta(filtro);

            // Same stable id order and paging as the string version.
            string sql = sqlSelect + fromClause + filtroInfo.Item1 +
                             " ORDER BY fornecedor_endereco.id_fornecedor_endereco ASC LIMIT @limit OFFSET @offset";

            NpgsqlDataReader mDataReader = null;

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                foreach (NpgsqlParameter param in filtroInfo.Item2)
                    mCommand.Parameters.Add(param);
                mCommand.Parameters.Add(new NpgsqlParameter("@limit", limit));
                mCommand.Parameters.Add(new NpgsqlParameter("@offset", offset));
                // Needed for the country-name subquery.
                AdicionarParametrosDerivados(mCommand);
                mDataReader = mCommand.ExecuteReader();

                while (mDataReader.Read())
                {
                    GetSetGlobal elementoLP = new GetSetGlobal();

                    elementoLP.id_fornecedor_endereco = mDataReader.GetInt32(mDataReader.GetOrdinal("id_fornecedor_endereco"));
                    elementoLP.fen_endereco = mDataReader.IsDBNull(mDataReader.GetOrdinal("fen_endereco")) ? "" : mDataReader.GetString(mDataReader.GetOrdinal("fen_endereco"));
                    elementoLP.fen_cidade = mDataReader.IsDBNull(mDataReader.GetOrdinal("fen_cidade")) ? "" : mDataReader.GetString(mDataReader.GetOrdinal("fen_cidade"));
                    // Shared columns, including fen_pais_nome.
                    LerCamposEndereco(mDataReader, elementoLP);
                    elementoLP.fen_ativo = mDataReader.GetInt32(mDataReader.GetOrdinal("fen_ativo"));
                    elementoLP.fen_excluir = mDataReader.GetInt32(mDataReader.GetOrdinal("fen_excluir"));
                    // The select already wraps this column in COALESCE, so the null check here
                    // only guards against a NULL that COALESCE would not remove.
                    elementoLP.fen_fk_id_empresa = mDataReader.IsDBNull(mDataReader.GetOrdinal("fen_fk_id_empresa")) ? 0 : mDataReader.GetInt32(mDataReader.GetOrdinal("fen_fk_id_empresa"));
                    elementoLP.id_area_acesso = mDataReader.GetInt32(mDataReader.GetOrdinal("id_area_acesso"));
                    elementoLP.id_grupo_acesso = mDataReader.GetInt32(mDataReader.GetOrdinal("id_grupo_acesso"));
                    elementoLP.id_posto_acesso = mDataReader.GetInt32(mDataReader.GetOrdinal("id_posto_acesso"));

                    // Copies the access ids into the lp_ fields used by the grid helper, the same
                    // way consultaGetSetGlobal does.
                    elementoLP.lp_fk_id_area_acesso = elementoLP.id_area_acesso;
                    elementoLP.lp_fk_id_posto_acesso = elementoLP.id_posto_acesso;
                    elementoLP.lp_fk_id_grupo_acesso = elementoLP.id_grupo_acesso;

                    lista.Add(elementoLP);
                }

                mDataReader.Close();
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex);
            }
            finally
            {
                // Closes the reader if an error left it open, before the connection is released.
                if (mDataReader != null && !mDataReader.IsClosed)
                    mDataReader.Close();
                mConexion.closeConexionPostgreSQL();
            }

            // Returns the page, which is empty when there are no matches or when an error happened
            // before any row was read.
            return lista;
        }

        //metodo EntidadeExiste()
        public bool fa_EntidadeExiste(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {

            // The table, column and optional condition column are placed into the SQL text as
            // given, while the values are sent as parameters.
            string strRegGetSetG = @"SELECT COUNT(*) FROM " + tabela + @" WHERE " + campo + @" = @valor";
            // With an empty condition column, only the first equality test is used and
            // valorCondicaoAdicional is ignored.
            if (!string.IsNullOrEmpty(condicaoAdicional))
            {
                strRegGetSetG += @" AND " + condicaoAdicional + @" = @valorCondicaoAdicional";
            }

            int resultado = 0;

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(strRegGetSetG, mConexion.getConexionPostgreSQL());

                mCommand.Parameters.AddWithValue("@valor", valor);

                // Adiciona o parâmetro ao comando se a condição adicional não estiver vazia
                if (!string.IsNullOrEmpty(condicaoAdicional))
                {
                    mCommand.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);
                }

                // COUNT(*) returns a bigint, which Convert.ToInt32 turns into an int.
                resultado = Convert.ToInt32(mCommand.ExecuteScalar());

            }
            catch (NpgsqlException ex)
            {
                // After an error resultado stays 0, so the method returns false.
                Class.ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // True when at least one row matched.
            return resultado > 0;
        }
        //verificar se o fornecedorEndereco existe no db
        public bool fa_FornecedorEnderecoExiste(string nomeFornecedorEndereco)
        {
            // Exact, case-sensitive match on the address line across every supplier of the
            // company, counting soft-deleted rows too.
            string strRegGetSetG = "SELECT COUNT(*) FROM fornecedor_endereco WHERE fen_endereco = " +
                                       "@fen_endereco AND fen_fk_id_empresa = @idEmpresa";
            int resultado = 0;
            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(strRegGetSetG, mConexion.getConexionPostgreSQL());
                mCommand.Parameters.AddWithValue("@fen_endereco", nomeFornecedorEndereco);
                mCommand.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                // Any count above zero means the address line exists.
                resultado = Convert.ToInt32(mCommand.ExecuteScalar());

            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // False when nothing matched or the query failed.
            return resultado > 0;
        }

        //análise das descriciones dos fornecedores
        //verificar se o fornecedorEndereco existe no db utilizando algoritmo levenshtein
        //método EntidadeExisteTesteLevenshtein()
        public bool fa_EntidadeExisteTesteLevenshtein(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            // The input is trimmed and lower-cased so spaces and letter case do not affect the
            // distance.
            string meuResultado = normalizarDado(valor);

            // Reads the chosen column from every row that matches the condition column; unlike
            // fa_EntidadeExiste, the condition column is always used here.
            string strRegGetSetG = @"SELECT " + campo + " FROM " + tabela + " WHERE " + condicaoAdicional + " = @valorCondicaoAdicional";

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(strRegGetSetG, mConexion.getConexionPostgreSQL());
                mCommand.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);
                // Rows are read one by one, and the loop stops at the first similar value.
                NpgsqlDataReader mDataReader = mCommand.ExecuteReader();

                // iterar pela tabela para comparar os ítens da coluna em questão
                while (mDataReader.Read())
                {
                    // Read with GetString and no null check, so a NULL in this column ends the
                    // call with an exception from the reader.
                    string valorDp = mDataReader.GetString(mDataReader.GetOrdinal(campo));
                    var valorDpNormalizado = normalizarDado(valorDp);

                    // Similarity is judged against the length of the input, see valoresSimilares.
                    if (valoresSimilares(meuResultado, valorDpNormalizado))
                    {
                        // The reader is closed before the early return; the finally block then
                        // releases the connection.
                        mDataReader.Close();
                        return true;

                    }

                }
                mDataReader.Close();

            }
            catch (NpgsqlException ex)
            {
                // On a database error the method returns false, which means "no similar value
                // found".
                Class.ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // Reached when no row was similar, or after an error was shown.
            return false; //Fornecedor não encontrado, permitir inserir novo cadastro

        }
        // método fa_FornecedorEnderecoExisteTesteLevenshtein()
        public bool fa_FornecedorEnderecoExisteTesteLevenshtein(string nomeFornecedorEndereco)
        {
            // Same normalization as on the database side, so "  Rua A " and "rua a" compare as
            // equal.
            string meuResultado = normalizarDado(nomeFornecedorEndereco);

            // Takes every address line of the company, across all suppliers and including
            // soft-deleted rows.
            string strRegGetSetG = @"SELECT fen_endereco FROM fornecedor_endereco WHERE fen_fk_id_empresa = @idEmpresa";


            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(strRegGetSetG, mConexion.getConexionPostgreSQL());
                mCommand.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                // Scans the rows in memory; the cost grows with the number of addresses in the
                // company.
                NpgsqlDataReader mDataReader = mCommand.ExecuteReader();

                // iterar pela tabela para comparar os ítens da coluna em questão
                while (mDataReader.Read())
                {
                    // Read with GetString and no null check, so a NULL address line throws in the
                    // reader.
                    string valorDp = mDataReader.GetString(mDataReader.GetOrdinal("fen_endereco"));
                    var valorDpNormalizado = normalizarDado(valorDp);

                    if (valoresSimilares(meuResultado, valorDpNormalizado))
                    {
                        // Releases the connection before returning on a match; the finally block
                        // runs as well.
                        mConexion.closeConexionPostgreSQL();
                        return true;

                    }

                }
                // Normal close after reading every row without finding a match.
                mDataReader.Close();

            }
            catch (NpgsqlException ex)
            {
                // Errors are shown, and the method then returns false.
                Class.ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // False when no address line was close enough.
            return false; //Fornecedor não encontrado, permitir inserir novo cadastro

        }
        // método que verifica a similaridade dos nomes utilizando o algoritmo levenshtein
        bool valoresSimilares(string nome1, string nome2)
        {
            // Number of single-character edits between the two normalized strings.
            int distancia = CalcularDistanciaLevenshtein(nome1, nome2);
            // The threshold grows with the length of nome1, which is the value the user typed, and
            // not with the stored value. For example, with a 10-character input and a product of
            // 3, a distance of 2 counts as similar and a distance of 3 does not.
            var tamanhoMedioStrings = contaCaracteres(nome1) * gv.GlobalVariables.g_FatorDistanciaLevenshtein;


            // Strictly less than the threshold; an empty input gives a threshold of 0, so nothing
            // is similar to it.
            return distancia < tamanhoMedioStrings; // Ajuste o limiar conforme necessário
        }

        // Método para contar caracteres em uma string
        int contaCaracteres(string nome)
        {
            // Number of UTF-16 code units in the string.
            return nome.Length;
        }

        // Método para normalizar os dados
        string normalizarDado(string nome)
        {
            // Trims and lower-cases without regard to culture; accents and inner spaces are kept
            // as they are.
            return nome.Trim().ToLowerInvariant();
        }

        // Método para calcular a distância de Levenshtein
        int CalcularDistanciaLevenshtein(string s, string t)
        {
            // Classic dynamic-programming table: cell [i,j] holds the edit distance between the
            // first i characters of s and the first j characters of t.
            int m = s.Length;
            int n = t.Length;
            int[,] distancia = new int[m + 1, n + 1];

            // When one string is empty, the distance is the length of the other string: that many
            // insertions.
            if (m == 0) return n;
            if (n == 0) return m;

            // Inicializa a primeira linha e a primeira coluna da matriz
            for (int i = 0; i <= m; distancia[i, 0] = i++) ;
            // Row 0 and column 0 hold the cost of building a prefix from nothing, so cell [0,j] is
            // j and cell [i,0] is i.
            for (int j = 0; j <= n; distancia[0, j] = j++) ;

            // Preenche a matriz com os valores de distância
            for (int i = 1; i <= m; i++)
            {
                // Fills row by row, so the cells above, to the left and diagonally before are
                // ready before they are needed.
                for (int j = 1; j <= n; j++)
                {
                    // A matching character costs nothing, so a diagonal step with no edit keeps
                    // the distance.
                    int custo = (t[j - 1] == s[i - 1]) ? 0 : 1;
                    // Takes the cheapest of a deletion, an insertion, or a substitution or match.
                    // For example, "casa" against "caso" matches three characters and substitutes
                    // the last one, giving 1.
                    distancia[i, j] = Math.Min(Math.Min(distancia[i - 1, j] + 1, distancia[i, j - 1] + 1), distancia[i - 1, j - 1] + custo);
                }
            }

            // The bottom-right cell is the distance between the two full strings.
            return distancia[m, n];
        }
        // fim da análise
        // verifica se unidade de fornecedorEndereco existe no db
        public bool fa_FornecedorEnderecoUnidadeExiste(string fen_cidade)
        {
            // Exact match on the city across every supplier of the company, counting soft-deleted
            // rows too.
            string strRegGetSetG = "SELECT COUNT(*) FROM fornecedor_endereco WHERE fen_cidade = " +
                                   "@fen_cidade AND fen_fk_id_empresa = @idEmpresa";
            int resultado = 0;
            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(strRegGetSetG, mConexion.getConexionPostgreSQL());
                mCommand.Parameters.AddWithValue("@fen_cidade", fen_cidade);
                mCommand.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                // COUNT(*) returns a bigint, which Convert.ToInt32 turns into an int.
                resultado = Convert.ToInt32(mCommand.ExecuteScalar());

            }
            catch (NpgsqlException ex)
            {
                // After an error resultado stays 0, so the method returns false.
                Class.ErroHelper.Mostrar(ex, "Erro 1 ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // True when at least one address of the company has exactly this city.
            return resultado > 0;

        }

        // Verifica se unidade de fornecedorEndereco existe no db utilizando algoritmo leveshtein
        public bool fa_FornecedorEnderecoExisteUnidadeTesteLevenshtein(string nomeFornecedorEndereco)
        {
            // The input city is normalized once, before the loop.
            string meuResultado = normalizarDado(nomeFornecedorEndereco);

            // Reads every city of the company's addresses for comparison in memory.
            string strRegGetSetG = @"SELECT fen_cidade FROM fornecedor_endereco WHERE fen_fk_id_empresa = @idEmpresa";


            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(strRegGetSetG, mConexion.getConexionPostgreSQL());
                mCommand.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                NpgsqlDataReader mDataReader = mCommand.ExecuteReader();

                // iterar pela tabela para comparar os ítens da coluna em questão
                while (mDataReader.Read())
                {
                    // Reads through Txt, so a NULL city becomes "" and does not throw, unlike the
                    // address-line scans above.
                    string valorDp = Txt(mDataReader, "fen_cidade");
                    var valorDpNormalizado = normalizarDado(valorDp);

                    // An empty stored city is compared with the same length-based threshold as any
                    // other value.
                    if (valoresSimilares(meuResultado, valorDpNormalizado))
                    {
                        // Releases the connection and returns as soon as one city is close enough.
                        mConexion.closeConexionPostgreSQL();
                        return true;

                    }

                }
                // Normal close when no similar city was found.
                mDataReader.Close();

            }
            catch (NpgsqlException ex)
            {
                // Errors are shown, and the method then returns false.
                Class.ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // False when no city was close enough.
            return false; //Fornecedor não encontrado, permitir inserir novo cadastro

        }

        /// <summary>
        /// Returns the zero-based position of an area id in the company's area_acesso list sorted
        /// by id, or -1 when the id is not there. For example, ids 3, 7 and 9 give position 2 for
        /// id 9.
        /// </summary>
        public int ObterPosicaoRanking(int id)
        {
            // Starts at -1 so a missing id, or a query that fails, gives -1.
            int posicao = -1;

            // The company comes from g_LoginPasswordIdEmpresa and is compared with
            // aa_fk_id_company, not with the company values used elsewhere in this class.
            string strRegAAcesso = "SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso";
            // The connection object is kept in a local variable so the finally block can close it
            // directly.
            NpgsqlConnection mConexionNpgsql = mConexion.getConexionPostgreSQL();
            NpgsqlCommand comando = new NpgsqlCommand(strRegAAcesso, mConexionNpgsql);
            comando.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.g_LoginPasswordIdEmpresa);

            try
            {
                // The ids arrive in ascending order because of ORDER BY.
                NpgsqlDataReader leitor = comando.ExecuteReader();

                int contador = 0;
                while (leitor.Read())
                {
                    // Compares each id in turn; the counter holds how many ids came before it.
                    if (leitor.GetInt32(leitor.GetOrdinal("id_area_acesso")) == id)
                    {
                        posicao = contador;
                        // Stops at the first match; the ids are table keys, so each id should
                        // appear only once.
                        break;
                    }
                    contador++;
                }
            }
            catch (NpgsqlException ex)
            {
                // Errors go to the console and are not shown to the user.
                Console.WriteLine("Erro ao acessar o banco de dados: " + ex.Message);
            }
            finally
            {
                // Closes only when the connection is open, so an unopened connection does not
                // cause a second failure.
                if (mConexionNpgsql.State == System.Data.ConnectionState.Open)
                {
                    mConexionNpgsql.Close();
                }
            }
            // Zero-based position, or -1.
            return posicao;

        }
        /// <summary>
        /// Adds one grid row with six values in this order: id, address line, city, area id, post
        /// id, group id. The grid's columns must follow the same order.
        /// </summary>
        public void AdicionarLinhaAoDataGridView(DataGridView dgvDatos, GetSetGlobal vGetSetGItem)
        {

            // The access ids come from the lp_ fields, which the list queries fill from the joined
            // user's access ids.
            dgvDatos.Rows.Add(new object[]
           {
                    vGetSetGItem.id_fornecedor_endereco,
                    vGetSetGItem.fen_endereco,
                    vGetSetGItem.fen_cidade,
                    vGetSetGItem.lp_fk_id_area_acesso,
                    vGetSetGItem.lp_fk_id_posto_acesso,
                    vGetSetGItem.lp_fk_id_grupo_acesso
           });
        }
        /*
        delete permanente
        */
        public bool excluirPermanente(int id)
        {
            // Stays false when no row matched or the delete failed.
            bool sucesso = false;
            // Kept outside try so the finally block can close the connection whether it was
            // obtained or not.
            NpgsqlConnection mConexaoDB = null;

            // Permanent delete, limited to the logged-in company; unlike
            // excluirFornecedorEndereco, the row cannot be restored afterwards.
            string strRegEnt = "DELETE FROM fornecedor_endereco WHERE id_fornecedor_endereco = @id_fornecedor_endereco AND fen_fk_id_empresa = @idEmpresaLogada";
            try
            {
                // The connection is obtained inside try, so a failure here also goes through the
                // catch below.
                mConexaoDB = mConexion.getConexionPostgreSQL();

                // The using block disposes the command once the delete has run.
                using (NpgsqlCommand mCommand = new NpgsqlCommand(strRegEnt, mConexaoDB))
                {
                    // Sent as a typed parameter, matched by name with the DELETE text.
                    mCommand.Parameters.Add(new NpgsqlParameter("@id_fornecedor_endereco", id));
                    mCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                    // Executa o comando para exclusão
                    sucesso = mCommand.ExecuteNonQuery() > 0;
                }

            }
            catch (NpgsqlException ex)
            {
                // Database errors, such as a delete refused by a foreign key, are shown here and
                // the method returns false.
                Class.ErroHelper.Mostrar(ex, "Erro ao excluir permanentemente o elemento no banco de dados");
            }
            finally
            {
                // Closes the connection directly only when it was obtained.
                if (mConexaoDB != null)
                {
                    mConexaoDB.Close();
                }
            }
            // True when one row of this company was removed.
            return sucesso;



        }
    }
}
