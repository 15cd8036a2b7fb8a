/*
 * Reads and writes rows of material_produto_fabricante for the logged-in user's company in
 * PostgreSQL, and copies the results into GetSetGlobal objects or into a DataGridView. Every
 * database method gets a connection from the shared ConexionNpgsqlPostgreSQL field, runs one
 * parameterized command, and closes the connection in a finally block, so calls on one instance
 * must not overlap. Deletion is soft: excluir sets mp_excluir to "1", and the two recuperar
 * methods set it back to '0', one of them also renaming the row.
 * fa_VerificaDuplicadoMatInternoAtivo lets a caller check for a name clash among non-deleted rows
 * before saving or restoring. consulta, consultaTotal and consultaPaginada share the same joins
 * and filter, so counts and pages agree.
 */
using Npgsql;
using LANLENOR.BD;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LANLENOR.GetSetManagement;
using LANLENOR.Class;
using gv;
using System.Data;

namespace LANLENOR
{
    /// <summary>
    /// Each instance holds one connection helper and one result list. Every query filters on
    /// GlobalVariables.id_empresaUsuarioLogado, so an id that belongs to another company behaves as
    /// if it did not exist.
    /// </summary>
    class classTablesMatInterno  // Classe que vai retornar a consulta.
    {
        /// <summary>
        /// Shared by all database methods. Each method obtains the connection here and closes it in
        /// its own finally block, even when the command throws.
        /// </summary>
        private ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// Holds the last list built by consulta. Each call to consulta assigns a new list here, so
        /// a list returned earlier is not cleared by a later call. consultaPaginada builds its own
        /// local list instead and never touches this field.
        /// </summary>
        private List<GetSetGlobal> vGetSetG = null;

        /// <summary>
        /// Only creates the connection helper and an empty list. No connection is obtained until a
        /// query method runs.
        /// </summary>
        public classTablesMatInterno()
        {
            // Every later database call goes through this one helper, so its connection state is
            // shared by all methods of the instance.
            mConexion = new ConexionNpgsqlPostgreSQL();
            // Starts empty so that the field is never null, even before consulta has run.
            vGetSetG = new List<GetSetGlobal>();
        }

        /// <summary>
        /// The grid must already have at least five columns, in this order: id, name, area id,
        /// group id, post id. Rows.Add fills cells by position, so a different column order would
        /// put values under the wrong headers. The three access ids come from the joins in consulta
        /// or consultaPaginada; an item built any other way leaves them at their default values.
        /// </summary>
        public void AdicionarLinhaAoDataGridView(DataGridView dgvDatos, GetSetGlobal vGetSetGItem)
        {
            // Adiciona uma linha ao dataGridView
            dgvDatos.Rows.Add(vGetSetGItem.id_material_produto_fabricante, vGetSetGItem.mp_nome, vGetSetGItem.mp_id_area_acesso, vGetSetGItem.mp_id_grupo_acesso, vGetSetGItem.mp_id_posto_acesso);
        }

        //--------------------------------------------------------------------------------------------------
        // Adiciona MI
        public bool agregar(GetSetGlobal elementList)
        {
            // Stays false unless the insert reports at least one affected row.
            bool vFlag = false;

            // Only the name comes from the argument. The other columns are fixed here (empty
            // comment, not deleted, active) or taken from the logged-in user and company, so the
            // new row is owned by whoever is logged in.
            NpgsqlCommand cmd = new NpgsqlCommand(
                "INSERT INTO material_produto_fabricante (mp_nome, mp_comentario, mp_excluir, mp_ativo, mp_id_login_senha, mp_fk_id_empresa) values (@mp_nome, @mp_comentario, @mp_excluir, @mp_ativo, @mp_id_login_senha, @mp_fk_id_empresa);", mConexion.getConexionPostgreSQL());
            cmd.Parameters.Add(new NpgsqlParameter("@mp_nome", elementList.mp_nome));
            cmd.Parameters.Add(new NpgsqlParameter("@mp_comentario", ""));
            // The flags are passed as chars: '0' marks the row as not deleted, which is the value
            // the duplicate check and the restore methods compare against.
            cmd.Parameters.Add(new NpgsqlParameter("@mp_excluir", '0'));
            cmd.Parameters.Add(new NpgsqlParameter("@mp_ativo", '1'));
            // The login id is stored on the row. The listing queries later join through it to
            // reach the area, group and post, so a login without those links hides the row from
            // listings.
            cmd.Parameters.Add(new NpgsqlParameter("@mp_id_login_senha", GlobalVariables.idUsuarioLogado));
            cmd.Parameters.Add(new NpgsqlParameter("@mp_fk_id_empresa", GlobalVariables.id_empresaUsuarioLogado));

            // There is no catch block, so a database error reaches the caller. The finally block
            // still closes the connection first.
            try
            {
                // A single-row INSERT reports 1 when it succeeds, so true means exactly one new
                // row.
                vFlag = cmd.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return vFlag;
        }

        //--------------------------------------------------------------------------------------------------
        // Altera MI
        public bool alterar(GetSetGlobal elementList)
        {
            MessageBox.Show("Nome:" + elementList.mp_nome);
            MessageBox.Show("Id:" + elementList.id_material_produto_fabricante);
            MessageBox.Show(LanguageManager.T("VariÃ¡vel:") + elementList.mp_nome);

            // Only mp_nome changes. The company condition makes the update affect 0 rows, and
            // return false, when the id belongs to another company or does not exist.
            NpgsqlCommand cmd = new NpgsqlCommand(
                   " UPDATE material_produto_fabricante SET mp_nome = @mp_nome WHERE id_material_produto_fabricante = @id_material_produto_fabricante AND mp_fk_id_empresa = @mp_fk_id_empresa",
                          mConexion.getConexionPostgreSQL());

            cmd.Parameters.Add(new NpgsqlParameter("@mp_nome", elementList.mp_nome));
            cmd.Parameters.Add(new NpgsqlParameter("@mp_fk_id_empresa", GlobalVariables.id_empresaUsuarioLogado));
            cmd.Parameters.Add(new NpgsqlParameter("@id_material_produto_fabricante", elementList.id_material_produto_fabricante));

            // Errors are not caught here and reach the caller. The connection is closed first by
            // the finally block.
            try
            {
                // The id is the table's key, so this is true only when one row was renamed.
                bool vFlag = cmd.ExecuteNonQuery() > 0;

                return vFlag;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        //--------------------------------------------------------------------------------------------------
        // Exclui MI
        public bool excluir(GetSetGlobal elementList)
        {
            // Soft delete: the row stays in the table with mp_excluir set to "1", and
            // recuperarExcluidoMatInterno can restore it.
            string excluir = "1";
            MessageBox.Show(LanguageManager.T("mb_79194a921a"));

            // The same company condition as alterar applies. An id from another company matches
            // nothing and the method returns false.
            NpgsqlCommand cmd = new NpgsqlCommand(
                  " UPDATE material_produto_fabricante SET mp_excluir = @excluir WHERE id_material_produto_fabricante = @id_material_produto_fabricante AND mp_fk_id_empresa = @mp_fk_id_empresa",
                          mConexion.getConexionPostgreSQL());

            cmd.Parameters.Add(new NpgsqlParameter("@mp_fk_id_empresa", GlobalVariables.id_empresaUsuarioLogado));
            cmd.Parameters.Add(new NpgsqlParameter("@excluir", excluir));
            cmd.Parameters.Add(new NpgsqlParameter("@id_material_produto_fabricante", elementList.id_material_produto_fabricante));

            // Errors are not caught here and reach the caller. The connection is closed first by
            // the finally block.
            try
            {
                bool vFlag = cmd.ExecuteNonQuery() > 0;

                return vFlag;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Consulta simplificada de material interno para modals (edição/exclusão).
        /// </summary>
        public GetSetGlobal consultarMatInternoPorId(int idMatInterno)
        {
            // Stays null when no row matches the id within the company, or when the query throws
            // an NpgsqlException. Callers must check for null.
            GetSetGlobal material = null;
            string cmdText = @"SELECT
                                  material_produto_fabricante.id_material_produto_fabricante,
                                  material_produto_fabricante.mp_nome,
                                  material_produto_fabricante.mp_ativo,
                                  material_produto_fabricante.mp_excluir
                                FROM material_produto_fabricante
                                WHERE material_produto_fabricante.id_material_produto_fabricante = @id
                                  AND material_produto_fabricante.mp_fk_id_empresa = @idEmpresaLogada";

            NpgsqlDataReader dr = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(cmdText);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@id", idMatInterno);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                dr = cmd.ExecuteReader(CommandBehavior.Default);
                // Only the first row is read. The id is the key, so at most one row can match.
                if (dr.Read())
                {
                    material = new GetSetGlobal();
                    material.id_material_produto_fabricante = dr.GetInt32(dr.GetOrdinal("id_material_produto_fabricante"));
                    // A NULL name becomes an empty string, so callers never receive a null mp_nome
                    // from this method.
                    material.mp_nome = dr.IsDBNull(dr.GetOrdinal("mp_nome")) ? "" : dr.GetString(dr.GetOrdinal("mp_nome"));
                    // The active and deleted flags go into the fprod_ fields of GetSetGlobal, not
                    // into mp_ fields. This is the same mapping the listing methods use.
                    material.fprod_ativo = Convert.ToInt32(dr.GetValue(dr.GetOrdinal("mp_ativo")));
                    material.fprod_excluir = Convert.ToInt32(dr.GetValue(dr.GetOrdinal("mp_excluir")));
                }
                dr.Close();
            }
            catch (NpgsqlException ex)
            {
                // The error is shown to the user and then swallowed, so the method returns null
                // exactly as if no row had been found.
                ErroHelper.Mostrar(ex, "Erro ao consultar material interno");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return material;
        }

        /// <summary>
        /// Verifica se existe outro registro ATIVO (não excluído) com o mesmo nome na empresa.
        /// Retorna TRUE se houver duplicata.
        /// </summary>
        public bool fa_VerificaDuplicadoMatInternoAtivo(int idMatInternoIgnorar, string nomeMatInterno)
        {
            // This value is returned as-is unless the count succeeds or an error forces it to
            // true.
            bool vRetorno = false;
            // Both sides pass through the database function f_norm_texto, so the names are
            // compared only after that function has treated them the same way. Only rows with
            // mp_excluir = '0' are counted, so a deleted row never blocks a name.
            string cmdText = @"SELECT COUNT(*)
                                FROM material_produto_fabricante
                                WHERE f_norm_texto(material_produto_fabricante.mp_nome) = f_norm_texto(@nome)
                                  AND material_produto_fabricante.mp_fk_id_empresa = @idEmpresa
                                  AND material_produto_fabricante.mp_excluir = '0'";

            // A positive id excludes the record being edited, so it does not count as a duplicate
            // of itself. Passing 0 or a negative id, for example when checking a new record,
            // counts every matching row.
            if (idMatInternoIgnorar > 0)
            {
                cmdText += " AND material_produto_fabricante.id_material_produto_fabricante != @idIgnorar";
            }

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(cmdText);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@nome", nomeMatInterno);
                cmd.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);

                // This parameter is added under the same condition as the SQL clause above, so
                // @idIgnorar is present exactly when the text refers to it.
                if (idMatInternoIgnorar > 0)
                {
                    cmd.Parameters.AddWithValue("@idIgnorar", idMatInternoIgnorar);
                }

                // COUNT(*) always returns one row. For example, one other active row named like
                // the input gives 1 > 0, which is true.
                vRetorno = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar duplicidade de material interno");
                // On a database error the method reports a duplicate, so a caller that checks
                // before saving will not save.
                vRetorno = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vRetorno;
        }

        /// <summary>
        /// Recupera material interno excluido (volta a marcá-lo como não excluído).
        /// Retorna TRUE se o registro foi atualizado.
        /// </summary>
        public bool recuperarExcluidoMatInterno(int idMatInterno)
        {
            bool vRetorno = false;
            // Clears only the deleted flag. The name stays as it is, so a caller should first
            // check with fa_VerificaDuplicadoMatInternoAtivo that the name is not now used by an
            // active row.
            string cmdText = @"UPDATE material_produto_fabricante
                              SET mp_excluir = '0'
                              WHERE id_material_produto_fabricante = @id
                                AND mp_fk_id_empresa = @mp_fk_id_empresa;";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(cmdText, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@mp_fk_id_empresa", GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@id", idMatInterno);
                // True when the id exists in the logged-in company. Restoring a row that is
                // already active also affects one row and returns true.
                vRetorno = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                // The error is shown and swallowed, and the method returns false.
                ErroHelper.Mostrar(ex, "Erro ao recuperar material interno excluido");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vRetorno;
        }

        /// <summary>
        /// Recupera material interno excluido MAS com um novo nome (quando o nome original está ocupado).
        /// </summary>
        public bool recuperarExcluidoComNovoNomeMatInterno(int idMatInterno, string novoNome)
        {
            bool vRetorno = false;
            // Restores the row and renames it in one statement, so the row is never active under
            // its old name.
            string cmdText = @"UPDATE material_produto_fabricante
                              SET mp_excluir = '0',
                                  mp_nome = @novoNome
                              WHERE id_material_produto_fabricante = @id
                                AND mp_fk_id_empresa = @mp_fk_id_empresa;";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(cmdText, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@mp_fk_id_empresa", GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@novoNome", novoNome);
                cmd.Parameters.AddWithValue("@id", idMatInterno);
                // This is false when the id is not found in the company, or when an
                // NpgsqlException was caught below.
                vRetorno = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao recuperar material interno con nuevo nombre");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vRetorno;
        }

        //--------------------------------------------------------------------------------------------------
        // Consulta MI
        public List<GetSetGlobal> consulta(string filtro)
        {
            // A new list is made on every call, so rows from a previous call never carry over into
            // this result.
            vGetSetG = new List<GetSetGlobal>();
            String Excluir = "0";
            String Ativar = "1";

            // The inner joins pass through the creator's login to area, group and post. A row
            // whose login, or any of those three links, is missing does not appear in this result.
            // consultaTotal uses the same joins, so its count matches.
            String cmdText = @"SELECT
                                  material_produto_fabricante.id_material_produto_fabricante,
                                  material_produto_fabricante.mp_nome,
                                  material_produto_fabricante.mp_comentario,
                                  material_produto_fabricante.mp_excluir,
                                  material_produto_fabricante.mp_ativo,
                                  material_produto_fabricante.mp_timestamp,
                                  material_produto_fabricante.mp_id_login_senha,
                                  material_produto_fabricante.mp_fk_id_empresa,
                                  area_acesso.id_area_acesso,
                                  area_acesso.aa_nome,
                                  grupo_acesso.id_grupo_acesso,
                                  grupo_acesso.ga_nome,
                                  posto_acesso.id_posto_acesso,
                                  posto_acesso.pa_nome
                              FROM material_produto_fabricante
                                  INNER JOIN login_password
                                    ON material_produto_fabricante.mp_id_login_senha = login_password.id_login_password
                                  INNER JOIN grupo_acesso
                                    ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                  INNER JOIN area_acesso
                                    ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso
                                  INNER JOIN posto_acesso
                                    ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso ";

            NpgsqlDataReader dr = null;

            try
            {
                // configura o SQL
                if (filtro != "")
                {
                    // The filter matches the id as text or the name, as a substring. For example,
                    // "12" matches ids 12, 112 and 120, and any name containing "12". LIKE
                    // compares with case sensitivity, and a % or _ in the filter acts as a
                    // wildcard. This WHERE does not test mp_excluir, so deleted rows are listed,
                    // with their flag copied into fprod_excluir.
                    cmdText = cmdText + "WHERE (CAST(material_produto_fabricante.id_material_produto_fabricante AS TEXT) LIKE @filtro OR material_produto_fabricante.mp_nome LIKE @filtro) AND material_produto_fabricante.mp_fk_id_empresa = @idEmpresa ";
                }
                else
                {
                    cmdText = cmdText + "WHERE material_produto_fabricante.mp_fk_id_empresa = @idEmpresa ";
                }

                // Newest ids come first, which is the same order consultaPaginada pages through.
                cmdText = cmdText + " ORDER BY material_produto_fabricante.id_material_produto_fabricante DESC ";

                // informa a consulta
                NpgsqlCommand cmd = new NpgsqlCommand(cmdText);
                cmd.Connection = mConexion.getConexionPostgreSQL();


                // The parameter is added even when the filter is empty and the SQL does not use
                // it.
                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                cmd.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.Add(new NpgsqlParameter("@excluir", Excluir));
                cmd.Parameters.Add(new NpgsqlParameter("@ativar", Ativar));

                dr = cmd.ExecuteReader(CommandBehavior.Default);
                while (dr.Read())
                {
                    GetSetGlobal vGetSetGItem = new GetSetGlobal();
                    vGetSetGItem.id_material_produto_fabricante = dr.GetInt32(dr.GetOrdinal("id_material_produto_fabricante"));
                    // GetString is used here with no null check, unlike consultarMatInternoPorId,
                    // so a NULL name would throw while the list is being read.
                    vGetSetGItem.mp_nome = dr.GetString(dr.GetOrdinal("mp_nome"));
                    vGetSetGItem.fprod_excluir = Convert.ToInt32(dr.GetValue(dr.GetOrdinal("mp_excluir")));
                    vGetSetGItem.fprod_ativo = Convert.ToInt32(dr.GetValue(dr.GetOrdinal("mp_ativo")));
                    // These three ids are the ones AdicionarLinhaAoDataGridView places in the
                    // grid's area, group and post columns.
                    vGetSetGItem.mp_id_area_acesso = dr.GetInt32(dr.GetOrdinal("id_area_acesso"));
                    vGetSetGItem.mp_id_posto_acesso = dr.GetInt32(dr.GetOrdinal("id_posto_acesso"));
                    vGetSetGItem.mp_id_grupo_acesso = dr.GetInt32(dr.GetOrdinal("id_grupo_acesso"));
                    vGetSetG.Add(vGetSetGItem);
                }

                dr.Close();
            }
            catch (NpgsqlException ex)
            {
                // After an error the list may hold only the rows read before the failure, or none
                // at all.
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                // Encerra a conexão.
                mConexion.closeConexionPostgreSQL();
            }

            // The same list object is also kept in vGetSetG.
            return vGetSetG;
        }

        //--------------------------------------------------------------------------------------------------
        // Consulta total de registros
        public int consultaTotal(string filtro)
        {
            // These two values are bound as parameters below. The count does not depend on them,
            // only on the filter and the company.
            String Excluir = "0";
            String Ativar = "1";
            int vTotal = 0;

            // Same joins and same WHERE as consulta and consultaPaginada, so the total equals the
            // rows available for paging. For example, a total of 45 with a page size of 20 gives
            // pages at offsets 0, 20 and 40, and the last page holds 5 rows.
            String cmdText = @"SELECT COUNT(*)
                              FROM material_produto_fabricante
                                  INNER JOIN login_password
                                    ON material_produto_fabricante.mp_id_login_senha = login_password.id_login_password
                                  INNER JOIN grupo_acesso
                                    ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                  INNER JOIN area_acesso
                                    ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso
                                  INNER JOIN posto_acesso
                                    ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso ";

            try
            {
                if (filtro != "")
                {
                    cmdText = cmdText + "WHERE (CAST(material_produto_fabricante.id_material_produto_fabricante AS TEXT) LIKE @filtro OR material_produto_fabricante.mp_nome LIKE @filtro) AND material_produto_fabricante.mp_fk_id_empresa = @idEmpresa ";
                }
                else
                {
                    cmdText = cmdText + "WHERE material_produto_fabricante.mp_fk_id_empresa = @idEmpresa ";
                }

                NpgsqlCommand cmd = new NpgsqlCommand(cmdText);
                cmd.Connection = mConexion.getConexionPostgreSQL();

                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                cmd.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@ativar", Ativar);
                cmd.Parameters.AddWithValue("@excluir", Excluir);

                // COUNT returns a single value. The null and DBNull checks leave vTotal at 0 when
                // nothing comes back.
                object result = cmd.ExecuteScalar();
                if (result != null && result != DBNull.Value)
                {
                    vTotal = Convert.ToInt32(result);
                }
            }
            catch (NpgsqlException ex)
            {
                // On error the user sees the message and the method returns 0, so a pager would
                // show no pages.
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vTotal;
        }

        //--------------------------------------------------------------------------------------------------
        // Consulta com paginação
        public List<GetSetGlobal> consultaPaginada(string filtro, int limit, int offset)
        {
            // These are bound below as @ativar and @excluir. The WHERE built here filters only by
            // text and company.
            String Excluir = "0";
            String Ativar = "1";

            String cmdText = @"SELECT
                                  material_produto_fabricante.id_material_produto_fabricante,
                                  material_produto_fabricante.mp_nome,
                                  material_produto_fabricante.mp_comentario,
                                  material_produto_fabricante.mp_excluir,
                                  material_produto_fabricante.mp_ativo,
                                  material_produto_fabricante.mp_timestamp,
                                  material_produto_fabricante.mp_id_login_senha,
                                  material_produto_fabricante.mp_fk_id_empresa,
                                  area_acesso.id_area_acesso,
                                  area_acesso.aa_nome,
                                  grupo_acesso.id_grupo_acesso,
                                  grupo_acesso.ga_nome,
                                  posto_acesso.id_posto_acesso,
                                  posto_acesso.pa_nome
                              FROM material_produto_fabricante
                                  INNER JOIN login_password
                                    ON material_produto_fabricante.mp_id_login_senha = login_password.id_login_password
                                  INNER JOIN grupo_acesso
                                    ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                  INNER JOIN area_acesso
                                    ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso
                                  INNER JOIN posto_acesso
                                    ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso ";

            // A local list, so paging never replaces the vGetSetG list that consulta returns.
            List<GetSetGlobal> vGetSetGList = new List<GetSetGlobal>();
            NpgsqlDataReader dr = null;

            try
            {
                if (filtro != "")
                {
                    cmdText = cmdText + "WHERE (CAST(material_produto_fabricante.id_material_produto_fabricante AS TEXT) LIKE @filtro OR material_produto_fabricante.mp_nome LIKE @filtro) AND material_produto_fabricante.mp_fk_id_empresa = @idEmpresa ";
                }
                else
                {
                    cmdText = cmdText + "WHERE material_produto_fabricante.mp_fk_id_empresa = @idEmpresa ";
                }

                // LIMIT and OFFSET apply after the descending id order. For example, limit 20 with
                // offset 40 returns the 41st to the 60th newest rows. A stable order is what stops
                // pages from overlapping.
                cmdText = cmdText + " ORDER BY material_produto_fabricante.id_material_produto_fabricante DESC LIMIT @limit OFFSET @offset";

                NpgsqlCommand cmd = new NpgsqlCommand(cmdText);
                cmd.Connection = mConexion.getConexionPostgreSQL();

                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                cmd.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@ativar", Ativar);
                cmd.Parameters.AddWithValue("@excluir", Excluir);
                // Both values are passed through unchecked. Paging relies on the caller computing
                // offset as page index times limit, starting from 0.
                cmd.Parameters.AddWithValue("@limit", limit);
                cmd.Parameters.AddWithValue("@offset", offset);

                dr = cmd.ExecuteReader(CommandBehavior.Default);
                while (dr.Read())
                {
                    GetSetGlobal vGetSetGItem = new GetSetGlobal();
                    vGetSetGItem.id_material_produto_fabricante = dr.GetInt32(dr.GetOrdinal("id_material_produto_fabricante"));
                    // As in consulta, a NULL name would throw here, because GetString has no null
                    // check.
                    vGetSetGItem.mp_nome = dr.GetString(dr.GetOrdinal("mp_nome"));
                    vGetSetGItem.fprod_excluir = Convert.ToInt32(dr.GetValue(dr.GetOrdinal("mp_excluir")));
                    vGetSetGItem.fprod_ativo = Convert.ToInt32(dr.GetValue(dr.GetOrdinal("mp_ativo")));
                    vGetSetGItem.mp_id_area_acesso = dr.GetInt32(dr.GetOrdinal("id_area_acesso"));
                    vGetSetGItem.mp_id_posto_acesso = dr.GetInt32(dr.GetOrdinal("id_posto_acesso"));
                    vGetSetGItem.mp_id_grupo_acesso = dr.GetInt32(dr.GetOrdinal("id_grupo_acesso"));
                    vGetSetGList.Add(vGetSetGItem);
                }

                dr.Close();
            }
            catch (NpgsqlException ex)
            {
                // After an error the page may be partial or empty. The connection is still closed
                // below.
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vGetSetGList;
        }
    }
}
