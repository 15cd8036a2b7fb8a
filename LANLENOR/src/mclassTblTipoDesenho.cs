/*
 * Provides database access for drawing types (the tipo_desenho table) through Npgsql, with every
 * query scoped to the logged-in user's company from gv.GlobalVariables. New records are inserted
 * as active and not deleted, while deletion only sets tide_excluir to 1, so the two recovery
 * methods can bring a record back, optionally under a new name. The duplicate check, the
 * single-record lookup, the recovery methods and the list, count and page queries each catch
 * NpgsqlException, show it through Class.ErroHelper, and close the shared connection in a finally
 * block. consultaTotal and consultaPaginada build the same joins and WHERE clause, so the count
 * matches the rows that paging can return.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using LANLENOR.GetSetManagement;

using Npgsql;

namespace LANLENOR
{
    class mclassTblTipoDesenho
    {
        /// <summary>
        /// The one connection wrapper shared by every method; the methods that use try/finally
        /// close it when done.
        /// </summary>
        BD.ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// Holds the list last built by consulta, which returns this field itself rather than a
        /// copy; each call replaces it with a fresh list, so lists returned earlier are not
        /// cleared.
        /// </summary>
        private List<GetSetGlobal> vGetSetG;

        public mclassTblTipoDesenho()
        {
            mConexion = new BD.ConexionNpgsqlPostgreSQL();
            vGetSetG = new List<GetSetGlobal>();
        }

        /// <summary>
        /// Inserts a new drawing type and returns true when a row was written; there is no catch
        /// here, so a database error reaches the caller as an exception.
        /// </summary>
        public bool agregar(GetSetGlobal elementList)
        {
            int excluir = 0;
            int ativar = 1;

            // The comment is stored empty, the record starts with tide_excluir 0 and tide_ativo 1,
            // and the creating user and company come from the logged-in session.
            string query = "INSERT INTO tipo_desenho (tide_nome, tide_comentario, tide_excluir, tide_ativo, tide_id_client, tide_fk_id_company) values (@tide_nome, @tide_comentario, @tide_excluir, @tide_ativo, @tide_id_client, @tide_fk_id_company);";
            
            return new NpgsqlCommand(query, mConexion.getConexionPostgreSQL())
            {
                Parameters = { new NpgsqlParameter("@tide_nome", elementList.tide_nome),
                               new NpgsqlParameter("@tide_comentario", ""),
                               new NpgsqlParameter("@tide_excluir", excluir),
                               new NpgsqlParameter("@tide_ativo", ativar),
                               new NpgsqlParameter("@tide_id_client", gv.GlobalVariables.idUsuarioLogado),
                               new NpgsqlParameter("@tide_fk_id_company", gv.GlobalVariables.id_empresaUsuarioLogado)}
            }.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Renames one drawing type and returns false when no row matched, for example when the id
        /// belongs to another company.
        /// </summary>
        public bool alterar(GetSetGlobal elementList)
        {
            MessageBox.Show(Class.LanguageManager.T("") + elementList.tide_nome.ToString());
            NpgsqlCommand com_ = new NpgsqlCommand(" UPDATE tipo_desenho SET tide_nome = @tide_nome WHERE id_tipo_desenho = @id_tipo_desenho AND tide_fk_id_company = @idEmpresaLogada", mConexion.getConexionPostgreSQL())
            {
                Parameters = { new NpgsqlParameter("@tide_nome", elementList.tide_nome), new NpgsqlParameter("@id_tipo_desenho", elementList.id_tipo_desenho) }
            };
            com_.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

            return com_.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Soft-deletes by setting tide_excluir to 1; the row stays in the table, which is what
        /// lets the recovery methods restore it later.
        /// </summary>
        public bool excluir(GetSetGlobal elementList)
        {
            int excluir = 1;
            MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_79194a921a"));
            // The company condition keeps a caller from marking a record of another company, even
            // with a valid id.
            NpgsqlCommand com_ = new NpgsqlCommand(" UPDATE tipo_desenho SET tide_excluir = @excluir WHERE id_tipo_desenho = @id_tipo_desenho AND tide_fk_id_company = @idEmpresaLogada", mConexion.getConexionPostgreSQL())
            {
                Parameters = { new NpgsqlParameter("@excluir", excluir), new NpgsqlParameter("@id_tipo_desenho", elementList.id_tipo_desenho) }
            };
            com_.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

            return com_.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Returns the matching record, or null when no row exists for that id in the current
        /// company or when the query raises an NpgsqlException.
        /// </summary>
        public GetSetGlobal consultarTipoDesenhoPorId(int idTipoDesenho)
        {
            GetSetGlobal tipoDesenho = null;

            string strquery = @"SELECT
                                  tipo_desenho.id_tipo_desenho,
                                  tipo_desenho.tide_nome,
                                  tipo_desenho.tide_ativo,
                                  tipo_desenho.tide_excluir
                                FROM tipo_desenho
                                WHERE tipo_desenho.id_tipo_desenho = @id
                                  AND tipo_desenho.tide_fk_id_company = @idEmpresaLogada";

            NpgsqlDataReader rdr = null;

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(strquery)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                command.Parameters.AddWithValue("@id", idTipoDesenho);
                command.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                rdr = command.ExecuteReader();
                if (rdr.Read())
                {
                    tipoDesenho = new GetSetGlobal();
                    tipoDesenho.id_tipo_desenho = rdr.GetInt32(rdr.GetOrdinal("id_tipo_desenho"));
                    // A NULL name is turned into an empty string so callers never get a null
                    // tide_nome.
                    tipoDesenho.tide_nome = rdr.IsDBNull(rdr.GetOrdinal("tide_nome")) ? "" : rdr.GetString(rdr.GetOrdinal("tide_nome"));
                    // Read through GetValue and Convert.ToInt32 so the column's stored type only
                    // has to be convertible to int.
                    tipoDesenho.tide_ativo = Convert.ToInt32(rdr.GetValue(rdr.GetOrdinal("tide_ativo")));
                    tipoDesenho.tide_excluir = Convert.ToInt32(rdr.GetValue(rdr.GetOrdinal("tide_excluir")));
                }
                rdr.Close();
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao consultar tipo de desenho");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return tipoDesenho;
        }

        /// <summary>
        /// Returns true when another non-deleted drawing type in the current company already has an
        /// equivalent name.
        /// </summary>
        public bool fa_VerificaDuplicadoTipoDesenhoAtivo(int idTipoDesenhoIgnorar, string nomeTipoDesenho)
        {
            bool existe = false;
            // Both the stored name and the given name pass through the database function
            // f_norm_texto before comparing, and rows with tide_excluir other than 0 do not count.
            string strquery = @"SELECT COUNT(*)
                                FROM tipo_desenho
                                WHERE f_norm_texto(tipo_desenho.tide_nome) = f_norm_texto(@nome)
                                  AND tipo_desenho.tide_fk_id_company = @idEmpresa
                                  AND tipo_desenho.tide_excluir = 0";

            // When editing, the record's own id is excluded so its current name does not count as
            // a clash; for example, renaming id 7 ignores row 7. An id of 0 or less checks every
            // row.
            if (idTipoDesenhoIgnorar > 0)
            {
                strquery += " AND tipo_desenho.id_tipo_desenho != @idIgnorar";
            }

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(strquery);
                command.Connection = mConexion.getConexionPostgreSQL();
                command.Parameters.AddWithValue("@nome", nomeTipoDesenho);
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                // Must follow the same condition as the SQL above, so the parameter exists only
                // when the query text references it.
                if (idTipoDesenhoIgnorar > 0)
                {
                    command.Parameters.AddWithValue("@idIgnorar", idTipoDesenhoIgnorar);
                }

                existe = Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao verificar duplicidade de tipo de desenho");
                // On a database error the method reports a duplicate, so a failed check blocks the
                // save instead of letting it through.
                existe = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return existe;
        }

        /// <summary>
        /// Undoes a soft delete by setting tide_excluir back to 0 and returns true when a row in
        /// the current company was updated.
        /// </summary>
        public bool recuperarExcluidoTipoDesenho(int idTipoDesenho)
        {
            bool resultado = false;
            string strquery = @"UPDATE tipo_desenho
                              SET tide_excluir = 0
                              WHERE id_tipo_desenho = @id
                                AND tide_fk_id_company = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(strquery, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@id", idTipoDesenho);
                command.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                resultado = command.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao recuperar tipo de desenho excluido");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return resultado;
        }

        /// <summary>
        /// Restores a soft-deleted record and sets its name in one statement, so both changes apply
        /// together or not at all.
        /// </summary>
        public bool recuperarExcluidoComNovoNomeTipoDesenho(int idTipoDesenho, string novoNome)
        {
            bool resultado = false;
            string strquery = @"UPDATE tipo_desenho
                              SET tide_excluir = 0,
                                  tide_nome = @novoNome
                              WHERE id_tipo_desenho = @id
                                AND tide_fk_id_company = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(strquery, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@novoNome", novoNome);
                command.Parameters.AddWithValue("@id", idTipoDesenho);
                command.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                resultado = command.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao recuperar tipo de desenho con nuevo nombre");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return resultado;
        }

        /// <summary>
        /// Returns every drawing type of the current company, newest id first, with the access
        /// area, group and post of the user who created it; deleted records are included and can be
        /// told apart by tide_excluir.
        /// </summary>
        public List<GetSetGlobal> consulta(string filtro)
        {
            int excluir = 0;
            int ativar = 1;
            vGetSetG = new List<GetSetGlobal>();

            // The inner joins drop any record whose creating user has no matching login_password,
            // area, group or post row, so such records are absent from the results.
            string strquery = "SELECT tipo_desenho.id_tipo_desenho, tipo_desenho.tide_nome, tipo_desenho.tide_excluir, tipo_desenho.tide_ativo, area_acesso.id_area_acesso, grupo_acesso.id_grupo_acesso, posto_acesso.id_posto_acesso FROM tipo_desenho INNER JOIN login_password ON tipo_desenho.tide_id_client = login_password.id_login_password INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso ";
            NpgsqlDataReader rdr = null;
            try
            {
                // With a filter, the id as text or the name must contain it; for example, "12"
                // matches ids 12, 112 and 120 and any name containing "12". PostgreSQL LIKE is
                // case-sensitive here.
                if (filtro != "")
                {
                    strquery += " WHERE (CAST(tipo_desenho.id_tipo_desenho AS TEXT) LIKE @filtro OR tipo_desenho.tide_nome LIKE @filtro) AND tipo_desenho.tide_fk_id_company = @idEmpresa ORDER BY tipo_desenho.id_tipo_desenho DESC ";
                }
                else
                {
                    strquery += " WHERE tipo_desenho.tide_fk_id_company = @idEmpresa ORDER BY tipo_desenho.id_tipo_desenho DESC ";
                }

                NpgsqlCommand command = new NpgsqlCommand(strquery);
                command.Connection = mConexion.getConexionPostgreSQL();
                // The filter is wrapped in % on both sides to make a contains match; an empty
                // filter takes the branch without LIKE.
                command.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                command.Parameters.Add(new NpgsqlParameter("@excluir", excluir));
                command.Parameters.Add(new NpgsqlParameter("@ativar", ativar));

                rdr = command.ExecuteReader();
                while (rdr.Read())
                {
                    GetSetGlobal elementList = new GetSetGlobal();
                    elementList.id_tipo_desenho = rdr.GetInt32(rdr.GetOrdinal("id_tipo_desenho"));
                    // GetString throws on a NULL name, unlike consultarTipoDesenhoPorId, which
                    // maps NULL to an empty string.
                    elementList.tide_nome = rdr.GetString(rdr.GetOrdinal("tide_nome"));
                    elementList.tide_excluir = Convert.ToInt32(rdr.GetValue(rdr.GetOrdinal("tide_excluir")));
                    elementList.tide_ativo = Convert.ToInt32(rdr.GetValue(rdr.GetOrdinal("tide_ativo")));
                    elementList.id_area_acesso = rdr.GetInt32(rdr.GetOrdinal("id_area_acesso"));
                    elementList.id_grupo_acesso = rdr.GetInt32(rdr.GetOrdinal("id_grupo_acesso"));
                    elementList.id_posto_acesso = rdr.GetInt32(rdr.GetOrdinal("id_posto_acesso"));
                    vGetSetG.Add(elementList);
                }

                rdr.Close();
            }
            catch (NpgsqlException ex)
            {
                // On an error the rows read so far stay in the list, so a partial or empty list is
                // returned rather than an exception.
                Class.ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return this.vGetSetG;
        }

        /// <summary>
        /// Counts the rows consultaPaginada can return for the same filter, using identical joins
        /// and conditions, so page counts can be derived from it.
        /// </summary>
        public int consultaTotal(string filtro)
        {
            int excluir = 0;
            int ativar = 1;
            int total = 0;

            string strquery = "SELECT COUNT(*) FROM tipo_desenho INNER JOIN login_password ON tipo_desenho.tide_id_client = login_password.id_login_password INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso ";
            try
            {
                if (filtro != "")
                {
                    strquery += " WHERE (CAST(tipo_desenho.id_tipo_desenho AS TEXT) LIKE @filtro OR tipo_desenho.tide_nome LIKE @filtro) AND tipo_desenho.tide_fk_id_company = @idEmpresa";
                }
                else
                {
                    strquery += " WHERE tipo_desenho.tide_fk_id_company = @idEmpresa";
                }

                NpgsqlCommand command = new NpgsqlCommand(strquery);
                command.Connection = mConexion.getConexionPostgreSQL();
                command.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                command.Parameters.Add(new NpgsqlParameter("@excluir", excluir));
                command.Parameters.Add(new NpgsqlParameter("@ativar", ativar));

                object resultado = command.ExecuteScalar();
                // A COUNT query returns a single number, and the null and DBNull checks leave
                // total at 0 if no usable value comes back.
                if (resultado != null && resultado != DBNull.Value)
                {
                    total = Convert.ToInt32(resultado);
                }
            }
            catch (NpgsqlException ex)
            {
                // On an error the method returns 0, the same as a filter with no matches.
                Class.ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return total;
        }

        /// <summary>
        /// Returns one page of the same rows as consulta; for example, limit 20 and offset 40 gives
        /// the third page, rows 41 to 60 in descending id order.
        /// </summary>
        public List<GetSetGlobal> consultaPaginada(string filtro, int limit, int offset)
        {
            int excluir = 0;
            int ativar = 1;
            List<GetSetGlobal> resultado = new List<GetSetGlobal>();

            string strquery = "SELECT tipo_desenho.id_tipo_desenho, tipo_desenho.tide_nome, tipo_desenho.tide_excluir, tipo_desenho.tide_ativo, area_acesso.id_area_acesso, grupo_acesso.id_grupo_acesso, posto_acesso.id_posto_acesso FROM tipo_desenho INNER JOIN login_password ON tipo_desenho.tide_id_client = login_password.id_login_password INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso ";
            NpgsqlDataReader rdr = null;

            try
            {
                if (filtro != "")
                {
                    strquery += " WHERE (CAST(tipo_desenho.id_tipo_desenho AS TEXT) LIKE @filtro OR tipo_desenho.tide_nome LIKE @filtro) AND tipo_desenho.tide_fk_id_company = @idEmpresa";
                }
                else
                {
                    strquery += " WHERE tipo_desenho.tide_fk_id_company = @idEmpresa";
                }

                // Ordering by id before LIMIT and OFFSET keeps pages stable, so a row does not
                // appear on two pages while the data is unchanged.
                strquery += " ORDER BY tipo_desenho.id_tipo_desenho DESC LIMIT @limit OFFSET @offset ";

                NpgsqlCommand command = new NpgsqlCommand(strquery);
                command.Connection = mConexion.getConexionPostgreSQL();
                command.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                command.Parameters.Add(new NpgsqlParameter("@excluir", excluir));
                command.Parameters.Add(new NpgsqlParameter("@ativar", ativar));
                command.Parameters.Add(new NpgsqlParameter("@limit", limit));
                command.Parameters.Add(new NpgsqlParameter("@offset", offset));

                rdr = command.ExecuteReader();
                while (rdr.Read())
                {
                    GetSetGlobal elementList = new GetSetGlobal();
                    elementList.id_tipo_desenho = rdr.GetInt32(rdr.GetOrdinal("id_tipo_desenho"));
                    elementList.tide_nome = rdr.GetString(rdr.GetOrdinal("tide_nome"));
                    elementList.tide_excluir = Convert.ToInt32(rdr.GetValue(rdr.GetOrdinal("tide_excluir")));
                    elementList.tide_ativo = Convert.ToInt32(rdr.GetValue(rdr.GetOrdinal("tide_ativo")));
                    elementList.id_area_acesso = rdr.GetInt32(rdr.GetOrdinal("id_area_acesso"));
                    elementList.id_grupo_acesso = rdr.GetInt32(rdr.GetOrdinal("id_grupo_acesso"));
                    elementList.id_posto_acesso = rdr.GetInt32(rdr.GetOrdinal("id_posto_acesso"));
                    resultado.Add(elementList);
                }

                rdr.Close();
            }
            catch (NpgsqlException ex)
            {
                // A failed query returns the rows read before the error, possibly none.
                Class.ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return resultado;
        }

    }
}
