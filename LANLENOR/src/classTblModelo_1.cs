/*
 * Reads and writes rows of the PostgreSQL table familia_maquina and copies a record into a
 * DataGridView row. Every database method gets a connection from the one ConexionNpgsqlPostgreSQL
 * held by the instance, runs a single parameterized command and closes the connection in finally,
 * so no call depends on another having run first. Inserts, duplicate checks and listings take the
 * company, and inserts also the user, from GlobalVariables. Deletion only sets fmaq_excluir to 1;
 * the two recovery methods set it back to 0. consultaTotal and consultaPaginada use the same joins
 * and WHERE, so a row count and the pages built from it describe the same set.
 */
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using gv;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LANLENOR
{
    class classTblModelo_1
    {

        /// <summary>
        /// Shared by every method; each one opens it with getConexionPostgreSQL and closes it in
        /// its own finally block, so the connection is never left open between calls.
        /// </summary>
        private ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// consulta and consulta___ each assign a new list here and return that same list, so a
        /// later call replaces the field without altering a list a caller already holds.
        /// </summary>
        private List<GetSetGlobal> vGetSetG;

        public classTblModelo_1()
        {
            mConexion = new ConexionNpgsqlPostgreSQL();
            vGetSetG = new List<GetSetGlobal>();
        }


        /// <summary>
        /// Values are added by position, so the grid must have its columns in this order: family
        /// id, name, comment, area id, post id, group id. Note that posto comes before grupo here,
        /// unlike the SELECT order.
        /// </summary>
        public void AdicionarLinhaAoDataGridView(DataGridView dgvDatos, GetSetGlobal vGetSetGItem)
        {
            dgvDatos.Rows.Add(
                vGetSetGItem.id_familia_maquina,
                vGetSetGItem.fmaq_nome,
                vGetSetGItem.fmaq_comentario,
                vGetSetGItem.id_area_acesso,
                vGetSetGItem.id_posto_acesso,
                vGetSetGItem.id_grupo_acesso
            );
        }

        /// <summary>
        /// Returns true when the INSERT reports at least one affected row. There is no catch here,
        /// so an NpgsqlException reaches the caller after finally has closed the connection.
        /// </summary>
        public bool agregar(GetSetGlobal elementList)
        {
            // Every new family starts not deleted (0) and active (1); the other methods compare
            // against these same 0/1 values.
            int vExcluir = 0;
            int vAtivar = 1;

            string sql = "INSERT INTO familia_maquina (fmaq_nome, fmaq_comentario, fmaq_excluir, fmaq_ativo, fmaq_fk_id_login_password, fmaq_fk_id_company) values (@fmaq_nome, @fmaq_comentario, @fmaq_excluir, @fmaq_ativo, @fmaq_fk_id_login_password, @fmaq_fk_id_company);";
			NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());

			cmd.Parameters.Add(new NpgsqlParameter("@fmaq_nome", elementList.fmaq_nome));
            cmd.Parameters.Add(new NpgsqlParameter("@fmaq_comentario", elementList.fmaq_comentario));
            cmd.Parameters.Add(new NpgsqlParameter("@fmaq_excluir", vExcluir));
            cmd.Parameters.Add(new NpgsqlParameter("@fmaq_ativo", vAtivar));
            // Owner user and company come from the logged-in session, not from elementList, so a
            // record can only be created for the current company.
            cmd.Parameters.Add(new NpgsqlParameter("@fmaq_fk_id_login_password", GlobalVariables.idUsuarioLogado));
            cmd.Parameters.Add(new NpgsqlParameter("@fmaq_fk_id_company", GlobalVariables.id_empresaUsuarioLogado));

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
        /// Changes only name and comment of the row whose id matches; company, owner, fmaq_excluir
        /// and fmaq_ativo stay as they are. Returns false when no row has that id.
        /// </summary>
        public bool alterar(GetSetGlobal elementList)
        {
            // A message box is shown before each update, and ToString is called on fmaq_nome, so
            // the name must not be null when this method is called.
            MessageBox.Show(LanguageManager.T("") + elementList.fmaq_nome.ToString());
            string sql = " UPDATE familia_maquina SET fmaq_nome = @fmaq_nome, fmaq_comentario = @fmaq_comentario WHERE id_familia_maquina = @id_familia_maquina";
			NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());

			cmd.Parameters.Add(new NpgsqlParameter("@id_familia_maquina", elementList.id_familia_maquina));
            cmd.Parameters.Add(new NpgsqlParameter("@fmaq_nome", elementList.fmaq_nome));
            cmd.Parameters.Add(new NpgsqlParameter("@fmaq_comentario", elementList.fmaq_comentario));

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
        /// Soft delete: the row stays in the table with fmaq_excluir = 1, which keeps it out of the
        /// duplicate check; recuperarExcluidoRegistro reverses it.
        /// </summary>
        public bool excluir(GetSetGlobal elementList)
        {
            int vExcluir = 1;
            // The message appears before the UPDATE runs, so it is shown even if the update then
            // fails or matches no row.
            MessageBox.Show(LanguageManager.T("mb_79194a921a"));
            string sql = " UPDATE familia_maquina SET fmaq_excluir = @excluir WHERE id_familia_maquina = @id_familia_maquina";
			NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());

			// Parámetros de la consulta
			cmd.Parameters.Add(new NpgsqlParameter("@excluir", vExcluir));
			cmd.Parameters.Add(new NpgsqlParameter("@id_familia_maquina", elementList.id_familia_maquina));

            try
            {
                return cmd.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }



		// =====================================
		// CONSULTAR REGISTROS E EXISTE REGISTROS DUPLICADOS
		// =====================================
		public GetSetGlobal consultarRegistroPorId(int idRegistro)
		{
			// Stays null when no row has the id or when an NpgsqlException is caught, so callers
			// must check for null before use.
			GetSetGlobal registro = null;

			// Only id, name, fmaq_ativo and fmaq_excluir are read; comment and company are left at
			// their defaults in the returned object. The company is not filtered here.
			string sql = @"SELECT
                                  familia_maquina.id_familia_maquina,
                                  familia_maquina.fmaq_nome,
                                  familia_maquina.fmaq_ativo,
                                  familia_maquina.fmaq_excluir
                                FROM familia_maquina
                                WHERE familia_maquina.id_familia_maquina = @id";

			NpgsqlDataReader reader = null;

			try
			{
				NpgsqlCommand cmd = new NpgsqlCommand(sql);
				cmd.Connection = mConexion.getConexionPostgreSQL();
				cmd.Parameters.AddWithValue("@id", idRegistro);

				reader = cmd.ExecuteReader();

				if (reader.Read())
				{
					registro = new GetSetGlobal();
					registro.id_familia_maquina = reader.GetInt32(reader.GetOrdinal("id_familia_maquina"));
					// A NULL name becomes an empty string; the integer columns are read without
					// such a guard.
					registro.fmaq_nome = reader.IsDBNull(reader.GetOrdinal("fmaq_nome")) ? "" : reader.GetString(reader.GetOrdinal("fmaq_nome"));
					registro.fmaq_ativo = reader.GetInt32(reader.GetOrdinal("fmaq_ativo"));
					registro.fmaq_excluir = reader.GetInt32(reader.GetOrdinal("fmaq_excluir"));
				}

				reader.Close();
			}
			catch (NpgsqlException ex)
			{
				ErroHelper.Mostrar(ex, "Erro ao consultar registro");
			}
			finally
			{
				mConexion.closeConexionPostgreSQL();
			}

			return registro;
		}

		/// <summary>
		/// Returns true when another not-deleted family of the logged-in company has the same
		/// normalized name. Pass 0 for idRegistroIgnorar when checking a new record, or the
		/// record's own id when editing, so it does not count as its own duplicate.
		/// </summary>
		public bool fa_VerificaDuplicadoRegistroAtivo(int idRegistroIgnorar, string nomeRegistro)
		{
			bool existeDuplicado = false;

			// Both sides go through the database function f_norm_texto, so any differences that
			// function removes are ignored. Rows with fmaq_excluir = 1 never count, while
			// fmaq_ativo is not checked.
			string sql = @"SELECT COUNT(*)
                                FROM familia_maquina
                                WHERE f_norm_texto(familia_maquina.fmaq_nome) = f_norm_texto(@nome)
                                  AND familia_maquina.fmaq_fk_id_company = @idEmpresa
                                  AND familia_maquina.fmaq_excluir = 0";

			// Example: editing id 7 named "Prensa" appends the id filter, so only other rows
			// called "Prensa" give a count above 0.
			if (idRegistroIgnorar > 0)
			{
				sql += " AND familia_maquina.id_familia_maquina != @idIgnorar";
			}

			try
			{
				NpgsqlCommand cmd = new NpgsqlCommand(sql);
				cmd.Connection = mConexion.getConexionPostgreSQL();
				cmd.Parameters.AddWithValue("@nome", nomeRegistro);
				cmd.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);

				if (idRegistroIgnorar > 0)
				{
					cmd.Parameters.AddWithValue("@idIgnorar", idRegistroIgnorar);
				}

				int count = Convert.ToInt32(cmd.ExecuteScalar());
				existeDuplicado = count > 0;
			}
			catch (NpgsqlException ex)
			{
				ErroHelper.Mostrar(ex, "Erro ao verificar duplicidade");
				// On a database error the result is forced to true, so a caller that blocks saving
				// on duplicates also blocks it when the check could not run.
				existeDuplicado = true;
			}
			finally
			{
				mConexion.closeConexionPostgreSQL();
			}

			return existeDuplicado;
		}

        /// <summary>
        /// Sets fmaq_excluir back to 0 without checking for name clashes;
        /// fa_VerificaDuplicadoRegistroAtivo can be called first to learn whether an active row
        /// already uses the name. Returns false on no matching row or on a caught NpgsqlException.
        /// </summary>
        public bool recuperarExcluidoRegistro(int idRegistro)
        {
            bool sucesso = false;

            string sql = @"UPDATE familia_maquina
                              SET fmaq_excluir = 0
                              WHERE id_familia_maquina = @id;";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@id", idRegistro);

                sucesso = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao recuperar registro excluido");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return sucesso;
        }

        /// <summary>
        /// Restores and renames in one UPDATE, so the row never becomes active under its old name.
        /// The new name is stored as given, with no duplicate check here.
        /// </summary>
        public bool recuperarExcluidoComNovoNomeRegistro(int idRegistro, string novoNome)
        {
            bool sucesso = false;

            string sql = @"UPDATE familia_maquina
                              SET fmaq_excluir = 0,
                                  fmaq_nome = @novoNome
                              WHERE id_familia_maquina = @id;";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@novoNome", novoNome);
                cmd.Parameters.AddWithValue("@id", idRegistro);

                sucesso = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao recuperar registro con nuevo nombre");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return sucesso;
        }

        /// <summary>
        /// Returns every family of the logged-in company whose owner has area, group and post rows,
        /// newest id first. fmaq_excluir and fmaq_ativo are not filtered, so deleted and inactive
        /// rows are listed too, with those flags filled in for the caller.
        /// </summary>
        public List<GetSetGlobal> consulta(string filtro)
        {
            int vExcluir = 0;
            int vAtivar = 1;
            vGetSetG = new List<GetSetGlobal>();

            // The INNER JOINs drop any family whose owning login has no matching area_acesso,
            // grupo_acesso or posto_acesso row.
            string sqlCommand = @"SELECT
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

            // A non-empty filter is matched as a substring of the id as text, the name or the
            // comment. Example: "12" becomes "%12%" and matches ids 12, 112 or 1200 and names
            // containing "12". PostgreSQL LIKE is case-sensitive here.
            if (filtro != "")
            {
                sqlCommand += @" WHERE
                                 (CAST(familia_maquina.id_familia_maquina AS TEXT) LIKE @filtro OR familia_maquina.fmaq_nome LIKE @filtro OR familia_maquina.fmaq_comentario LIKE @filtro) 
                                 AND familia_maquina.fmaq_fk_id_company = @idEmpresa
                                 ORDER BY familia_maquina.id_familia_maquina DESC";
            }
            else
            {
                sqlCommand += @" WHERE familia_maquina.fmaq_fk_id_company = @idEmpresa
                                    ORDER BY familia_maquina.id_familia_maquina DESC";  
            }

            NpgsqlDataReader reader = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sqlCommand);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                // Parameters are added whether or not the SQL refers to them; only @filtro and
                // @idEmpresa appear in the WHERE.
                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                cmd.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@excluir", vExcluir);
                cmd.Parameters.AddWithValue("@ativar", vAtivar);

                reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    GetSetGlobal vGetSet = new GetSetGlobal();
                    vGetSet.id_familia_maquina = reader.GetInt32(reader.GetOrdinal("id_familia_maquina"));
                    vGetSet.fmaq_nome = reader.GetString(reader.GetOrdinal("fmaq_nome"));
                    // A NULL comment becomes an empty string before being stored in the result.
                    vGetSet.fmaq_comentario = reader.IsDBNull(reader.GetOrdinal("fmaq_comentario")) ? "" : reader.GetString(reader.GetOrdinal("fmaq_comentario"));
                    vGetSet.fmaq_excluir = reader.GetInt32(reader.GetOrdinal("fmaq_excluir"));
                    vGetSet.fmaq_ativo = reader.GetInt32(reader.GetOrdinal("fmaq_ativo"));
                    vGetSet.id_area_acesso = reader.GetInt32(reader.GetOrdinal("id_area_acesso"));
                    vGetSet.id_grupo_acesso = reader.GetInt32(reader.GetOrdinal("id_grupo_acesso"));
                    vGetSet.id_posto_acesso = reader.GetInt32(reader.GetOrdinal("id_posto_acesso"));
                    vGetSetG.Add(vGetSet);
                }

                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                // On an NpgsqlException the error is shown and the rows read so far are returned,
                // so a partly filled or empty list is possible.
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vGetSetG;
        }

        /// <summary>
        /// Counts the rows consulta would return for the same filter: same joins, same LIKE
        /// conditions and same company, without ORDER BY. Returns 0 on no rows, on a NULL result or
        /// on a caught NpgsqlException.
        /// </summary>
        public int consultaTotal(string filtro)
        {
            int vExcluir = 0;
            int vAtivar = 1;
            int total = 0;

            string sqlCommand = @"SELECT COUNT(*)
                                FROM login_password
                                  INNER JOIN familia_maquina ON familia_maquina.fmaq_fk_id_login_password = login_password.id_login_password
                                  INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso
                                  INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                  INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso";

            if (filtro != "")
            {
                sqlCommand += @" WHERE
                                 (CAST(familia_maquina.id_familia_maquina AS TEXT) LIKE @filtro OR familia_maquina.fmaq_nome LIKE @filtro OR familia_maquina.fmaq_comentario LIKE @filtro)
                                 AND familia_maquina.fmaq_fk_id_company = @idEmpresa";
            }
            else
            {
                sqlCommand += " WHERE familia_maquina.fmaq_fk_id_company = @idEmpresa";
            }

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sqlCommand);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                cmd.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@excluir", vExcluir);
                cmd.Parameters.AddWithValue("@ativar", vAtivar);

                object result = cmd.ExecuteScalar();
                // COUNT(*) normally yields a number, but the null and DBNull checks keep total at
                // 0 if the scalar comes back empty.
                if (result != null && result != DBNull.Value) { total = Convert.ToInt32(result); }
            }
            catch (NpgsqlException ex) { ErroHelper.Mostrar(ex); }
            finally { mConexion.closeConexionPostgreSQL(); }

            return total;
        }

        /// <summary>
        /// Returns one page of the consulta result. Example: limit 20 and offset 40 skip the 40
        /// highest ids and return the next 20, that is rows 41 to 60 in descending id order.
        /// </summary>
        public List<GetSetGlobal> consultaPaginada(string filtro, int limit, int offset)
        {
            int vExcluir = 0;
            int vAtivar = 1;

            string sqlCommand = @"SELECT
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

            if (filtro != "")
            {
                sqlCommand += @" WHERE
                                 (CAST(familia_maquina.id_familia_maquina AS TEXT) LIKE @filtro OR familia_maquina.fmaq_nome LIKE @filtro OR familia_maquina.fmaq_comentario LIKE @filtro) 
                                 AND familia_maquina.fmaq_fk_id_company = @idEmpresa
                                 ORDER BY familia_maquina.id_familia_maquina DESC";
            }
            else
            {
                sqlCommand += @" WHERE familia_maquina.fmaq_fk_id_company = @idEmpresa
                                    ORDER BY familia_maquina.id_familia_maquina DESC";
            }

            // LIMIT and OFFSET are appended after ORDER BY in both branches, so pages follow the
            // descending id order and do not overlap as long as the data does not change between
            // calls.
            sqlCommand += " LIMIT @limit OFFSET @offset";

            // A new local list is returned here, so unlike consulta this method leaves the
            // vGetSetG field unchanged.
            List<GetSetGlobal> resultados = new List<GetSetGlobal>();
            NpgsqlDataReader reader = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sqlCommand);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                cmd.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@excluir", vExcluir);
                cmd.Parameters.AddWithValue("@ativar", vAtivar);
                cmd.Parameters.AddWithValue("@limit", limit);
                cmd.Parameters.AddWithValue("@offset", offset);

                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    GetSetGlobal vGetSet = new GetSetGlobal();
                    vGetSet.id_familia_maquina = reader.GetInt32(reader.GetOrdinal("id_familia_maquina"));
                    vGetSet.fmaq_nome = reader.GetString(reader.GetOrdinal("fmaq_nome"));
                    vGetSet.fmaq_comentario = reader.IsDBNull(reader.GetOrdinal("fmaq_comentario")) ? "" : reader.GetString(reader.GetOrdinal("fmaq_comentario"));
                    vGetSet.fmaq_excluir = reader.GetInt32(reader.GetOrdinal("fmaq_excluir"));
                    vGetSet.fmaq_ativo = reader.GetInt32(reader.GetOrdinal("fmaq_ativo"));
                    vGetSet.id_area_acesso = reader.GetInt32(reader.GetOrdinal("id_area_acesso"));
                    vGetSet.id_grupo_acesso = reader.GetInt32(reader.GetOrdinal("id_grupo_acesso"));
                    vGetSet.id_posto_acesso = reader.GetInt32(reader.GetOrdinal("id_posto_acesso"));
                    resultados.Add(vGetSet);
                }

                reader.Close();
            }
            catch (NpgsqlException ex) { ErroHelper.Mostrar(ex); }
            finally { mConexion.closeConexionPostgreSQL(); }

            return resultados;
        }

        /// <summary>
        /// Fills only id, name, comment, fmaq_excluir and fmaq_ativo; area, group and post ids stay
        /// at their defaults.
        /// </summary>
        public List<GetSetGlobal> consulta___(string filtro)
        {
            int vExcluir = 0;
            int vAtivar = 1;
            vGetSetG = new List<GetSetGlobal>();

            string sqlCommand = @"SELECT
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

            if (filtro != "")
            {
                sqlCommand += @" WHERE  (company.id_company LIKE @filtro OR AND familia_maquina.fmaq_ativo LIKE @filtro) " + " company.id_company = @idEmpresa AND familia_maquina.fmaq_ativo = @ativar " + " AND familia_maquina.fmaq_excluir = @excluir" + " ORDER BY familia_maquina.id_familia_maquina DESC ";
            }
            else
            {
                // With an empty filter only rows of the logged-in company that are not deleted (0)
                // and active (1) are returned, newest id first.
                sqlCommand += @" WHERE familia_maquina.fmaq_fk_id_company = @idEmpresa
                                    AND familia_maquina.fmaq_excluir = @excluir
                                    AND familia_maquina.fmaq_ativo = @ativar
                                    ORDER BY familia_maquina.id_familia_maquina DESC";
            }

            NpgsqlDataReader reader = null;

            try
            {
                // The object initializer sets the connection and all four parameters before the
                // command runs.
                NpgsqlCommand cmd = new NpgsqlCommand(sqlCommand)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters =
                    {
                        new NpgsqlParameter("@excluir", vExcluir),
                        new NpgsqlParameter("@ativar", vAtivar),
                        new NpgsqlParameter("@filtro", "%" + filtro + "%"),
                        new NpgsqlParameter("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado)
                    }
                };

                reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    GetSetGlobal vGetSet = new GetSetGlobal();
                    vGetSet.id_familia_maquina = reader.GetInt32(reader.GetOrdinal("id_familia_maquina"));
                    vGetSet.fmaq_nome = reader.GetString(reader.GetOrdinal("fmaq_nome"));
                    // The comment is read with no NULL guard, unlike in consulta.
                    vGetSet.fmaq_comentario = reader.GetString(reader.GetOrdinal("fmaq_comentario"));
                    vGetSet.fmaq_excluir = reader.GetInt32(reader.GetOrdinal("fmaq_excluir"));
                    vGetSet.fmaq_ativo = reader.GetInt32(reader.GetOrdinal("fmaq_ativo"));
                    vGetSetG.Add(vGetSet);
                }

                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vGetSetG;
        }

    }
}
