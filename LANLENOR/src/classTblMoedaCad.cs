/*
 * Reads and writes rows of the moeda table in PostgreSQL through Npgsql, limiting most statements
 * to the company id held in gv.GlobalVariables.id_empresaUsuarioLogado (ObterPosicaoRanking reads
 * g_LoginPasswordIdEmpresa instead). Each method that touches the database takes its connection
 * from the shared mConexion, runs one command and closes the connection in a finally block, so no
 * call depends on a connection left open by an earlier one. Removal has two stages: excluirMoeda
 * sets mo_excluir to 1, the recuperar methods set it back to 0, and excluirPermanente deletes the
 * row. Listing comes as one full query and as paged queries that share MontarWhereConsulta with
 * the count query, so a total and its pages see the same rows. Most NpgsqlException cases are
 * shown through Class.ErroHelper.Mostrar and turned into a false, zero, null or empty result.
 */
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using LANLENOR.BD;

namespace LANLENOR
{
    /// <summary>
    /// Data access for currencies; instances hold no per-call state beyond the list rebuilt by
    /// consultaGetSetGlobal, and every database method opens its work and closes the connection
    /// itself.
    /// </summary>
    class classTblMoedaCad
    {
        /// <summary>
        /// Connection helper shared by all methods; each one asks it for the connection through
        /// getConexionPostgreSQL and gives it back through closeConexionPostgreSQL in finally,
        /// except ObterPosicaoRanking and excluirPermanente, which call Close on the connection
        /// object directly.
        /// </summary>
        private ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// consultaGetSetGlobal fills this list, starting from an empty list on each call.
        /// </summary>
        private List<GetSetManagement.GetSetGlobal> mGetSetGlobal;

        public classTblMoedaCad()
        {
            mConexion = new ConexionNpgsqlPostgreSQL();
            // Starts empty so the field is never null before the first consultaGetSetGlobal call.
            mGetSetGlobal = new List<GetSetManagement.GetSetGlobal>();
        }

        /// <summary>
        /// Inserts one currency built from elementList's code and name and returns true when the
        /// insert reports at least one affected row. An NpgsqlException is shown to the user and
        /// gives false; any other exception reaches the caller, and the connection is still closed.
        /// </summary>
        public bool agregarMoeda(GetSetManagement.GetSetGlobal elementList)
        {
            string strInsert = "INSERT INTO moeda (mo_codigo, mo_nome, mo_ativo, mo_excluir, mo_fk_id_empresa, mo_fk_id_login_password) " +
                "values (@mo_codigo, @mo_nome, @mo_ativo, @mo_excluir, @mo_fk_id_empresa, @mo_fk_id_login_password);";

            try
            {
                // The command is bound to the connection returned by the helper; the SQL uses
                // named @ parameters, so the values are never spliced into the text.
                NpgsqlCommand msqlComando = new NpgsqlCommand(strInsert, mConexion.getConexionPostgreSQL());

                msqlComando.Parameters.AddWithValue("@mo_codigo", elementList.mo_codigo);
                msqlComando.Parameters.AddWithValue("@mo_nome", elementList.mo_nome);
                // A new currency is always stored as active (1) and not excluded (0), whatever
                // elementList carries in mo_ativo and mo_excluir; with mo_excluir at 0 it is at
                // once counted by fa_VerificaDuplicadoMoedaAtivo.
                msqlComando.Parameters.AddWithValue("@mo_ativo", 1);
                msqlComando.Parameters.AddWithValue("@mo_excluir", 0);
                // Company and user come from the logged-in globals, not from elementList, so a
                // mo_fk_id_empresa set by the caller is ignored.
                msqlComando.Parameters.AddWithValue("@mo_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                msqlComando.Parameters.AddWithValue("@mo_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado);

                // ExecuteNonQuery gives the number of inserted rows, so a plain single-row insert
                // yields 1 and true.
                return msqlComando.ExecuteNonQuery() > 0;

            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao inserir no banco de dados");
                return false;
            }
            finally
            {
                // Runs after the return value has been computed, on success and on a caught error
                // alike.
                mConexion.closeConexionPostgreSQL();
            }
        }

        //Método para agregar una moeda.
        public bool agregarMoeda__(GetSetManagement.GetSetGlobal elementList)
        {
            // Same insert and fixed flags as agregarMoeda, but with no error handling; the
            // connection is closed in finally.
            string query = "INSERT INTO moeda (mo_codigo, mo_nome, mo_ativo, mo_excluir, mo_fk_id_empresa, mo_fk_id_login_password) " +
                "values (@mo_codigo, @mo_nome, @mo_ativo, @mo_excluir, @mo_fk_id_empresa, @mo_fk_id_login_password);";

            // The (object)0 cast matters: a literal 0 converts implicitly to any enum in C#, so
            // without the cast the call would bind to the NpgsqlParameter constructor that takes
            // an NpgsqlDbType rather than the value. The 1 for mo_ativo has no such conversion and
            // binds as a value.
            NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@mo_codigo", elementList.mo_codigo),
                    new NpgsqlParameter("@mo_nome", elementList.mo_nome),
                    new NpgsqlParameter("@mo_ativo", 1),
                    new NpgsqlParameter("@mo_excluir", (object)0),
                    new NpgsqlParameter("@mo_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado),
                    new NpgsqlParameter("@mo_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado)
                }
            };


            try
            {
                // No catch here, so an NpgsqlException from the insert goes up to the caller
                // instead of becoming false.
                return command.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        //Método para alterar moeda.

        public bool alteraMoeda(GetSetManagement.GetSetGlobal elementList)
        {

            // Updates only mo_codigo and mo_nome of the row with elementList.id_moeda, and only
            // when that row belongs to the logged-in company; a wrong id or another company's row
            // matches nothing and gives false. mo_ativo and mo_excluir are left as they are.
            NpgsqlCommand comandoAtualizaMoeda = new NpgsqlCommand(" UPDATE moeda SET mo_codigo = @mo_codigo, mo_nome = @mo_nome WHERE id_moeda = @id_moeda AND mo_fk_id_empresa = @idEmpresaLogada", mConexion.getConexionPostgreSQL())
            {
                Parameters =
                        {
                            new NpgsqlParameter("@mo_codigo", elementList.mo_codigo),
                            new NpgsqlParameter("@mo_nome", elementList.mo_nome),
                            new NpgsqlParameter("@id_moeda", elementList.id_moeda)
                        }
            };
            // Added after the initializer but before execution, so it takes part in the WHERE
            // clause like the other parameters.
            comandoAtualizaMoeda.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

            try
            {
                // Errors are not caught in this method; they propagate after the finally block
                // closes the connection.
                return comandoAtualizaMoeda.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }


        //Método para excluir moeda.
        public bool excluirMoeda(GetSetManagement.GetSetGlobal elementList)
        {
            // Value written to mo_excluir to mark the row as excluded; recuperarExcluidoMoeda
            // writes 0 back.
            int excluirMoeda = 1;

            // Soft delete: the row stays in the table and still comes back from
            // consultaGetSetGlobal and the paged queries, which do not filter on mo_excluir, so
            // screens must check mo_excluir themselves. Returns false when no row of the logged-in
            // company has that id.
            NpgsqlCommand comandoExcluirMoeda = new NpgsqlCommand(" UPDATE moeda SET mo_excluir = @excluirMoeda WHERE id_moeda = @id_moeda AND mo_fk_id_empresa = @idEmpresaLogada", mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@excluirMoeda", excluirMoeda),
                    new NpgsqlParameter("@id_moeda", elementList.id_moeda)
                }
            };
            comandoExcluirMoeda.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

            try
            {
                return comandoExcluirMoeda.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }


        // Método para consultar un moeda pelo id.
        public GetSetManagement.GetSetGlobal consultarMoedaPorId(int idMoeda)
        {
            GetSetManagement.GetSetGlobal moeda = null; // Inicialitza la variable per guardar la moneda trobada.

            // Accepts rows of the logged-in company and rows with company 0; unlike the listing
            // queries, a NULL company does not match here.
            string strQuery = @"SELECT
                                  moeda.id_moeda,
                                  moeda.mo_codigo,
                                  moeda.mo_nome,
                                  moeda.mo_ativo,
                                  moeda.mo_excluir
                                FROM moeda
                                WHERE moeda.id_moeda = @id
                                  AND (moeda.mo_fk_id_empresa = @idEmpresaLogada OR moeda.mo_fk_id_empresa = 0)";

            NpgsqlDataReader reader = null;

            try
            {
                // The connection is assigned through the initializer instead of the constructor
                // argument; the effect is the same.
                NpgsqlCommand cmd = new NpgsqlCommand(strQuery)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                cmd.Parameters.AddWithValue("@id", idMoeda);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                reader = cmd.ExecuteReader(CommandBehavior.Default);

                // Only the first matching row is read; when nothing matches, moeda stays null.
                if (reader.Read())
                {
                    // NULL code or name become empty strings, while mo_ativo and mo_excluir are
                    // read directly as integers.
                    moeda = new GetSetManagement.GetSetGlobal
                    {
                        id_moeda = reader.GetInt32(reader.GetOrdinal("id_moeda")),
                        mo_codigo = reader.IsDBNull(reader.GetOrdinal("mo_codigo")) ? "" : reader.GetString(reader.GetOrdinal("mo_codigo")),
                        mo_nome = reader.IsDBNull(reader.GetOrdinal("mo_nome")) ? "" : reader.GetString(reader.GetOrdinal("mo_nome")),
                        mo_ativo = reader.GetInt32(reader.GetOrdinal("mo_ativo")),
                        mo_excluir = reader.GetInt32(reader.GetOrdinal("mo_excluir"))
                    };
                }

                reader.Close(); // Tanca el lector.
            }
            catch (NpgsqlException ex)
            {
                // After an error the method still returns moeda, which is null unless the row had
                // already been built.
                Class.ErroHelper.Mostrar(ex, "Erro ao consultar moeda");

            }
            finally
            {
                mConexion.closeConexionPostgreSQL(); // Tanca la connexió.
            }

            return moeda; // Retorna la moeda (pot ser null si no es troba).
        }

        /// <summary>
        /// Counts rows of the logged-in company that are not excluded and whose mo_codigo equals
        /// nomeMoeda once both pass through the database function f_norm_texto; the comparison is
        /// on mo_codigo, not mo_nome. Returns true when at least one such row exists.
        /// </summary>
        public bool fa_VerificaDuplicadoMoedaAtivo(int idMoedaIgnorar, string nomeMoeda)
        {
            bool existe = false;
            string query = @"SELECT COUNT(*)
                                FROM moeda
                                WHERE f_norm_texto(moeda.mo_codigo) = f_norm_texto(@nome)
                                  AND moeda.mo_fk_id_empresa = @idEmpresa
                                  AND moeda.mo_excluir = 0";

            // A positive idMoedaIgnorar leaves that row out, so a record being edited is not
            // counted against itself; pass 0 or less to check every row. Example: editing id 7
            // with code USD adds id_moeda != 7, and only other rows with the same normalized code
            // make the result true.
            if (idMoedaIgnorar > 0)
            {
                query += " AND moeda.id_moeda != @idIgnorar";
            }

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query);
                command.Connection = mConexion.getConexionPostgreSQL();
                command.Parameters.AddWithValue("@nome", nomeMoeda);
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                // Must stay in step with the clause above, since a parameter named in the SQL must
                // be bound for the command to run.
                if (idMoedaIgnorar > 0)
                {
                    command.Parameters.AddWithValue("@idIgnorar", idMoedaIgnorar);
                }

                // COUNT(*) comes back as a 64-bit value, hence Convert.ToInt32 before the
                // comparison.
                existe = Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao verificar duplicidade del moeda");
                // On a database error the method answers true, so a caller that blocks saving on
                // duplicates also blocks it when the check itself fails.
                existe = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return existe;
        }

        // Método para recuperar un moeda que estaba marcado como excluido
        public bool recuperarExcluidoMoeda(int idMoeda)
        {
            // Stays false unless the update touches a row, so an error or an unmatched id both
            // give false.
            bool sucesso = false; // Flag per indicar si l'activació ha estat correcta.

            // Sets mo_excluir to 0 without checking its old value, so calling it on a row that was
            // never excluded still returns true.
            string query = @"UPDATE moeda
                              SET mo_excluir = 0
                              WHERE id_moeda = @id
                                AND mo_fk_id_empresa = @idEmpresaLogada;";
            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@id", idMoeda);
                command.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                sucesso = command.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                // The error is shown and sucesso remains false.
                Class.ErroHelper.Mostrar(ex, "Erro ao recuperar moeda excluido");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return sucesso;
        }

        // Método para recuperar un moeda que estaba marcado como excluido y asignarle un nuevo nombre
        public bool recuperarExcluidoComNovoNomeMoeda(int idMoeda, string novoNome)
        {
            // Stays false unless the update touches a row.
            bool sucesso = false; // Flag per indicar si l'activació ha estat correcta.

            // Restores the row and overwrites mo_codigo with novoNome in one statement; mo_nome is
            // unchanged despite the parameter name.
            string query = @"UPDATE moeda
                              SET mo_excluir = 0,
                                  mo_codigo = @novoNome
                              WHERE id_moeda = @id
                                AND mo_fk_id_empresa = @idEmpresaLogada;";
            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@novoNome", novoNome);
                command.Parameters.AddWithValue("@id", idMoeda);
                command.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                sucesso = command.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao recuperar moeda con nuevo nombre");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return sucesso;
        }



        //Método para consultar moeda.
        public List<GetSetManagement.GetSetGlobal> consultaGetSetGlobal(string filtro)
        {
            // Returns every currency visible to the logged-in company, optionally narrowed by a
            // substring filter, as a new list. Earlier lists returned to callers are not emptied,
            // since the field is replaced rather than cleared.
            int excluirMoeda = 0;
            mGetSetGlobal = new List<GetSetManagement.GetSetGlobal>();

            // The LEFT JOINs keep currencies that have no matching login, group, post or area;
            // COALESCE turns the missing ids into 0 and names into empty strings, so the GetInt32
            // calls below never meet NULL in those columns.
            string strQuery = @"SELECT
                                  COALESCE(login_password.id_login_password, 0) AS id_login_password,
                                  moeda.id_moeda,
                                  moeda.mo_codigo,
                                  moeda.mo_nome,
                                  moeda.mo_ativo,
                                  moeda.mo_excluir,
                                  moeda.mo_timestamp,
                                  moeda.mo_fk_id_empresa,
                                  moeda.mo_fk_id_login_password,
                                  COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso,
                                  COALESCE(area_acesso.aa_nome, '') AS aa_nome,
                                  COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso,
                                  COALESCE(grupo_acesso.ga_nome, '') AS ga_nome,
                                  COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso,
                                  COALESCE(posto_acesso.pa_nome, '') AS pa_nome
                                FROM moeda
                                  LEFT JOIN login_password ON moeda.mo_fk_id_login_password = login_password.id_login_password
                                  LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                  LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso
                                  LEFT JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso";

            NpgsqlDataReader msqlQuery = null;

            try
            {
                // Si hay filtro, agrega la condición de búsqueda.
                if (filtro != "")
                {
                    // The filter matches id or code by substring with LIKE, which is
                    // case-sensitive in PostgreSQL. Example: filtro 12 becomes %12%, matching ids
                    // 12, 112 and 120 and any code containing 12. A null filtro also takes this
                    // branch and becomes %%, which matches every row.
                    strQuery += " WHERE (moeda.mo_fk_id_empresa IS NULL OR moeda.mo_fk_id_empresa = @idEmpresa)" +
                                "  AND (CAST(moeda.id_moeda AS TEXT) LIKE @filtro OR moeda.mo_codigo LIKE @filtro)";
                }
                else
                {
                    // Without a filter, visibility is rows with NULL company or the logged-in
                    // company; company 0 is not included here, unlike MontarWhereConsulta.
                    strQuery += " WHERE (moeda.mo_fk_id_empresa IS NULL OR moeda.mo_fk_id_empresa = @idEmpresa)";
                }

                NpgsqlCommand msqlComando = new NpgsqlCommand(strQuery)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters = {
                        new NpgsqlParameter("@excluirMoeda", excluirMoeda),
                    }
                };
                msqlComando.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                // The filter value is wrapped in % on both sides so LIKE matches it anywhere in
                // the text.
                msqlComando.Parameters.AddWithValue("@filtro", "%" + filtro + "%");

                // Rows come back in whatever order the database chooses, since the query has no
                // ORDER BY.
                msqlQuery = msqlComando.ExecuteReader(CommandBehavior.Default);
                while (msqlQuery.Read())
                {
                    // Each row becomes one GetSetGlobal; the access ids are stored both under
                    // their own names and under the lp_fk_ names that AdicionarLinhaAoDataGridView
                    // reads.
                    GetSetManagement.GetSetGlobal vGetSetGite = new GetSetManagement.GetSetGlobal
                    {
                        id_moeda = msqlQuery.GetInt32(msqlQuery.GetOrdinal("id_moeda")),
                        mo_codigo = msqlQuery.IsDBNull(msqlQuery.GetOrdinal("mo_codigo")) ? "" : msqlQuery.GetString(msqlQuery.GetOrdinal("mo_codigo")),
                        mo_nome = msqlQuery.IsDBNull(msqlQuery.GetOrdinal("mo_nome")) ? "" : msqlQuery.GetString(msqlQuery.GetOrdinal("mo_nome")),
                        mo_excluir = msqlQuery.GetInt32(msqlQuery.GetOrdinal("mo_excluir")),
                        mo_ativo = msqlQuery.GetInt32(msqlQuery.GetOrdinal("mo_ativo")),
                        mo_fk_id_empresa = msqlQuery.IsDBNull(msqlQuery.GetOrdinal("mo_fk_id_empresa")) ? 0 : msqlQuery.GetInt32(msqlQuery.GetOrdinal("mo_fk_id_empresa")),
                        // Alias estàndard esperat
                        id_area_acesso = msqlQuery.GetInt32(msqlQuery.GetOrdinal("id_area_acesso")),
                        id_grupo_acesso = msqlQuery.GetInt32(msqlQuery.GetOrdinal("id_grupo_acesso")),
                        id_posto_acesso = msqlQuery.GetInt32(msqlQuery.GetOrdinal("id_posto_acesso")),
                        // Alias de compatibilitat usats pel llistat i altres vistes
                        lp_fk_id_area_acesso = msqlQuery.GetInt32(msqlQuery.GetOrdinal("id_area_acesso")),
                        lp_fk_id_posto_acesso = msqlQuery.GetInt32(msqlQuery.GetOrdinal("id_posto_acesso")),
                        lp_fk_id_grupo_acesso = msqlQuery.GetInt32(msqlQuery.GetOrdinal("id_grupo_acesso"))
                    };

                    // Agregar el objeto a la lista
                    mGetSetGlobal.Add(vGetSetGite);
                }

                // Closed before the finally block closes the connection.
                msqlQuery.Close(); // Tanca el lector

            }
            catch (NpgsqlException ex)
            {
                // If the error happens while reading, the rows already added stay in the list, so
                // the caller can get a partial result.
                Class.ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // The same list object is kept in mGetSetGlobal until the next call replaces it.
            return mGetSetGlobal; // Retornar la lista de objetos
        }

        /// <summary>
        /// Builds the WHERE clause and its parameters once for both the count and the page queries,
        /// so a total and its pages cover the same rows. Visible rows are those with company 0,
        /// NULL or the logged-in company; a non-empty filtro also requires id or code to contain
        /// it.
        /// </summary>
        private Tuple<string, List<NpgsqlParameter>> MontarWhereConsulta(string filtro)
        {
            var parametros = new List<NpgsqlParameter>();
            parametros.Add(new NpgsqlParameter("@excluirMoeda", (object)0));
            parametros.Add(new NpgsqlParameter("@idEmpresaUsuario", gv.GlobalVariables.id_empresaUsuarioLogado));
            string whereClause;
            if (!string.IsNullOrEmpty(filtro))
            {
                // Example: filtro AB gives @filtroLike = %AB%, matching codes such as ABC or XAB
                // within the visible companies; null and empty filtro both take the branch without
                // LIKE.
                whereClause = " WHERE (CAST(moeda.id_moeda AS TEXT) LIKE @filtroLike OR moeda.mo_codigo LIKE @filtroLike)" +
                              " AND (moeda.mo_fk_id_empresa = 0 OR moeda.mo_fk_id_empresa IS NULL OR moeda.mo_fk_id_empresa = @idEmpresaUsuario)";
                parametros.Add(new NpgsqlParameter("@filtroLike", "%" + filtro + "%"));
            }
            else
            {
                whereClause = " WHERE (moeda.mo_fk_id_empresa = 0 OR moeda.mo_fk_id_empresa IS NULL OR moeda.mo_fk_id_empresa = @idEmpresaUsuario)";
            }
            // Item1 is the clause text with a leading space, ready to append after the FROM part;
            // Item2 is a fresh list on each call, so each command receives its own parameter
            // objects.
            return Tuple.Create(whereClause, parametros);
        }

        public int consultaGetSetGlobalCount(string filtro)
        {
            // Uses the same joins as the page queries so the row count matches what paging
            // returns.
            string fromClause = " FROM moeda LEFT JOIN login_password ON moeda.mo_fk_id_login_password = login_password.id_login_password" +
                                " LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso" +
                                " LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso" +
                                " LEFT JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso";
            // The WHERE text and parameters come from the shared builder; the count and the pages
            // stay consistent only while both use it with the same filtro.
            var montaWhere = MontarWhereConsulta(filtro);
            string strQuery = "SELECT COUNT(*)" + fromClause + montaWhere.Item1;

            int total = 0;
            try
            {
                NpgsqlCommand msqlComando = new NpgsqlCommand(strQuery, mConexion.getConexionPostgreSQL());
                foreach (var p in montaWhere.Item2)
                    msqlComando.Parameters.Add(p);
                object result = msqlComando.ExecuteScalar();
                // A null or DBNull scalar leaves total at 0; an error does the same after being
                // shown.
                if (result != null && result != DBNull.Value)
                {
                    total = Convert.ToInt32(result);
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
            return total;
        }

        /// <summary>
        /// Returns one page of currencies as string arrays for a grid. Note the argument order
        /// (filtro, offset, limit), which is the reverse of consultaGetSetGlobalPaginado's (filtro,
        /// limit, offset).
        /// </summary>
        public List<string[]> consultaGetSetGlobalPaginadoStr(string filtro, int offset, int limit)
        {
            var retorno = new List<string[]>();
            string selectClause = "SELECT " +
                                  "  moeda.id_moeda, " +
                                  "  moeda.mo_codigo, " +
                                  "  moeda.mo_nome, " +
                                  "  COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso, " +
                                  "  COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso, " +
                                  "  COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso, COALESCE(moeda.mo_fk_id_empresa, 0) AS mo_fk_id_empresa ";
            string fromClause = " FROM moeda LEFT JOIN login_password ON moeda.mo_fk_id_login_password = login_password.id_login_password" +
                                " LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso" +
                                " LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso" +
                                " LEFT JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso";
            var montaWhere = MontarWhereConsulta(filtro);
            // Ordering by id makes pages follow one after another: offset 20 with limit 10 returns
            // the 21st to 30th visible rows by ascending id.
            string strQuery = selectClause + fromClause + montaWhere.Item1 + " ORDER BY moeda.id_moeda ASC LIMIT @limit OFFSET @offset";

            NpgsqlDataReader reader = null;
            try
            {
                NpgsqlCommand msqlComando = new NpgsqlCommand(strQuery, mConexion.getConexionPostgreSQL());
                foreach (var p in montaWhere.Item2)
                    msqlComando.Parameters.Add(p);
                // Added after the WHERE parameters; limit and offset are bound as values, not
                // written into the SQL.
                msqlComando.Parameters.Add(new NpgsqlParameter("@limit", limit));
                msqlComando.Parameters.Add(new NpgsqlParameter("@offset", offset));
                reader = msqlComando.ExecuteReader(CommandBehavior.Default);
                while (reader.Read())
                {
                    // Coloca os campos na ordem usada no dgvMoeda.Rows.Add:
                    // id_moeda, mo_codigo, mo_nome, id_area_acesso, id_posto_acesso, id_grupo_acesso
                    string[] fila = new string[6];
                    // Every field, numeric or not, is turned into text so the array can go
                    // straight into a grid row.
                    fila[0] = reader.GetInt32(reader.GetOrdinal("id_moeda")).ToString();
                    fila[1] = reader.IsDBNull(reader.GetOrdinal("mo_codigo")) ? "" : reader.GetString(reader.GetOrdinal("mo_codigo"));
                    fila[2] = reader.IsDBNull(reader.GetOrdinal("mo_nome")) ? "" : reader.GetString(reader.GetOrdinal("mo_nome"));
                    fila[3] = reader.GetInt32(reader.GetOrdinal("id_area_acesso")).ToString();
                    fila[4] = reader.GetInt32(reader.GetOrdinal("id_posto_acesso")).ToString();
                    fila[5] = reader.GetInt32(reader.GetOrdinal("id_grupo_acesso")).ToString();
                    retorno.Add(fila);
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex);
            }
            finally
            {
                // Closes a reader left open by an exception before the connection is closed; on
                // the normal path it is already closed and this is skipped.
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
                mConexion.closeConexionPostgreSQL();
            }
            return retorno;
        }

        /// <summary>
        /// Same page query as consultaGetSetGlobalPaginadoStr plus mo_ativo and mo_excluir,
        /// returning typed objects; offset 0 with limit 50 yields the first 50 visible rows by id.
        /// </summary>
        public List<GetSetManagement.GetSetGlobal> consultaGetSetGlobalPaginado(string filtro, int limit, int offset)
        {
            var lista = new List<GetSetManagement.GetSetGlobal>();
            string selectClause = "SELECT " +
                                  "  moeda.id_moeda, " +
                                  "  moeda.mo_codigo, " +
                                  "  moeda.mo_nome, " +
                                  "  moeda.mo_ativo, " +
                                  "  moeda.mo_excluir, " +
                                  "  COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso, " +
                                  "  COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso, " +
                                  "  COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso, COALESCE(moeda.mo_fk_id_empresa, 0) AS mo_fk_id_empresa ";
            string fromClause = " FROM moeda LEFT JOIN login_password ON moeda.mo_fk_id_login_password = login_password.id_login_password" +
                                " LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso" +
                                " LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso" +
                                " LEFT JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso";
            var montaWhere = MontarWhereConsulta(filtro);
            // The LIMIT and OFFSET parameters are appended after the shared WHERE clause, so they
            // must be bound in addition to the builder's parameters.
            string strQuery = selectClause + fromClause + montaWhere.Item1 + " ORDER BY moeda.id_moeda ASC LIMIT @limit OFFSET @offset";
            NpgsqlDataReader reader = null;
            try
            {
                NpgsqlCommand msqlComando = new NpgsqlCommand(strQuery, mConexion.getConexionPostgreSQL());
                foreach (var p in montaWhere.Item2)
                    msqlComando.Parameters.Add(p);
                msqlComando.Parameters.Add(new NpgsqlParameter("@limit", limit));
                msqlComando.Parameters.Add(new NpgsqlParameter("@offset", offset));
                reader = msqlComando.ExecuteReader(CommandBehavior.Default);
                while (reader.Read())
                {
                    GetSetManagement.GetSetGlobal item = new GetSetManagement.GetSetGlobal();
                    item.id_moeda = reader.GetInt32(reader.GetOrdinal("id_moeda"));
                    item.mo_codigo = reader.IsDBNull(reader.GetOrdinal("mo_codigo")) ? "" : reader.GetString(reader.GetOrdinal("mo_codigo"));
                    item.mo_nome = reader.IsDBNull(reader.GetOrdinal("mo_nome")) ? "" : reader.GetString(reader.GetOrdinal("mo_nome"));
                    item.mo_ativo = reader.GetInt32(reader.GetOrdinal("mo_ativo"));
                    item.mo_excluir = reader.GetInt32(reader.GetOrdinal("mo_excluir"));
                    // The column is already wrapped in COALESCE, so a missing company arrives as
                    // 0.
                    item.mo_fk_id_empresa = reader.IsDBNull(reader.GetOrdinal("mo_fk_id_empresa")) ? 0 : reader.GetInt32(reader.GetOrdinal("mo_fk_id_empresa"));
                    item.id_area_acesso = reader.GetInt32(reader.GetOrdinal("id_area_acesso"));
                    item.id_grupo_acesso = reader.GetInt32(reader.GetOrdinal("id_grupo_acesso"));
                    item.id_posto_acesso = reader.GetInt32(reader.GetOrdinal("id_posto_acesso"));
                    // Copies the access ids into the lp_fk_ fields that
                    // AdicionarLinhaAoDataGridView shows, so objects from this method can go
                    // straight into the grid.
                    item.lp_fk_id_area_acesso = item.id_area_acesso;
                    item.lp_fk_id_posto_acesso = item.id_posto_acesso;
                    item.lp_fk_id_grupo_acesso = item.id_grupo_acesso;
                    lista.Add(item);
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex);
            }
            finally
            {
                // Closes the reader only if an exception left it open, then releases the
                // connection.
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
                mConexion.closeConexionPostgreSQL();
            }
            return lista;
        }

        /// <summary>
        /// Counts rows of any table where one column equals valor and, when condicaoAdicional is
        /// non-empty, a second column equals valorCondicaoAdicional. Only the two values are bound
        /// as parameters; tabela, campo and condicaoAdicional are written into the SQL text as
        /// given, so they must be valid identifiers.
        /// </summary>
        public bool fa_EntidadeExiste(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            // Example: (moeda, mo_codigo, USD, mo_fk_id_empresa, 5) builds SELECT COUNT(*) FROM
            // moeda WHERE mo_codigo = @valor AND mo_fk_id_empresa = @valorCondicaoAdicional.
            string query = "SELECT COUNT(*) FROM " + tabela + " WHERE " + campo + " = @valor";
            if (!string.IsNullOrEmpty(condicaoAdicional))
            {
                query += " AND " + condicaoAdicional + " = @valorCondicaoAdicional";
            }

            int count = 0;

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@valor", valor);

                // Same test as when building the query, so the parameter is bound exactly when the
                // clause names it.
                if (!string.IsNullOrEmpty(condicaoAdicional))
                {
                    command.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);
                }

                count = Convert.ToInt32(command.ExecuteScalar());

            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // An error leaves count at 0, so a failed check reads as not existing.
            return count > 0;

        }

        //método para consultar si existe of registro en moeda antes de insertar un duplicado.
        public bool fa_MoedaExiste(string nomeMoeda)
        {
            // Exact, case-sensitive match on mo_codigo within the logged-in company, counting
            // excluded rows too, since mo_excluir is not filtered.
            string query = "SELECT COUNT(*) FROM moeda WHERE mo_codigo = @mo_codigo AND mo_fk_id_empresa = @idEmpresa";

            int count = 0;

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@mo_codigo", nomeMoeda);
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                count = Convert.ToInt32(command.ExecuteScalar());

            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // Gives false both when no row matches and when the query failed.
            return count > 0;


        }

        /// <summary>
        /// Loads every campo value from rows where condicaoAdicional equals the given value and
        /// returns true at the first one similar to valor by valoresSimilares. Here
        /// condicaoAdicional is always part of the query, so it cannot be empty.
        /// </summary>
        public bool fa_EntidadeExisteTesteLevenshtein(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            // Trimmed and lower-cased so spacing and letter case do not add to the edit distance.
            string nomeNormalizado = normalizarDado(valor);
            string query = "SELECT " + campo + " FROM " + tabela + " WHERE " + condicaoAdicional + " = @valorCondicaoAdicional";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);
                NpgsqlDataReader reader = command.ExecuteReader(CommandBehavior.Default);

                while (reader.Read())
                {
                    // Each stored value gets the same normalization as the searched one before the
                    // distance is taken.
                    string nomeDaBase = normalizarDado(reader.GetString(reader.GetOrdinal(campo)));
                    if (valoresSimilares(nomeNormalizado, nomeDaBase))
                    {
                        // Stops at the first similar value; the finally block still closes the
                        // connection after the return.
                        reader.Close();
                        return true;
                    }
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return false;
        }

        /// <summary>
        /// Near-duplicate check on mo_codigo across all rows of the logged-in company, excluded
        /// ones included; returns true at the first code close enough to nomeMoeda.
        /// </summary>
        public bool fa_MoedaExisteTesteLevenshtein(string nomeMoeda)
        {
            string nomeNormalizado = normalizarDado(nomeMoeda); // normalizar el nom activo
            string query = "SELECT mo_codigo FROM moeda WHERE mo_fk_id_empresa = @idEmpresa";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                NpgsqlDataReader reader = command.ExecuteReader(CommandBehavior.Default);

                while (reader.Read())
                {
                    // Stored code normalized the same way as the searched name, so USD and usd
                    // compare as equal.
                    string nomeDaBase = normalizarDado(reader.GetString(reader.GetOrdinal("mo_codigo")));
                    if (valoresSimilares(nomeNormalizado, nomeDaBase))
                    {
                        mConexion.closeConexionPostgreSQL();
                        return true; // ja existeix un registre amb un nom similar
                    }
                }

                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return false; // no s'ha trobat cap registre similar
        }


        /// <summary>
        /// Two normalized values count as similar when their edit distance is below the length of
        /// nome1 times g_FatorDistanciaLevenshtein. Example with a factor of 0.25: nome1 euros
        /// gives 5 × 0.25 = 1.25, so euro (distance 1) is similar and eur (distance 2) is not. The
        /// limit uses only nome1's length, so swapping the arguments can change the answer, and an
        /// empty nome1 gives a limit of 0, which no distance is below.
        /// </summary>
        private bool valoresSimilares(string nome1, string nome2)
        {
            int distanciaLevenshtein = CalcularDistanciaLevenshtein(nome1, nome2);
            double longitudeMaximaPermitida = contaCaracteres(nome1) * gv.GlobalVariables.g_FatorDistanciaLevenshtein;

            return distanciaLevenshtein < longitudeMaximaPermitida;

        }

        /// <summary>
        /// Counts UTF-16 code units, which is what the Levenshtein routine compares.
        /// </summary>
        private int contaCaracteres(string nome)
        {
            return nome.Length;
        }

        /// <summary>
        /// A null value throws here, so stored columns read by the Levenshtein checks must not be
        /// NULL.
        /// </summary>
        private string normalizarDado(string nome)
        {
            return nome.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Edit distance by dynamic programming: d[i, j] holds the fewest insertions, deletions and
        /// substitutions that turn the first i characters of s into the first j characters of t.
        /// Time and memory both grow with the product of the two lengths.
        /// </summary>
        private int CalcularDistanciaLevenshtein(string s, string t)
        {
            int n = s.Length;
            int m = t.Length;
            int[,] d = new int[n + 1, m + 1];

            // An empty string is as far from the other as the other's length, so the table is not
            // needed.
            if (n == 0) return m;
            if (m == 0) return n;

            // First column and first row hold 0..n and 0..m, the cost of deleting or inserting
            // every character up to that point.
            for (int i = 0; i <= n; d[i, 0] = i++) { }
            for (int j = 0; j <= m; d[0, j] = j++) { }

            for (int i = 1; i <= n; i++)
            {
                for (int j = 1; j <= m; j++)
                {
                    // Character comparison is ordinal; both sides are already lower-cased by the
                    // callers.
                    int cost = (t[j - 1] == s[i - 1]) ? 0 : 1;
                    // Takes the cheapest of deletion, insertion and substitution (or a free
                    // match). Example: euro to euros ends with d[4, 5] = d[4, 4] + 1 = 1, one
                    // insertion.
                    d[i, j] = Math.Min(
                        Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + cost);
                }
            }
            return d[n, m];
        }

        //método para consultar si existe of registro en moeda antes de insertar un duplicado.
        public bool fa_MoedaUnidadeExiste(string mo_nome)
        {



            // Like fa_MoedaExiste but compares mo_nome exactly, in the logged-in company, counting
            // excluded rows as well.
            string query = "SELECT COUNT(*) FROM moeda WHERE mo_nome = @mo_nome AND mo_fk_id_empresa = @idEmpresa";

            int count = 0;

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                // Adiciona os parâmetros do nome e da empresa
                command.Parameters.AddWithValue("@mo_nome", mo_nome);
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                // Executa a consulta e obtém o resultado
                count = Convert.ToInt32(command.ExecuteScalar());

            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro 1 ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }


            // Gives false both when nothing matches and when the query failed.
            return count > 0;
        }

        /// <summary>
        /// Runs the same query and comparison as fa_MoedaExisteTesteLevenshtein: it reads
        /// mo_codigo, not mo_nome, so the result is the same for the same input.
        /// </summary>
        public bool fa_MoedaExisteUnidadeTesteLevenshtein(string nomeMoeda)
        {
            string nomeNormalizado = normalizarDado(nomeMoeda); // normalizar el nom activo
            string query = "SELECT mo_codigo FROM moeda WHERE mo_fk_id_empresa = @idEmpresa";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                NpgsqlDataReader reader = command.ExecuteReader(CommandBehavior.Default);

                while (reader.Read())
                {
                    // Stored code normalized before being compared with the searched name.
                    string nomeDaBase = normalizarDado(reader.GetString(reader.GetOrdinal("mo_codigo")));
                    if (valoresSimilares(nomeNormalizado, nomeDaBase))
                    {
                        mConexion.closeConexionPostgreSQL();
                        return true; // ja existeix un registre amb un nom similar
                    }

                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return false; // no s'ha trobat cap registre similar
        }

        /// <summary>
        /// Gives the zero-based position of id among the area_acesso ids of the company
        /// g_LoginPasswordIdEmpresa, in ascending id order, or -1 when id is absent or the query
        /// fails. Example: ids 3, 8 and 15 with id 15 give 2.
        /// </summary>
        public int ObterPosicaoRanking(int id)
        {
            int posicao = -1; // Retorna -1 se não encontrar o id.

            // Consulta SQL para obter os ids da area_acesso ordenados.
            string query = "SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso";

            NpgsqlConnection connection = mConexion.getConexionPostgreSQL();

            // Crear un comand.
            NpgsqlCommand command = new NpgsqlCommand(query, connection);
            // This method takes the company from g_LoginPasswordIdEmpresa, not from
            // id_empresaUsuarioLogado as the rest of the class does.
            command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.g_LoginPasswordIdEmpresa);

            try
            {
                // Execute o comand i obter os resultats.
                NpgsqlDataReader reader = command.ExecuteReader(CommandBehavior.Default);

                // Counts the rows already passed, so it equals the position of the current row
                // when a match is found.
                int contador = 0;
                while (reader.Read())
                {
                    int currentId = reader.GetInt32(reader.GetOrdinal("id_area_acesso"));

                    // Verificar se o id da linha é o id buscado.
                    if (currentId == id)
                    {
                        posicao = contador; // Posição encontrado.
                        break;
                    }
                    contador++;
                }
            }
            catch (NpgsqlException ex)
            {
                // Errors here go to the console instead of ErroHelper, and the method still
                // returns -1.
                Console.WriteLine("Erro ao acessar o banco de dados: " + ex.Message);
            }
            finally
            {
                // Closes the connection object directly, and only when it is still open.
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }

            return posicao;
        }

        /// <summary>
        /// Appends one grid row in the column order id, code, name, area, post, group; the grid
        /// needs at least six columns in that order. The last three values come from the lp_fk_
        /// fields, which consultaGetSetGlobal and consultaGetSetGlobalPaginado fill and
        /// consultarMoedaPorId does not.
        /// </summary>
        public void AdicionarLinhaAoDataGridView(DataGridView dgvDatos, GetSetManagement.GetSetGlobal vGetSetGItem)
        {
            dgvDatos.Rows.Add(new object[]
            {
                vGetSetGItem.id_moeda,
                vGetSetGItem.mo_codigo,
                vGetSetGItem.mo_nome,
                vGetSetGItem.lp_fk_id_area_acesso,
                vGetSetGItem.lp_fk_id_posto_acesso,
                vGetSetGItem.lp_fk_id_grupo_acesso
            });
        }

        // Novo método para excluir permanentemente o registro
        public bool excluirPermanente(int id)
        {
            // Stays false unless a row is deleted.
            bool sucesso = false;
            NpgsqlConnection conn = null;
            // Hard delete, limited to the logged-in company; unlike excluirMoeda,
            // recuperarExcluidoMoeda can no longer bring the row back.
            string query = "DELETE FROM moeda WHERE id_moeda = @id_moeda AND mo_fk_id_empresa = @idEmpresaLogada";
            try
            {
                conn = mConexion.getConexionPostgreSQL();
                // The using block disposes the command; the connection is closed separately in
                // finally.
                using (NpgsqlCommand cmd = new NpgsqlCommand(query, conn))
                {
                    cmd.Parameters.Add(new NpgsqlParameter("@id_moeda", id));
                    cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    // Gives false when no row of the logged-in company has that id.
                    sucesso = cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                // A database error is shown to the user and the method returns false.
                Class.ErroHelper.Mostrar(ex, "Erro ao excluir permanentemente o elemento no banco de dados");
            }
            finally
            {
                // conn is null only if getConexionPostgreSQL threw before assignment, and then
                // there is nothing to close.
                if (conn != null)
                {
                    conn.Close();
                }
            }
            return sucesso;
        }





    }
}
