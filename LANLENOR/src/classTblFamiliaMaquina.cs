/*
 * Reads and writes machine-family rows in the PostgreSQL table familia_maquina, scoping queries
 * and writes to the company of the logged-in user held in gv.GlobalVariables. Deletion is a soft
 * flag: excluir sets fmaq_excluir to 1, and the two recover methods set it back to 0, one of them
 * also renaming the row. fa_VerificaDuplicadoFamiliaMaquinaAtivo checks for name clashes only
 * among rows still flagged 0. The listing methods join each family to its creating login's access
 * area, group and post, and consultaTotal and consultaPaginada share consulta's joins and filter
 * so a count matches the pages. Each database method takes the connection from the shared
 * mConexion and closes it in its finally block.
 */
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace LANLENOR
{
    /// <summary>
    /// Each public database method builds its own command, runs it and closes the shared connection
    /// before returning, so no call order is needed between them.
    /// </summary>
    internal class classTblFamiliaMaquina
    {
        /// <summary>
        /// Connection helper shared by every query; each method fetches the connection from it and
        /// closes it afterwards.
        /// </summary>
        private ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// Result list used by consulta and consulta___, which each assign a fresh list on every
        /// call, so a list returned earlier is not cleared by a later query.
        /// </summary>
        private List<GetSetGlobal> vGetSetG;
        public classTblFamiliaMaquina()
        {
            // A new helper per instance, so separate instances of this class do not share a
            // connection object.
            this.mConexion = new ConexionNpgsqlPostgreSQL();
            this.vGetSetG = new List<GetSetGlobal>();
        }

        /// <summary>
        /// Appends one grid row from a loaded item; the grid's columns must be in this order: id,
        /// name, comment, area, post, group. Post comes before group here, the reverse of the order
        /// the listings read them. Items from consultarFamiliaMaquinaPorId have no access ids
        /// loaded.
        /// </summary>
        public void AdicionarLinhaAoDataGridView(DataGridView dgvDatos, GetSetGlobal vGetSetGItem)
        {
            dgvDatos.Rows.Add(vGetSetGItem.id_familia_maquina,
                vGetSetGItem.fmaq_nome,
                vGetSetGItem.fmaq_comentario,
                vGetSetGItem.id_area_acesso,
                vGetSetGItem.id_posto_acesso,
                vGetSetGItem.id_grupo_acesso);
        }

        /// <summary>
        /// Inserts a new family as not deleted and active, recording the logged-in user and company
        /// as owners, and returns true when a row was inserted. There is no catch, so a database
        /// error reaches the caller after the connection is closed.
        /// </summary>
        public bool agregar(GetSetGlobal elementList)

        {
            // Flag values: 0 means not deleted and 1 means active; the duplicate check looks for
            // rows with fmaq_excluir 0.
            int excluir = 0;
            int ativar = 1;

            // The login id stored here is what the listing joins use to find the access area,
            // group and post, so the family is listed only if that login has all three.
            NpgsqlCommand Insert = new NpgsqlCommand("INSERT INTO " +
              "familia_maquina (fmaq_nome, fmaq_comentario, fmaq_excluir, fmaq_ativo, fmaq_fk_id_login_password, fmaq_fk_id_company) " +
              "values (@fmaq_nome, @fmaq_comentario, @fmaq_excluir, @fmaq_ativo, @fmaq_fk_id_login_password, @fmaq_fk_id_company);", mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@fmaq_nome", elementList.fmaq_nome),
                    new NpgsqlParameter("@fmaq_comentario", elementList.fmaq_comentario),
                    new NpgsqlParameter("@fmaq_excluir", excluir),
                    new NpgsqlParameter("@fmaq_ativo", ativar),
                    new NpgsqlParameter("@fmaq_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado),
                    new NpgsqlParameter("@fmaq_fk_id_company", gv.GlobalVariables.id_empresaUsuarioLogado)
                }
            };

            try
            {
                // ExecuteNonQuery returns the affected-row count, so a single-row insert yields 1
                // and therefore true.
                return Insert.ExecuteNonQuery() > 0;
            }
            finally
            {
                // Closing in finally releases the connection even when ExecuteNonQuery throws.
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Updates the name and comment of one family in the current company. An unknown id, or an
        /// id belonging to another company, matches no row and returns false. Errors reach the
        /// caller after the connection is closed.
        /// </summary>
        public bool alterar(GetSetGlobal elementList)
        {
            // A message containing the name is shown before the update runs; if the name is null,
            // the ToString call throws here before any database work.
            MessageBox.Show(Class.LanguageManager.T("")
                + elementList.fmaq_nome.ToString());
            NpgsqlCommand Insert = new NpgsqlCommand(" UPDATE familia_maquina SET fmaq_nome = @fmaq_nome, fmaq_comentario = @fmaq_comentario" +
                 " WHERE id_familia_maquina = @id_familia_maquina AND fmaq_fk_id_company = @idEmpresaLogada", mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@id_familia_maquina", elementList.id_familia_maquina)
                }
            };
            // Npgsql binds these named parameters by name, so adding them after the constructor,
            // in a different order from the SQL, still matches each placeholder.
            Insert.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
            Insert.Parameters.Add(new NpgsqlParameter("@fmaq_nome", elementList.fmaq_nome));
            Insert.Parameters.Add(new NpgsqlParameter("@fmaq_comentario", elementList.fmaq_comentario));

            try
            {
                return Insert.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Soft-deletes a family by setting fmaq_excluir to 1 instead of removing the row, so the
        /// recover methods can bring it back. Returns false if no row in the current company has
        /// that id.
        /// </summary>
        public bool excluir(GetSetGlobal elementList)
        {
            int excluir = 1;

            // The message is shown before the update runs, whatever the outcome turns out to be.
            MessageBox.Show(Class.LanguageManager.T("mb_79194a921a"));

            NpgsqlCommand Insert = new NpgsqlCommand(" UPDATE familia_maquina SET fmaq_excluir = @excluir" +
                " WHERE id_familia_maquina = @id_familia_maquina AND fmaq_fk_id_company = @idEmpresaLogada", mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@excluir", excluir),
                    new NpgsqlParameter("@id_familia_maquina", elementList.id_familia_maquina)
                }
            };
            // The company condition stops an id from another company from changing that company's
            // row.
            Insert.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

            try
            {
                return Insert.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Obtiene una familia de maquina por su ID (incluye excluidas).
        /// </summary>
        public GetSetGlobal consultarFamiliaMaquinaPorId(int idFamiliaMaquina)
        {
            // Stays null when no row matches or when a database error is caught, so callers must
            // check for null.
            GetSetGlobal resultado = null;

            // There is no fmaq_excluir filter, so soft-deleted families are returned too, and the
            // caller reads fmaq_excluir to tell them apart.
            string sqlSelect = @"SELECT
                                  familia_maquina.id_familia_maquina,
                                  familia_maquina.fmaq_nome,
                                  familia_maquina.fmaq_comentario,
                                  familia_maquina.fmaq_ativo,
                                  familia_maquina.fmaq_excluir
                                FROM familia_maquina
                                WHERE familia_maquina.id_familia_maquina = @id
                                  AND familia_maquina.fmaq_fk_id_company = @idEmpresaLogada";

            NpgsqlDataReader leitura = null;

            try
            {
                NpgsqlCommand consulta = new NpgsqlCommand(sqlSelect);
                consulta.Connection = this.mConexion.getConexionPostgreSQL();
                consulta.Parameters.AddWithValue("@id", idFamiliaMaquina);
                consulta.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                leitura = consulta.ExecuteReader(CommandBehavior.Default);

                // The id identifies one family, so only the first row, if any, is read.
                if (leitura.Read())
                {
                    resultado = new GetSetGlobal();
                    // GetOrdinal looks columns up by name, so reordering the SELECT list does not
                    // break these reads.
                    resultado.id_familia_maquina = leitura.GetInt32(leitura.GetOrdinal("id_familia_maquina"));
                    // A null name or comment becomes an empty string; ativo and excluir are read
                    // as integers with no null check.
                    resultado.fmaq_nome = leitura.IsDBNull(leitura.GetOrdinal("fmaq_nome")) ? "" : leitura.GetString(leitura.GetOrdinal("fmaq_nome"));
                    resultado.fmaq_comentario = leitura.IsDBNull(leitura.GetOrdinal("fmaq_comentario")) ? "" : leitura.GetString(leitura.GetOrdinal("fmaq_comentario"));
                    resultado.fmaq_ativo = leitura.GetInt32(leitura.GetOrdinal("fmaq_ativo"));
                    resultado.fmaq_excluir = leitura.GetInt32(leitura.GetOrdinal("fmaq_excluir"));
                }

                leitura.Close();
            }
            catch (NpgsqlException erro)
            {
                // Only NpgsqlException is caught and shown; other exceptions propagate after
                // finally closes the connection.
                ErroHelper.Mostrar(erro, "Erro ao consultar familia de maquina");
            }
            finally
            {
                this.mConexion.closeConexionPostgreSQL();
            }

            return resultado;
        }

        /// <summary>
        /// Verifica se ja existe uma familia de maquina ATIVA (fmaq_excluir = 0) com o mesmo nome na empresa.
        /// Exclui opcionalmente um ID para edicao.
        /// </summary>
        public bool fa_VerificaDuplicadoFamiliaMaquinaAtivo(int idFamiliaMaquinaIgnorar, string nomeFamiliaMaquina)
        {
            bool duplicado = false;

            // Both sides pass through the database function f_norm_texto, so any names that
            // function maps to the same value count as duplicates. Only rows with fmaq_excluir 0
            // count, so a soft-deleted family with the same name does not block a new one.
            string sqlSelect = @"SELECT COUNT(*)
                                FROM familia_maquina
                                WHERE f_norm_texto(familia_maquina.fmaq_nome) = f_norm_texto(@nome)
                                  AND familia_maquina.fmaq_fk_id_company = @idEmpresa
                                  AND familia_maquina.fmaq_excluir = 0";

            // When editing, pass the row's own id so it is not counted as its own duplicate; for a
            // new family pass 0 or less. Example: editing id 7 named "Prensa" with no other active
            // "Prensa" gives COUNT 0 and false.
            if (idFamiliaMaquinaIgnorar > 0)
            {
                sqlSelect = sqlSelect + " AND familia_maquina.id_familia_maquina != @idIgnorar";
            }

            try
            {
                NpgsqlCommand consulta = new NpgsqlCommand(sqlSelect);
                consulta.Connection = this.mConexion.getConexionPostgreSQL();
                consulta.Parameters.AddWithValue("@nome", nomeFamiliaMaquina);
                consulta.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                // The parameter is added only when the clause was appended, so the SQL and its
                // parameters stay in step.
                if (idFamiliaMaquinaIgnorar > 0)
                {
                    consulta.Parameters.AddWithValue("@idIgnorar", idFamiliaMaquinaIgnorar);
                }

                // COUNT returns a bigint, which is converted here; any count above zero means a
                // clash.
                duplicado = Convert.ToInt32(consulta.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Mostrar(erro, "Erro ao verificar duplicidade de familia de maquina");
                duplicado = true; // por seguranca, assume duplicado em caso de erro
            }
            finally
            {
                this.mConexion.closeConexionPostgreSQL();
            }

            return duplicado;
        }

        /// <summary>
        /// Recupera una familia de maquina excluida (marca fmaq_excluir = 0) manteniendo el mismo nombre.
        /// </summary>
        public bool recuperarExcluidoFamiliaMaquina(int idFamiliaMaquina)
        {
            // Stays false when no row matched or when an error was caught and shown.
            bool recuperado = false;
            // Only the deleted flag changes. The stored name is kept as it is, and this method
            // runs no duplicate check.
            string sqlUpdate = @"UPDATE familia_maquina
                              SET fmaq_excluir = 0
                              WHERE id_familia_maquina = @id
                                AND fmaq_fk_id_company = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand comando = new NpgsqlCommand(sqlUpdate, this.mConexion.getConexionPostgreSQL());
                comando.Parameters.AddWithValue("@id", idFamiliaMaquina);
                comando.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                recuperado = comando.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Mostrar(erro, "Erro ao recuperar familia de maquina excluida");
            }
            finally
            {
                this.mConexion.closeConexionPostgreSQL();
            }

            return recuperado;
        }

        /// <summary>
        /// Recupera una familia de maquina excluida actualizando el nombre con el sufijo asignado.
        /// </summary>
        public bool recuperarExcluidoComNovoNomeFamiliaMaquina(int idFamiliaMaquina, string novoNome)
        {
            bool recuperado = false;
            // The flag and the new name change in one statement, so the row never becomes active
            // under its old name. novoNome is stored exactly as passed.
            string sqlUpdate = @"UPDATE familia_maquina
                              SET fmaq_excluir = 0,
                                  fmaq_nome = @novoNome
                              WHERE id_familia_maquina = @id
                                AND fmaq_fk_id_company = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand comando = new NpgsqlCommand(sqlUpdate, this.mConexion.getConexionPostgreSQL());
                comando.Parameters.AddWithValue("@novoNome", novoNome);
                comando.Parameters.AddWithValue("@id", idFamiliaMaquina);
                comando.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                recuperado = comando.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Mostrar(erro, "Erro ao recuperar familia de maquina con nuevo nombre");
            }
            finally
            {
                this.mConexion.closeConexionPostgreSQL();
            }

            return recuperado;
        }

        /// <summary>
        /// Returns all families of the current company, newest id first, optionally filtered.
        /// Soft-deleted and inactive rows are included with their flags loaded. On a caught
        /// database error it returns the rows read before the failure.
        /// </summary>
        public List<GetSetGlobal> consulta(string filtro)
        {
            vGetSetG = new List<GetSetGlobal>();

            int excluir = 0;
            int ativar = 1;

            // Inner joins mean a family appears only if its creating login exists and has an
            // access area, group and post; otherwise the family is left out of the result.
            string sqlSelect =
                @"SELECT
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

            NpgsqlDataReader reader = null;
            try
            {

                // Only an exact empty string skips the text match. A null filter takes the
                // filtered branch, where the pattern becomes "%%", which matches every row because
                // the id cast to text is never null.
                if (filtro != "")
                {
                    // The filter is a substring match on the id as text, the name or the comment.
                    // Example: filtro "12" becomes "%12%" and matches ids 12, 112 or 120 and any
                    // name containing 12. PostgreSQL LIKE is case-sensitive, so "prensa" does not
                    // match "Prensa".
                    sqlSelect += " WHERE\n                                 (CAST(familia_maquina.id_familia_maquina AS TEXT) LIKE @filtro OR familia_maquina.fmaq_nome LIKE @filtro OR familia_maquina.fmaq_comentario LIKE @filtro) \n                                 AND familia_maquina.fmaq_fk_id_company = @idEmpresa\n                                 ORDER BY familia_maquina.id_familia_maquina DESC";
                }
                else
                {
                    sqlSelect += " WHERE familia_maquina.fmaq_fk_id_company = @idEmpresa\n                                    ORDER BY familia_maquina.id_familia_maquina DESC";
                }

                NpgsqlCommand ConsultarLocalizacao = new NpgsqlCommand(sqlSelect)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                // The wildcards are added here, so callers pass plain text; a % or _ inside filtro
                // is not escaped and acts as a LIKE wildcard.
                ConsultarLocalizacao.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                ConsultarLocalizacao.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                ConsultarLocalizacao.Parameters.AddWithValue("@excluir", excluir);
                ConsultarLocalizacao.Parameters.AddWithValue("@ativar", ativar);

                reader = ConsultarLocalizacao.ExecuteReader(CommandBehavior.Default);

                while (reader.Read())
                {
                    GetSetGlobal vGetSetGItem = new GetSetGlobal();
                    vGetSetGItem.id_familia_maquina = reader.GetInt32(reader.GetOrdinal("id_familia_maquina"));
                    // The name is read with no null check, so the column is expected to hold a
                    // value; the comment falls back to an empty string.
                    vGetSetGItem.fmaq_nome = reader.GetString(reader.GetOrdinal("fmaq_nome"));
                    vGetSetGItem.fmaq_comentario = reader.IsDBNull(reader.GetOrdinal("fmaq_comentario")) ? "" : reader.GetString(reader.GetOrdinal("fmaq_comentario"));
                    vGetSetGItem.fmaq_excluir = reader.GetInt32(reader.GetOrdinal("fmaq_excluir"));
                    vGetSetGItem.fmaq_ativo = reader.GetInt32(reader.GetOrdinal("fmaq_ativo"));
                    // These access ids come from the creating login's joined rows, not from the
                    // family table itself.
                    vGetSetGItem.id_area_acesso = reader.GetInt32(reader.GetOrdinal("id_area_acesso"));
                    vGetSetGItem.id_grupo_acesso = reader.GetInt32(reader.GetOrdinal("id_grupo_acesso"));
                    vGetSetGItem.id_posto_acesso = reader.GetInt32(reader.GetOrdinal("id_posto_acesso"));
                    vGetSetG.Add(vGetSetGItem);
                }

                reader.Close();
            }
            catch (NpgsqlException err)
            {
                // The error is shown to the user instead of thrown, so the caller sees it only as
                // a shorter or empty list.
                ErroHelper.Mostrar(err);
            }
            finally
            {
                this.mConexion.closeConexionPostgreSQL();
            }
            return vGetSetG;
        }

        /// <summary>
        /// Counts the rows that consulta and consultaPaginada list for the same filter, using the
        /// same joins and WHERE clause, so the total can size the pages. Returns 0 when nothing
        /// comes back or an error is caught.
        /// </summary>
        public int consultaTotal(string filtro)
        {
            int excluir = 0;
            int ativar = 1;
            int total = 0;

            string sqlCount = @"SELECT COUNT(*)
                                FROM login_password
                                  INNER JOIN familia_maquina ON familia_maquina.fmaq_fk_id_login_password = login_password.id_login_password
                                  INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso
                                  INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                  INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso";

            try
            {
                if (filtro != "")
                {
                    sqlCount += @" WHERE
                                 (CAST(familia_maquina.id_familia_maquina AS TEXT) LIKE @filtro OR familia_maquina.fmaq_nome LIKE @filtro OR familia_maquina.fmaq_comentario LIKE @filtro)
                                 AND familia_maquina.fmaq_fk_id_company = @idEmpresa";
                }
                else
                {
                    // This is the same company-only condition as the listings, minus ORDER BY,
                    // which COUNT does not need.
                    sqlCount += @" WHERE familia_maquina.fmaq_fk_id_company = @idEmpresa";
                }

                NpgsqlCommand consulta = new NpgsqlCommand(sqlCount)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                consulta.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                consulta.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                consulta.Parameters.AddWithValue("@excluir", excluir);
                consulta.Parameters.AddWithValue("@ativar", ativar);

                // COUNT yields one row, but the null and DBNull check keeps total at 0 if no value
                // comes back.
                object resultado = consulta.ExecuteScalar();
                if (resultado != null && resultado != DBNull.Value)
                {
                    total = Convert.ToInt32(resultado);
                }
            }
            catch (NpgsqlException err)
            {
                ErroHelper.Mostrar(err);
            }
            finally
            {
                this.mConexion.closeConexionPostgreSQL();
            }

            return total;
        }

        /// <summary>
        /// Returns one page of the same listing as consulta, in descending id order. Example: limit
        /// 20 and offset 40 skip the 40 newest matching rows and return rows 41 to 60. An offset
        /// past the total returns an empty list. It uses a local list, so the field vGetSetG is
        /// left untouched.
        /// </summary>
        public List<GetSetGlobal> consultaPaginada(string filtro, int limit, int offset)
        {
            int excluir = 0;
            int ativar = 1;
            List<GetSetGlobal> resultados = new List<GetSetGlobal>();

            string sqlSelect =
                @"SELECT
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

            NpgsqlDataReader reader = null;
            try
            {
                if (filtro != "")
                {
                    sqlSelect += " WHERE\n                                 (CAST(familia_maquina.id_familia_maquina AS TEXT) LIKE @filtro OR familia_maquina.fmaq_nome LIKE @filtro OR familia_maquina.fmaq_comentario LIKE @filtro) \n                                 AND familia_maquina.fmaq_fk_id_company = @idEmpresa\n                                 ORDER BY familia_maquina.id_familia_maquina DESC";
                }
                else
                {
                    sqlSelect += " WHERE familia_maquina.fmaq_fk_id_company = @idEmpresa\n                                    ORDER BY familia_maquina.id_familia_maquina DESC";
                }

                // LIMIT and OFFSET come after ORDER BY, so pages follow the id order and stay
                // consistent as long as no rows are added or removed between calls.
                sqlSelect += " LIMIT @limit OFFSET @offset";

                NpgsqlCommand ConsultarLocalizacao = new NpgsqlCommand(sqlSelect)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                ConsultarLocalizacao.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                ConsultarLocalizacao.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                ConsultarLocalizacao.Parameters.AddWithValue("@excluir", excluir);
                ConsultarLocalizacao.Parameters.AddWithValue("@ativar", ativar);
                ConsultarLocalizacao.Parameters.AddWithValue("@limit", limit);
                ConsultarLocalizacao.Parameters.AddWithValue("@offset", offset);

                reader = ConsultarLocalizacao.ExecuteReader(CommandBehavior.Default);

                while (reader.Read())
                {
                    GetSetGlobal vGetSetGItem = new GetSetGlobal();
                    vGetSetGItem.id_familia_maquina = reader.GetInt32(reader.GetOrdinal("id_familia_maquina"));
                    vGetSetGItem.fmaq_nome = reader.GetString(reader.GetOrdinal("fmaq_nome"));
                    vGetSetGItem.fmaq_comentario = reader.IsDBNull(reader.GetOrdinal("fmaq_comentario")) ? "" : reader.GetString(reader.GetOrdinal("fmaq_comentario"));
                    vGetSetGItem.fmaq_excluir = reader.GetInt32(reader.GetOrdinal("fmaq_excluir"));
                    vGetSetGItem.fmaq_ativo = reader.GetInt32(reader.GetOrdinal("fmaq_ativo"));
                    vGetSetGItem.id_area_acesso = reader.GetInt32(reader.GetOrdinal("id_area_acesso"));
                    vGetSetGItem.id_grupo_acesso = reader.GetInt32(reader.GetOrdinal("id_grupo_acesso"));
                    vGetSetGItem.id_posto_acesso = reader.GetInt32(reader.GetOrdinal("id_posto_acesso"));
                    resultados.Add(vGetSetGItem);
                }

                reader.Close();
            }
            catch (NpgsqlException err)
            {
                ErroHelper.Mostrar(err);
            }
            finally
            {
                this.mConexion.closeConexionPostgreSQL();
            }
            return resultados;
        }

        /// <summary>
        /// Another listing that, like consulta, replaces the field vGetSetG with a new list and
        /// returns it.
        /// </summary>
        public List<GetSetGlobal> consulta___(string filtro)
        {
            vGetSetG = new List<GetSetGlobal>();

            int excluir = 0;
            int ativar = 1;

            string sqlSelect =
                @"SELECT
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

            NpgsqlDataReader reader = null;
            try
            {
                if (filtro != "")
                {
                    sqlSelect = sqlSelect + " WHERE  (company.id_company LIKE @filtro " +
                        "OR AND familia_maquina.fmaq_ativo LIKE @filtro) " +
                        " company.id_company = '" + gv.GlobalVariables.id_empresaUsuarioLogado + "' AND familia_maquina.fmaq_ativo = @ativar " +
                        " AND familia_maquina.fmaq_excluir = @excluir ORDER BY familia_maquina.id_familia_maquina DESC ";
                }
                else
                {
                    // With no filter, this branch lists only rows that are active and not marked
                    // deleted, whereas consulta lists rows with any flag values.
                    sqlSelect += String.Format(" WHERE familia_maquina.fmaq_fk_id_company = {0}\n" +
                                    "                                    AND familia_maquina.fmaq_excluir = {1}\n" +
                                    "                                    AND familia_maquina.fmaq_ativo = {2}\n" +
                                    "                                    ORDER BY familia_maquina.id_familia_maquina DESC", gv.GlobalVariables.id_empresaUsuarioLogado, excluir, ativar);
                }

                NpgsqlCommand ConsultarLocalizacao = new NpgsqlCommand(sqlSelect)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters =
                    {
                        new NpgsqlParameter("@excluir", excluir),
                        new NpgsqlParameter("@ativar", ativar),
                        new NpgsqlParameter("@filtro", "%" + filtro + "%")
                    }
                };

                reader = ConsultarLocalizacao.ExecuteReader(CommandBehavior.Default);

                while (reader.Read())
                {
                    // Only the family's own columns are loaded here, so items from this method
                    // carry no area, post or group ids for AdicionarLinhaAoDataGridView.
                    GetSetGlobal vGetSetGItem = new GetSetGlobal();
                    vGetSetGItem.id_familia_maquina = reader.GetInt32(reader.GetOrdinal("id_familia_maquina"));
                    vGetSetGItem.fmaq_nome = reader.GetString(reader.GetOrdinal("fmaq_nome"));
                    vGetSetGItem.fmaq_comentario = reader.GetString(reader.GetOrdinal("fmaq_comentario"));
                    vGetSetGItem.fmaq_excluir = reader.GetInt32(reader.GetOrdinal("fmaq_excluir"));
                    vGetSetGItem.fmaq_ativo = reader.GetInt32(reader.GetOrdinal("fmaq_ativo"));
                    vGetSetG.Add(vGetSetGItem);
                }

                reader.Close();
            }
            catch (NpgsqlException err)
            {
                ErroHelper.Mostrar(err);
            }
            finally
            {
                this.mConexion.closeConexionPostgreSQL();
            }
            return vGetSetG;
        }
    }
}
