/*
 * Reads and writes two kinds of records in PostgreSQL through Npgsql: familia_maquina rows
 * (insert, edit, soft delete, list, count and page) and grupo_funcional rows together with their
 * members in grupo_funcional_usuario. Each public method gets a connection from the mConexion
 * helper, runs parameterized commands on it, and calls closeConexionPostgreSQL in a finally block,
 * so no open reader or transaction carries over from one call to the next. Most queries are
 * limited to the company given by gv.GlobalVariables.id_empresaUsuarioLogado. The static flag
 * _usarFluxoGrupoFuncional sends consultaTotal and consultaPaginada to their grupo_funcional
 * versions. Creating or editing a group with members runs inside one transaction.
 */
using Npgsql;
using NpgsqlTypes;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace LANLENOR
{
    /// <summary>
    /// Holds no data between calls apart from the connection helper and the last list built by
    /// consulta; every query result is rebuilt from the database on each call.
    /// </summary>
    class classTblGrupoFuncional
    {
        #region

        /// <summary>
        /// Connection helper shared by every method of this instance; each method gets its
        /// connection from it and closes through it in finally, so each call opens and ends its own
        /// database use.
        /// </summary>
        BD.ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// List that consulta refills; it is replaced by a new list at the start of each call, so a
        /// list returned earlier is not changed by a later query.
        /// </summary>
        List<GetSetGlobal> vGetSetG;
        public classTblGrupoFuncional()
        {
            // Each instance builds its own connection helper, so two instances never close each
            // other's connection through this field.
            mConexion = new BD.ConexionNpgsqlPostgreSQL();
            vGetSetG = new List<GetSetGlobal>();
        }
        /// <summary>
        /// Adds one grid row from the item, filling columns by position in this order:
        /// id_familia_maquina, fmaq_nome, fmaq_comentario, id_area_acesso, id_posto_acesso,
        /// id_grupo_acesso. The grid's columns must be declared in the same order, because Rows.Add
        /// with a value list assigns the values to columns by index; no database access happens
        /// here.
        /// </summary>
        public void AdicionarLinhaAoDataGridView(DataGridView dgvDatos, GetSetGlobal vGetSetGItem)
        {
            dgvDatos.Rows.Add(
                    vGetSetGItem.id_familia_maquina,
                    vGetSetGItem.fmaq_nome,
                    vGetSetGItem.fmaq_comentario,
                    vGetSetGItem.id_area_acesso,
                    vGetSetGItem.id_posto_acesso, //5
                    vGetSetGItem.id_grupo_acesso);
        }

        #endregion;
        /// <summary>
        /// Inserts a new familia_maquina row from the item's name and comment, and returns true
        /// when the database reports at least one inserted row. There is no catch block, so any
        /// exception from the insert reaches the caller once the finally block has closed the
        /// connection.
        /// </summary>
        public bool agregar(GetSetGlobal elementList)//Adicionar
        {
            // The flags go out as the integers 0 and 1, the same values the list and count queries
            // filter on (fmaq_excluir = 0, fmaq_ativo = 1), so a freshly inserted row shows up in
            // those results straight away.
            int falso = 0;
            int verdadeiro = 1;

            // The creator and company columns come from the global session values, not from the
            // item, so whatever the item carries in those fields is ignored.
            var mSQL = "INSERT INTO familia_maquina (fmaq_nome, fmaq_comentario, fmaq_excluir, fmaq_ativo, fmaq_fk_id_login_password, fmaq_fk_id_company) values (@fmaq_nome, @fmaq_comentario, @fmaq_excluir, @fmaq_ativo, @fmaq_fk_id_login_password, @fmaq_fk_id_company);";
            var cmd = new NpgsqlCommand(mSQL, mConexion.getConexionPostgreSQL());
            cmd.Parameters.AddRange(new NpgsqlParameter[] {
                new NpgsqlParameter("@fmaq_nome", elementList.fmaq_nome),
                new NpgsqlParameter("@fmaq_comentario", elementList.fmaq_comentario),
                new NpgsqlParameter("@fmaq_excluir", falso),
                new NpgsqlParameter("@fmaq_ativo", verdadeiro),
                new NpgsqlParameter("@fmaq_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado),
                new NpgsqlParameter("@fmaq_fk_id_company", gv.GlobalVariables.id_empresaUsuarioLogado)
            });

            try
            {
                // ExecuteNonQuery returns the number of affected rows; a single-row INSERT that
                // succeeds gives 1, which makes the result true.
                return cmd.ExecuteNonQuery() > 0;
            }
            finally
            {
                // Runs on success and on exception alike, so the connection is released even when
                // the insert fails.
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Changes only the name and comment of the familia_maquina row with the item's id, and
        /// returns true when a row matched. The WHERE clause checks only the id, not the company.
        /// As in agregar, exceptions are not caught here.
        /// </summary>
        public bool alterar(GetSetGlobal elementList)//Alterar
        {
            MessageBox.Show(LanguageManager.T("") + elementList.fmaq_nome.ToString());
            // The flags, creator and company columns are left as they were; only the two text
            // columns are rewritten.
            var mSQL = " UPDATE familia_maquina SET fmaq_nome = @fmaq_nome, fmaq_comentario = @fmaq_comentario WHERE id_familia_maquina = @id_familia_maquina";
            var cmd = new NpgsqlCommand(mSQL, mConexion.getConexionPostgreSQL());
            cmd.Parameters.AddRange(new NpgsqlParameter[] {
                new NpgsqlParameter("@id_familia_maquina", elementList.id_familia_maquina),
                new NpgsqlParameter("@fmaq_nome", elementList.fmaq_nome ),
                new NpgsqlParameter("@fmaq_comentario", elementList.fmaq_comentario )
            });
            try
            {
                // Zero affected rows, when no row has that id, makes the method return false
                // without an exception.
                return cmd.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Soft delete: sets fmaq_excluir to 1 for the item's id and keeps the row in the table.
        /// Because the list and count queries require fmaq_excluir = 0, the row disappears from
        /// them from then on. Returns true when a row matched; exceptions reach the caller.
        /// </summary>
        public bool excluir(GetSetGlobal elementList) //Excluir
        {
            int verdadeiro = 1;

            // Shows a modal message box with the localized text for this key, and waits for it to
            // be closed before the database is touched; this happens on every call, whatever the
            // outcome of the update.
            MessageBox.Show(LanguageManager.T("mb_79194a921a"));


            // Only the flag changes; name, comment and fmaq_ativo stay as they were, so setting
            // fmaq_excluir back to 0 would bring the row back into the lists.
            var mSQL = " UPDATE familia_maquina SET fmaq_excluir = @excluir WHERE id_familia_maquina = @id_familia_maquina";
            var cmd = new NpgsqlCommand(mSQL, mConexion.getConexionPostgreSQL());
            cmd.Parameters.AddRange(new NpgsqlParameter[] {
                new NpgsqlParameter("@excluir", verdadeiro),
                new NpgsqlParameter("@id_familia_maquina", elementList.id_familia_maquina)
            });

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
        /// Lists the company's familia_maquina rows that are not deleted and are active, newest id
        /// first, optionally narrowed by a text match. Rows are reached through their creator in
        /// login_password, and the inner joins to area_acesso, grupo_acesso and posto_acesso leave
        /// out any row whose creator lacks one of those links. Unlike consultaTotal and
        /// consultaPaginada, this method does not check _usarFluxoGrupoFuncional and always reads
        /// familia_maquina.
        /// </summary>
        public List<GetSetGlobal> consulta(string filtro)//Filtro Macho
        {
            // A fresh list each call, stored in the field and also returned, so the result holds
            // only this query's rows.
            vGetSetG = new List<GetSetGlobal>();
            int falso = 0;
            int verdadeiro = 1;

            // The select list carries more columns than the loop below reads (names of area, group
            // and post, creator and company ids); only the columns read in the loop reach the
            // returned items.
            string query = @"SELECT
                                  login_password.id_login_password,
                                  familia_maquina.id_familia_maquina,
                                  familia_maquina.fmaq_nome,
                                  familia_maquina.fmaq_comentario,
                                  familia_maquina.fmaq_excluir,
                                  familia_maquina.fmaq_ativo,
                                  familia_maquina.fmaq_fk_id_login_password,
                                  familia_maquina.fmaq_fk_id_company,
                                  area_acesso.id_area_acesso,
                                  area_acesso.aa_nome,   
                                  grupo_acesso.id_grupo_acesso,
                                  grupo_acesso.ga_nome,
                                  posto_acesso.pa_nome,
                                  posto_acesso.id_posto_acesso                                  
                                FROM login_password
                                  INNER JOIN familia_maquina ON familia_maquina.fmaq_fk_id_login_password = login_password.id_login_password
                                  INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso
                                  INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                  INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso";
            NpgsqlDataReader consulta = null;
            try
            {
                // Only the exact empty string skips the text match. A null filtro takes this
                // branch, and "%" + null + "%" becomes "%%", which matches every non-null value,
                // including the id cast to text, so all rows still come back.
                if (filtro != "")
                {
                    // Matches the text anywhere in the id as text, the name or the comment.
                    // Example: filtro "12" becomes the pattern "%12%", which matches ids 12, 112
                    // and 1203 and any name containing "12"; PostgreSQL LIKE is case-sensitive, so
                    // "abc" does not match "ABC".
                    query += @" WHERE
                                 (CAST(familia_maquina.id_familia_maquina AS TEXT) LIKE @filtro OR familia_maquina.fmaq_nome LIKE @filtro OR familia_maquina.fmaq_comentario LIKE @filtro) 
                                 AND familia_maquina.fmaq_fk_id_company = @idEmpresa
                                 AND familia_maquina.fmaq_excluir = @excluir
                                 AND familia_maquina.fmaq_ativo = @ativar
                                 ORDER BY familia_maquina.id_familia_maquina DESC";
                }
                else
                {
                    // Without a filter, only the company, not-deleted and active conditions apply;
                    // the ordering is the same as in the filtered branch.
                    query += @" WHERE familia_maquina.fmaq_fk_id_company = @idEmpresa
                                    AND familia_maquina.fmaq_excluir = @excluir
                                    AND familia_maquina.fmaq_ativo = @ativar
                                    ORDER BY familia_maquina.id_familia_maquina DESC";
                }
                var com = new NpgsqlCommand(query);
                com.Connection = mConexion.getConexionPostgreSQL();
                // @filtro is added in both branches; in the branch without a filter the SQL simply
                // does not refer to it.
                com.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                // The company comes from the global session value, so the result depends on who is
                // logged in when the method runs.
                com.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                com.Parameters.AddWithValue("@excluir", falso);
                com.Parameters.AddWithValue("@ativar", verdadeiro);
                // With CommandBehavior.Default the reader streams rows one at a time while the
                // loop below maps them.
                consulta = com.ExecuteReader(CommandBehavior.Default);

                while (consulta.Read())
                {
                    GetSetGlobal elementList = new GetSetGlobal();

                    // Columns are found by name with GetOrdinal on every row, so their position in
                    // the select list can change without affecting this mapping.
                    elementList.id_familia_maquina = consulta.GetInt32(consulta.GetOrdinal("id_familia_maquina"));
                    elementList.fmaq_nome = consulta.GetString(consulta.GetOrdinal("fmaq_nome"));
                    // Only the comment is checked for NULL, and a NULL comment becomes ""; the
                    // other columns are read directly as non-null values.
                    elementList.fmaq_comentario = consulta.IsDBNull(consulta.GetOrdinal("fmaq_comentario")) ? "" : consulta.GetString(consulta.GetOrdinal("fmaq_comentario"));
                    elementList.fmaq_excluir = consulta.GetInt32(consulta.GetOrdinal("fmaq_excluir"));
                    elementList.fmaq_ativo = consulta.GetInt32(consulta.GetOrdinal("fmaq_ativo"));
                    // The area, group and post ids are those of the row's creator in
                    // login_password, reached through the joins, not columns of familia_maquina.
                    elementList.id_area_acesso = consulta.GetInt32(consulta.GetOrdinal("id_area_acesso"));
                    elementList.id_grupo_acesso = consulta.GetInt32(consulta.GetOrdinal("id_grupo_acesso"));
                    elementList.id_posto_acesso = consulta.GetInt32(consulta.GetOrdinal("id_posto_acesso"));

                    vGetSetG.Add(elementList);
                }
                consulta.Close();

            }
            catch (NpgsqlException e)
            {
                // Only NpgsqlException is caught here; it is shown through ErroHelper.Mostrar and
                // the method then returns whatever rows were mapped before the error, possibly
                // none. Other exception types go to the caller after finally runs.
                ErroHelper.Mostrar(e);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            // Returns the same list object that the field now holds.
            return vGetSetG;
        }

        /// <summary>
        /// Total row count that matches what consultaPaginada would page through with the same
        /// filtro. While _usarFluxoGrupoFuncional is true it returns the grupo_funcional count
        /// instead; otherwise it counts familia_maquina rows with the same joins and WHERE
        /// conditions as consulta. Returns 0 both for no matches and after a caught
        /// NpgsqlException.
        /// </summary>
        public int consultaTotal(string filtro)//consultaTotal
        {
            // The flag is static, so its value is the same for every instance, and this check
            // chooses which table the count covers.
            if (_usarFluxoGrupoFuncional)
            {
                return consultaTotalGrupoFuncional(filtro);
            }

            int falso = 0;
            int verdadeiro = 1;
            int total = 0;

            // Uses the same FROM and inner joins as the list queries, so rows that the joins leave
            // out of the list are left out of the count too, and page totals agree with the pages.
            string query = @"SELECT COUNT(*)
                                FROM login_password
                                  INNER JOIN familia_maquina ON familia_maquina.fmaq_fk_id_login_password = login_password.id_login_password
                                  INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso
                                  INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                  INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso";

            try
            {
                if (filtro != "")
                {
                    // Same conditions as the filtered list, without ORDER BY, which has no effect
                    // on a count.
                    query += @" WHERE
                                 (CAST(familia_maquina.id_familia_maquina AS TEXT) LIKE @filtro OR familia_maquina.fmaq_nome LIKE @filtro OR familia_maquina.fmaq_comentario LIKE @filtro)
                                 AND familia_maquina.fmaq_fk_id_company = @idEmpresa
                                 AND familia_maquina.fmaq_excluir = @excluir
                                 AND familia_maquina.fmaq_ativo = @ativar";
                }
                else
                {
                    query += @" WHERE familia_maquina.fmaq_fk_id_company = @idEmpresa
                                    AND familia_maquina.fmaq_excluir = @excluir
                                    AND familia_maquina.fmaq_ativo = @ativar";
                }

                var com = new NpgsqlCommand(query);
                com.Connection = mConexion.getConexionPostgreSQL();
                com.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                com.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                com.Parameters.AddWithValue("@excluir", falso);
                com.Parameters.AddWithValue("@ativar", verdadeiro);

                // COUNT(*) returns a single row, a bigint in PostgreSQL; Convert.ToInt32 narrows
                // it, so 1500 matching rows give 1500.
                object result = com.ExecuteScalar();
                // Guards against a missing or NULL scalar; if that happens the total stays at 0.
                if (result != null && result != DBNull.Value)
                {
                    total = Convert.ToInt32(result);
                }
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // The caller cannot tell a failed query from an empty result, because both return 0.
            return total;
        }

        /// <summary>
        /// Same rows as consulta, returned one page at a time: LIMIT takes the page size and OFFSET
        /// the number of rows to skip. Example: 20 per page, third page, gives limit 20 and offset
        /// 40, which returns rows 41 to 60 in descending id order. While _usarFluxoGrupoFuncional
        /// is true the call goes to consultaPaginadaGrupoFuncional, and the items then carry
        /// grupo_funcional fields instead of familia_maquina ones.
        /// </summary>
        public List<GetSetGlobal> consultaPaginada(string filtro, int limit, int offset)//consultaPaginada - Filtro Macho com LIMIT e OFFSET
        {
            if (_usarFluxoGrupoFuncional)
            {
                return consultaPaginadaGrupoFuncional(filtro, limit, offset);
            }

            int falso = 0;
            int verdadeiro = 1;

            // A local list, not the vGetSetG field, so paging does not change what consulta last
            // returned.
            List<GetSetGlobal> lista = new List<GetSetGlobal>();

            string query = @"SELECT
                                  login_password.id_login_password,
                                  familia_maquina.id_familia_maquina,
                                  familia_maquina.fmaq_nome,
                                  familia_maquina.fmaq_comentario,
                                  familia_maquina.fmaq_excluir,
                                  familia_maquina.fmaq_ativo,
                                  familia_maquina.fmaq_fk_id_login_password,
                                  familia_maquina.fmaq_fk_id_company,
                                  area_acesso.id_area_acesso,
                                  area_acesso.aa_nome,   
                                  grupo_acesso.id_grupo_acesso,
                                  grupo_acesso.ga_nome,
                                  posto_acesso.pa_nome,
                                  posto_acesso.id_posto_acesso                                  
                                FROM login_password
                                  INNER JOIN familia_maquina ON familia_maquina.fmaq_fk_id_login_password = login_password.id_login_password
                                  INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso
                                  INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                  INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso";

            NpgsqlDataReader consulta = null;
            try
            {
                if (filtro != "")
                {
                    // The ORDER BY by descending id makes the row order fixed, which keeps
                    // consecutive pages from overlapping or skipping rows while the data stays the
                    // same.
                    query += @" WHERE
                                 (CAST(familia_maquina.id_familia_maquina AS TEXT) LIKE @filtro OR familia_maquina.fmaq_nome LIKE @filtro OR familia_maquina.fmaq_comentario LIKE @filtro) 
                                 AND familia_maquina.fmaq_fk_id_company = @idEmpresa
                                 AND familia_maquina.fmaq_excluir = @excluir
                                 AND familia_maquina.fmaq_ativo = @ativar
                                 ORDER BY familia_maquina.id_familia_maquina DESC";
                }
                else
                {
                    query += @" WHERE familia_maquina.fmaq_fk_id_company = @idEmpresa
                                    AND familia_maquina.fmaq_excluir = @excluir
                                    AND familia_maquina.fmaq_ativo = @ativar
                                    ORDER BY familia_maquina.id_familia_maquina DESC";
                }

                // Adicionar LIMIT e OFFSET para paginacao
                query += " LIMIT @limit OFFSET @offset";

                var com = new NpgsqlCommand(query);
                com.Connection = mConexion.getConexionPostgreSQL();
                com.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                com.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                com.Parameters.AddWithValue("@excluir", falso);
                com.Parameters.AddWithValue("@ativar", verdadeiro);
                // limit and offset are sent as parameters rather than pasted into the SQL; a limit
                // of 0 returns no rows, and an offset past the last row returns an empty list.
                com.Parameters.AddWithValue("@limit", limit);
                com.Parameters.AddWithValue("@offset", offset);

                consulta = com.ExecuteReader(CommandBehavior.Default);

                while (consulta.Read())
                {
                    GetSetGlobal elementList = new GetSetGlobal();

                    elementList.id_familia_maquina = consulta.GetInt32(consulta.GetOrdinal("id_familia_maquina"));
                    elementList.fmaq_nome = consulta.GetString(consulta.GetOrdinal("fmaq_nome"));
                    // Same null handling as consulta: a NULL comment becomes "", and the other
                    // columns are read directly.
                    elementList.fmaq_comentario = consulta.IsDBNull(consulta.GetOrdinal("fmaq_comentario")) ? "" : consulta.GetString(consulta.GetOrdinal("fmaq_comentario"));
                    elementList.fmaq_excluir = consulta.GetInt32(consulta.GetOrdinal("fmaq_excluir"));
                    elementList.fmaq_ativo = consulta.GetInt32(consulta.GetOrdinal("fmaq_ativo"));
                    elementList.id_area_acesso = consulta.GetInt32(consulta.GetOrdinal("id_area_acesso"));
                    elementList.id_grupo_acesso = consulta.GetInt32(consulta.GetOrdinal("id_grupo_acesso"));
                    elementList.id_posto_acesso = consulta.GetInt32(consulta.GetOrdinal("id_posto_acesso"));

                    lista.Add(elementList);
                }
                consulta.Close();
            }
            catch (NpgsqlException e)
            {
                // On a caught NpgsqlException the rows already mapped are returned, so a partial
                // or empty page can come back without an exception.
                ErroHelper.Mostrar(e);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return lista;
        }

        public List<GetSetGlobal> consulta___(string filtro)//Filtro Macho
        {
            vGetSetG = new List<GetSetGlobal>();
            int falso = 0;
            int verdadeiro = 1;

            string query = @"SELECT
                                  login_password.id_login_password,
                                  familia_maquina.id_familia_maquina,
                                  familia_maquina.fmaq_nome,
                                  familia_maquina.fmaq_comentario,
                                  familia_maquina.fmaq_excluir,
                                  familia_maquina.fmaq_ativo,
                                  familia_maquina.fmaq_fk_id_login_password,
                                  familia_maquina.fmaq_fk_id_company,
                                  area_acesso.id_area_acesso,
                                  area_acesso.aa_nome,   
                                  grupo_acesso.id_grupo_acesso,
                                  grupo_acesso.ga_nome,
                                  posto_acesso.pa_nome,
                                  posto_acesso.id_posto_acesso                                  
                                FROM login_password
                                  INNER JOIN familia_maquina ON familia_maquina.fmaq_fk_id_login_password = login_password.id_login_password
                                  INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso
                                  INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                  INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso";

            NpgsqlDataReader consulta = null;
            try
            {
                if (filtro != "")//Pesquisa
                {
                    query += " WHERE  (company.id_company LIKE @filtro OR AND familia_maquina.fmaq_ativo LIKE @filtro) " +
                    " company.id_company = '" + gv.GlobalVariables.id_empresaUsuarioLogado.ToString() + "'" + /*Filtra a empresa usuario logada*/
                    " AND familia_maquina.fmaq_ativo = @ativar " +
                    " AND familia_maquina.fmaq_excluir = @excluir" +
                    " ORDER BY familia_maquina.id_familia_maquina DESC ";

                }
                else
                {
                    query += string.Format(@" WHERE familia_maquina.fmaq_fk_id_company = {0}
                                    AND familia_maquina.fmaq_excluir = {1}
                                    AND familia_maquina.fmaq_ativo = {2}
                                    ORDER BY familia_maquina.id_familia_maquina DESC",
                        gv.GlobalVariables.id_empresaUsuarioLogado, falso, verdadeiro);
                }

                var com = new NpgsqlCommand(query)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters ={
                        new NpgsqlParameter("@filtro", "%" + filtro + "%"),
                        new NpgsqlParameter("@excluir", falso),
                        new NpgsqlParameter("@ativar", verdadeiro),
                    }
                };

                consulta = com.ExecuteReader(CommandBehavior.Default);

                while (consulta.Read())
                {
                    GetSetGlobal elementList = new GetSetGlobal();

                    elementList.id_familia_maquina = consulta.GetInt32(consulta.GetOrdinal("id_familia_maquina"));
                    elementList.fmaq_nome = consulta.GetString(consulta.GetOrdinal("fmaq_nome"));
                    elementList.fmaq_comentario = consulta.GetString(consulta.GetOrdinal("fmaq_comentario"));
                    elementList.fmaq_excluir = consulta.GetInt32(consulta.GetOrdinal("fmaq_excluir"));
                    elementList.fmaq_ativo = consulta.GetInt32(consulta.GetOrdinal("fmaq_ativo"));
                    vGetSetG.Add(elementList);
                }
                consulta.Close();

            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return vGetSetG;
        }

        /// <summary>
        /// Static switch shared by every instance: when true, consultaTotal and consultaPaginada
        /// read grupo_funcional instead of familia_maquina. It starts as true and nothing in this
        /// class assigns it. consulta does not check it.
        /// </summary>
        private static bool _usarFluxoGrupoFuncional = true;

        /// <summary>
        /// FROM clause shared by the grupo_funcional count and page queries, which keeps their row
        /// sets the same. The inner join to the creator in login_password, alias lp_criador, leaves
        /// out any group whose gf_id_usuario has no matching login_password row. The alias is used
        /// by MontarWhereGrupoFuncional and by the page query's select list, so renaming it means
        /// changing all three.
        /// </summary>
        private string MontarJoinsGrupoFuncional()
        {
            return @" FROM grupo_funcional
                      INNER JOIN login_password lp_criador ON lp_criador.id_login_password = grupo_funcional.gf_id_usuario ";
        }

        /// <summary>
        /// WHERE clause for the group count and page queries. The company is checked through the
        /// creator's lp_fk_id_company, while consultarGrupoFuncionalPorId and the write methods
        /// check gf_fk_id_company, so a group whose two company values differ is treated
        /// differently by the two groups of methods. gf_excluir is not checked, so deleted groups
        /// appear in both count and page.
        /// </summary>
        private string MontarWhereGrupoFuncional(string filtro)
        {
            // Starts with a space so it can be appended directly after the FROM text that
            // MontarJoinsGrupoFuncional returns.
            string where = @" WHERE lp_criador.lp_fk_id_company = @idEmpresa ";

            // As elsewhere, only the exact empty string skips the match; null goes through this
            // branch with the pattern "%%", which matches every group.
            if (filtro != "")
            {
                where += @" AND (CAST(grupo_funcional.id_grupo_funcional AS TEXT) LIKE @filtro
                            OR grupo_funcional.gf_nome_grupo_funcional LIKE @filtro
                            OR grupo_funcional.gf_objetivo LIKE @filtro
                            OR EXISTS (SELECT 1
                                       FROM grupo_funcional_usuario
                                         INNER JOIN login_password membro ON membro.id_login_password = grupo_funcional_usuario.gfu_fk_id_login_password
                                         INNER JOIN pessoa ON pessoa.fk_pessoa_id_login_password = membro.id_login_password
                                         INNER JOIN area_acesso ON area_acesso.id_area_acesso = membro.lp_fk_id_area_acesso
                                       WHERE grupo_funcional_usuario.gfu_fk_id_grupo_funcional = grupo_funcional.id_grupo_funcional
                                         AND (pessoa.pessoa_nome LIKE @filtro
                                              OR pessoa.pessoa_sobrenome LIKE @filtro
                                              OR pessoa.pessoa_email LIKE @filtro
                                              OR area_acesso.aa_nome LIKE @filtro))) ";
            }

            // The EXISTS subquery makes a group match when any one of its members matches the text
            // by first name, last name, email or area name, and a group with several matching
            // members is still counted and listed only once, so count and page stay consistent.
            return where;
        }

        /// <summary>
        /// Conta o total de grupos funcionais da empresa conectada.
        /// </summary>
        public int consultaTotalGrupoFuncional(string filtro)
        {
            // Counts the groups that MontarJoinsGrupoFuncional and MontarWhereGrupoFuncional
            // select, so with the same filtro it equals the number of rows that
            // consultaPaginadaGrupoFuncional can return across all pages, deleted groups included.
            // It returns 0 on a caught NpgsqlException.
            int falso = 0;
            int verdadeiro = 1;
            int total = 0;

            // Building the FROM and WHERE text through the same two helpers as the page query
            // keeps both in step; no ORDER BY is needed for a count.
            string query = "SELECT COUNT(*) " + MontarJoinsGrupoFuncional() + MontarWhereGrupoFuncional(filtro);

            try
            {
                var com = new NpgsqlCommand(query);
                com.Connection = mConexion.getConexionPostgreSQL();
                // @excluir and @ativar are added as well, but the built SQL refers only to @filtro
                // and @idEmpresa.
                com.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                com.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                com.Parameters.AddWithValue("@excluir", falso);
                com.Parameters.AddWithValue("@ativar", verdadeiro);

                object result = com.ExecuteScalar();
                if (result != null && result != DBNull.Value)
                {
                    // The bigint result of COUNT(*) is narrowed to int here.
                    total = Convert.ToInt32(result);
                }
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return total;
        }

        /// <summary>
        /// Lista os grupos funcionais da empresa conectada com paginacao.
        /// </summary>
        public List<GetSetGlobal> consultaPaginadaGrupoFuncional(string filtro, int limit, int offset)
        {
            // Items carry both the group fields and copies of some of them in the fmaq_* fields,
            // so code built for familia_maquina items can read them too.
            int falso = 0;
            int verdadeiro = 1;
            List<GetSetGlobal> lista = new List<GetSetGlobal>();

            // The creator's area is aliased as id_area_acesso_criador so it cannot be confused
            // with a member's area, which consultaUsuariosDoGrupo returns as gfu_id_area_acesso.
            string query = @"SELECT
                                  grupo_funcional.id_grupo_funcional,
                                  grupo_funcional.gf_nome_grupo_funcional,
                                  grupo_funcional.gf_objetivo,
                                  grupo_funcional.gf_ativar,
                                  grupo_funcional.gf_excluir,
                                  lp_criador.lp_fk_id_area_acesso AS id_area_acesso_criador " + MontarJoinsGrupoFuncional() + MontarWhereGrupoFuncional(filtro);

            // ORDER BY must come before LIMIT and OFFSET in the SQL; the descending id order keeps
            // pages fixed. The newline and spaces only change the layout of the text.
            query += " ORDER BY grupo_funcional.id_grupo_funcional DESC\n" +
                     "                           LIMIT @limit OFFSET @offset ";

            NpgsqlDataReader consulta = null;

            try
            {
                var com = new NpgsqlCommand(query);
                com.Connection = mConexion.getConexionPostgreSQL();
                com.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                com.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                com.Parameters.AddWithValue("@excluir", falso);
                com.Parameters.AddWithValue("@ativar", verdadeiro);
                com.Parameters.AddWithValue("@limit", limit);
                com.Parameters.AddWithValue("@offset", offset);

                consulta = com.ExecuteReader(CommandBehavior.Default);

                // Ordinals are looked up once, before the loop; this works even when there are no
                // rows, because the reader knows its columns from the select list.
                int ordId = consulta.GetOrdinal("id_grupo_funcional");
                int ordNome = consulta.GetOrdinal("gf_nome_grupo_funcional");
                int ordObjetivo = consulta.GetOrdinal("gf_objetivo");
                int ordAtivar = consulta.GetOrdinal("gf_ativar");
                int ordExcluir = consulta.GetOrdinal("gf_excluir");
                int ordAA = consulta.GetOrdinal("id_area_acesso_criador");

                while (consulta.Read())
                {
                    GetSetGlobal elementList = new GetSetGlobal();

                    elementList.id_grupo_funcional = consulta.GetInt32(ordId);
                    elementList.gf_nome_grupo_funcional = consulta.GetString(ordNome);
                    // A NULL objective becomes ""; name, flags and area are read as non-null
                    // integers and text.
                    elementList.gf_objetivo = consulta.IsDBNull(ordObjetivo) ? "" : consulta.GetString(ordObjetivo);
                    elementList.gf_ativar = consulta.GetInt32(ordAtivar);
                    elementList.gf_excluir = consulta.GetInt32(ordExcluir);
                    // Fills id_area_acesso with the creator's area, the same field that the
                    // familia_maquina queries fill with their creator's area.
                    elementList.id_area_acesso = consulta.GetInt32(ordAA);

                    // espelho para uso no bloco de upload/avatar existente
                    elementList.fmaq_excluir = elementList.gf_excluir;
                    // Only the two flags are copied; id_familia_maquina, fmaq_nome and
                    // fmaq_comentario are not set on these items.
                    elementList.fmaq_ativo = elementList.gf_ativar;

                    // The member fields are set to zero or empty because a page row describes a
                    // group, not a member; member details come from consultaUsuariosDoGrupo.
                    elementList.gfu_id_login_password = 0;
                    elementList.gfu_pessoa_nome = "";
                    elementList.gfu_pessoa_sobrenome = "";
                    elementList.gfu_pessoa_email = "";
                    elementList.gfu_id_area_acesso = 0;
                    elementList.gfu_aa_nome = "";

                    lista.Add(elementList);
                }
                consulta.Close();
            }
            catch (NpgsqlException e)
            {
                // On a caught NpgsqlException the rows already mapped are returned and no
                // exception reaches the caller.
                ErroHelper.Mostrar(e);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return lista;
        }

        /// <summary>
        /// Consulta um grupo funcional por id na empresa conectada.
        /// </summary>
        public GetSetGlobal consultarGrupoFuncionalPorId(int idGrupoFuncional)
        {
            // Stays null unless a row is found, so callers must check for null, both for "not
            // found" and for a caught NpgsqlException.
            GetSetGlobal elementList = null;

            // Limited by gf_fk_id_company rather than the creator's company, and gf_excluir is not
            // checked, so a deleted group of this company is also returned; its gf_excluir value
            // tells the caller so.
            string query = @"SELECT
                                  grupo_funcional.id_grupo_funcional,
                                  grupo_funcional.gf_nome_grupo_funcional,
                                  grupo_funcional.gf_objetivo,
                                  grupo_funcional.gf_ativar,
                                  grupo_funcional.gf_excluir,
                                  grupo_funcional.gf_id_usuario,
                                  lp_criador.lp_fk_id_area_acesso AS id_area_acesso_criador
                                FROM grupo_funcional
                                  INNER JOIN login_password lp_criador ON lp_criador.id_login_password = grupo_funcional.gf_id_usuario
                                WHERE grupo_funcional.id_grupo_funcional = @id
                                  AND grupo_funcional.gf_fk_id_company = @idEmpresaLogada";

            NpgsqlDataReader consulta = null;

            try
            {
                var com = new NpgsqlCommand(query);
                com.Connection = mConexion.getConexionPostgreSQL();
                com.Parameters.AddWithValue("@id", idGrupoFuncional);
                com.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                consulta = com.ExecuteReader(CommandBehavior.Default);

                // Only the first row is read; since the WHERE matches a single id, at most one
                // group is expected.
                if (consulta.Read())
                {
                    elementList = new GetSetGlobal();
                    elementList.id_grupo_funcional = consulta.GetInt32(consulta.GetOrdinal("id_grupo_funcional"));
                    elementList.gf_nome_grupo_funcional = consulta.GetString(consulta.GetOrdinal("gf_nome_grupo_funcional"));
                    elementList.gf_objetivo = consulta.IsDBNull(consulta.GetOrdinal("gf_objetivo")) ? "" : consulta.GetString(consulta.GetOrdinal("gf_objetivo"));
                    elementList.gf_ativar = consulta.GetInt32(consulta.GetOrdinal("gf_ativar"));
                    elementList.gf_excluir = consulta.GetInt32(consulta.GetOrdinal("gf_excluir"));
                    // gf_id_usuario, the creator's login id, is returned only by this query; the
                    // page query does not fill it.
                    elementList.gf_id_usuario = consulta.GetInt32(consulta.GetOrdinal("gf_id_usuario"));
                    elementList.id_area_acesso = consulta.GetInt32(consulta.GetOrdinal("id_area_acesso_criador"));
                }
                consulta.Close();
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao consultar grupo funcional");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return elementList;
        }

        /// <summary>
        /// Consulta a lista de usuarios de um grupo funcional com nome, sobrenome, email e area.
        /// </summary>
        public List<GetSetGlobal> consultaUsuariosDoGrupo(int idGrupoFuncional)
        {
            // Members are looked up by group id and by gfu_fk_id_company on the member link
            // itself, not through the group's company.
            List<GetSetGlobal> lista = new List<GetSetGlobal>();

            // The inner joins to pessoa and area_acesso leave out members without a pessoa row or
            // without an area, so this list can be shorter than the group's link rows, which
            // alterarGrupoFuncional reads directly.
            string query = @"SELECT
                                  membro.id_login_password AS gfu_id_login_password,
                                  pessoa.pessoa_nome,
                                  pessoa.pessoa_sobrenome,
                                  pessoa.pessoa_email,
                                  area_acesso.id_area_acesso AS gfu_id_area_acesso,
                                  area_acesso.aa_nome AS gfu_aa_nome,
                                  grupo_funcional_usuario.gfu_nivel
                                FROM grupo_funcional_usuario
                                  INNER JOIN login_password membro ON membro.id_login_password = grupo_funcional_usuario.gfu_fk_id_login_password
                                  INNER JOIN pessoa ON pessoa.fk_pessoa_id_login_password = membro.id_login_password
                                  INNER JOIN area_acesso ON area_acesso.id_area_acesso = membro.lp_fk_id_area_acesso
                                WHERE grupo_funcional_usuario.gfu_fk_id_grupo_funcional = @id
                                  AND grupo_funcional_usuario.gfu_fk_id_company = @idEmpresaLogada
                                ORDER BY pessoa.pessoa_nome ASC, membro.id_login_password ASC";

            NpgsqlDataReader consulta = null;

            try
            {
                var com = new NpgsqlCommand(query);
                com.Connection = mConexion.getConexionPostgreSQL();
                com.Parameters.AddWithValue("@id", idGrupoFuncional);
                com.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                consulta = com.ExecuteReader(CommandBehavior.Default);

                while (consulta.Read())
                {
                    GetSetGlobal elementList = new GetSetGlobal();
                    elementList.gfu_id_login_password = consulta.GetInt32(consulta.GetOrdinal("gfu_id_login_password"));
                    // Name, last name, email and area name are read without NULL checks.
                    elementList.gfu_pessoa_nome = consulta.GetString(consulta.GetOrdinal("pessoa_nome"));
                    elementList.gfu_pessoa_sobrenome = consulta.GetString(consulta.GetOrdinal("pessoa_sobrenome"));
                    elementList.gfu_pessoa_email = consulta.GetString(consulta.GetOrdinal("pessoa_email"));
                    elementList.gfu_id_area_acesso = consulta.GetInt32(consulta.GetOrdinal("gfu_id_area_acesso"));
                    elementList.gfu_aa_nome = consulta.GetString(consulta.GetOrdinal("gfu_aa_nome"));
                    // gfu_nivel is the per-member level that agregarGrupoFuncional and
                    // alterarGrupoFuncional take as the dictionary value.
                    elementList.gfu_nivel = consulta.GetInt32(consulta.GetOrdinal("gfu_nivel"));

                    lista.Add(elementList);
                }
                consulta.Close();
            }
            catch (NpgsqlException e)
            {
                // On a caught NpgsqlException the members read so far are returned, possibly none.
                ErroHelper.Mostrar(e, "Erro ao consultar usuarios del grupo");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return lista;
        }

        /// <summary>
        /// Verifica duplicidade do nome do grupo funcional por empresa conectada.
        /// </summary>
        public bool fa_VerificaDuplicadoGrupoFuncional(int idGrupoFuncionalIgnorar, string nomeGrupo)
        {
            // True means a not-deleted group in the same company, judged by the creator's company,
            // already uses the name.
            bool retorno = false;

            // Both sides pass through the database function f_norm_texto, so two names count as
            // equal whenever that function turns them into the same text. Deleted groups
            // (gf_excluir 1) are not counted, so a name held only by a deleted group counts as
            // free.
            string query = @"SELECT COUNT(*)
                                FROM grupo_funcional
                                  INNER JOIN login_password lp_criador ON lp_criador.id_login_password = grupo_funcional.gf_id_usuario
                                WHERE f_norm_texto(grupo_funcional.gf_nome_grupo_funcional) = f_norm_texto(@nome)
                                  AND lp_criador.lp_fk_id_company = @idEmpresa
                                  AND grupo_funcional.gf_excluir = 0";

            // Pass the id of the group being edited so it is not compared with itself, and 0 or a
            // negative value when creating. Example: renaming group 7 to its own current name
            // excludes id 7 and returns false, while creating a second group with that name
            // returns true.
            if (idGrupoFuncionalIgnorar > 0)
            {
                query += " AND grupo_funcional.id_grupo_funcional != @idIgnorar";
            }

            try
            {
                var com = new NpgsqlCommand(query);
                com.Connection = mConexion.getConexionPostgreSQL();
                com.Parameters.AddWithValue("@nome", nomeGrupo);
                com.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                if (idGrupoFuncionalIgnorar > 0)
                {
                    // The parameter is added only when the clause that uses it was appended.
                    com.Parameters.AddWithValue("@idIgnorar", idGrupoFuncionalIgnorar);
                }

                // Convert.ToInt32 narrows the bigint count; any count above zero means a
                // duplicate.
                retorno = Convert.ToInt32(com.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao verificar duplicidade del grupo funcional");
                // A failed check returns true, so a caller that blocks saving on a duplicate also
                // blocks it when the check itself could not run.
                retorno = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return retorno;
        }

        /// <summary>
        /// Grava o grupo funcional e os usuarios/niveis em uma transacao unica.
        /// </summary>
        public int agregarGrupoFuncional(GetSetGlobal elementList, Dictionary<int, int> usuariosNiveis)
        {
            // Returns the new group id, or -1 when a caught NpgsqlException rolled the work back.
            int novoId = -1;
            NpgsqlConnection conn = null;
            NpgsqlTransaction transacao = null;

            try
            {
                conn = mConexion.getConexionPostgreSQL();
                // The transaction groups the group insert and every member insert, so either all
                // of them are kept or none.
                transacao = conn.BeginTransaction();

                // New groups always start active (gf_ativar 1) and not deleted (gf_excluir 0); the
                // creator and company come from the global session values, and RETURNING gives
                // back the id generated for the row.
                const string insertSql = @"INSERT INTO grupo_funcional
                                  (gf_nome_grupo_funcional, gf_objetivo, gf_ativar, gf_excluir, gf_id_usuario, gf_fk_id_company)
                                  VALUES (@gf_nome, @gf_objetivo, 1, 0, @gf_id_usuario, @idEmpresaLogada)
                                  RETURNING id_grupo_funcional;";

                using (var cmd = new NpgsqlCommand(insertSql, conn))
                {
                    // Every command on this connection must be given the transaction, or it would
                    // run outside the unit being committed or rolled back.
                    cmd.Transaction = transacao;
                    cmd.Parameters.AddWithValue("@gf_nome", elementList.gf_nome_grupo_funcional);
                    // A null objective is stored as "", not NULL.
                    cmd.Parameters.AddWithValue("@gf_objetivo", elementList.gf_objetivo ?? "");
                    cmd.Parameters.AddWithValue("@gf_id_usuario", gv.GlobalVariables.idUsuarioLogado);
                    cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    // The RETURNING id comes back as the scalar result and is the key used for
                    // every member row below.
                    novoId = Convert.ToInt32(cmd.ExecuteScalar());
                }

                const string insertUsuarioSql = @"INSERT INTO grupo_funcional_usuario
                                            (gfu_fk_id_grupo_funcional, gfu_fk_id_login_password, gfu_id_usuario, gfu_nivel, gfu_fk_id_company)
                                            VALUES (@idGrupo, @idUsuario, @idGravador, @nivel, @idEmpresaLogada);";

                // A null dictionary creates a group with no members; each entry maps a member's
                // login id (key) to that member's level (value), and a dictionary cannot hold the
                // same login id twice.
                if (usuariosNiveis != null)
                {
                    foreach (KeyValuePair<int, int> par in usuariosNiveis)
                    {
                        using (var cmd = new NpgsqlCommand(insertUsuarioSql, conn))
                        {
                            cmd.Transaction = transacao;
                            // novoId links the member to the row just inserted; this works because
                            // both commands share the open transaction.
                            cmd.Parameters.AddWithValue("@idGrupo", novoId);
                            cmd.Parameters.AddWithValue("@idUsuario", par.Key);
                            // gfu_id_usuario records the session user who saved the link, separate
                            // from the member in gfu_fk_id_login_password.
                            cmd.Parameters.AddWithValue("@idGravador", gv.GlobalVariables.idUsuarioLogado);
                            cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                            cmd.Parameters.AddWithValue("@nivel", par.Value);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }

                // The commit happens only after every insert succeeded; if any member insert
                // fails, the group row is undone as well.
                transacao.Commit();
            }
            catch (NpgsqlException e)
            {
                // Set back to -1 because novoId may already hold the id from the first insert, and
                // that row is about to be rolled back.
                novoId = -1;
                ErroHelper.Mostrar(e, "Erro ao gravar grupo funcional");
                if (transacao != null)
                {
                    // A failed rollback is shown on its own and does not replace the first error;
                    // the method still returns -1.
                    try { transacao.Rollback(); }
                    catch (NpgsqlException eR) { ErroHelper.Mostrar(eR, "Erro ao reverter transacao"); }
                }
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return novoId;
        }

        /// <summary>
        /// Atualiza o grupo funcional e sincroniza a lista de usuarios/niveis em uma transacao unica.
        /// Inclui = INSERT / Mantido = UPDATE de nivel / Removido = DELETE.
        /// </summary>
        public bool alterarGrupoFuncional(GetSetGlobal elementList, Dictionary<int, int> usuariosNiveis)
        {
            // Becomes true only after the commit succeeded.
            bool retorno = false;
            NpgsqlConnection conn = null;
            NpgsqlTransaction transacao = null;

            // A null dictionary is treated as an empty one, which removes every current member of
            // the group below.
            if (usuariosNiveis == null)
            {
                usuariosNiveis = new Dictionary<int, int>();
            }

            try
            {
                conn = mConexion.getConexionPostgreSQL();
                transacao = conn.BeginTransaction();

                // Changes only the name and objective, for the group's id in the session company;
                // the number of affected rows is not checked, so the steps below still run when no
                // group matched.
                const string updateSql = @"UPDATE grupo_funcional SET
                                  gf_nome_grupo_funcional = @gf_nome,
                                  gf_objetivo = @gf_objetivo
                                  WHERE id_grupo_funcional = @id
                                    AND gf_fk_id_company = @idEmpresaLogada;";

                using (var cmd = new NpgsqlCommand(updateSql, conn))
                {
                    cmd.Transaction = transacao;
                    cmd.Parameters.AddWithValue("@gf_nome", elementList.gf_nome_grupo_funcional);
                    // As in agregarGrupoFuncional, a null objective is stored as "".
                    cmd.Parameters.AddWithValue("@gf_objetivo", elementList.gf_objetivo ?? "");
                    cmd.Parameters.AddWithValue("@id", elementList.id_grupo_funcional);
                    cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    cmd.ExecuteNonQuery();
                }

                // Login ids that currently belong to the group, read inside the same transaction
                // so the comparison below works on the data as it is now.
                var atuais = new List<int>();
                const string selectAtuaisSql = @"SELECT gfu_fk_id_login_password
                                        FROM grupo_funcional_usuario
                                        WHERE gfu_fk_id_grupo_funcional = @idGrupo
                                          AND gfu_fk_id_company = @idEmpresaLogada;";

                // The using block closes the reader before the next command, which is needed
                // because the connection cannot run another command while a reader is still open
                // on it.
                using (var cmd = new NpgsqlCommand(selectAtuaisSql, conn))
                {
                    cmd.Transaction = transacao;
                    cmd.Parameters.AddWithValue("@idGrupo", elementList.id_grupo_funcional);
                    cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    using (var reader = cmd.ExecuteReader(CommandBehavior.Default))
                    {
                        while (reader.Read())
                        {
                            // Column 0 is gfu_fk_id_login_password, the only selected column.
                            atuais.Add(reader.GetInt32(0));
                        }
                    }
                }

                const string insertUsuarioSql = @"INSERT INTO grupo_funcional_usuario
                                        (gfu_fk_id_grupo_funcional, gfu_fk_id_login_password, gfu_id_usuario, gfu_nivel, gfu_fk_id_company)
                                        VALUES (@idGrupo, @idUsuario, @idGravador, @nivel, @idEmpresaLogada);";

                const string updateNivelSql = @"UPDATE grupo_funcional_usuario
                                        SET gfu_nivel = @nivel
                                        WHERE gfu_fk_id_grupo_funcional = @idGrupo
                                        AND gfu_fk_id_login_password = @idUsuario
                                        AND gfu_fk_id_company = @idEmpresaLogada;";

                // Members in both the dictionary and the current list get their level updated, and
                // dictionary members not yet linked are inserted. Example: current {3, 5} and
                // dictionary {5: 2, 8: 1} give an update of 5 to level 2, an insert of 8 at level
                // 1, and, in the loop further down, a delete of 3.
                foreach (KeyValuePair<int, int> par in usuariosNiveis)
                {
                    // List.Contains scans the whole list, which is fine for the size of one
                    // group's membership.
                    if (atuais.Contains(par.Key))
                    {
                        using (var cmd = new NpgsqlCommand(updateNivelSql, conn))
                        {
                            cmd.Transaction = transacao;
                            cmd.Parameters.AddWithValue("@idGrupo", elementList.id_grupo_funcional);
                            cmd.Parameters.AddWithValue("@idUsuario", par.Key);
                            cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                            cmd.Parameters.AddWithValue("@nivel", par.Value);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        // New links record the session user as gfu_id_usuario; the update branch
                        // above leaves that value as it was.
                        using (var cmd = new NpgsqlCommand(insertUsuarioSql, conn))
                        {
                            cmd.Transaction = transacao;
                            cmd.Parameters.AddWithValue("@idGrupo", elementList.id_grupo_funcional);
                            cmd.Parameters.AddWithValue("@idUsuario", par.Key);
                            cmd.Parameters.AddWithValue("@idGravador", gv.GlobalVariables.idUsuarioLogado);
                            cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                            cmd.Parameters.AddWithValue("@nivel", par.Value);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }

                const string deleteUsuarioSql = @"DELETE FROM grupo_funcional_usuario
                                        WHERE gfu_fk_id_grupo_funcional = @idGrupo
                                        AND gfu_fk_id_login_password = @idUsuario
                                        AND gfu_fk_id_company = @idEmpresaLogada;";

                // Runs after the insert and update loop: a current member whose id is not a key in
                // the dictionary is deleted.
                foreach (int idAtual in atuais)
                {
                    if (!usuariosNiveis.ContainsKey(idAtual))
                    {
                        using (var cmd = new NpgsqlCommand(deleteUsuarioSql, conn))
                        {
                            cmd.Transaction = transacao;
                            cmd.Parameters.AddWithValue("@idGrupo", elementList.id_grupo_funcional);
                            cmd.Parameters.AddWithValue("@idUsuario", idAtual);
                            cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }

                // All updates, inserts and deletes are committed together; any NpgsqlException
                // before this point undoes them all, including the name change.
                transacao.Commit();
                retorno = true;
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao alterar grupo funcional");
                // The rollback is attempted only when the transaction was started; a failed
                // rollback is shown without hiding the first error, and the method returns false.
                if (transacao != null)
                {
                    try { transacao.Rollback(); }
                    catch (NpgsqlException eR) { ErroHelper.Mostrar(eR, "Erro ao reverter transacao"); }
                }
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return retorno;
        }

        /// <summary>
        /// Marca grupo funcional como excluido.
        /// </summary>
        public bool excluirGrupoFuncional(int idGrupoFuncional)
        {
            // True when the UPDATE matched a row of the session company, even if the group was
            // already marked deleted.
            bool retorno = false;

            // Soft delete: the row and its member links stay in place; only gf_excluir changes,
            // which removes the group from the duplicate name check but not from the page and
            // count queries.
            string query = @"UPDATE grupo_funcional
                              SET gf_excluir = 1
                              WHERE id_grupo_funcional = @id
                                AND gf_fk_id_company = @idEmpresaLogada;";

            try
            {
                var com = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                com.Parameters.AddWithValue("@id", idGrupoFuncional);
                com.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                retorno = com.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao excluir grupo funcional");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // Returns false both when no row matched and after a caught NpgsqlException.
            return retorno;
        }

        /// <summary>
        /// Recupera um grupo funcional excluido.
        /// </summary>
        public bool recuperarExcluidoGrupoFuncional(int idGrupoFuncional)
        {
            // True when a row of the session company matched, whether or not it was marked deleted
            // before.
            bool retorno = false;

            // Sets gf_excluir back to 0 and leaves the name unchanged, so the restored name counts
            // again in fa_VerificaDuplicadoGrupoFuncional.
            string query = @"UPDATE grupo_funcional
                              SET gf_excluir = 0
                              WHERE id_grupo_funcional = @id
                                AND gf_fk_id_company = @idEmpresaLogada;";

            try
            {
                var com = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                com.Parameters.AddWithValue("@id", idGrupoFuncional);
                com.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                retorno = com.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao recuperar grupo funcional excluido");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return retorno;
        }

        /// <summary>
        /// Recupera o grupo funcional excluido e renomeia em uma unica operacao.
        /// </summary>
        public bool recuperarExcluidoComNovoNomeGrupoFuncional(int idGrupoFuncional, string novoNome)
        {
            // True when the single UPDATE matched a row of the session company.
            bool retorno = false;

            // Clearing the deleted flag and setting the new name in one statement means the group
            // is never restored under its old name, not even for a moment.
            string query = @"UPDATE grupo_funcional
                              SET gf_excluir = 0,
                                  gf_nome_grupo_funcional = @novoNome
                              WHERE id_grupo_funcional = @id
                                AND gf_fk_id_company = @idEmpresaLogada;";

            try
            {
                var com = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                // The new name is stored exactly as given; this method does not check it against
                // other groups itself.
                com.Parameters.AddWithValue("@novoNome", novoNome);
                com.Parameters.AddWithValue("@id", idGrupoFuncional);
                com.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                retorno = com.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao recuperar grupo funcional com nuevo nombre");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return retorno;
        }

        /// <summary>
        /// Exclui o grupo funcional permanentemente, apos validar vinculos internos.
        /// </summary>
        public bool excluirPermanenteGrupoFuncional(int idGrupoFuncional)
        {
            // Passes the table name, key column, group id and two static members of
            // frmGrupoFuncional to complexClass().excluirPermanenteComGuardaVinculos, which makes
            // the decision; this method neither opens nor closes mConexion.
            var resultado = new complexClass().excluirPermanenteComGuardaVinculos(
                "grupo_funcional",
                "id_grupo_funcional",
                idGrupoFuncional,
                frmGrupoFuncional._mapaVinculosInternosGrupoFuncional,
                frmGrupoFuncional._associacoesExclusaoGrupoFuncional);
            // Any status other than StatusExclusaoPermanente.Sucesso gives false, so the caller
            // does not learn which other status was returned.
            return resultado.Status == StatusExclusaoPermanente.Sucesso;
        }

    }
}
