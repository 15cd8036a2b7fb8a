/*
 * Reads and writes machine-family rows and file lists, with their item rows, in PostgreSQL through
 * Npgsql, using the logged-in user and company from gv.GlobalVariables. Each database method gets
 * the connection from mConexion, runs parameterized SQL and calls closeConexionPostgreSQL in a
 * finally block, so callers never open or close anything and no call order is needed between
 * methods. The file-list count and page queries are built from MontarJoinsListaArquivos and
 * MontarWhereListaArquivos, and the FiltroTipoArquivo and SomenteListasUtilizaveis properties
 * shape them, so those properties must be set before either call. Creating or editing a list
 * together with its items runs in a single transaction. Deleting and recovering only flip a flag
 * column, while permanent removal of a list is handed to complexClass.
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
    /// Between calls an instance keeps only the connection wrapper, the last result list of
    /// consulta or consulta___, and the two file-list filter properties; the static routing flag is
    /// shared by all instances.
    /// </summary>
    class classTblListaArquivos
    {
        /// <summary>
        /// Connection wrapper used by the database methods. Each of them fetches the connection
        /// from it and then calls closeConexionPostgreSQL in its own finally block, so none of them
        /// leaves the connection held for the next call.
        /// </summary>
        LANLENOR.BD.ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// Result list for consulta and consulta___. Each of those calls replaces it with a new
        /// list before filling it, so a list that an earlier call returned is not changed by a
        /// later one.
        /// </summary>
        List<GetSetGlobal> vGetSetG;
        /// <summary>
        /// Creates the connection wrapper and an empty result list, so vGetSetG is not null even
        /// before any query has run.
        /// </summary>
        public classTblListaArquivos()
        {
            mConexion = new LANLENOR.BD.ConexionNpgsqlPostgreSQL();
            vGetSetG = new List<GetSetGlobal>();
        }

        /// <summary>
        /// Appends one grid row from a machine-family item. The six values go in by position: id,
        /// name, comment, area, post, group. The grid's columns must be defined in that same order,
        /// and there must be enough of them, for the cells to line up with their headers.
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

        //---------------------Insert
        public bool agregar(GetSetGlobal elementList)
        { 
            // New machine families are stored as not deleted (0) and active (1). These are the
            // values that the listing queries require through fmaq_excluir = 0 and fmaq_ativo = 1,
            // so a row added here shows up in them straight away.
            int excluir = 0;
            int ativar = 1;

            //usando parametros para evitar SQLInjection
            string comando =
                @"INSERT INTO familia_maquina (
                fmaq_nome,
                fmaq_comentario,
                fmaq_excluir,
                fmaq_ativo,
                fmaq_fk_id_login_password,
                fmaq_fk_id_company) 
                values 
                (@fmaq_nome,
                @fmaq_comentario,
                @fmaq_excluir,
                @fmaq_ativo,
                @fmaq_fk_id_login_password,
                @fmaq_fk_id_company);";

            // The owner and company come from gv.GlobalVariables, not from elementList, so each
            // row added here is stamped with the logged-in user and company. Only the name and
            // comment are taken from the item.
            NpgsqlCommand cmd = new NpgsqlCommand(comando, mConexion.getConexionPostgreSQL())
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
            // There is no catch block, so an NpgsqlException or any other error reaches the
            // caller, and the finally block still runs the close first.
            try
            {
                int retorno = cmd.ExecuteNonQuery();
                // ExecuteNonQuery returns the number of affected rows. A one-row INSERT gives 1,
                // so true means the row was written.
                return (retorno > 0);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        //--------------------Update
        public bool alterar(GetSetGlobal elementList)
        { 
            // Shows a modal message box before updating, so the method waits until the user
            // dismisses it. fmaq_nome must be non-null here, because ToString is called on it.
            MessageBox.Show(LanguageManager.T("") + elementList.fmaq_nome.ToString());

            // Only the name and comment change, and the WHERE matches on id_familia_maquina alone.
            // An id with no row affects 0 rows, and the method then returns false.
            NpgsqlCommand cmd = new NpgsqlCommand(" UPDATE familia_maquina" +
                                                  " SET fmaq_nome = @fmaq_nome" +
                                                  ", fmaq_comentario = @fmaq_comentario" +
                                                  " WHERE id_familia_maquina = @id_familia_maquina",
                                                  mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@id_familia_maquina", elementList.id_familia_maquina),
                    new NpgsqlParameter("@fmaq_nome", elementList.fmaq_nome),
                    new NpgsqlParameter("@fmaq_comentario", elementList.fmaq_comentario)
                }
            };
            // Like agregar, errors are not caught here, so they reach the caller after the
            // connection is closed.
            try
            {
                int retorno = cmd.ExecuteNonQuery();
                return (retorno > 0);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        // ------------DELETE (2023-11-29 Usando como excluido=true) -------------------

        public bool excluir(GetSetGlobal elementList)
        {
            // Soft delete: the row stays in familia_maquina with fmaq_excluir set to 1. The
            // listing queries require fmaq_excluir = 0, so the row drops out of them while it can
            // still be restored later.
            int excluir = 1;
            // The modal message appears before the update runs, so the user sees it whatever the
            // update's outcome turns out to be.
            MessageBox.Show(LanguageManager.T("mb_79194a921a"));
            NpgsqlCommand cmd = new NpgsqlCommand(" UPDATE familia_maquina" +
                                                  " SET fmaq_excluir = @excluir" +
                                                  " WHERE id_familia_maquina = @id_familia_maquina",
                                                  mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@excluir", excluir),
                    new NpgsqlParameter("@id_familia_maquina", elementList.id_familia_maquina)
                }
            };
            try
            {
                int retorno = cmd.ExecuteNonQuery();
                // False when no row has the given id, which includes an id of 0 or a negative id.
                return (retorno > 0);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        //------------------Select
        public List<GetSetGlobal> consulta(string filtro)
        {
            // Starts a fresh list on each call, so the field no longer refers to the results of a
            // previous search.
            vGetSetG = new List<GetSetGlobal>();
            int excluir = 0; // 0 - pendente / 1 - Excluido
            int ativar = 1; //0 - desativado / 1 - ativado

            // The INNER JOINs keep a machine family only when the login that created it has
            // matching area, group and post rows. A family whose creator lacks any one of these is
            // left out. Some selected columns, such as the access names and the login id, are not
            // read back into the item below.
            string consulta = @"SELECT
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

            NpgsqlDataReader dr = null;

            try
            {
                // An empty filter skips the text match and lists all usable families of the
                // company. Any other text is matched as a substring of the id (cast to text), the
                // name or the comment. A null filtro also takes this branch, because null is not
                // equal to "", but "%" + null + "%" gives "%%", which every id matches, so it
                // returns every usable row.
                if (filtro != "")
                {
                    consulta += @" WHERE
                                 (CAST(familia_maquina.id_familia_maquina AS TEXT) LIKE @filtro OR familia_maquina.fmaq_nome LIKE @filtro OR familia_maquina.fmaq_comentario LIKE @filtro) 
                                 AND familia_maquina.fmaq_fk_id_company = @idEmpresa
                                 AND familia_maquina.fmaq_excluir = @excluir
                                 AND familia_maquina.fmaq_ativo = @ativar
                                 ORDER BY familia_maquina.id_familia_maquina DESC";
                }
                else
                {
                    consulta += @" WHERE familia_maquina.fmaq_fk_id_company = @idEmpresa
                                    AND familia_maquina.fmaq_excluir = @excluir
                                    AND familia_maquina.fmaq_ativo = @ativar
                                    ORDER BY familia_maquina.id_familia_maquina DESC";
                }

                // Usando parâmetros para evitar SQLInjection
                NpgsqlCommand cmd = new NpgsqlCommand(consulta)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                // The % signs let LIKE find the text anywhere: "12" becomes "%12%" and matches id
                // 112, or a name that contains 12. Any % or _ the user types also acts as a LIKE
                // wildcard, and PostgreSQL LIKE is case-sensitive. The parameter is added even
                // when the empty-filter WHERE does not refer to it.
                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                // Both WHERE branches compare fmaq_fk_id_company with this session value, so only
                // the logged-in company's families are returned.
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@excluir", excluir);
                cmd.Parameters.AddWithValue("@ativar", ativar);

                dr = cmd.ExecuteReader(CommandBehavior.Default);

                while (dr.Read())
                {
                    // A NULL fmaq_comentario becomes "". The other columns are read with typed
                    // getters, so in each returned row they must hold non-null values of the
                    // matching type.
                    GetSetGlobal elementList = new GetSetGlobal
                    {
                        id_familia_maquina = dr.GetInt32(dr.GetOrdinal("id_familia_maquina")),
                        fmaq_nome = dr.GetString(dr.GetOrdinal("fmaq_nome")),
                        fmaq_comentario = dr.IsDBNull(dr.GetOrdinal("fmaq_comentario")) ? "" : dr.GetString(dr.GetOrdinal("fmaq_comentario")),
                        fmaq_excluir = dr.GetInt32(dr.GetOrdinal("fmaq_excluir")),
                        fmaq_ativo = dr.GetInt32(dr.GetOrdinal("fmaq_ativo")),
                        id_area_acesso = dr.GetInt32(dr.GetOrdinal("id_area_acesso")),
                        id_grupo_acesso = dr.GetInt32(dr.GetOrdinal("id_grupo_acesso")),
                        id_posto_acesso = dr.GetInt32(dr.GetOrdinal("id_posto_acesso"))
                    };
                    vGetSetG.Add(elementList);
                }
                // The reader is closed inside the try block, so an exception during reading skips
                // this line, and only the connection close in the finally block runs.
                dr.Close();
            }
            catch (NpgsqlException ErrSql)
            {
                // Database errors are shown through ErroHelper.Mostrar and then swallowed. The
                // method still returns the rows it collected before the failure, which may be
                // none.
                LANLENOR.Class.ErroHelper.Mostrar(ErrSql);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            // Returns the field itself, so the caller and vGetSetG share one list object until the
            // next consulta call replaces the field.
            return vGetSetG;
        }

        /// <summary>
        /// Counts the rows for paging and is meant to be paired with consultaPaginada. Both check
        /// the same routing flag, so a total and its pages always come from the same table.
        /// </summary>
        public int consultaTotal(string filtro)
        {
            // While _usarFluxoListaArquivos is true, the count comes from the file-list query
            // instead of the machine-family query below.
            if (_usarFluxoListaArquivos)
                return consultaTotalListaArquivos(filtro);

            int excluir = 0;
            int ativar = 1;
            int resultado = 0;

            // Uses the same joins as consulta and consultaPaginada, so the count covers the same
            // rows that the page query can return.
            string consulta = @"SELECT COUNT(*)
                                FROM login_password
                                  INNER JOIN familia_maquina ON familia_maquina.fmaq_fk_id_login_password = login_password.id_login_password
                                  INNER JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso
                                  INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                  INNER JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso";

            try
            {
                // The WHERE branches mirror consultaPaginada, minus the ORDER BY that a COUNT does
                // not need. If a condition changes in one method and not in the other, the total
                // no longer matches the pages.
                if (filtro != "")
                {
                    consulta += @" WHERE
                                 (CAST(familia_maquina.id_familia_maquina AS TEXT) LIKE @filtro OR familia_maquina.fmaq_nome LIKE @filtro OR familia_maquina.fmaq_comentario LIKE @filtro)
                                 AND familia_maquina.fmaq_fk_id_company = @idEmpresa
                                 AND familia_maquina.fmaq_excluir = @excluir
                                 AND familia_maquina.fmaq_ativo = @ativar";
                }
                else
                {
                    consulta += @" WHERE familia_maquina.fmaq_fk_id_company = @idEmpresa
                                    AND familia_maquina.fmaq_excluir = @excluir
                                    AND familia_maquina.fmaq_ativo = @ativar";
                }

                NpgsqlCommand cmd = new NpgsqlCommand(consulta)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@excluir", excluir);
                cmd.Parameters.AddWithValue("@ativar", ativar);

                // COUNT(*) without GROUP BY always returns one bigint row, so the null checks only
                // guard against an unexpected result. Convert.ToInt32 then narrows the bigint to
                // int.
                object scalar = cmd.ExecuteScalar();
                if (scalar != null && scalar != DBNull.Value)
                {
                    resultado = Convert.ToInt32(scalar);
                }
            }
            catch (NpgsqlException ErrSql)
            {
                // On a database error the total stays 0, so the caller sees no rows rather than an
                // exception.
                LANLENOR.Class.ErroHelper.Mostrar(ErrSql);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return resultado;
        }

        public List<GetSetGlobal> consultaPaginada(string filtro, int limit, int offset)
        {
            // Routed to the file-list page query on the same flag as consultaTotal, so the total
            // and the pages stay consistent.
            if (_usarFluxoListaArquivos)
                return consultaPaginadaListaArquivos(filtro, limit, offset);

            // The same not-deleted and active values are used as in consulta and consultaTotal, so
            // the page rows are a slice of the rows that were counted.
            int excluir = 0; // 0 - pendente / 1 - Excluido
            int ativar = 1; //0 - desativado / 1 - ativado
            List<GetSetGlobal> listaItems = new List<GetSetGlobal>();

            string consulta = @"SELECT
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

            NpgsqlDataReader dr = null;

            try
            {
                if (filtro != "")
                {
                    consulta += @" WHERE
                                 (CAST(familia_maquina.id_familia_maquina AS TEXT) LIKE @filtro OR familia_maquina.fmaq_nome LIKE @filtro OR familia_maquina.fmaq_comentario LIKE @filtro) 
                                 AND familia_maquina.fmaq_fk_id_company = @idEmpresa
                                 AND familia_maquina.fmaq_excluir = @excluir
                                 AND familia_maquina.fmaq_ativo = @ativar
                                 ORDER BY familia_maquina.id_familia_maquina DESC";
                }
                else
                {
                    consulta += @" WHERE familia_maquina.fmaq_fk_id_company = @idEmpresa
                                    AND familia_maquina.fmaq_excluir = @excluir
                                    AND familia_maquina.fmaq_ativo = @ativar
                                    ORDER BY familia_maquina.id_familia_maquina DESC";
                }
                // LIMIT and OFFSET come after ORDER BY, so paging slices the rows in descending id
                // order. With limit 20 and offset 40, rows 41 to 60 of that order are returned,
                // and an offset past the end gives an empty list.
                consulta += @" LIMIT @limit OFFSET @offset";

                // Usando parâmetros para evitar SQLInjection
                NpgsqlCommand cmd = new NpgsqlCommand(consulta)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@excluir", excluir);
                cmd.Parameters.AddWithValue("@ativar", ativar);
                // limit and offset are passed through unchanged. PostgreSQL rejects a negative
                // value for either, and that error arrives as an NpgsqlException, which the catch
                // below handles.
                cmd.Parameters.AddWithValue("@limit", limit);
                cmd.Parameters.AddWithValue("@offset", offset);

                dr = cmd.ExecuteReader(CommandBehavior.Default);

                while (dr.Read())
                {
                    GetSetGlobal elementList = new GetSetGlobal
                    {
                        id_familia_maquina = dr.GetInt32(dr.GetOrdinal("id_familia_maquina")),
                        fmaq_nome = dr.GetString(dr.GetOrdinal("fmaq_nome")),
                        fmaq_comentario = dr.IsDBNull(dr.GetOrdinal("fmaq_comentario")) ? "" : dr.GetString(dr.GetOrdinal("fmaq_comentario")),
                        fmaq_excluir = dr.GetInt32(dr.GetOrdinal("fmaq_excluir")),
                        fmaq_ativo = dr.GetInt32(dr.GetOrdinal("fmaq_ativo")),
                        id_area_acesso = dr.GetInt32(dr.GetOrdinal("id_area_acesso")),
                        id_grupo_acesso = dr.GetInt32(dr.GetOrdinal("id_grupo_acesso")),
                        id_posto_acesso = dr.GetInt32(dr.GetOrdinal("id_posto_acesso"))
                    };
                    // Items are added in the order the reader returns them, so the list keeps the
                    // descending id order of the query.
                    listaItems.Add(elementList);
                }
                dr.Close();
            }
            catch (NpgsqlException ErrSql)
            {
                // On error the page list may be empty or partly filled, and no exception reaches
                // the caller.
                LANLENOR.Class.ErroHelper.Mostrar(ErrSql);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return listaItems;
        }

        public List<GetSetGlobal> consulta___(string filtro)
        {
            // Like consulta, this replaces the shared vGetSetG list before filling it.
            vGetSetG = new List<GetSetGlobal>();
            int excluir = 0; // 0 - pendente / 1 - Excluido
            int ativar = 1; //0 - desativado / 1 - ativado

            string consulta = @"SELECT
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

            NpgsqlDataReader dr = null;

            try
            {
                if (filtro != "")
                {
                    consulta += " WHERE " +
                                " (company.id_company LIKE @filtro" +
                                " OR AND familia_maquina.fmaq_ativo LIKE @filtro)" +
                                " company.id_company = @idEmpresa" +
                                " AND familia_maquina.fmaq_ativo = @ativar" +
                                " AND familia_maquina.fmaq_excluir = @excluir" +
                                " ORDER BY familia_maquina.id_familia_maquina DESC ";
                }
                else
                {
                    consulta += $" WHERE familia_maquina.fmaq_fk_id_company = {gv.GlobalVariables.id_empresaUsuarioLogado}" +
                                $" AND familia_maquina.fmaq_excluir = {excluir}" +
                                $" AND familia_maquina.fmaq_ativo = {ativar}" +
                                $" ORDER BY familia_maquina.id_familia_maquina DESC";
                }
                NpgsqlCommand comando = new NpgsqlCommand(consulta)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters =
                   {
                       new NpgsqlParameter("@excluir", excluir),
                       new NpgsqlParameter("@ativar", ativar),
                       new NpgsqlParameter("@filtro", "%" + filtro + "%"),
                       new NpgsqlParameter("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado.ToString()),
                   }
                };
                dr = comando.ExecuteReader(CommandBehavior.Default);
                while (dr.Read())
                {
                    // This mapping fills only the machine-family id, name, comment and the two
                    // flags; the access ids are not set.
                    GetSetGlobal elementList = new GetSetGlobal
                    {
                        id_familia_maquina = dr.GetInt32(dr.GetOrdinal("id_familia_maquina")),
                        fmaq_nome = dr.GetString(dr.GetOrdinal("fmaq_nome")),
                        fmaq_comentario = dr.GetString(dr.GetOrdinal("fmaq_comentario")),
                        fmaq_excluir = dr.GetInt32(dr.GetOrdinal("fmaq_excluir")),
                        fmaq_ativo = dr.GetInt32(dr.GetOrdinal("fmaq_ativo"))
                    };
                    vGetSetG.Add(elementList);
                }
                dr.Close();
            }
            catch (NpgsqlException ErrSql)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ErrSql);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return vGetSetG;
        }

        /// <summary>
        /// Shared FROM clause for the file-list count and page queries. The alias lp_criador stands
        /// for the login that created each list, and MontarWhereListaArquivos uses it for the
        /// company check. The INNER JOIN to tipo_desenho leaves out any list whose type id has no
        /// row in that table.
        /// </summary>
        private string MontarJoinsListaArquivos()
        {
            return @" FROM lista_arquivo
                      INNER JOIN login_password lp_criador ON lp_criador.id_login_password = lista_arquivo.la_id_usuario
                      INNER JOIN tipo_desenho ON tipo_desenho.id_tipo_desenho = lista_arquivo.la_fk_id_tipo_desenho ";
        }

        /// <summary>
        /// When greater than zero, limits the file-list count and page queries to lists of this
        /// type id; zero or a negative value means no type filter. The value is read while the SQL
        /// is built and again while parameters are bound, so it must not change between those two
        /// steps.
        /// </summary>
        public int FiltroTipoArquivo { get; set; }

        /// <summary>
        /// When true, the file-list count and page queries keep only lists with la_excluir = 0 and
        /// la_ativar = 1. When false, deleted and inactive lists are included as well.
        /// </summary>
        public bool SomenteListasUtilizaveis { get; set; }

        /// <summary>
        /// Builds the WHERE clause for the file-list queries. Each optional condition starts with
        /// AND, so any combination can follow the company condition. For example, FiltroTipoArquivo
        /// = 3, SomenteListasUtilizaveis = false and filtro = "" give only the company and type
        /// conditions.
        /// </summary>
        private string MontarWhereListaArquivos(string filtro)
        {
            // The company check uses the creating login's company, lp_fk_id_company, and not a
            // column of lista_arquivo. consultarListaArquivosPorId and the update methods check
            // la_fk_id_company instead.
            string sql = @" WHERE lp_criador.lp_fk_id_company = @idEmpresa ";

            // This must use the same test as AdicionarParametroFiltroTipoArquivo. If one of them
            // refers to @idTipoArquivoFiltro and the other does not, the command is left with a
            // placeholder that has no bound value.
            if (FiltroTipoArquivo > 0)
            {
                sql += " AND lista_arquivo.la_fk_id_tipo_desenho = @idTipoArquivoFiltro ";
            }

            if (SomenteListasUtilizaveis)
            {
                sql += @" AND lista_arquivo.la_excluir = 0
                            AND lista_arquivo.la_ativar = 1 ";
            }

            // The text filter also matches a list through EXISTS when any of its items has a
            // matching file name or comment. A list is therefore returned once even when several
            // of its items match, whereas a join would have repeated it.
            if (filtro != "")
            {
                sql +=
                    @" AND (CAST(lista_arquivo.id_lista_arquivo AS TEXT) LIKE @filtro
                            OR lista_arquivo.la_nome_lista_arquivo LIKE @filtro
                            OR lista_arquivo.la_comentario LIKE @filtro
                            OR tipo_desenho.tide_nome LIKE @filtro
                            OR EXISTS (SELECT 1
                                       FROM lista_arquivo_item
                                       WHERE lista_arquivo_item.lai_fk_id_lista_arquivo = lista_arquivo.id_lista_arquivo
                                         AND (lista_arquivo_item.lai_nome_arquivo LIKE @filtro
                                              OR lista_arquivo_item.lai_comentario LIKE @filtro))) ";
            }

            return sql;
        }

        private void AdicionarParametroFiltroTipoArquivo(NpgsqlCommand comando)
        {
            if (FiltroTipoArquivo > 0)
            {
                comando.Parameters.AddWithValue("@idTipoArquivoFiltro", FiltroTipoArquivo);
            }
        }

        /// <summary>
        /// Counts the usable lists (not deleted, active) of one type for the logged-in company. It
        /// does not use the FiltroTipoArquivo or SomenteListasUtilizaveis properties.
        /// </summary>
        public int contarListasDoTipoArquivo(int idTipoArquivo)
        {
            int resultado = 0;

            // A type id of 0 or less returns 0 before the connection is fetched, so no query runs.
            if (idTipoArquivo <= 0)
                return 0;

            string consulta =
                @"SELECT COUNT(*)
                                FROM lista_arquivo
                                  INNER JOIN login_password lp_criador ON lp_criador.id_login_password = lista_arquivo.la_id_usuario
                                WHERE lista_arquivo.la_fk_id_tipo_desenho = @idTipoArquivo
                                  AND lista_arquivo.la_excluir = 0
                                  AND lista_arquivo.la_ativar = 1
                                  AND lp_criador.lp_fk_id_company = @idEmpresa";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(consulta)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                cmd.Parameters.AddWithValue("@idTipoArquivo", idTipoArquivo);
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                object scalar = cmd.ExecuteScalar();
                if (scalar != null && scalar != DBNull.Value)
                {
                    resultado = Convert.ToInt32(scalar);
                }
            }
            catch (NpgsqlException ErrSql)
            {
                // Errors are logged with ErroHelper.Registrar instead of being shown with Mostrar,
                // and the count falls back to 0. A failure therefore looks to the caller the same
                // as having no lists.
                LANLENOR.Class.ErroHelper.Registrar(ErrSql, "Erro ao contar listas do tipo de arquivo");
                resultado = 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return resultado;
        }

        /// <summary>
        /// Returns the usable list of the given type with the highest id, with only its id and name
        /// filled. It returns null for a type id of 0 or less, when no list matches, or on a
        /// database error.
        /// </summary>
        public GetSetGlobal consultarListaUnicaDoTipoArquivo(int idTipoArquivo)
        {
            GetSetGlobal lista = null;

            if (idTipoArquivo <= 0)
                return null;

            // ORDER BY id DESC with LIMIT 1 picks the newest list when several share the type. For
            // example, with lists 4 and 9 of the same type, list 9 is returned.
            string consulta =
                @"SELECT
                                  lista_arquivo.id_lista_arquivo,
                                  lista_arquivo.la_nome_lista_arquivo
                                FROM lista_arquivo
                                  INNER JOIN login_password lp_criador ON lp_criador.id_login_password = lista_arquivo.la_id_usuario
                                WHERE lista_arquivo.la_fk_id_tipo_desenho = @idTipoArquivo
                                  AND lista_arquivo.la_excluir = 0
                                  AND lista_arquivo.la_ativar = 1
                                  AND lp_criador.lp_fk_id_company = @idEmpresa
                                ORDER BY lista_arquivo.id_lista_arquivo DESC
                                LIMIT 1";

            NpgsqlDataReader dr = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(consulta)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                cmd.Parameters.AddWithValue("@idTipoArquivo", idTipoArquivo);
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                dr = cmd.ExecuteReader(CommandBehavior.Default);

                // The ordinals are looked up from the result schema, which is available before the
                // first Read, even when no row comes back.
                int ordIdLista = dr.GetOrdinal("id_lista_arquivo");
                int ordNomeLista = dr.GetOrdinal("la_nome_lista_arquivo");

                // Read is called only once, so at most one row is turned into an item.
                if (dr.Read())
                {
                    lista = new GetSetGlobal
                    {
                        id_lista_arquivo = dr.GetInt32(ordIdLista),
                        la_nome_lista_arquivo = dr.IsDBNull(ordNomeLista) ? "" : dr.GetString(ordNomeLista)
                    };
                }
                dr.Close();
            }
            catch (NpgsqlException ErrSql)
            {
                // As in contarListasDoTipoArquivo, the error is logged rather than shown, and null
                // is returned, just as when no list exists.
                LANLENOR.Class.ErroHelper.Registrar(ErrSql, "Erro ao consultar a lista unica do tipo de arquivo");
                lista = null;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return lista;
        }

        /// <summary>
        /// Returns the list's name. It returns an empty string when the id is 0 or less, when the
        /// logged-in company has no list with that id, when the stored name is NULL, or on a
        /// database error.
        /// </summary>
        public string consultaNomeListaArquivo(int idLista)
        {
            string nome = string.Empty;
            if (idLista <= 0)
                return nome;

            // The company check uses la_fk_id_company on lista_arquivo directly. The flags are not
            // checked, so a deleted or inactive list still gives its name.
            string consulta =
                @"SELECT la_nome_lista_arquivo
                                FROM lista_arquivo
                                WHERE id_lista_arquivo = @idLista
                                  AND la_fk_id_company = @idEmpresaLogada";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(consulta)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                cmd.Parameters.AddWithValue("@idLista", idLista);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                object scalar = cmd.ExecuteScalar();
                if (scalar != null && scalar != DBNull.Value)
                {
                    nome = Convert.ToString(scalar);
                }
            }
            catch (NpgsqlException ErrSql)
            {
                // The error is logged, and the name keeps its initial empty value.
                LANLENOR.Class.ErroHelper.Registrar(ErrSql, "Erro ao consultar o nome da lista de arquivos");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return nome;
        }

        /// <summary>
        /// Counts lists using the same FROM and WHERE as consultaPaginadaListaArquivos. The total
        /// matches the pages as long as filtro, FiltroTipoArquivo and SomenteListasUtilizaveis stay
        /// the same between the two calls.
        /// </summary>
        public int consultaTotalListaArquivos(string filtro)
        {
            int excluir = 0;
            int ativar = 1;
            int resultado = 0;

            // Example: with filtro "", FiltroTipoArquivo 0 and SomenteListasUtilizaveis false, the
            // WHERE keeps only the company condition, so the count includes every list created by
            // a login of that company, deleted ones included.
            string consulta = @"SELECT COUNT(*) " + MontarJoinsListaArquivos() + MontarWhereListaArquivos(filtro);

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(consulta);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@excluir", excluir);
                cmd.Parameters.AddWithValue("@ativar", ativar);
                // The type parameter is bound after the SQL text has been built, using the same
                // property value that decided whether the placeholder was written.
                AdicionarParametroFiltroTipoArquivo(cmd);

                object scalar = cmd.ExecuteScalar();
                if (scalar != null && scalar != DBNull.Value)
                {
                    resultado = Convert.ToInt32(scalar);
                }
            }
            catch (NpgsqlException ErrSql)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ErrSql);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return resultado;
        }

        /// <summary>
        /// Returns one page of lists in descending id order, filtered as described for
        /// MontarWhereListaArquivos. It returns an empty or partial list on a database error.
        /// </summary>
        public List<GetSetGlobal> consultaPaginadaListaArquivos(string filtro, int limit, int offset)
        {
            int excluir = 0;
            int ativar = 1;
            List<GetSetGlobal> listaItems = new List<GetSetGlobal>();

            // tide_nome is aliased to la_tide_nome, and the creator's area to
            // id_area_acesso_criador, because the reader below finds the columns by those names.
            string consulta =
                @"SELECT
                                  lista_arquivo.id_lista_arquivo,
                                  lista_arquivo.la_nome_lista_arquivo,
                                  lista_arquivo.la_comentario,
                                  lista_arquivo.la_fk_id_tipo_desenho,
                                  tipo_desenho.tide_nome AS la_tide_nome,
                                  lista_arquivo.la_ativar,
                                  lista_arquivo.la_excluir,
                                  lp_criador.lp_fk_id_area_acesso AS id_area_acesso_criador " + MontarJoinsListaArquivos() +
                MontarWhereListaArquivos(filtro);

            // ORDER BY comes before LIMIT and OFFSET, so the pages follow descending id. With
            // limit 10 and offset 0, the ten highest ids that pass the filter are returned.
            consulta +=
                @" ORDER BY lista_arquivo.id_lista_arquivo DESC
                           LIMIT @limit OFFSET @offset ";

            NpgsqlDataReader dr = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(consulta);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@excluir", excluir);
                cmd.Parameters.AddWithValue("@ativar", ativar);
                cmd.Parameters.AddWithValue("@limit", limit);
                cmd.Parameters.AddWithValue("@offset", offset);
                AdicionarParametroFiltroTipoArquivo(cmd);

                dr = cmd.ExecuteReader(CommandBehavior.Default);

                // The ordinals are resolved once, before the loop, so each row is read by index
                // rather than by a name lookup on every column.
                int ordIdLista = dr.GetOrdinal("id_lista_arquivo");
                int ordNomeLista = dr.GetOrdinal("la_nome_lista_arquivo");
                int ordComentario = dr.GetOrdinal("la_comentario");
                int ordTipoArquivo = dr.GetOrdinal("la_fk_id_tipo_desenho");
                int ordNomeTipoArquivo = dr.GetOrdinal("la_tide_nome");
                int ordAtivar = dr.GetOrdinal("la_ativar");
                int ordExcluir = dr.GetOrdinal("la_excluir");
                int ordAreaCriador = dr.GetOrdinal("id_area_acesso_criador");

                while (dr.Read())
                {
                    // A NULL la_comentario becomes ""; the other fields are read with typed
                    // getters and must be non-null. id_area_acesso holds the access area of the
                    // login that created the list.
                    GetSetGlobal elementList = new GetSetGlobal
                    {
                        id_lista_arquivo = dr.GetInt32(ordIdLista),
                        la_nome_lista_arquivo = dr.GetString(ordNomeLista),
                        la_comentario = dr.IsDBNull(ordComentario) ? "" : dr.GetString(ordComentario),
                        la_fk_id_tipo_desenho = dr.GetInt32(ordTipoArquivo),
                        la_tide_nome = dr.GetString(ordNomeTipoArquivo),
                        la_ativar = dr.GetInt32(ordAtivar),
                        la_excluir = dr.GetInt32(ordExcluir),
                        id_area_acesso = dr.GetInt32(ordAreaCriador)
                    };

                    // Compatibilidade com telas que operam sobre campos legados do GridView.
                    elementList.fmaq_excluir = elementList.la_excluir;
                    elementList.fmaq_ativo = elementList.la_ativar;

                    listaItems.Add(elementList);
                }
                dr.Close();
            }
            catch (NpgsqlException ErrSql)
            {
                // The error is shown, and the rows collected so far, possibly none, are returned.
                LANLENOR.Class.ErroHelper.Mostrar(ErrSql);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return listaItems;
        }

        /// <summary>
        /// Loads one list by id, with its type name, creator id and the creator's area. It returns
        /// null when the logged-in company has no list with that id, or on error. The flags are not
        /// filtered, so a deleted or inactive list still loads, carrying its la_excluir and
        /// la_ativar values.
        /// </summary>
        public GetSetGlobal consultarListaArquivosPorId(int idListaArquivos)
        {
            GetSetGlobal lista = null;
            string consulta =
                @"SELECT
                                  lista_arquivo.id_lista_arquivo,
                                  lista_arquivo.la_nome_lista_arquivo,
                                  lista_arquivo.la_comentario,
                                  lista_arquivo.la_fk_id_tipo_desenho,
                                  tipo_desenho.tide_nome AS la_tide_nome,
                                  lista_arquivo.la_ativar,
                                  lista_arquivo.la_excluir,
                                  lista_arquivo.la_id_usuario,
                                  lp_criador.lp_fk_id_area_acesso AS id_area_acesso_criador
                                FROM lista_arquivo
                                  INNER JOIN login_password lp_criador ON lp_criador.id_login_password = lista_arquivo.la_id_usuario
                                  INNER JOIN tipo_desenho ON tipo_desenho.id_tipo_desenho = lista_arquivo.la_fk_id_tipo_desenho
                                WHERE lista_arquivo.id_lista_arquivo = @id
                                  AND lista_arquivo.la_fk_id_company = @idEmpresaLogada";

            NpgsqlDataReader dr = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(consulta)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                cmd.Parameters.AddWithValue("@id", idListaArquivos);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                dr = cmd.ExecuteReader(CommandBehavior.Default);

                // At most one row is expected for an id, and only the first row is read.
                if (dr.Read())
                {
                    lista = new GetSetGlobal
                    {
                        id_lista_arquivo = dr.GetInt32(dr.GetOrdinal("id_lista_arquivo")),
                        la_nome_lista_arquivo = dr.GetString(dr.GetOrdinal("la_nome_lista_arquivo")),
                        la_comentario = dr.IsDBNull(dr.GetOrdinal("la_comentario")) ? "" : dr.GetString(dr.GetOrdinal("la_comentario")),
                        la_fk_id_tipo_desenho = dr.GetInt32(dr.GetOrdinal("la_fk_id_tipo_desenho")),
                        la_tide_nome = dr.GetString(dr.GetOrdinal("la_tide_nome")),
                        la_ativar = dr.GetInt32(dr.GetOrdinal("la_ativar")),
                        la_excluir = dr.GetInt32(dr.GetOrdinal("la_excluir")),
                        la_id_usuario = dr.GetInt32(dr.GetOrdinal("la_id_usuario")),
                        id_area_acesso = dr.GetInt32(dr.GetOrdinal("id_area_acesso_criador"))
                    };
                }
                dr.Close();
            }
            catch (NpgsqlException ErrSql)
            {
                // On error the method returns null, the same as when no row is found, after the
                // message is shown.
                LANLENOR.Class.ErroHelper.Mostrar(ErrSql, "Erro ao consultar lista de arquivos");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return lista;
        }

        /// <summary>
        /// Returns the items of one list, scoped by the item's own company column. A list with no
        /// items, or a database error, gives an empty list.
        /// </summary>
        public List<GetSetGlobal> consultaArquivosDaLista(int idListaArquivos)
        {
            List<GetSetGlobal> lista = new List<GetSetGlobal>();
            // Items are sorted by lai_sequencia, and by id when two items share the same sequence,
            // so the order is stable between calls.
            string consulta =
                @"SELECT
                                  lista_arquivo_item.id_lista_arquivo_item,
                                  lista_arquivo_item.lai_sequencia,
                                  lista_arquivo_item.lai_nome_arquivo,
                                  lista_arquivo_item.lai_comentario
                                FROM lista_arquivo_item
                                WHERE lista_arquivo_item.lai_fk_id_lista_arquivo = @id
                                  AND lista_arquivo_item.lai_fk_id_company = @idEmpresaLogada
                                ORDER BY lista_arquivo_item.lai_sequencia ASC,
                                         lista_arquivo_item.id_lista_arquivo_item ASC";

            NpgsqlDataReader dr = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(consulta)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                cmd.Parameters.AddWithValue("@id", idListaArquivos);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                dr = cmd.ExecuteReader(CommandBehavior.Default);

                while (dr.Read())
                {
                    // A NULL lai_comentario becomes ""; the sequence and the file name must be
                    // non-null.
                    GetSetGlobal elementList = new GetSetGlobal
                    {
                        id_lista_arquivo_item = dr.GetInt32(dr.GetOrdinal("id_lista_arquivo_item")),
                        lai_sequencia = dr.GetInt32(dr.GetOrdinal("lai_sequencia")),
                        lai_nome_arquivo = dr.GetString(dr.GetOrdinal("lai_nome_arquivo")),
                        lai_comentario = dr.IsDBNull(dr.GetOrdinal("lai_comentario")) ? "" : dr.GetString(dr.GetOrdinal("lai_comentario"))
                    };
                    lista.Add(elementList);
                }
                dr.Close();
            }
            catch (NpgsqlException ErrSql)
            {
                // On error the method returns the items read before the failure, which may be
                // none.
                LANLENOR.Class.ErroHelper.Mostrar(ErrSql, "Erro ao consultar archivos de la lista");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return lista;
        }

        /// <summary>
        /// Reports whether another list of the logged-in company already uses the given name. It
        /// returns true on a match, and also on a database error.
        /// </summary>
        public bool fa_VerificaDuplicadoListaArquivos(int idListaArquivosIgnorar, String nomeGrupo)
        {
            bool retorno = false;
            // Both sides go through the database function f_norm_texto, so the comparison is done
            // on its output and not on the raw text. Only la_excluir = 0 is required: an inactive
            // list still holds its name, while a deleted one does not.
            string consulta =
                @"SELECT COUNT(*)
                                FROM lista_arquivo
                                  INNER JOIN login_password lp_criador ON lp_criador.id_login_password = lista_arquivo.la_id_usuario
                                WHERE f_norm_texto(lista_arquivo.la_nome_lista_arquivo) = f_norm_texto(@nome)
                                  AND lp_criador.lp_fk_id_company = @idEmpresa
                                  AND lista_arquivo.la_excluir = 0";
            // A positive id leaves that list out, so a list being edited does not match its own
            // name. For example, editing list 7 with idListaArquivosIgnorar 7 checks only the
            // other lists, while 0 or less checks all of them, as for a new list.
            if (idListaArquivosIgnorar > 0)
            {
                consulta += " AND lista_arquivo.id_lista_arquivo != @idIgnorar";
            }

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(consulta);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@nome", nomeGrupo);
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                if (idListaArquivosIgnorar > 0)
                {
                    cmd.Parameters.AddWithValue("@idIgnorar", idListaArquivosIgnorar);
                }
                // COUNT(*) always returns one row, so ExecuteScalar yields a number here, and a
                // value greater than 0 means at least one other list matches.
                retorno = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException ErrSql)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ErrSql, "Erro ao verificar duplicidade de la lista de archivos");
                // On a database error the method reports a duplicate, so a caller that refuses to
                // save on true also refuses when the check could not run.
                retorno = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return retorno;
        }

        /// <summary>
        /// Inserts a new list and its items, and returns the new list id, or -1 when the
        /// transaction failed and was rolled back.
        /// </summary>
        public int agregarListaArquivos(GetSetGlobal elementList, List<GetSetGlobal> arquivos)
        {
            int idListaArquivos = -1;
            NpgsqlConnection conexao = null;
            NpgsqlTransaction transacao = null;

            try
            {
                conexao = mConexion.getConexionPostgreSQL();
                // The header and all items share one transaction, so either the list is stored
                // with all its items or none of them is kept.
                transacao = conexao.BeginTransaction();

                // New lists start active (la_ativar 1) and not deleted (la_excluir 0). RETURNING
                // gives back the generated id, so the items can refer to it without a second
                // query.
                string consultaLista =
                    @"INSERT INTO lista_arquivo
                                  (la_nome_lista_arquivo, la_comentario, la_fk_id_tipo_desenho, la_ativar, la_excluir, la_id_usuario)
                                  VALUES (@la_nome, @la_comentario, @la_tipo, 1, 0, @la_id_usuario)
                                  RETURNING id_lista_arquivo;";

                using (NpgsqlCommand cmdLista = new NpgsqlCommand(consultaLista, conexao))
                {
                    cmdLista.Transaction = transacao;
                    cmdLista.Parameters.AddWithValue("@la_nome", elementList.la_nome_lista_arquivo);
                    cmdLista.Parameters.AddWithValue("@la_comentario", elementList.la_comentario ?? "");
                    cmdLista.Parameters.AddWithValue("@la_tipo", elementList.la_fk_id_tipo_desenho);
                    cmdLista.Parameters.AddWithValue("@la_id_usuario", gv.GlobalVariables.idUsuarioLogado);

                    // ExecuteScalar returns the id from RETURNING. Every item insert below uses
                    // this value as its parent key.
                    idListaArquivos = Convert.ToInt32(cmdLista.ExecuteScalar());
                }

                // A null item list stores only the header, and so does an empty list.
                if (arquivos != null)
                {
                    string consultaItem =
                        @"INSERT INTO lista_arquivo_item
                                           (lai_fk_id_lista_arquivo, lai_sequencia, lai_nome_arquivo, lai_comentario, lai_id_usuario)
                                           VALUES (@idLista, @sequencia, @nomeArquivo, @comentario, @idGravador);";

                    // Each item gets its own command bound to the same transaction. lai_sequencia
                    // is stored as given and is not renumbered, so the caller decides the order of
                    // the items.
                    foreach (GetSetGlobal arquivo in arquivos)
                    {
                        using (NpgsqlCommand cmdItem = new NpgsqlCommand(consultaItem, conexao))
                        {
                            cmdItem.Transaction = transacao;
                            cmdItem.Parameters.AddWithValue("@idLista", idListaArquivos);
                            cmdItem.Parameters.AddWithValue("@sequencia", arquivo.lai_sequencia);
                            cmdItem.Parameters.AddWithValue("@nomeArquivo", arquivo.lai_nome_arquivo);
                            cmdItem.Parameters.AddWithValue("@comentario", arquivo.lai_comentario ?? "");
                            cmdItem.Parameters.AddWithValue("@idGravador", gv.GlobalVariables.idUsuarioLogado);
                            cmdItem.ExecuteNonQuery();
                        }
                    }
                }

                // Commit happens only after every item insert has succeeded. Up to this point
                // nothing is visible outside the transaction.
                transacao.Commit();
            }
            catch (NpgsqlException ErrSql)
            {
                // The id is reset to -1 even if the header INSERT had already produced one,
                // because the rollback below throws that row away.
                idListaArquivos = -1;
                LANLENOR.Class.ErroHelper.Mostrar(ErrSql, "Erro ao gravar lista de arquivos");
                if (transacao != null)
                {
                    // The rollback has its own catch, so a failure while rolling back is shown as
                    // a second message and does not escape the method.
                    try { transacao.Rollback(); }
                    catch (NpgsqlException ErrSqlRollback)
                    {
                        LANLENOR.Class.ErroHelper.Mostrar(ErrSqlRollback, "Erro ao reverter transacao");
                    }
                }
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return idListaArquivos;
        }

        /// <summary>
        /// Updates a list's header and syncs its items to the given list: matching items are
        /// updated, new ones are inserted and the rest are deleted, all in one transaction. It
        /// returns true only after a commit.
        /// </summary>
        public bool alterarListaArquivos(GetSetGlobal elementList, List<GetSetGlobal> arquivos)
        {
            bool retorno = false;
            NpgsqlConnection conexao = null;
            NpgsqlTransaction transacao = null;

            // A null item list is treated as empty, so every existing item of the list is deleted
            // further below.
            if (arquivos == null)
                arquivos = new List<GetSetGlobal>();

            try
            {
                conexao = mConexion.getConexionPostgreSQL();
                transacao = conexao.BeginTransaction();

                // The header update checks la_fk_id_company. Its affected-row count is not
                // checked, so the item steps run even when no header row matched.
                string consultaLista =
                    @"UPDATE lista_arquivo SET
                                  la_nome_lista_arquivo = @la_nome,
                                  la_comentario = @la_comentario,
                                  la_fk_id_tipo_desenho = @la_tipo
                                  WHERE id_lista_arquivo = @id
                                    AND la_fk_id_company = @idEmpresaLogada;";

                using (NpgsqlCommand cmdLista = new NpgsqlCommand(consultaLista, conexao))
                {
                    cmdLista.Transaction = transacao;
                    cmdLista.Parameters.AddWithValue("@la_nome", elementList.la_nome_lista_arquivo);
                    cmdLista.Parameters.AddWithValue("@la_comentario", elementList.la_comentario ?? "");
                    cmdLista.Parameters.AddWithValue("@la_tipo", elementList.la_fk_id_tipo_desenho);
                    cmdLista.Parameters.AddWithValue("@id", elementList.id_lista_arquivo);
                    cmdLista.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    cmdLista.ExecuteNonQuery();
                }

                // Snapshot of the list's current item ids, taken inside the transaction. It
                // decides which incoming items are updated rather than inserted, and which stored
                // items are deleted.
                List<int> itensExistentes = new List<int>();
                string consultaItensExistentes =
                    @"SELECT id_lista_arquivo_item
                                       FROM lista_arquivo_item
                                       WHERE lai_fk_id_lista_arquivo = @idLista
                                         AND lai_fk_id_company = @idEmpresaLogada;";

                using (NpgsqlCommand cmdItensExistentes = new NpgsqlCommand(consultaItensExistentes, conexao))
                {
                    cmdItensExistentes.Transaction = transacao;
                    cmdItensExistentes.Parameters.AddWithValue("@idLista", elementList.id_lista_arquivo);
                    cmdItensExistentes.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                    // The reader is disposed before any other command runs on this connection,
                    // because Npgsql allows only one open reader per connection at a time.
                    using (NpgsqlDataReader dr = cmdItensExistentes.ExecuteReader(CommandBehavior.Default))
                    {
                        while (dr.Read())
                        {
                            itensExistentes.Add(dr.GetInt32(0));
                        }
                    }
                }

                string consultaInserir =
                    @"INSERT INTO lista_arquivo_item
                                       (lai_fk_id_lista_arquivo, lai_sequencia, lai_nome_arquivo, lai_comentario, lai_id_usuario)
                                       VALUES (@idLista, @sequencia, @nomeArquivo, @comentario, @idGravador);";

                string consultaAtualizar =
                    @"UPDATE lista_arquivo_item
                                       SET lai_sequencia = @sequencia,
                                           lai_nome_arquivo = @nomeArquivo,
                                           lai_comentario = @comentario
                                       WHERE id_lista_arquivo_item = @idItem
                                       AND lai_fk_id_lista_arquivo = @idLista
                                       AND lai_fk_id_company = @idEmpresaLogada;";

                // Ids of stored items that the incoming list keeps. Every id in itensExistentes
                // that is missing from this list is deleted afterwards.
                List<int> itensPreservados = new List<int>();
                foreach (GetSetGlobal arquivo in arquivos)
                {
                    // An item is updated only when its id is positive and already belongs to this
                    // list. An id of 0, a negative id, or an id of another list is inserted as a
                    // new row. For example, stored {10, 11, 12} and incoming ids [10, 0, 12]
                    // update 10 and 12, insert one new item, and later delete 11.
                    if (arquivo.id_lista_arquivo_item > 0 && itensExistentes.Contains(arquivo.id_lista_arquivo_item))
                    {
                        itensPreservados.Add(arquivo.id_lista_arquivo_item);
                        using (NpgsqlCommand cmdItem = new NpgsqlCommand(consultaAtualizar, conexao))
                        {
                            cmdItem.Transaction = transacao;
                            cmdItem.Parameters.AddWithValue("@sequencia", arquivo.lai_sequencia);
                            cmdItem.Parameters.AddWithValue("@nomeArquivo", arquivo.lai_nome_arquivo);
                            cmdItem.Parameters.AddWithValue("@comentario", arquivo.lai_comentario ?? "");
                            cmdItem.Parameters.AddWithValue("@idItem", arquivo.id_lista_arquivo_item);
                            cmdItem.Parameters.AddWithValue("@idLista", elementList.id_lista_arquivo);
                            cmdItem.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                            cmdItem.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        // New items take the list id from elementList and the logged-in user as
                        // the recorder, just as in agregarListaArquivos.
                        using (NpgsqlCommand cmdItem = new NpgsqlCommand(consultaInserir, conexao))
                        {
                            cmdItem.Transaction = transacao;
                            cmdItem.Parameters.AddWithValue("@idLista", elementList.id_lista_arquivo);
                            cmdItem.Parameters.AddWithValue("@sequencia", arquivo.lai_sequencia);
                            cmdItem.Parameters.AddWithValue("@nomeArquivo", arquivo.lai_nome_arquivo);
                            cmdItem.Parameters.AddWithValue("@comentario", arquivo.lai_comentario ?? "");
                            cmdItem.Parameters.AddWithValue("@idGravador", gv.GlobalVariables.idUsuarioLogado);
                            cmdItem.ExecuteNonQuery();
                        }
                    }
                }

                // Item rows are removed with a real DELETE, unlike lists, which are only flagged
                // by la_excluir.
                string consultaExcluir =
                    @"DELETE FROM lista_arquivo_item
                                       WHERE id_lista_arquivo_item = @idItem
                                       AND lai_fk_id_lista_arquivo = @idLista
                                       AND lai_fk_id_company = @idEmpresaLogada;";

                // Deletion runs after the updates and inserts. Inserted rows were not in the
                // snapshot, so they are never deleted here.
                foreach (int idItemExistente in itensExistentes)
                {
                    if (!itensPreservados.Contains(idItemExistente))
                    {
                        using (NpgsqlCommand cmdItem = new NpgsqlCommand(consultaExcluir, conexao))
                        {
                            cmdItem.Transaction = transacao;
                            cmdItem.Parameters.AddWithValue("@idItem", idItemExistente);
                            cmdItem.Parameters.AddWithValue("@idLista", elementList.id_lista_arquivo);
                            cmdItem.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                            cmdItem.ExecuteNonQuery();
                        }
                    }
                }

                // retorno becomes true only after the commit. Any NpgsqlException before this
                // point leaves it false and leads to a rollback.
                transacao.Commit();
                retorno = true;
            }
            catch (NpgsqlException ErrSql)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ErrSql, "Erro ao alterar lista de arquivos");
                if (transacao != null)
                {
                    // As in agregarListaArquivos, a rollback failure is shown separately and is
                    // not thrown to the caller.
                    try { transacao.Rollback(); }
                    catch (NpgsqlException ErrSqlRollback)
                    {
                        LANLENOR.Class.ErroHelper.Mostrar(ErrSqlRollback, "Erro ao reverter transacao");
                    }
                }
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return retorno;
        }

        /// <summary>
        /// Marks the list as deleted by setting la_excluir = 1. Its items are not touched, so
        /// recovering the list brings it back with the same items.
        /// </summary>
        public bool excluirListaArquivos(int idListaArquivos)
        {
            bool retorno = false;
            string consulta =
                @"UPDATE lista_arquivo
                              SET la_excluir = 1
                              WHERE id_lista_arquivo = @id
                                AND la_fk_id_company = @idEmpresaLogada;";
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(consulta, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@id", idListaArquivos);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                // False when the logged-in company has no list with that id, or when a database
                // error was caught and shown.
                retorno = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ErrSql)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ErrSql, "Erro ao excluir lista de arquivos");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return retorno;
        }

        /// <summary>
        /// Clears la_excluir, undoing excluirListaArquivos for a list of the logged-in company. It
        /// does not change la_ativar.
        /// </summary>
        public bool recuperarExcluidoListaArquivos(int idListaArquivos)
        {
            bool retorno = false;
            string consulta =
                @"UPDATE lista_arquivo
                              SET la_excluir = 0
                              WHERE id_lista_arquivo = @id
                                AND la_fk_id_company = @idEmpresaLogada;";
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(consulta, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@id", idListaArquivos);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                retorno = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ErrSql)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ErrSql, "Erro ao recuperar lista de arquivos excluida");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return retorno;
        }

        /// <summary>
        /// Restores and renames in one UPDATE. fa_VerificaDuplicadoListaArquivos ignores deleted
        /// lists, so a new list may have taken the old name in the meantime, and this variant gives
        /// the restored list a different name at the same moment it returns.
        /// </summary>
        public bool recuperarExcluidoComNovoNomeListaArquivos(int idListaArquivos, String novoNome)
        {
            bool retorno = false;
            string consulta =
                @"UPDATE lista_arquivo
                              SET la_excluir = 0,
                                  la_nome_lista_arquivo = @novoNome
                              WHERE id_lista_arquivo = @id
                                AND la_fk_id_company = @idEmpresaLogada;";
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(consulta, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@novoNome", novoNome);
                cmd.Parameters.AddWithValue("@id", idListaArquivos);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                retorno = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ErrSql)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ErrSql, "Erro ao recuperar lista de archivos con nuevo nombre");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return retorno;
        }

        /// <summary>
        /// Hands permanent deletion to complexClass.excluirPermanenteComGuardaVinculos, passing the
        /// table, the key column, the id and the two link maps held on frmListaArquivos.
        /// </summary>
        public bool excluirPermanenteListaArquivos(int idListaArquivos)
        {
            var guard = new complexClass();
            var r = guard.excluirPermanenteComGuardaVinculos(
                "lista_arquivo",
                "id_lista_arquivo",
                idListaArquivos,
                frmListaArquivos._mapaVinculosInternosListaArquivos,
                frmListaArquivos._associacoesExclusaoListaArquivos);
            // Any status other than StatusExclusaoPermanente.Sucesso comes back as false, so the
            // caller cannot tell the other outcomes apart from this result.
            return r.Status == StatusExclusaoPermanente.Sucesso;
        }
        /// <summary>
        /// While true, consultaTotal and consultaPaginada use the file-list queries. It is static,
        /// so one value applies to every instance.
        /// </summary>
        static private bool _usarFluxoListaArquivos = true;

    }
}
