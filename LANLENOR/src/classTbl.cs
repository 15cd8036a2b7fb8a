/*
 * Reads and writes rows of the tipo_maquina table in PostgreSQL through Npgsql, always scoped to
 * the company in gv.GlobalVariables.id_empresaUsuarioLogado. Deleting is a soft delete that sets
 * tima_excluir, and two recovery methods clear that flag again, one of them also renaming the row.
 * A duplicate check lets callers refuse a name that is already in use among non-excluded rows. The
 * list methods share one query shape: consulta returns every match, while consultaTotal and
 * consultaPaginada apply the same joins and filter so a count and a LIMIT/OFFSET page stay
 * consistent. Each method gets the connection from the shared mConexion and closes it in a finally
 * block, whether the command succeeds or throws.
 */
using FontAwesome.Sharp;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace LANLENOR
{
    /// <summary>
    /// Holds one shared connection helper and the list last filled by consulta; it has no other
    /// state, and every query reads the user and company ids from gv.GlobalVariables at the moment
    /// it runs.
    /// </summary>
    internal class classTbl
    {
        //atributos
        private BD.ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// Replaced by a new list at the start of each consulta call and returned from it, so a
        /// list a caller already holds is not cleared or appended to by a later call.
        /// </summary>
        private List<GetSetManagement.GetSetGlobal> vGetSetG;
        //construtor

        public classTbl()
        {
            // Every method below opens its command on this object and closes it in finally, so the
            // connection is not kept open between calls.
            this.mConexion = new BD.ConexionNpgsqlPostgreSQL();
            this.vGetSetG = new List<GetSetManagement.GetSetGlobal>();

        }

        // ------------------ Classe de dados ---------------------
        #region CLASSE DE DADOS

        //metodo para Grava海o de registro
        public bool agregar(GetSetManagement.GetSetGlobal elementList)
        {
            // New rows always start as not excluded (0) and active (1); the caller cannot choose
            // these values through elementList.
            int excluido = 0;
            int ativo = 1;

            // There is no catch here, so an NpgsqlException from the insert, such as a constraint
            // failure, reaches the caller; the finally block still closes the connection.
            try
            {
            // Returns true when at least one row was inserted. The creator's login id and the
            // company id come from the logged-in session, not from elementList.
            return (new NpgsqlCommand("INSERT INTO tipo_maquina (tima_nome, tima_comentario, tima_excluir, tima_ativo, " +
                                                                                          "tima_fk_id_login_senha, tima_fk_id_company) values "+
                                                             "(@tima_nome, @tima_comentario, @tima_excluir, @tima_ativo, " +
                                                                           "@tima_fk_id_login_senha, @tima_fk_id_company);",
                                              mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@tima_nome", elementList.tima_nome),
                    new NpgsqlParameter("@tima_comentario", elementList.tima_comentario),
                    new NpgsqlParameter("@tima_excluir", excluido),
                    new NpgsqlParameter("@tima_ativo", ativo),
                    new NpgsqlParameter("@tima_fk_id_login_senha", gv.GlobalVariables.idUsuarioLogado),
                    new NpgsqlParameter("@tima_fk_id_company", gv.GlobalVariables.id_empresaUsuarioLogado)
                }
            }.ExecuteNonQuery() > 0);
            }
            finally
            {
                // Runs after ExecuteNonQuery has produced its result, so the result is already
                // computed when the connection closes.
                mConexion.closeConexionPostgreSQL();
            }
        }
         
        /// <summary>
        /// Renames one row. Only tima_nome changes; tima_comentario and the two flags keep their
        /// stored values.
        /// </summary>
        public bool alterar(GetSetManagement.GetSetGlobal elementList)
        {
            // A null tima_nome throws a NullReferenceException here before any SQL runs. The
            // message box blocks until the user dismisses it, and only then does the update run.
            MessageBox.Show(Class.LanguageManager.T("") + elementList.tima_nome.ToString());
            // The company condition means an id that belongs to another company matches no row, so
            // the method returns false instead of touching that row.
            NpgsqlCommand ins = new NpgsqlCommand(" UPDATE tipo_maquina SET tima_nome = @tima_nome "
                +"WHERE id_tipo_maquina = @id_tipo_maquina "
                +"AND tima_fk_id_company = @idEmpresaLogada", 
                mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@tima_nome", elementList.tima_nome),
                    new NpgsqlParameter("@id_tipo_maquina",elementList.id_tipo_maquina)
                }
            };
            // Added after the initializer but before execution; all three placeholders must be
            // bound before ExecuteNonQuery runs or the command fails.
            ins.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
            try
            {
                // The result is true only if some row matched both the id and the company.
                return (ins.ExecuteNonQuery() > 0);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

        }
       
        /// <summary>
        /// Soft delete: the row stays in the table with tima_excluir set to 1, and
        /// recuperarExcluidoTipoMaquina or recuperarExcluidoComNovoNomeTipoMaquina can set it back
        /// to 0.
        /// </summary>
        public bool excluir(GetSetManagement.GetSetGlobal elementList)
        {
            
            int exclui = 1;
            // The message box is shown and dismissed before the update is attempted, so it appears
            // whether or not any row is changed.
            MessageBox.Show(Class.LanguageManager.T("mb_79194a921a"));
            NpgsqlCommand ins =new NpgsqlCommand(" UPDATE tipo_maquina SET tima_excluir = @excluir "
                +"WHERE id_tipo_maquina = @id_tipo_maquina "
                +"AND tima_fk_id_company = @idEmpresaLogada"
                , mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@excluir", exclui),
                    new NpgsqlParameter("@id_tipo_maquina",elementList.id_tipo_maquina)
                }
            };
            // Scopes the soft delete to the logged-in company in the same way as alterar.
            ins.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
            try
            {
                // Returns false when no row with this id exists for the current company.
                return (ins.ExecuteNonQuery() > 0);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

        }

        // Consulta un tipo de maquina por ID preservando tima_excluir y tima_ativo
        public GetSetManagement.GetSetGlobal consultarTipoMaquinaPorId(int idTipoMaquina)
        {
            // Stays null when no row matches the id and company, or when an NpgsqlException is
            // caught, so callers must check for null before using the result.
            GetSetManagement.GetSetGlobal resultado = null;

            // Returns only the id, name and the two flags; tima_comentario is not read, so that
            // property keeps its default on the returned object.
            string sql = @"SELECT
                                  tipo_maquina.id_tipo_maquina,
                                  tipo_maquina.tima_nome,
                                  tipo_maquina.tima_ativo,
                                  tipo_maquina.tima_excluir
                                FROM tipo_maquina
                                WHERE tipo_maquina.id_tipo_maquina = @id
                                  AND tipo_maquina.tima_fk_id_company = @idEmpresaLogada";

            // Declared outside the try block so it is in scope for Close inside the block; a
            // reader left open when an exception occurs is not closed here.
            NpgsqlDataReader leitor = null;
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@id", idTipoMaquina);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                leitor = cmd.ExecuteReader();

                // The query matches on the primary key, so at most one row is expected and only
                // the first is read.
                if (leitor.Read())
                {
                    resultado = new GetSetManagement.GetSetGlobal();
                    resultado.id_tipo_maquina = leitor.GetInt32(leitor.GetOrdinal("id_tipo_maquina"));
                    // A NULL name becomes an empty string. tima_ativo and tima_excluir are read
                    // with GetInt32 and have no such NULL handling.
                    resultado.tima_nome = leitor.IsDBNull(leitor.GetOrdinal("tima_nome"))
                        ? "" : leitor.GetString(leitor.GetOrdinal("tima_nome"));
                    resultado.tima_ativo = leitor.GetInt32(leitor.GetOrdinal("tima_ativo"));
                    resultado.tima_excluir = leitor.GetInt32(leitor.GetOrdinal("tima_excluir"));
                }

                leitor.Close();
            }
            catch (NpgsqlException err)
            {
                // Only NpgsqlException is caught; the error is shown to the user and the method
                // goes on to return null.
                LANLENOR.Class.ErroHelper.Mostrar(err, "Erro ao consultar tipo de maquina");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return resultado;
        }

        // Verifica si existe otro tipo de maquina ATIVO (no excluido) con el mismo nombre
        // idTipoMaquinaIgnorar: ID a excluir de la busqueda (0 para no ignorar ninguno)
        public bool fa_VerificaDuplicadoTipoMaquinaAtivo(int idTipoMaquinaIgnorar, string nomeTipoMaquina)
        {
            // The result is true when at least one non-excluded row in the company has the same
            // normalized name. Rows with tima_excluir = 1 are not counted, so a name held only by
            // an excluded row is not a duplicate here.
            bool existe = false;

            // Both the stored name and the candidate go through the same database function
            // f_norm_texto, so two names count as equal when that function maps them to the same
            // text.
            string sql = @"SELECT COUNT(*)
                                FROM tipo_maquina
                                WHERE f_norm_texto(tipo_maquina.tima_nome) = f_norm_texto(@nome)
                                  AND tipo_maquina.tima_fk_id_company = @idEmpresa
                                  AND tipo_maquina.tima_excluir = 0";

            // A new row passes 0 so all rows are checked; editing row 7 passes 7, so row 7
            // matching its own name is not counted.
            if (idTipoMaquinaIgnorar > 0)
            {
                // The clause and its parameter are added under the same condition, so the
                // placeholder is bound only when it appears in the SQL.
                sql += " AND tipo_maquina.id_tipo_maquina != @idIgnorar";
            }

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@nome", nomeTipoMaquina);
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                if (idTipoMaquinaIgnorar > 0)
                {
                    cmd.Parameters.AddWithValue("@idIgnorar", idTipoMaquinaIgnorar);
                }

                object valor = cmd.ExecuteScalar();
                // COUNT(*) always returns one row, so the scalar is a number; any value above zero
                // means a clash.
                existe = Convert.ToInt32(valor) > 0;
            }
            catch (NpgsqlException err)
            {
                LANLENOR.Class.ErroHelper.Mostrar(err, "Erro ao verificar duplicidade de tipo de maquina");
                // On a database error the method reports a duplicate, so a caller that blocks
                // saving on true also blocks saving when the check itself fails.
                existe = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return existe;
        }

        // Recupera un tipo de maquina marcado como excluido (lo deja activo de nuevo)
        public bool recuperarExcluidoTipoMaquina(int idTipoMaquina)
        {
            // Stays false when no row matches or when an NpgsqlException is caught, so a false
            // result does not distinguish the two cases.
            bool resultado = false;

            // Clears only the excluded flag; the name and tima_ativo stay as they are.
            string sql = @"UPDATE tipo_maquina
                              SET tima_excluir = 0
                              WHERE id_tipo_maquina = @id
                                AND tima_fk_id_company = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@id", idTipoMaquina);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                // True when the id exists for the current company. This is also true for a row
                // that was not excluded, because the update sets the flag to 0 anyway.
                resultado = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException err)
            {
                LANLENOR.Class.ErroHelper.Mostrar(err, "Erro ao recuperar tipo de maquina excluido");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return resultado;
        }

        // Recupera un tipo de maquina excluido y le asigna un nuevo nombre
        public bool recuperarExcluidoComNovoNomeTipoMaquina(int idTipoMaquina, string novoNome)
        {
            bool resultado = false;

            // Sets the flag and the new name in one statement, so the row is never left recovered
            // under its old name or renamed while still excluded.
            string sql = @"UPDATE tipo_maquina
                              SET tima_excluir = 0,
                                  tima_nome = @novoNome
                              WHERE id_tipo_maquina = @id
                                AND tima_fk_id_company = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@novoNome", novoNome);
                cmd.Parameters.AddWithValue("@id", idTipoMaquina);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                // The new name is written as given; this method does not call
                // fa_VerificaDuplicadoTipoMaquinaAtivo itself.
                resultado = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException err)
            {
                LANLENOR.Class.ErroHelper.Mostrar(err, "Erro ao recuperar tipo de maquina con nuevo nombre");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return resultado;
        }

        /// <summary>
        /// Returns every matching row for the current company, newest id first, whatever its
        /// tima_excluir value, so callers see excluded and non-excluded rows together.
        /// </summary>
        public List<GetSetManagement.GetSetGlobal> consulta(string filtro)
        {
            // Replacing the field gives each call a fresh list, so results from two calls never
            // mix.
            vGetSetG = new List<GetSetManagement.GetSetGlobal>();
            int excluido = 0;
            int ativar = 1;

            // The inner joins through login_password mean a row is returned only when its creator
            // login exists and has an area, group and post record. Rows that fail any join are
            // left out of this list and of consultaTotal.
            string sql = "SELECT " +
                            "tipo_maquina.id_tipo_maquina, " +
                            "tipo_maquina.tima_nome," +
                            "tipo_maquina.tima_comentario, " +
                            "tipo_maquina.tima_excluir, "+
                            "tipo_maquina.tima_ativo, "+
                            "tipo_maquina.tima_fk_id_company, "+
                            "area_acesso.id_area_acesso, "+
                            "grupo_acesso.id_grupo_acesso, "+
                            "posto_acesso.id_posto_acesso "+
                                       "FROM " +
                                            "tipo_maquina " +
                            "INNER JOIN login_password ON tipo_maquina.tima_fk_id_login_senha = login_password.id_login_password "+
                            "INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso "+
                            "INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso "+
                            "INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso ";

            NpgsqlDataReader lerResultado = null;

            try
            {
                // Any value other than the empty string, null included, takes the filtered branch.
                // A null filter becomes the pattern "%%", which matches every row of the company.
                if (filtro != "")
                {
                    // The filter is matched as a substring of the id text or the name. For
                    // example, "12" matches ids 12, 112 and 1200 and any name containing "12".
                    // PostgreSQL LIKE is case-sensitive, so "torno" does not match "Torno".
                    sql += " WHERE (CAST(tipo_maquina.id_tipo_maquina AS TEXT) LIKE @filtro OR tipo_maquina.tima_nome LIKE @filtro) " +
                        "AND tipo_maquina.tima_fk_id_company = @idEmpresa " +
                   "ORDER BY tipo_maquina.id_tipo_maquina DESC ";
                }
                else
                {
                    sql += " WHERE tipo_maquina.tima_fk_id_company = @idEmpresa " +
                  "ORDER BY tipo_maquina.id_tipo_maquina DESC ";
                }

                NpgsqlCommand cmd = new NpgsqlCommand(sql);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                // Bound in both branches. When filtro is empty the SQL has no @filtro placeholder
                // and the value "%%" is not used.
                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                // @excluir and @ativar are bound here, but neither placeholder appears in the SQL
                // text built above.
                cmd.Parameters.Add(new NpgsqlParameter("@excluir", excluido));
                cmd.Parameters.Add(new NpgsqlParameter("@ativar", ativar));

                lerResultado = cmd.ExecuteReader();

                // o laco while le o resultado da consulta enquanto houver registro
                while (lerResultado.Read())
                {
                    GetSetManagement.GetSetGlobal elementList = new GetSetManagement.GetSetGlobal();

                    //recupera o esultadodo SQL de acordo das colunas da tabela
                    elementList.id_tipo_maquina = lerResultado.GetInt32(lerResultado.GetOrdinal("id_tipo_maquina"));
                    // Read without a NULL check, unlike tima_comentario on the next line, so a
                    // NULL name in a returned row throws here.
                    elementList.tima_nome = lerResultado.GetString(lerResultado.GetOrdinal("tima_nome"));
                    elementList.tima_comentario = lerResultado.IsDBNull(lerResultado.GetOrdinal("tima_comentario")) ? "" : lerResultado.GetString(lerResultado.GetOrdinal("tima_comentario"));
                    elementList.tima_excluir = lerResultado.GetInt32(lerResultado.GetOrdinal("tima_excluir"));
                    elementList.tima_ativo = lerResultado.GetInt32(lerResultado.GetOrdinal("tima_ativo"));
                    elementList.id_area_acesso = lerResultado.GetInt32(lerResultado.GetOrdinal("id_area_acesso"));
                    elementList.id_grupo_acesso = lerResultado.GetInt32(lerResultado.GetOrdinal("id_grupo_acesso"));
                    elementList.id_posto_acesso = lerResultado.GetInt32(lerResultado.GetOrdinal("id_posto_acesso"));

                    vGetSetG.Add(elementList);
                }
                lerResultado.Close();
            }
            catch (NpgsqlException ex)
            {
                // After an error the method still returns the field, holding whatever rows were
                // added before the failure.
                LANLENOR.Class.ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                //Garante o closeConexionPostgreSQL da conex伋
                mConexion.closeConexionPostgreSQL();
            }
            // The same list object stays in vGetSetG until the next call to consulta replaces it.
            return vGetSetG;
        }

        // Metodo que retorna la cantidad total de tipos de maquina registrados
        public int consultaTotal(string filtro)
        {
            int excluido = 0;
            int ativar = 1;
            int total = 0;

            // Uses the same joins as consulta and consultaPaginada, so the count covers exactly
            // the rows that those methods can return for the same filter.
            string sql = "SELECT COUNT(*) FROM " +
                            "tipo_maquina " +
                            "INNER JOIN login_password ON tipo_maquina.tima_fk_id_login_senha = login_password.id_login_password " +
                            "INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso " +
                            "INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso " +
                            "INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso ";

            try
            {
                // The WHERE clauses match the ones in consulta, minus ORDER BY, which does not
                // change a count.
                if (filtro != "")
                {
                    sql += " WHERE (CAST(tipo_maquina.id_tipo_maquina AS TEXT) LIKE @filtro OR tipo_maquina.tima_nome LIKE @filtro) " +
                        "AND tipo_maquina.tima_fk_id_company = @idEmpresa";
                }
                else
                {
                    sql += " WHERE tipo_maquina.tima_fk_id_company = @idEmpresa";
                }

                NpgsqlCommand cmd = new NpgsqlCommand(sql);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.Add(new NpgsqlParameter("@excluir", excluido));
                cmd.Parameters.Add(new NpgsqlParameter("@ativar", ativar));

                Object resultado = cmd.ExecuteScalar();
                // COUNT(*) returns one row even when nothing matches, so this check mainly keeps
                // total at 0 if the scalar comes back null.
                if (resultado != null && resultado != DBNull.Value)
                {
                    total = Convert.ToInt32(resultado);
                }
            }
            catch (NpgsqlException ex)
            {
                // On error the method returns 0, which a pager shows as an empty result rather
                // than a failure.
                LANLENOR.Class.ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return total;
        }

        // Metodo que retorna una pagina de tipos de maquina con LIMIT/OFFSET y filtro
        // limit: cantidad de registros por pagina
        // offset: desplazamiento (registro inicial = (pagina - 1) * limit)
        public List<GetSetManagement.GetSetGlobal> consultaPaginada(string filtro, int limit, int offset)
        {
            // Rows that fail a join are skipped, as in consulta, so consultaTotal is the value to
            // use for the number of pages.
            int excluido = 0;
            int ativar = 1;

            // A new list on each call; unlike consulta, this method does not store its result in
            // vGetSetG.
            List<GetSetManagement.GetSetGlobal> lista = new List<GetSetManagement.GetSetGlobal>();

            string sql = "SELECT " +
                            "tipo_maquina.id_tipo_maquina, " +
                            "tipo_maquina.tima_nome," +
                            "tipo_maquina.tima_comentario, " +
                            "tipo_maquina.tima_excluir, " +
                            "tipo_maquina.tima_ativo, " +
                            "tipo_maquina.tima_fk_id_company, " +
                            "area_acesso.id_area_acesso, " +
                            "grupo_acesso.id_grupo_acesso, " +
                            "posto_acesso.id_posto_acesso " +
                                       "FROM " +
                                            "tipo_maquina " +
                            "INNER JOIN login_password ON tipo_maquina.tima_fk_id_login_senha = login_password.id_login_password " +
                            "INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso " +
                            "INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso " +
                            "INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso ";

            NpgsqlDataReader lerResultado = null;

            try
            {
                if (filtro != "")
                {
                    // Ordering by id descending before LIMIT/OFFSET keeps pages stable. With limit
                    // 20, page 1 uses offset 0 and holds the 20 highest ids, and page 3 uses
                    // offset 40 and holds rows 41 to 60 of that order.
                    sql += " WHERE (CAST(tipo_maquina.id_tipo_maquina AS TEXT) LIKE @filtro OR tipo_maquina.tima_nome LIKE @filtro) " +
                        "AND tipo_maquina.tima_fk_id_company = @idEmpresa " +
                   "ORDER BY tipo_maquina.id_tipo_maquina DESC ";
                }
                else
                {
                    sql += " WHERE tipo_maquina.tima_fk_id_company = @idEmpresa " +
                  "ORDER BY tipo_maquina.id_tipo_maquina DESC ";
                }

                // Appended after ORDER BY because PostgreSQL requires LIMIT and OFFSET to come
                // after it. An offset past the last row gives an empty page, not an error.
                sql += " LIMIT @limit OFFSET @offset";

                NpgsqlCommand cmd = new NpgsqlCommand(sql);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.Add(new NpgsqlParameter("@excluir", excluido));
                cmd.Parameters.Add(new NpgsqlParameter("@ativar", ativar));
                // PostgreSQL rejects a negative LIMIT or OFFSET, and that NpgsqlException is
                // caught below, so callers should pass values of 0 or more.
                cmd.Parameters.Add(new NpgsqlParameter("@limit", limit));
                cmd.Parameters.Add(new NpgsqlParameter("@offset", offset));

                lerResultado = cmd.ExecuteReader();

                while (lerResultado.Read())
                {
                    GetSetManagement.GetSetGlobal elementList = new GetSetManagement.GetSetGlobal();

                    elementList.id_tipo_maquina = lerResultado.GetInt32(lerResultado.GetOrdinal("id_tipo_maquina"));
                    // As in consulta, a NULL tima_nome throws here, while a NULL comment is turned
                    // into an empty string.
                    elementList.tima_nome = lerResultado.GetString(lerResultado.GetOrdinal("tima_nome"));
                    elementList.tima_comentario = lerResultado.IsDBNull(lerResultado.GetOrdinal("tima_comentario")) ? "" : lerResultado.GetString(lerResultado.GetOrdinal("tima_comentario"));
                    elementList.tima_excluir = lerResultado.GetInt32(lerResultado.GetOrdinal("tima_excluir"));
                    elementList.tima_ativo = lerResultado.GetInt32(lerResultado.GetOrdinal("tima_ativo"));
                    elementList.id_area_acesso = lerResultado.GetInt32(lerResultado.GetOrdinal("id_area_acesso"));
                    elementList.id_grupo_acesso = lerResultado.GetInt32(lerResultado.GetOrdinal("id_grupo_acesso"));
                    elementList.id_posto_acesso = lerResultado.GetInt32(lerResultado.GetOrdinal("id_posto_acesso"));

                    lista.Add(elementList);
                }
                lerResultado.Close();
            }
            catch (NpgsqlException ex)
            {
                // On error the page returned is empty, or partial if some rows were read before
                // the failure.
                LANLENOR.Class.ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // The rows come back in id-descending order, already limited to the requested page.
            return lista;
        }
        #endregion
    }



}
