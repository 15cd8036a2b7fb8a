/*
 * Stores, updates, lists and checks incoterm rows in PostgreSQL through Npgsql. Most statements
 * are limited to the logged-in user's company, read from gv.GlobalVariables. Every database method
 * gets its connection from the one shared ConexionNpgsqlPostgreSQL helper, runs a single
 * parameterized command and closes the connection in a finally block, so the methods do not depend
 * on being called in any order. Deleting is soft by default (inc_excluir set to 1); two recovery
 * methods set it back to 0, and a separate method deletes rows permanently. The paged list and its
 * row count build their WHERE clause with the same helper, so the count matches the pages.
 * Duplicate checks compare names either exactly in SQL or approximately in C# with a Levenshtein
 * distance threshold.
 */
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using static gv.GlobalVariables;
using static LANLENOR.GetSetManagement.GetSetGlobal;

namespace LANLENOR
{
    class classTblIncotermCad
    {
        /// <summary>
        /// Shared by every database method here. Each method takes a connection from it and ends
        /// with a close, either through closeConexionPostgreSQL or by closing the returned
        /// connection directly.
        /// </summary>
        private BD.ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// consultaGetSetGlobal replaces this with a new list on every call, so a list returned by
        /// an earlier call is not changed by a later one.
        /// </summary>
        private List<GetSetManagement.GetSetGlobal> mGetSetGlobal;

        public classTblIncotermCad()
        {
            mConexion = new ConexionNpgsqlPostgreSQL();
            mGetSetGlobal = new List<GetSetManagement.GetSetGlobal>();
        }

        /// <summary>
        /// Inserts one incoterm owned by the logged-in company and user. Returns true when a row
        /// was written. On an NpgsqlException it reports the error and returns false. Any other
        /// exception reaches the caller, but the finally block still closes the connection.
        /// </summary>
        public bool agregarIncoterm(GetSetManagement.GetSetGlobal elementList)
        {
            string query = "INSERT INTO incoterm (inc_sigla, inc_nome, inc_ativo, inc_excluir, inc_fk_id_empresa, inc_fk_id_login_password) values (@inc_sigla, @inc_nome, @inc_ativo, @inc_excluir, @inc_fk_id_empresa, @inc_fk_id_login_password);";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@inc_sigla", elementList.inc_sigla);
                command.Parameters.AddWithValue("@inc_nome", elementList.inc_nome);          
                // New rows start active and not deleted, so they are counted by
                // fa_VerificaDuplicadoIncotermAtivo, which only looks at inc_excluir = 0.
                command.Parameters.AddWithValue("@inc_ativo", 1);
                command.Parameters.AddWithValue("@inc_excluir", 0);
                command.Parameters.AddWithValue("@inc_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                command.Parameters.AddWithValue("@inc_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado);

                // ExecuteNonQuery returns the number of affected rows; a single-row INSERT returns
                // 1, which gives true.
                return command.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                // The exception is reported through ErroHelper.Mostrar, and the method then
                // returns false instead of throwing.
                ErroHelper.Mostrar(ex, "Erro ao inserir no banco de dados");
                return false;
            }
            finally
            {
                // Runs on success, on a handled error and on an unhandled exception, so the
                // connection is released on every path out of the method.
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Same insert as agregarIncoterm, but with no error handling; the connection is closed in
        /// finally. Exceptions reach the caller.
        /// </summary>
        public bool agregarIncoterm__(GetSetManagement.GetSetGlobal elementList)
        {
            try
            {
            // The value 0 is cast to object because a bare literal 0 converts implicitly to any C#
            // enum. Without the cast, the compiler would pick the NpgsqlParameter(string,
            // NpgsqlDbType) overload and treat 0 as a type code instead of a value. The value 1
            // needs no cast because only the constant 0 gets this conversion.
            return new NpgsqlCommand("INSERT INTO incoterm (inc_sigla, inc_nome, inc_ativo, inc_excluir, inc_fk_id_empresa, inc_fk_id_login_password) values (@inc_sigla, @inc_nome, @inc_ativo, @inc_excluir, @inc_fk_id_empresa, @inc_fk_id_login_password);", mConexion.getConexionPostgreSQL())
            {
                Parameters = {
                     new NpgsqlParameter ("@inc_sigla", elementList.inc_sigla),
                     new NpgsqlParameter ("@inc_nome", elementList.inc_nome),
                     new NpgsqlParameter ("@inc_ativo", 1),
                     new NpgsqlParameter ("@inc_excluir", (object)0),
                     new NpgsqlParameter("@inc_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado),
                     new NpgsqlParameter("@inc_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado)
                }
            }.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Changes only inc_sigla and inc_nome, and only when the row belongs to the logged-in
        /// company. A shared row with inc_fk_id_empresa 0 or a row of another company is left
        /// unchanged and the method returns false. There is no catch, so database errors reach the
        /// caller after the connection is closed.
        /// </summary>
        public bool alteraIncoterm(GetSetManagement.GetSetGlobal elementList)
        {
            NpgsqlCommand command = new NpgsqlCommand(" UPDATE incoterm SET inc_sigla = @inc_sigla, inc_nome = @inc_nome WHERE id_incoterm = @id_incoterm AND inc_fk_id_empresa = @idEmpresaLogada", mConexion.getConexionPostgreSQL())
            {
                Parameters = {
                     new NpgsqlParameter ("@inc_sigla", elementList.inc_sigla),
                     new NpgsqlParameter ("@inc_nome", elementList.inc_nome),
                     new NpgsqlParameter ("@id_incoterm", elementList.id_incoterm)
                }

            };
            // The company filter is added after the initializer; the effect is the same as listing
            // it inside Parameters.
            command.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
            try
            {
                return command.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Soft delete: the row stays in the table with inc_excluir = 1, so
        /// recuperarExcluidoIncoterm can bring it back. Returns false when the id does not exist
        /// for the logged-in company. Errors are not caught here.
        /// </summary>
        public bool excluirIncoterm(GetSetManagement.GetSetGlobal elementList)
        {

            int excluirIncoterm = 1;
            NpgsqlCommand command = new NpgsqlCommand(" UPDATE incoterm SET inc_excluir = @excluirIncoterm WHERE id_incoterm = @id_incoterm AND inc_fk_id_empresa = @idEmpresaLogada", mConexion.getConexionPostgreSQL())
            {
                Parameters = {
                     new NpgsqlParameter ("@excluirIncoterm", excluirIncoterm),
                     new NpgsqlParameter ("@id_incoterm", elementList.id_incoterm)
                }
            };
            command.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
            try
            {
                return command.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Consulta un incoterm por su ID
        /// </summary>
        public GetSetManagement.GetSetGlobal consultarIncotermPorId(int idIncoterm)
        {
            // Stays null when no row matches or when the query fails, so callers must check for
            // null.
            GetSetManagement.GetSetGlobal incoterm = null;
            // Also accepts rows with inc_fk_id_empresa = 0, which are shared between companies.
            // inc_excluir is not filtered, so soft-deleted rows are returned as well and the
            // caller must read inc_excluir itself.
            string query = @"SELECT
                                  incoterm.id_incoterm,
                                  incoterm.inc_sigla,
                                  incoterm.inc_nome,
                                  incoterm.inc_ativo,
                                  incoterm.inc_excluir
                                FROM incoterm
                                WHERE incoterm.id_incoterm = @id
                                  AND (incoterm.inc_fk_id_empresa = @idEmpresaLogada OR incoterm.inc_fk_id_empresa = 0)";

            NpgsqlDataReader reader = null;
            try
            {
                var command = new NpgsqlCommand(query)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                command.Parameters.AddWithValue("@id", idIncoterm);
                command.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                reader = command.ExecuteReader(CommandBehavior.Default);

                // Only the first row is read; further matches are ignored.
                if (reader.Read())
                {
                    // NULL sigla or nome become "", while inc_ativo and inc_excluir are read with
                    // GetInt32 and no NULL check.
                    incoterm = new GetSetManagement.GetSetGlobal
                    {
                        id_incoterm = reader.GetInt32(reader.GetOrdinal("id_incoterm")),
                        inc_sigla = reader.IsDBNull(reader.GetOrdinal("inc_sigla")) ? "" : reader.GetString(reader.GetOrdinal("inc_sigla")),
                        inc_nome = reader.IsDBNull(reader.GetOrdinal("inc_nome")) ? "" : reader.GetString(reader.GetOrdinal("inc_nome")),
                        inc_ativo = reader.GetInt32(reader.GetOrdinal("inc_ativo")),
                        inc_excluir = reader.GetInt32(reader.GetOrdinal("inc_excluir"))
                    };
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar incoterm");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return incoterm;
        }

        /// <summary>
        /// Verifica si existe un incoterm activo (no eliminado) con el nombre dado
        /// </summary>
        public bool fa_VerificaDuplicadoIncotermAtivo(int idIncotermIgnorar, string nomeIncoterm)
        {
            // Compares against inc_sigla, not inc_nome. The database function f_norm_texto is
            // applied to both sides, so the normalization happens in SQL. Only non-deleted rows of
            // the logged-in company count; shared rows with company 0 are not checked.
            bool encontrou = false;
            string query = @"SELECT COUNT(*)
                                FROM incoterm
                                WHERE f_norm_texto(incoterm.inc_sigla) = f_norm_texto(@nome)
                                  AND incoterm.inc_fk_id_empresa = @idEmpresa
                                  AND incoterm.inc_excluir = 0";

            // A positive id leaves that row out of the count. For example, when record 7 is saved
            // with its own unchanged sigla, it does not match itself. Pass 0 (or any value ≤ 0)
            // for a new record so that every row is checked.
            if (idIncotermIgnorar > 0)
            {
                query += " AND incoterm.id_incoterm != @idIgnorar";
            }

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query);
                command.Connection = mConexion.getConexionPostgreSQL();
                command.Parameters.AddWithValue("@nome", nomeIncoterm);
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                // The parameter is bound under the same condition that added its placeholder, so
                // the SQL text and the parameter list always agree.
                if (idIncotermIgnorar > 0)
                {
                    command.Parameters.AddWithValue("@idIgnorar", idIncotermIgnorar);
                }

                // COUNT(*) comes back as a 64-bit value; Convert.ToInt32 turns it into an int.
                int count = Convert.ToInt32(command.ExecuteScalar());
                encontrou = count > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar duplicidade del incoterm");
                // On a database error the method reports a duplicate, so a caller that blocks
                // saving on true also blocks it when the check itself fails.
                encontrou = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return encontrou;
        }

        /// <summary>
        /// Recupera un incoterm eliminado cambiando inc_excluir de 1 a 0
        /// </summary>
        public bool recuperarExcluidoIncoterm(int idIncoterm)
        {
            // Sets inc_excluir to 0 whatever its current value is. The result is true whenever the
            // id exists for the logged-in company, even if the row was not deleted.
            bool resultado = false;
            string query = @"UPDATE incoterm
                              SET inc_excluir = 0
                              WHERE id_incoterm = @id
                                AND inc_fk_id_empresa = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@id", idIncoterm);
                command.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                resultado = command.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao recuperar incoterm excluido");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return resultado;
        }

        /// <summary>
        /// Recupera un incoterm eliminado actualizando su nombre y cambiando inc_excluir de 1 a 0
        /// </summary>
        public bool recuperarExcluidoComNovoNomeIncoterm(int idIncoterm, string novoNome)
        {
            // Recovers the row and overwrites its inc_sigla with novoNome in one statement;
            // inc_nome is not touched. Used this way, a recovered record can take a new sigla
            // without a second UPDATE.
            bool resultado = false;
            string query = @"UPDATE incoterm
                              SET inc_excluir = 0,
                                  inc_sigla = @novoNome
                              WHERE id_incoterm = @id
                                AND inc_fk_id_empresa = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@novoNome", novoNome);
                command.Parameters.AddWithValue("@id", idIncoterm);
                command.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                resultado = command.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao recuperar incoterm con nuevo nombre");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return resultado;
        }

        /// <summary>
        /// Returns every matching row without paging. The LEFT JOINs keep incoterms that have no
        /// linked user or access records; COALESCE turns the missing ids into 0 and the missing
        /// names into ''. No inc_excluir condition is applied, so soft-deleted rows are listed too.
        /// </summary>
        public List<GetSetManagement.GetSetGlobal> consultaGetSetGlobal(string filtro)
        {
            mGetSetGlobal = new List<GetSetManagement.GetSetGlobal>();
            int excluirIncoterm = 0;
            string query = @"SELECT
                                  COALESCE(login_password.id_login_password, 0) AS id_login_password,
                                  incoterm.id_incoterm,
                                  incoterm.inc_sigla,
                                  incoterm.inc_nome,
                                  incoterm.inc_ativo,
                                  incoterm.inc_excluir,
                                  incoterm.inc_timestamp,
                                  incoterm.inc_fk_id_empresa,
                                  incoterm.inc_fk_id_login_password,
                                  COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso,
                                  COALESCE(area_acesso.aa_nome, '') AS aa_nome,
                                  COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso,
                                  COALESCE(grupo_acesso.ga_nome, '') AS ga_nome,
                                  COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso,
                                  COALESCE(posto_acesso.pa_nome, '') AS pa_nome
                                FROM incoterm
                                  LEFT JOIN login_password ON incoterm.inc_fk_id_login_password = login_password.id_login_password
                                  LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                  LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso
                                  LEFT JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso";

            NpgsqlDataReader reader = null;

            try
            {
                // filtro
                if (filtro != "")
                {
                    // Accepts rows of the logged-in company or with a NULL company, but not
                    // company 0; MontarWhereConsulta accepts 0 as well. PostgreSQL LIKE is
                    // case-sensitive. As a substring match on the id text, filtro "12" matches ids
                    // 12, 112 and 120.
                    query += @" WHERE (incoterm.inc_fk_id_empresa IS NULL OR incoterm.inc_fk_id_empresa = @idEmpresa)
                                    AND (CAST(incoterm.id_incoterm AS TEXT) LIKE @filtro OR incoterm.inc_sigla LIKE @filtro)";
                }
                else
                {
                    query += " WHERE (incoterm.inc_fk_id_empresa IS NULL OR incoterm.inc_fk_id_empresa = @idEmpresa)";
                }

                var command = new NpgsqlCommand(query)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters =
                    {
                        new NpgsqlParameter("@excluirIncoterm", excluirIncoterm)
                    }
                };
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                // Wraps the filter in % wildcards so that it matches anywhere in the id text or
                // the sigla.
                command.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                reader = command.ExecuteReader(CommandBehavior.Default);

                while (reader.Read())
                {
                    var GetSetG = new GetSetManagement.GetSetGlobal();

                    GetSetG.id_incoterm = reader.GetInt32(reader.GetOrdinal("id_incoterm"));
                    GetSetG.inc_sigla = (reader.IsDBNull(reader.GetOrdinal("inc_sigla")) ? "" : reader.GetString(reader.GetOrdinal("inc_sigla")));
                    GetSetG.inc_nome = (reader.IsDBNull(reader.GetOrdinal("inc_nome")) ? "" : reader.GetString(reader.GetOrdinal("inc_nome")));
                    GetSetG.inc_excluir = reader.GetInt32(reader.GetOrdinal("inc_excluir"));
                    GetSetG.inc_ativo = reader.GetInt32(reader.GetOrdinal("inc_ativo"));
                    // A NULL company becomes 0 on the object.
                    GetSetG.inc_fk_id_empresa = reader.IsDBNull(reader.GetOrdinal("inc_fk_id_empresa")) ? 0 : reader.GetInt32(reader.GetOrdinal("inc_fk_id_empresa"));

                    // Usuario
                    GetSetG.id_area_acesso = reader.GetInt32(reader.GetOrdinal("id_area_acesso"));
                    // These three columns come from COALESCE(..., 0), so GetInt32 does not meet
                    // NULL even when no user is linked.
                    GetSetG.id_grupo_acesso = reader.GetInt32(reader.GetOrdinal("id_grupo_acesso"));
                    GetSetG.id_posto_acesso = reader.GetInt32(reader.GetOrdinal("id_posto_acesso"));
                    // The lp_fk_ copies are what AdicionarLinhaAoDataGridView puts in the grid's
                    // last three columns.
                    GetSetG.lp_fk_id_area_acesso = GetSetG.id_area_acesso;
                    GetSetG.lp_fk_id_posto_acesso = GetSetG.id_posto_acesso;
                    GetSetG.lp_fk_id_grupo_acesso = GetSetG.id_grupo_acesso;

                    mGetSetGlobal.Add(GetSetG);
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                // If reading fails partway, the rows already added are still returned, so the
                // caller can get an incomplete list without an exception.
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return mGetSetGlobal;
        }

        /// <summary>
        /// Builds the WHERE text and its parameters for both the row count and the paged queries,
        /// so both select the same rows. Null and "" both mean no filter. Shared rows with company
        /// 0 or NULL are included. New parameter objects are built on each call, so each command
        /// gets its own set.
        /// </summary>
        private Tuple<string, List<NpgsqlParameter>> MontarWhereConsulta(string filtro)
        {
            List<NpgsqlParameter> parameters = new List<NpgsqlParameter>();
            parameters.Add(new NpgsqlParameter("@excluirIncoterm", (object)0));
            parameters.Add(new NpgsqlParameter("@idEmpresaUsuario", gv.GlobalVariables.id_empresaUsuarioLogado));

            string where;
            if (!string.IsNullOrEmpty(filtro))
            {
                where = " WHERE (CAST(incoterm.id_incoterm AS TEXT) LIKE @filtroLike OR incoterm.inc_sigla LIKE @filtroLike) AND (incoterm.inc_fk_id_empresa = 0 OR incoterm.inc_fk_id_empresa IS NULL OR incoterm.inc_fk_id_empresa = @idEmpresaUsuario)";
                // @filtroLike is added only when the filter clause uses it.
                parameters.Add(new NpgsqlParameter("@filtroLike", "%" + filtro + "%"));
            }
            else
            {
                where = " WHERE (incoterm.inc_fk_id_empresa = 0 OR incoterm.inc_fk_id_empresa IS NULL OR incoterm.inc_fk_id_empresa = @idEmpresaUsuario)";
            }

            return Tuple.Create(where, parameters);
        }

        /// <summary>
        /// Counts the rows that consultaGetSetGlobalPaginado and consultaGetSetGlobalPaginadoStr
        /// page through, using the same FROM and the same WHERE. Returns 0 when the query fails.
        /// </summary>
        public int consultaGetSetGlobalCount(string filtro)
        {
            string query = @"SELECT COUNT(*)" +
                " FROM incoterm LEFT JOIN login_password ON incoterm.inc_fk_id_login_password = login_password.id_login_password LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso LEFT JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso";

            // Item1 is the WHERE text and Item2 holds the parameters for its placeholders.
            var whereAndParams = MontarWhereConsulta(filtro);
            query += whereAndParams.Item1;

            int total = 0;
            try
            {
                var command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                foreach (var param in whereAndParams.Item2)
                    command.Parameters.Add(param);
                object result = command.ExecuteScalar();
                // Falls back to 0 when the scalar is missing or NULL.
                if (result != null && result != DBNull.Value)
                    total = Convert.ToInt32(result);
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return total;
        }

        /// <summary>
        /// The arguments are ordered offset, then limit, which is the reverse of
        /// consultaGetSetGlobalPaginado, so callers must pass them in the order of this method.
        /// Each row comes back as strings instead of GetSetGlobal objects.
        /// </summary>
        public List<string[]> consultaGetSetGlobalPaginadoStr(string filtro, int offset, int limit)
        {
            List<string[]> listaParcial = new List<string[]>();
            // inc_fk_id_empresa is selected but not copied into the returned array.
            string querySelect = @"SELECT " +
              "  incoterm.id_incoterm," +
              "  incoterm.inc_sigla," +
              "  incoterm.inc_nome," +
              "  COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso," +
              "  COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso," +
              "  COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso, " +
                "COALESCE(incoterm.inc_fk_id_empresa, 0) AS inc_fk_id_empresa ";
            string queryFrom = @" FROM incoterm LEFT JOIN login_password ON incoterm.inc_fk_id_login_password = login_password.id_login_password LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso LEFT JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso";

            var whereAndParams = MontarWhereConsulta(filtro);
            // Ordering by id keeps the pages stable from one call to the next. With limit 20 and
            // offset 40 the query returns rows 41 to 60 of the filtered set.
            string query = querySelect + queryFrom + whereAndParams.Item1 +
                " ORDER BY incoterm.id_incoterm ASC LIMIT @limit OFFSET @offset";

            NpgsqlDataReader reader = null;
            try
            {
                var command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                foreach (var param in whereAndParams.Item2)
                    command.Parameters.Add(param);
                command.Parameters.Add(new NpgsqlParameter("@limit", limit));
                command.Parameters.Add(new NpgsqlParameter("@offset", offset));

                reader = command.ExecuteReader(CommandBehavior.Default);

                while (reader.Read())
                {
                    // Column layout: 0 id, 1 sigla, 2 nome, 3 area id, 4 posto id, 5 grupo id.
                    // This is the same order AdicionarLinhaAoDataGridView uses, so both can fill
                    // the same grid.
                    string[] arr = new string[6]; 
                    arr[0] = reader.GetInt32(reader.GetOrdinal("id_incoterm")).ToString();
                    arr[1] = reader.IsDBNull(reader.GetOrdinal("inc_sigla")) ? "" : reader.GetString(reader.GetOrdinal("inc_sigla"));
                    arr[2] = reader.IsDBNull(reader.GetOrdinal("inc_nome")) ? "" : reader.GetString(reader.GetOrdinal("inc_nome"));
                    arr[3] = reader.GetInt32(reader.GetOrdinal("id_area_acesso")).ToString();
                    arr[4] = reader.GetInt32(reader.GetOrdinal("id_posto_acesso")).ToString();
                    arr[5] = reader.GetInt32(reader.GetOrdinal("id_grupo_acesso")).ToString();

                    listaParcial.Add(arr);
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                // If an exception left the reader open, it is closed here before the connection.
                if (reader != null && !reader.IsClosed)
                    reader.Close();
                mConexion.closeConexionPostgreSQL();
            }
            return listaParcial;
        }

        /// <summary>
        /// Same query, paging and filter as consultaGetSetGlobalPaginadoStr, but it also reads
        /// inc_ativo and inc_excluir and returns typed objects. Its arguments are ordered limit,
        /// then offset.
        /// </summary>
        public List<GetSetManagement.GetSetGlobal> consultaGetSetGlobalPaginado(string filtro, int limit, int offset)
        {
            var listaParcial = new List<GetSetManagement.GetSetGlobal>();
            string querySelect = @"SELECT " +
              "  incoterm.id_incoterm," +
              "  incoterm.inc_sigla," +
              "  incoterm.inc_nome," +
              "  incoterm.inc_ativo," +
              "  incoterm.inc_excluir," +
              "  COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso," +
              "  COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso," +
              "  COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso, " +
              "COALESCE(incoterm.inc_fk_id_empresa, 0) AS inc_fk_id_empresa ";
            string queryFrom = @" FROM incoterm LEFT JOIN login_password ON incoterm.inc_fk_id_login_password = login_password.id_login_password LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso LEFT JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso";

            var whereAndParams = MontarWhereConsulta(filtro);
            // Ordering by id keeps offsets stable; with limit 10 and offset 0 the query returns
            // the ten lowest ids that match.
            string query = querySelect + queryFrom + whereAndParams.Item1 +
                " ORDER BY incoterm.id_incoterm ASC LIMIT @limit OFFSET @offset";

            NpgsqlDataReader reader = null;
            try
            {
                var command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                foreach (var param in whereAndParams.Item2)
                    command.Parameters.Add(param);
                command.Parameters.Add(new NpgsqlParameter("@limit", limit));
                command.Parameters.Add(new NpgsqlParameter("@offset", offset));

                reader = command.ExecuteReader(CommandBehavior.Default);

                while (reader.Read())
                {
                    var GetSetG = new GetSetManagement.GetSetGlobal();
                    GetSetG.id_incoterm = reader.GetInt32(reader.GetOrdinal("id_incoterm"));
                    GetSetG.inc_sigla = (reader.IsDBNull(reader.GetOrdinal("inc_sigla")) ? "" : reader.GetString(reader.GetOrdinal("inc_sigla")));
                    GetSetG.inc_nome = (reader.IsDBNull(reader.GetOrdinal("inc_nome")) ? "" : reader.GetString(reader.GetOrdinal("inc_nome")));
                    GetSetG.inc_ativo = reader.GetInt32(reader.GetOrdinal("inc_ativo"));
                    GetSetG.inc_excluir = reader.GetInt32(reader.GetOrdinal("inc_excluir"));
                    // COALESCE in the SELECT already turns a NULL company into 0, so this check is
                    // a second guard.
                    GetSetG.inc_fk_id_empresa = reader.IsDBNull(reader.GetOrdinal("inc_fk_id_empresa")) ? 0 : reader.GetInt32(reader.GetOrdinal("inc_fk_id_empresa"));
                    GetSetG.id_area_acesso = reader.GetInt32(reader.GetOrdinal("id_area_acesso"));
                    GetSetG.id_grupo_acesso = reader.GetInt32(reader.GetOrdinal("id_grupo_acesso"));
                    GetSetG.id_posto_acesso = reader.GetInt32(reader.GetOrdinal("id_posto_acesso"));
                    // Copied into the lp_fk_ fields so that AdicionarLinhaAoDataGridView shows the
                    // same values it shows for consultaGetSetGlobal results.
                    GetSetG.lp_fk_id_area_acesso = GetSetG.id_area_acesso;
                    GetSetG.lp_fk_id_posto_acesso = GetSetG.id_posto_acesso;
                    GetSetG.lp_fk_id_grupo_acesso = GetSetG.id_grupo_acesso;

                    listaParcial.Add(GetSetG);
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                    reader.Close();
                mConexion.closeConexionPostgreSQL();
            }
            return listaParcial;
        }

        /// <summary>
        /// General existence check for any table. The table and column names go straight into the
        /// SQL text, so they must be valid identifiers; only valor and valorCondicaoAdicional are
        /// sent as parameters, both as text.
        /// </summary>
        public bool fa_EntidadeExiste(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            string query = $"SELECT COUNT(*) FROM {tabela} WHERE {campo} = @valor";
            // With a condition, the SQL has the form SELECT COUNT(*) FROM incoterm WHERE inc_sigla
            // = @valor AND inc_fk_id_empresa = @valorCondicaoAdicional. Without one, only the
            // first comparison is used.
            if (!string.IsNullOrEmpty(condicaoAdicional))
            {
                query += $" AND {condicaoAdicional} = @valorCondicaoAdicional";
            }

            int count = 0;
            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@valor", valor);
                if (!string.IsNullOrEmpty(condicaoAdicional))
                {
                    command.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);
                }

                count = Convert.ToInt32(command.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            // count stays 0 when the query fails, so an error gives false.
            return count > 0;
        }

        /// <summary>
        /// Exact, case-sensitive match on inc_sigla within the logged-in company, with deleted rows
        /// included. This differs from fa_VerificaDuplicadoIncotermAtivo, which normalizes in SQL
        /// and skips deleted rows.
        /// </summary>
        public bool fa_IncotermExiste(string nomeIncoterm)
        {
            string query = "SELECT COUNT(*) FROM incoterm WHERE inc_sigla = @inc_sigla AND inc_fk_id_empresa = @idEmpresa";

            int count = 0;
            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@inc_sigla", nomeIncoterm);
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                count = Convert.ToInt32(command.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return count > 0;
        }
        
        /// <summary>
        /// Reads every campo value in the rows that meet the extra condition and compares each one
        /// in C# with valoresSimilares, stopping at the first similar value. The WHERE is always
        /// built from condicaoAdicional, so here it must be a column name.
        /// </summary>
        public bool fa_EntidadeExisteTesteLevenshtein(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            string nome_normalizado = normalizarDado(valor);
            string query = $"SELECT {campo} FROM {tabela} WHERE {condicaoAdicional} = @valorCondicaoAdicional";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);

                NpgsqlDataReader reader = command.ExecuteReader(CommandBehavior.Default);
                while (reader.Read())
                {
                    // Both sides get the same trim and lowercase before comparison. GetString on a
                    // NULL value throws an exception that is not an NpgsqlException, so the catch
                    // below does not handle it.
                    string nome_bd_normalizado = normalizarDado(reader.GetString(reader.GetOrdinal(campo)));
                    if (valoresSimilares(nome_normalizado, nome_bd_normalizado))
                    {
                        // The reader is closed before the early return; the finally block still
                        // closes the connection.
                        reader.Close();
                        return true;
                    }
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return false;
        }

        /// <summary>
        /// Fuzzy version of fa_IncotermExiste: fetches every inc_sigla of the logged-in company,
        /// deleted ones included, and returns true at the first value within the Levenshtein
        /// threshold.
        /// </summary>
        public bool fa_IncotermExisteTesteLevenshtein(string nomeIncoterm)
        {
            string nome_normalizado = normalizarDado(nomeIncoterm);
            string query = "SELECT inc_sigla FROM incoterm WHERE inc_fk_id_empresa = @idEmpresa";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                NpgsqlDataReader reader = command.ExecuteReader(CommandBehavior.Default);
                while (reader.Read())
                {
                    string nome_bd_normalizado = normalizarDado(reader.GetString(reader.GetOrdinal("inc_sigla")));
                    if (valoresSimilares(nome_normalizado, nome_bd_normalizado))
                    {
                        mConexion.closeConexionPostgreSQL();
                        return true;
                    }
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return false;
        }

        /// <summary>
        /// Similar means the edit distance is strictly below the length of nome1 multiplied by
        /// g_FatorDistanciaLevenshtein. The limit depends only on nome1. If the factor were 0.3, a
        /// 3-character input would have a limit of 0.9, so only an exact match counts; an
        /// 8-character input would have a limit of 2.4, allowing up to 2 edits. An empty nome1
        /// gives a limit of 0 and never matches.
        /// </summary>
        private bool valoresSimilares(string nome1, string nome2)
        {
            int distancia = CalcularDistanciaLevenshtein(nome1, nome2);
            double maximaDistanciaPermitida = contaCaracteres(nome1) * gv.GlobalVariables.g_FatorDistanciaLevenshtein;
            return distancia < maximaDistanciaPermitida;
        }

        /// <summary>
        /// Length in UTF-16 code units, which is the unit CalcularDistanciaLevenshtein also works
        /// in.
        /// </summary>
        private int contaCaracteres(string nome)
        {
            return nome.Length;
        }
        /// <summary>
        /// Trims surrounding whitespace and lowercases with the invariant culture, so "  FOB "
        /// becomes "fob". A null argument throws.
        /// </summary>
        private string normalizarDado(string nome)
        {
            string nome_sem_espaco_nas_beiradas = nome.Trim();
            string nome_minusculo = nome_sem_espaco_nas_beiradas.ToLowerInvariant();
            return nome_minusculo;
        }

        /// <summary>
        /// Classic dynamic-programming edit distance. d[i, j] holds the number of single-character
        /// insertions, deletions and substitutions needed to turn the first i characters of s into
        /// the first j characters of t. Time and memory are both n × m. Example: "fob" against
        /// "fca" keeps the f and substitutes twice, so the result is 2.
        /// </summary>
        private int CalcularDistanciaLevenshtein(string s, string t)
        {
            int n = s.Length;
            int m = t.Length;
            int[,] d = new int[n + 1, m + 1];

            // When one string is empty, the distance is the length of the other one, since every
            // character has to be inserted.
            if (n == 0)
                return m;

            if (m == 0)
                return n;

            // The loop bodies are empty because the assignment happens in the increment: d[i, 0] =
            // i, the cost of deleting i characters, and d[0, j] = j, the cost of inserting j
            // characters.
            for (int i = 0; i <= n; d[i, 0] = i++) { }
            for (int j = 0; j <= m; d[0, j] = j++) { }

            for (int i = 1; i <= n; i++)
            {
                for (int j = 1; j <= m; j++)
                {
                    // A substitution is free when the two characters are equal.
                    int cost = (t[j - 1] == s[i - 1]) ? 0 : 1;
                    // Takes the cheapest of three steps: a deletion from s (the cell above), an
                    // insertion into s (the cell to the left), or a substitution or match (the
                    // diagonal).
                    d[i, j] = Math.Min(
                        Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1),
                        d[i - 1, j - 1] + cost);
                }
            }

            return d[n, m];
        }


        /// <summary>
        /// Exact, case-sensitive match on inc_nome within the logged-in company; soft-deleted rows
        /// count too.
        /// </summary>
        public bool fa_IncotermUnidadeExiste(string inc_nome)
        {
            string query = "SELECT COUNT(*) FROM incoterm WHERE inc_nome = @inc_nome AND inc_fk_id_empresa = @idEmpresa";

            int count = 0;
            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@inc_nome", inc_nome);
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                count = Convert.ToInt32(command.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro 1 ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return count > 0;
        }

        /// <summary>
        /// Fuzzy check on inc_nome of the company's rows, deleted ones included. A NULL name
        /// becomes "", so its distance equals the input length L. That value is below the limit, L
        /// times the factor, only when the factor is above 1, so NULL names match only then.
        /// </summary>
        public bool fa_IncotermExisteUnidadeTesteLevenshtein(string nomeIncoterm)
        {
            string nome_normalizado = normalizarDado(nomeIncoterm);
            string query = "SELECT inc_nome FROM incoterm WHERE inc_fk_id_empresa = @idEmpresa";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                NpgsqlDataReader reader = command.ExecuteReader(CommandBehavior.Default);
                while (reader.Read())
                {
                    string nome_bd_normalizado = normalizarDado(reader.IsDBNull(reader.GetOrdinal("inc_nome")) ? "" : reader.GetString(reader.GetOrdinal("inc_nome")));
                    if (valoresSimilares(nome_normalizado, nome_bd_normalizado))
                    {
                        mConexion.closeConexionPostgreSQL();
                        return true;
                    }
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return false;
        }



        /// <summary>
        /// Obtém a posição do ID no ranking.
        /// </summary>
        /// <param name="id">ID do registro.</param>
        /// <returns>Retorna o índice baseado em 0. Retorna -1 se o ID não for encontrado.</returns>
        public int ObterPosicaoRanking(int id)
        {
            // Despite the summary, this ranks area_acesso ids, not incoterms. The ids of the
            // company are read in ascending order and the zero-based position of id is returned.
            // With ids 4, 9 and 15, id 9 gives 1 and id 10 gives -1. Errors are written to the
            // console instead of going through ErroHelper.
            int posicao = -1;
            string     query = "SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso";
            NpgsqlConnection conn = mConexion.getConexionPostgreSQL();
            NpgsqlCommand cmd = new NpgsqlCommand(query, conn);
            // The company here comes from g_LoginPasswordIdEmpresa, not from
            // id_empresaUsuarioLogado as in the other queries.
            cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.g_LoginPasswordIdEmpresa);
            try
            {
                NpgsqlDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);
                int i = 0;

                while (reader.Read())
                {
                    int idAtual = reader.GetInt32(reader.GetOrdinal("id_area_acesso"));

                    if (idAtual == id)
                    {
                        posicao = i;
                        // The loop stops at the first match because the ids come back in ascending
                        // order.
                        break;
                    }
                    i++;
                }
            }
            catch (NpgsqlException ex)
            {
                Console.WriteLine("Erro ao acessar o banco de dados: " + ex.Message);
            }
            finally
            {
                // The connection returned by the helper is closed directly here, and only when it
                // is still open.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }

            return posicao;
        }

        /// <summary>
        /// Adds one row with six cells in the same order as the string arrays from
        /// consultaGetSetGlobalPaginadoStr. The grid needs at least six columns in that order. The
        /// access ids are read from the lp_fk_ fields, which the query methods copy from the id_
        /// fields.
        /// </summary>
        public void AdicionarLinhaAoDataGridView(DataGridView dgvDatos, GetSetManagement.GetSetGlobal vGetSetGItem)
        {
            dgvDatos.Rows.Add(
                vGetSetGItem.id_incoterm,
                vGetSetGItem.inc_sigla,
                vGetSetGItem.inc_nome,
                vGetSetGItem.lp_fk_id_area_acesso,
                vGetSetGItem.lp_fk_id_posto_acesso,
                vGetSetGItem.lp_fk_id_grupo_acesso
            );
        }

        /// <summary>
        /// Exclui permanentemente um registro do banco de dados.
        /// </summary>
        /// <param name="id">ID do registro a ser excluído.</param>
        /// <returns>True se foi excluído com sucesso, false caso contrário.</returns>
        public bool excluirPermanente(int id)
        {
            // Hard delete limited to the logged-in company; unlike excluirIncoterm, the row cannot
            // be recovered afterwards. Returns false when no row of that company has the id, or
            // when the query fails.
            bool sucesso = false;
            NpgsqlConnection conn = null;

            string query = @"DELETE FROM incoterm WHERE id_incoterm = @id_incoterm AND inc_fk_id_empresa = @idEmpresaLogada";

            try
            {
                conn = mConexion.getConexionPostgreSQL();

                // The using block disposes the command. The connection is closed separately in
                // finally, directly rather than through closeConexionPostgreSQL.
                using (NpgsqlCommand command = new NpgsqlCommand(query, conn))
                {
                    command.Parameters.Add(new NpgsqlParameter("@id_incoterm", id));
                    command.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                    sucesso = command.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao excluir permanentemente o elemento no banco de dados");
            }
            finally
            {
                // conn is null only if getConexionPostgreSQL itself threw, so the null check lets
                // the finally block run in that case as well.
                if (conn != null)
                {
                    conn.Close();
                }
            }

            return sucesso;
        }

    }
}
