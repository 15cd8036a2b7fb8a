/*
 * Manages client rows in a PostgreSQL database through Npgsql: insert, edit, soft delete and
 * restore, hard delete, single and paged lookups, exact and fuzzy duplicate checks, plus a grid
 * helper and an access-area ranking. Most statements filter on the logged-in company read from
 * gv.GlobalVariables; fa_EntidadeExiste and fa_EntidadeExisteTesteLevenshtein add no company
 * filter, and the ranking reads a different company global. Each database method fetches a
 * connection from the shared helper and closes it in a finally block. The count and both paged
 * queries share one WHERE builder, so totals and pages cover the same rows, and the fuzzy checks
 * pull candidate strings and compare them in C# by edit distance. Most methods catch
 * NpgsqlException, show it through ErroHelper.Mostrar and return a default, while
 * agregarCliente__, alteraCliente and excluirCliente let exceptions through.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;

namespace LANLENOR
{
    /// <summary>
    /// Per instance it keeps only the connection helper and the last list built by
    /// consultaGetSetGlobal; every other result is local to the call that builds it.
    /// </summary>
    class classTblCliente
    {
        ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// A list handed out by an earlier consultaGetSetGlobal call is left untouched by later
        /// queries, because the field is pointed at a new list rather than cleared.
        /// </summary>
        List<GetSetGlobal> mGetSetGlobal;
        public classTblCliente()
        {
            mConexion = new ConexionNpgsqlPostgreSQL();
            mGetSetGlobal = new List<GetSetGlobal>();
        }

        /// <summary>
        /// Inserts a client owned by the logged-in company and user. Returns true when the INSERT
        /// reports at least one row; on an NpgsqlException it shows the message and returns false.
        /// </summary>
        public bool agregarCliente(LANLENOR.GetSetManagement.GetSetGlobal elementList)
        {
            string sqlCommand = "INSERT INTO client (cli_nome, cli_unidade, cli_ativo, cli_excluir, cli_fk_empresa, cli_fk_id_login_password) values (@cli_nome, @cli_unidade, @cli_ativo, @cli_excluir, @cli_fk_empresa, @cli_fk_id_login_password);";
            int rowAffected = 0;
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sqlCommand, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@cli_nome", elementList.cli_nome);
                cmd.Parameters.AddWithValue("@cli_unidade", elementList.cli_unidade);
                // Fixed values: new clients start active and unflagged, and only name and unit
                // come from the caller.
                cmd.Parameters.AddWithValue("@cli_ativo", 1);
                cmd.Parameters.AddWithValue("@cli_excluir", 0);
                cmd.Parameters.AddWithValue("@cli_fk_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@cli_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado);
                rowAffected = cmd.ExecuteNonQuery();
                return rowAffected > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao inserir no banco de dados");
                return false;
            }
            finally
            {
                // Runs whether the insert returned or threw, so the connection is closed on both
                // paths.
                mConexion.closeConexionPostgreSQL();
            }
        }
        /// <summary>
        /// Same INSERT as agregarCliente, written with an object initializer but without a catch:
        /// an exception from ExecuteNonQuery reaches the caller after the finally closes the
        /// connection.
        /// </summary>
        public bool agregarCliente__(LANLENOR.GetSetManagement.GetSetGlobal elementList)
        {
            // The (object)0 cast below matters: a literal 0 converts implicitly to any enum, so
            // without it the (string, NpgsqlDbType) constructor would be chosen and 0 would be
            // taken as a type code, not a value; the literal 1 has no such conversion.
            var cmd = new NpgsqlCommand(
                @"INSERT INTO client (cli_nome, cli_unidade, cli_ativo, cli_excluir, cli_fk_empresa, cli_fk_id_login_password) 
                  values (@cli_nome, @cli_unidade, @cli_ativo, @cli_excluir, @cli_fk_empresa, @cli_fk_id_login_password);",
                mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@cli_nome", elementList.cli_nome),
                    new NpgsqlParameter("@cli_unidade", elementList.cli_unidade),
                    new NpgsqlParameter("@cli_ativo", 1),
                    new NpgsqlParameter("@cli_excluir", (object)0),
                    new NpgsqlParameter("@cli_fk_empresa", gv.GlobalVariables.id_empresaUsuarioLogado),
                    new NpgsqlParameter("@cli_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado)
                }
            };

            try
            {
                return cmd.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }
        /// <summary>
        /// Updates name and unit of one client. The WHERE also requires the logged-in company, so
        /// an id belonging to another company matches nothing and the method returns false without
        /// touching that row. Exceptions are not caught here.
        /// </summary>
        public bool alteraCliente(LANLENOR.GetSetManagement.GetSetGlobal elementList)
        {
            var cmd = new NpgsqlCommand(
                @" UPDATE client SET cli_nome = @cli_nome, cli_unidade = @cli_unidade WHERE cli_id_client = @cli_id_client AND cli_fk_empresa = @idEmpresaLogada",
                mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@cli_nome", elementList.cli_nome),
                    new NpgsqlParameter("@cli_unidade", elementList.cli_unidade),
                    new NpgsqlParameter("@cli_id_client", elementList.cli_id_client)
                }
            };

            cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
            try
            {
                // True only when a row matched both id and company; cli_excluir is not checked, so
                // a flagged client can still be edited.
                return cmd.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }
        /// <summary>
        /// Soft delete: sets cli_excluir to 1 and keeps the row, so recuperarExcluidoCliente can
        /// set it back to 0; excluirPermanente is the method that removes the row. Scoped to the
        /// logged-in company, and exceptions propagate to the caller.
        /// </summary>
        public bool excluirCliente(GetSetGlobal elementList)
        {
            int excluirCliente = 1;
            var cmd = new NpgsqlCommand(
                @" UPDATE client SET cli_excluir = @excluirCliente WHERE cli_id_client = @cli_id_client AND cli_fk_empresa = @idEmpresaLogada",
                mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@excluirCliente",   excluirCliente ),
                    new NpgsqlParameter("@cli_id_client", elementList.cli_id_client)
                }
            };
            cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

            try
            {
                return cmd.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Loads one client of the logged-in company by id into a new GetSetGlobal, or returns null
        /// when no row matches or a database error was shown. Flagged rows are returned too, with
        /// cli_excluir set, so callers can tell them apart. Example: an id that belongs to another
        /// company yields null.
        /// </summary>
        public GetSetGlobal consultarClientePorId(int idCliente)
        {
            GetSetGlobal cliente = null;

            string queryCommand =
                @"SELECT
                                  client.cli_id_client,
                                  client.cli_nome,
                                  client.cli_unidade,
                                  client.cli_ativo,
                                  client.cli_excluir
                                FROM client
                                WHERE client.cli_id_client = @id
                                  AND client.cli_fk_empresa = @idEmpresaLogada";
            NpgsqlDataReader dr = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(queryCommand) { Connection = mConexion.getConexionPostgreSQL() };
                cmd.Parameters.AddWithValue("@id", idCliente);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                dr = cmd.ExecuteReader(CommandBehavior.Default);

                // Only the first row is read; any further rows are ignored.
                if (dr.Read())
                {
                    cliente = new GetSetGlobal();
                    cliente.cli_id_client = dr.GetInt32(dr.GetOrdinal("cli_id_client"));
                    // NULL name or unit become empty strings, while the integer columns are read
                    // without a NULL check.
                    cliente.cli_nome = dr.IsDBNull(dr.GetOrdinal("cli_nome")) ? "" : dr.GetString(dr.GetOrdinal("cli_nome"));
                    cliente.cli_unidade = dr.IsDBNull(dr.GetOrdinal("cli_unidade")) ? "" : dr.GetString(dr.GetOrdinal("cli_unidade"));
                    cliente.cli_ativo = dr.GetInt32(dr.GetOrdinal("cli_ativo"));
                    cliente.cli_excluir = dr.GetInt32(dr.GetOrdinal("cli_excluir"));
                }
                dr.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar cliente");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return cliente;
        }

        /// <summary>
        /// Counts unflagged clients of the logged-in company whose name equals nomeCliente after
        /// both sides pass through the database function f_norm_texto, and returns true if any
        /// exist. Rows with cli_excluir 1 never count, so a name held only by an excluded client is
        /// reported as free.
        /// </summary>
        public bool fa_VerificaDuplicadoClienteAtivo(int idClienteIgnorar, string nomeCliente)
        {
            bool existe = false;

            string sqlCommand =
                @"SELECT COUNT(*)
                                FROM client
                                WHERE f_norm_texto(client.cli_nome) = f_norm_texto(@nome)
                                  AND client.cli_fk_empresa = @idEmpresa
                                  AND client.cli_excluir = 0";

            // A positive id removes that row from the count, so checking a client's current name
            // does not find the client itself; 0 or a negative id checks all rows. Example: client
            // 8 named 'Ana' checked with idClienteIgnorar 8 counts 0 unless another active client
            // has that name.
            if (idClienteIgnorar > 0)
            {
                sqlCommand += " AND client.cli_id_client != @idIgnorar";
            }

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sqlCommand);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@nome", nomeCliente);
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                // Must mirror the condition above, so the parameter is bound exactly when the SQL
                // text references it.
                if (idClienteIgnorar > 0)
                {
                    cmd.Parameters.AddWithValue("@idIgnorar", idClienteIgnorar);
                }
                // COUNT(*) without GROUP BY always returns one row, so ExecuteScalar yields a
                // number here.
                existe = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar duplicidade del cliente");
                existe = true; // en error, asumimos que existe para no crear duplicados
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return existe;
        }
        /// <summary>
        /// Reverses excluirCliente by setting cli_excluir back to 0 for one client of the logged-in
        /// company. Returns true when a row matched; no match or a shown database error gives
        /// false. No duplicate-name check happens here, so any such check has to run before this
        /// call.
        /// </summary>
        public bool recuperarExcluidoCliente(int idCliente)
        {
            bool result = false;

            string sqlCommand =
                @"UPDATE client
                              SET cli_excluir = 0
                              WHERE cli_id_client = @id
                                AND cli_fk_empresa = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sqlCommand, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@id", idCliente);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                result = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao recuperar cliente excluido");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return result;
        }

        /// <summary>
        /// Restores a flagged client and renames it in one UPDATE, so the row never becomes active
        /// under its old name. Scoping and result rules match recuperarExcluidoCliente.
        /// </summary>
        public bool recuperarExcluidoComNovoNomeCliente(int idCliente, string novoNome)
        {
            bool result = false;

            string sqlCommand =
                @"UPDATE client
                              SET cli_excluir = 0,
                                  cli_nome = @novoNome
                              WHERE cli_id_client = @id
                                AND cli_fk_empresa = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sqlCommand, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@novoNome", novoNome);
                cmd.Parameters.AddWithValue("@id", idCliente);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                result = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao recuperar cliente con nuevo nombre");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return result;
        }

        /// <summary>
        /// Lists clients of the logged-in company joined to their login row and that login's access
        /// group, post and area. Because every join is INNER, a client whose login or any of those
        /// three rows is missing does not appear. Flagged clients are not filtered out; cli_excluir
        /// is copied into each item. After a shown error the list holds whatever rows were read
        /// before it.
        /// </summary>
        public List<GetSetGlobal> consultaGetSetGlobal(string filtro)
        {
            int excluirCliente = 0;
            mGetSetGlobal = new List<GetSetGlobal>();
            string queryCommand =
                @"SELECT
                                  login_password.id_login_password,
                                  client.cli_id_client,
                                  client.cli_nome,
                                  client.cli_unidade,
                                  client.cli_ativo,
                                  client.cli_excluir,
                                  client.cli_timestamp,
                                  client.cli_fk_empresa,
                                  client.cli_fk_id_login_password,
                                  area_acesso.id_area_acesso,
                                  area_acesso.aa_nome,
                                  grupo_acesso.id_grupo_acesso,
                                  grupo_acesso.ga_nome,
                                  posto_acesso.id_posto_acesso,
                                  posto_acesso.pa_nome
                                FROM
                                  login_password
                                  INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                  INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso
                                  INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso
                                  INNER JOIN client ON client.cli_fk_id_login_password = login_password.id_login_password";

            NpgsqlDataReader dr = null;

            try
            {
                // Compared with "" only: a null filtro also takes this branch and the pattern
                // becomes "%%", which matches every id. A non-empty filtro matches ids whose text
                // contains it or names containing it, case-sensitively; for example "12" matches
                // ids 12, 112 and 1203.
                if (filtro != "")
                {
                    queryCommand += @" WHERE (CAST(client.cli_id_client AS TEXT) LIKE @filtroBuscaEmpresa OR client.cli_nome LIKE @filtroBuscaEmpresa) AND client.cli_fk_empresa = @idEmpresaLogada";
                }
                else
                {
                    queryCommand += @" WHERE client.cli_fk_empresa = @idEmpresaLogada";
                }
                NpgsqlCommand cmd = new NpgsqlCommand(queryCommand)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters =
                    {
                        new NpgsqlParameter("@excluirCliente",    excluirCliente  ),
                    }
                };
                // Wildcards are added around the raw text, so % and _ typed into filtro keep their
                // LIKE meaning.
                cmd.Parameters.AddWithValue("@filtroBuscaEmpresa", "%" + filtro + "%");
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                dr = cmd.ExecuteReader(CommandBehavior.Default);

                while (dr.Read())
                {
                    GetSetGlobal getSetGlobal = new GetSetGlobal();
                    getSetGlobal.cli_id_client = dr.GetInt32(dr.GetOrdinal("cli_id_client"));
                    getSetGlobal.cli_nome = dr.IsDBNull(dr.GetOrdinal("cli_nome")) ? "" : dr.GetString(dr.GetOrdinal("cli_nome"));
                    getSetGlobal.cli_unidade = dr.IsDBNull(dr.GetOrdinal("cli_unidade")) ? "" : dr.GetString(dr.GetOrdinal("cli_unidade"));
                    getSetGlobal.cli_excluir = dr.GetInt32(dr.GetOrdinal("cli_excluir"));
                    getSetGlobal.cli_ativo = dr.GetInt32(dr.GetOrdinal("cli_ativo"));
                    getSetGlobal.id_area_acesso = dr.GetInt32(dr.GetOrdinal("id_area_acesso"));
                    getSetGlobal.id_grupo_acesso = dr.GetInt32(dr.GetOrdinal("id_grupo_acesso"));
                    getSetGlobal.id_posto_acesso = dr.GetInt32(dr.GetOrdinal("id_posto_acesso"));
                    // The same ids are also stored in the lp_fk_ properties, which
                    // AdicionarLinhaAoDataGridView reads for the grid's last three columns.
                    getSetGlobal.lp_fk_id_area_acesso = getSetGlobal.id_area_acesso;
                    getSetGlobal.lp_fk_id_posto_acesso = getSetGlobal.id_posto_acesso;
                    getSetGlobal.lp_fk_id_grupo_acesso = getSetGlobal.id_grupo_acesso;
                    mGetSetGlobal.Add(getSetGlobal);
                }
                dr.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // Rows are added to the instance list mGetSetGlobal, which each call starts anew.
            return mGetSetGlobal;
        }

        /// <summary>
        /// Builds the WHERE text and parameters shared by consultaGetSetGlobalCount and both paged
        /// queries, so the total and the pages filter the same rows. Item1 is the clause, starting
        /// with a space so it can follow the FROM text; Item2 holds parameter objects created anew
        /// on every call, so no instance is shared between two commands.
        /// </summary>
        private Tuple<string, List<NpgsqlParameter>> MontarWhereConsulta(string filtro)
        {
            List<NpgsqlParameter> parametros = new List<NpgsqlParameter>();
            parametros.Add(new NpgsqlParameter("@excluirCliente", (object)0));
            parametros.Add(new NpgsqlParameter("@idEmpresaUsuario", gv.GlobalVariables.id_empresaUsuarioLogado));

            string wherePart;
            // Unlike consultaGetSetGlobal, null and "" both count as no filter here.
            if (!string.IsNullOrEmpty(filtro))
            {
                wherePart = @" WHERE (CAST(client.cli_id_client AS TEXT) LIKE @filtroLike OR client.cli_nome LIKE @filtroLike) AND client.cli_fk_empresa = @idEmpresaUsuario";
                parametros.Add(new NpgsqlParameter("@filtroLike", "%" + filtro + "%"));
            }
            else
            {
                wherePart = @" WHERE client.cli_fk_empresa = @idEmpresaUsuario";
            }

            return Tuple.Create(wherePart, parametros);
        }

        /// <summary>
        /// Returns how many rows the paged queries can return for the same filtro, using the same
        /// joins and WHERE. Example: 45 rows with limit 20 means offsets 0, 20 and 40, giving pages
        /// of 20, 20 and 5 rows. Returns 0 after a shown database error.
        /// </summary>
        public int consultaGetSetGlobalCount(string filtro)
        {
            string fromClause =
                @" FROM login_password INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso INNER JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso INNER JOIN client       ON client.cli_fk_id_login_password      = login_password.id_login_password";

            var whereInfo = MontarWhereConsulta(filtro);
            string query = "SELECT COUNT(*)" + fromClause + whereInfo.Item1;

            int total = 0;
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                foreach (NpgsqlParameter p in whereInfo.Item2)
                {
                    cmd.Parameters.Add(p);
                }
                object result = cmd.ExecuteScalar();
                // A missing or NULL scalar leaves total at 0 instead of reaching Convert.
                if (result != null && result != DBNull.Value)
                {
                    total = Convert.ToInt32(result);
                }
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
        /// Returns one page of clients as six strings per row, in the order id, name, unit, area
        /// id, post id, group id. Arguments are (filtro, offset, limit), whereas
        /// consultaGetSetGlobalPaginado takes (filtro, limit, offset).
        /// </summary>
        public List<string[]> consultaGetSetGlobalPaginadoStr(string filtro, int offset, int limit)
        {
            List<string[]> rows = new List<string[]>();

            string selectClause =
                @"SELECT " +
                @"  client.cli_id_client, " +
                @"  client.cli_nome, " +
                @"  client.cli_unidade, " +
                @"  area_acesso.id_area_acesso, " +
                @"  posto_acesso.id_posto_acesso, " +
                @"  grupo_acesso.id_grupo_acesso ";

            string fromClause =
                @" FROM login_password INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso INNER JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso INNER JOIN client       ON client.cli_fk_id_login_password      = login_password.id_login_password";

            var whereInfo = MontarWhereConsulta(filtro);
            // Ordering by id gives each row a fixed place, so consecutive OFFSET values neither
            // repeat nor skip rows while the data is unchanged. Example: limit 20 and offset 40
            // return the 41st to 60th client by id.
            string queryCommand = selectClause + fromClause + whereInfo.Item1 + " ORDER BY client.cli_id_client ASC LIMIT @limit OFFSET @offset";

            NpgsqlDataReader dr = null;
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(queryCommand, mConexion.getConexionPostgreSQL());
                foreach (NpgsqlParameter p in whereInfo.Item2)
                {
                    cmd.Parameters.Add(p);
                }
                // Added after the WHERE parameters; they are matched to the SQL by name, not by
                // position.
                cmd.Parameters.Add(new NpgsqlParameter("@limit", limit));
                cmd.Parameters.Add(new NpgsqlParameter("@offset", offset));
                dr = cmd.ExecuteReader(CommandBehavior.Default);

                while (dr.Read())
                {
                    string[] cellValues = new string[6];
                    cellValues[0] = dr.GetInt32(dr.GetOrdinal("cli_id_client")).ToString();
                    cellValues[1] = dr.IsDBNull(dr.GetOrdinal("cli_nome")) ? "" : dr.GetString(dr.GetOrdinal("cli_nome"));
                    cellValues[2] = dr.IsDBNull(dr.GetOrdinal("cli_unidade")) ? "" : dr.GetString(dr.GetOrdinal("cli_unidade"));
                    cellValues[3] = dr.GetInt32(dr.GetOrdinal("id_area_acesso")).ToString();
                    cellValues[4] = dr.GetInt32(dr.GetOrdinal("id_posto_acesso")).ToString();
                    cellValues[5] = dr.GetInt32(dr.GetOrdinal("id_grupo_acesso")).ToString();
                    rows.Add(cellValues);
                }
                dr.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                // Also reached after an exception inside the loop; the reader is closed before the
                // connection if the try block did not get to close it.
                if (dr != null && !dr.IsClosed) dr.Close();
                mConexion.closeConexionPostgreSQL();
            }

            return rows;
        }

        /// <summary>
        /// Same page query as consultaGetSetGlobalPaginadoStr with cli_ativo and cli_excluir added,
        /// mapped to GetSetGlobal items that also carry the lp_fk_ copies used by the grid.
        /// Argument order is (filtro, limit, offset). After a shown error the list holds the rows
        /// read so far, or none.
        /// </summary>
        public List<GetSetGlobal> consultaGetSetGlobalPaginado(string filtro, int limit, int offset)
        {
            List<GetSetGlobal> result = new List<GetSetGlobal>();

            string selectClause =
                @"SELECT " +
                @"  client.cli_id_client, " +
                @"  client.cli_nome, " +
                @"  client.cli_unidade, " +
                @"  client.cli_ativo, " +
                @"  client.cli_excluir, " +
                @"  area_acesso.id_area_acesso, " +
                @"  posto_acesso.id_posto_acesso, " +
                @"  grupo_acesso.id_grupo_acesso ";

            string fromClause =
                @" FROM login_password INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso INNER JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso INNER JOIN client       ON client.cli_fk_id_login_password      = login_password.id_login_password";

            var whereInfo = MontarWhereConsulta(filtro);
            string queryCommand = selectClause + fromClause + whereInfo.Item1 + " ORDER BY client.cli_id_client ASC LIMIT @limit OFFSET @offset";

            NpgsqlDataReader dr = null;
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(queryCommand, mConexion.getConexionPostgreSQL());
                foreach (NpgsqlParameter p in whereInfo.Item2)
                {
                    cmd.Parameters.Add(p);
                }
                cmd.Parameters.Add(new NpgsqlParameter("@limit", limit));
                cmd.Parameters.Add(new NpgsqlParameter("@offset", offset));
                dr = cmd.ExecuteReader(CommandBehavior.Default);

                while (dr.Read())
                {
                    GetSetGlobal getSetGlobal = new GetSetGlobal();
                    getSetGlobal.cli_id_client = dr.GetInt32(dr.GetOrdinal("cli_id_client"));
                    getSetGlobal.cli_nome = dr.IsDBNull(dr.GetOrdinal("cli_nome")) ? "" : dr.GetString(dr.GetOrdinal("cli_nome"));
                    getSetGlobal.cli_unidade = dr.IsDBNull(dr.GetOrdinal("cli_unidade")) ? "" : dr.GetString(dr.GetOrdinal("cli_unidade"));
                    getSetGlobal.cli_ativo = dr.GetInt32(dr.GetOrdinal("cli_ativo"));
                    getSetGlobal.cli_excluir = dr.GetInt32(dr.GetOrdinal("cli_excluir"));
                    getSetGlobal.id_area_acesso = dr.GetInt32(dr.GetOrdinal("id_area_acesso"));
                    getSetGlobal.id_grupo_acesso = dr.GetInt32(dr.GetOrdinal("id_grupo_acesso"));
                    getSetGlobal.id_posto_acesso = dr.GetInt32(dr.GetOrdinal("id_posto_acesso"));
                    getSetGlobal.lp_fk_id_area_acesso = getSetGlobal.id_area_acesso;
                    getSetGlobal.lp_fk_id_posto_acesso = getSetGlobal.id_posto_acesso;
                    getSetGlobal.lp_fk_id_grupo_acesso = getSetGlobal.id_grupo_acesso;
                    result.Add(getSetGlobal);
                }
                dr.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                if (dr != null && !dr.IsClosed) dr.Close();
                mConexion.closeConexionPostgreSQL();
            }

            return result;
        }
        public bool fa_EntidadeExiste(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            string queryCommand = "SELECT COUNT(*) FROM " + tabela + " WHERE " + campo + " = @valor";
            if (!string.IsNullOrEmpty(condicaoAdicional))
            {
                queryCommand += " AND " + condicaoAdicional + " = @valorCondicaoAdicional";
            }
            int count = 0;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(queryCommand, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@valor", valor);
                // Same test as above, so the parameter exists exactly when the SQL mentions it.
                if (!string.IsNullOrEmpty(condicaoAdicional))
                {
                    cmd.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);
                }

                count = Convert.ToInt32(cmd.ExecuteScalar());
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
        /// Exact, case-sensitive name match within the logged-in company, flagged clients included.
        /// Unlike the Levenshtein checks, 'Ana ' and 'ana' are different names here. Returns false
        /// after a shown error.
        /// </summary>
        public bool fa_ClienteExiste(string nomeCliente)
        {
            string queryCommand = "SELECT COUNT(*) FROM client WHERE cli_nome = @cli_nome" + " AND cli_fk_empresa = @idEmpresaLogada";
            int count = 0;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(queryCommand, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@cli_nome", nomeCliente);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                count = Convert.ToInt32(cmd.ExecuteScalar());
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
        /// Fuzzy form of fa_EntidadeExiste: reads every campo value of rows where condicaoAdicional
        /// equals valorCondicaoAdicional, normalizes both sides with normalizarDado and returns
        /// true at the first value valoresSimilares accepts. Here condicaoAdicional is required,
        /// since it always goes into the WHERE. Returns false when nothing is similar or after a
        /// shown error.
        /// </summary>
        public bool fa_EntidadeExisteTesteLevenshtein(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            string nomeStandard = normalizarDado(valor);

            string queryCommand = "SELECT " + campo + " FROM " + tabela + " WHERE " + condicaoAdicional + " = @valorCondicaoAdicional";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(queryCommand, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);
                NpgsqlDataReader dr = cmd.ExecuteReader(CommandBehavior.Default);

                while (dr.Read())
                {
                    string nomeBancoStandard = normalizarDado(dr.GetString(dr.GetOrdinal(campo)));
                    if (valoresSimilares(nomeStandard, nomeBancoStandard))
                    {
                        // The reader is closed before returning; the finally block then closes the
                        // connection.
                        dr.Close();
                        return true;
                    }
                }
                dr.Close();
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
        /// Compares nomeCliente with the cli_unidade of every client of the logged-in company,
        /// flagged ones included, and returns true at the first similar unit. Every unit of the
        /// company is read and compared in C#, so the cost grows with the row count times the
        /// string lengths.
        /// </summary>
        public bool fa_ClienteExisteTesteLevenshtein(string nomeCliente)
        {
            string nomeStandard = normalizarDado(nomeCliente);

            string queryCommand = "SELECT cli_unidade FROM client WHERE cli_fk_empresa = @idEmpresaLogada";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(queryCommand, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                NpgsqlDataReader dr = cmd.ExecuteReader(CommandBehavior.Default);

                while (dr.Read())
                {
                    string nomeBancoStandard = normalizarDado(dr.GetString(dr.GetOrdinal("cli_unidade")));
                    if (valoresSimilares(nomeStandard, nomeBancoStandard))
                    {
                        // On a match the connection is closed here and once more by the finally
                        // block.
                        mConexion.closeConexionPostgreSQL();
                        return true;
                    }
                }

                dr.Close();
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
        /// Similar means the edit distance is strictly below nome1's length times
        /// g_FatorDistanciaLevenshtein. Example with a factor of 0.3: an 11-character nome1 allows
        /// 3.3, so a distance of 3 counts as similar and 4 does not. The threshold depends only on
        /// nome1, so swapping the arguments can change the answer, and an empty nome1 allows 0 and
        /// is never similar.
        /// </summary>
        private bool valoresSimilares(string nome1, string nome2)
        {
            int distancia = CalcularDistanciaLevenshtein(nome1, nome2);
            double distanciaPermitida = contaCaracteres(nome1) * gv.GlobalVariables.g_FatorDistanciaLevenshtein; // x% de diferença permitida

            return distancia < distanciaPermitida;
        }
        private int contaCaracteres(string nome)
        {
            return nome.Length;
        }
        /// <summary>
        /// Trims and lower-cases with the invariant culture, so ' Ana ' and 'ANA' both become
        /// 'ana'; inner spaces and accents are kept.
        /// </summary>
        private string normalizarDado(string nome)
        {
            return nome.Trim().ToLowerInvariant();
        }
        /// <summary>
        /// Edit distance by dynamic programming: d[i, j] holds the fewest single-character
        /// insertions, deletions or substitutions turning the first i chars of s into the first j
        /// chars of t, and d[n, m] is the answer. Chars are compared exactly, so case must already
        /// be normalized. Example: 'gato' to 'rato' is 1, and 'ab' to 'ba' is 2.
        /// </summary>
        private int CalcularDistanciaLevenshtein(string s, string t)
        {
            int n = s.Length;
            int m = t.Length;
            int[,] d = new int[n + 1, m + 1];

            // An empty string is as many insertions away as the other string is long.
            if (n == 0)
                return m;

            if (m == 0)
                return n;

            // First column and first row: turning a prefix into the empty string costs its length.
            // The assignment sits in the increment, so d[i, 0] gets i before i grows.
            for (int i = 0; i <= n; d[i, 0] = i++) { }
            for (int j = 0; j <= m; d[0, j] = j++) { }

            for (int i = 1; i <= n; i++)
            {
                for (int j = 1; j <= m; j++)
                {
                    // A matching char costs nothing; each cell takes the cheapest of deletion
                    // (above + 1), insertion (left + 1) or substitution or match (diagonal +
                    // cost).
                    int cost = (t[j - 1] == s[i - 1]) ? 0 : 1;
                    d[i, j] = Math.Min(
                        Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1),
                        d[i - 1, j - 1] + cost);
                }
            }

            return d[n, m];
        }
        /// <summary>
        /// Exact, case-sensitive check for a unit name within the logged-in company, flagged
        /// clients included; false after a shown error.
        /// </summary>
        public bool fa_ClienteUnidadeExiste(string cli_unidade)
        {
            string queryCommand = "SELECT COUNT(*) FROM client WHERE cli_unidade = @cli_unidade" + " AND cli_fk_empresa = @idEmpresaLogada";
            int count = 0;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(queryCommand, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@cli_unidade", cli_unidade);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                count = Convert.ToInt32(cmd.ExecuteScalar());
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
        /// Compares nomeCliente against cli_unidade across all clients of the current company.
        /// </summary>
        public bool fa_ClienteExisteUnidadeTesteLevenshtein(string nomeCliente)
        {
            // The query reads cli_nome, so each company client's name is normalized and compared
            // with nomeCliente, returning true at the first similar name, flagged clients
            // included.
            string nomeStandard = normalizarDado(nomeCliente);

            string queryCommand = "SELECT cli_nome FROM client WHERE cli_fk_empresa = @idEmpresaLogada";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(queryCommand, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                NpgsqlDataReader dr = cmd.ExecuteReader(CommandBehavior.Default);

                while (dr.Read())
                {
                    string nomeBancoStandard = normalizarDado(dr.GetString(dr.GetOrdinal("cli_nome")));
                    if (valoresSimilares(nomeStandard, nomeBancoStandard))
                    {
                        mConexion.closeConexionPostgreSQL();
                        return true;
                    }
                }
                dr.Close();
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
        /// Returns the zero-based position of id among the company's access areas sorted by id, or
        /// -1 when it is absent or the query fails. Example: areas 3, 7 and 9 with id 7 give 1. The
        /// company comes from g_LoginPasswordIdEmpresa, not id_empresaUsuarioLogado as in the
        /// client queries.
        /// </summary>
        public int ObterPosicaoRanking(int id)
        {
            int posicao = -1;

            string selectCommand =
                @"SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso";
            NpgsqlConnection cn = mConexion.getConexionPostgreSQL();
            NpgsqlCommand cmd = new NpgsqlCommand(selectCommand, cn);
            cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.g_LoginPasswordIdEmpresa);

            try
            {
                NpgsqlDataReader dr = cmd.ExecuteReader(CommandBehavior.Default);
                int rank = 0;

                // Stops at the first match; rank counts the rows read before it.
                while (dr.Read())
                {
                    if (dr.GetInt32(dr.GetOrdinal("id_area_acesso")) == id)
                    {
                        posicao = rank;
                        break;
                    }
                    rank++;
                }
            }
            catch (NpgsqlException ex)
            {
                // Errors go only to the console, with no dialog, and posicao stays -1.
                Console.WriteLine("Erro ao acessar o banco de dados: " + ex.Message);
            }
            finally
            {
                // Closes the connection object directly instead of through the helper, and only
                // when it is open.
                if (cn.State == ConnectionState.Open)
                {
                    cn.Close();
                }
            }

            return posicao;
        }

        /// <summary>
        /// Appends one row whose values fill the grid's columns by position: id, name, unit, then
        /// the area, post and group ids from the lp_fk_ properties, which the GetSetGlobal queries
        /// copy from the joined ids.
        /// </summary>
        public void AdicionarLinhaAoDataGridView(DataGridView dgvDatos, GetSetGlobal vGetSetGItem)
        {
            dgvDatos.Rows.Add(
                vGetSetGItem.cli_id_client,
                vGetSetGItem.cli_nome,
                vGetSetGItem.cli_unidade,
                vGetSetGItem.lp_fk_id_area_acesso,
                vGetSetGItem.lp_fk_id_posto_acesso,
                vGetSetGItem.lp_fk_id_grupo_acesso
            );
        }
        /// <summary>
        /// Removes the row for good, so it cannot be restored afterwards. Like the other
        /// statements here, it is limited to the current company.
        /// </summary>
        public bool excluirPermanente(int id)
        {
            bool result = false;
            // Stays null if fetching the connection throws, which is why finally closes it with ?.
            // instead of a plain call.
            NpgsqlConnection conn = null;
            string queryCommand =
                @"DELETE FROM client WHERE cli_id_client = @cli_id_client AND cli_fk_empresa = @idEmpresaLogada";

            try
            {
                conn = mConexion.getConexionPostgreSQL();
                // The using disposes the command; the connection is closed separately in finally.
                using (NpgsqlCommand cmd = new NpgsqlCommand(queryCommand, conn))
                {
                    cmd.Parameters.Add(new NpgsqlParameter("@cli_id_client", id));
                    cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    // True only if a row of the logged-in company had that id; a soft-deleted row
                    // can still be removed here.
                    result = cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao excluir permanentemente o elemento no banco de dados");
            }
            finally
            {
                conn?.Close();
            }
            return result;
        }
    }
}
