/*
 * Manages product families in the PostgreSQL table familia_produto through Npgsql, scoped to the
 * logged-in company in gv.GlobalVariables. Each method builds a parameterized command on the
 * connection from mConexion and closes it in finally. Deletion is soft (fprod_excluir '1'), and
 * two recover methods set it back to '0'. fa_VerificaDuplicadoFamiliaProdutoAtivo compares
 * normalized names among non-deleted rows. Listing comes in several forms: a full list, a count
 * with a matching paged query that share MontarWhereConsulta so both see the same rows, a narrower
 * active-only list, and a lookup by id. AdicionarLinhaAoDataGridView places one result on a grid.
 */
using MySql.Data.MySqlClient;
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace LANLENOR
{
    class classTablesFamiliaProduto
    {
        /// <summary>
        /// Connection helper shared by every method. Each call obtains a connection from it and
        /// closes it in finally.
        /// </summary>
        private ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// Result list of consulta and consulta___. Each call replaces it with a new list, so
        /// earlier results are left untouched.
        /// </summary>
        private List<GetSetGlobal> vGetSetG;

        public classTablesFamiliaProduto()
        {
            mConexion = new ConexionNpgsqlPostgreSQL();
            vGetSetG = new List<GetSetGlobal>();
        }


        /// <summary>
        /// Rows.Add maps values by position, so the grid's columns must be ordered as id, name,
        /// area, posto, grupo. Note that posto comes before grupo here.
        /// </summary>
        public void AdicionarLinhaAoDataGridView(DataGridView dgvDatos, GetSetGlobal vGetSetGItem)
        {

            dgvDatos.Rows.Add(new object[]
            {
           vGetSetGItem.id_familia_produto,
           vGetSetGItem.fprod_nome,
           vGetSetGItem.id_area_acesso,
           vGetSetGItem.id_posto_acesso,
           vGetSetGItem.id_grupo_acesso
            });

        }



        /// <summary>
        /// Inserts a family named by elementList.fprod_nome as active '1' and not deleted '0',
        /// stamped with the logged-in user and company. No duplicate check happens here; that is
        /// fa_VerificaDuplicadoFamiliaProdutoAtivo's job. It returns true when a row was written,
        /// and exceptions reach the caller after the connection is closed.
        /// </summary>
        public bool agregar(GetSetGlobal elementList)
        {
            NpgsqlCommand cmd = new NpgsqlCommand("INSERT INTO familia_produto (fprod_nome, fprod_ativo, fprod_excluir, fprod_id_login_senha, fprod_fk_id_empresa) values (@fprod_nome, @fprod_ativo, @fprod_excluir, @fprod_id_login_senha, @fprod_fk_id_empresa);", mConexion.getConexionPostgreSQL());

            cmd.Parameters.Add(new NpgsqlParameter("@fprod_nome", elementList.fprod_nome));
            cmd.Parameters.Add(new NpgsqlParameter("@fprod_ativo", '1'));
            cmd.Parameters.Add(new NpgsqlParameter("@fprod_excluir", '0'));
            cmd.Parameters.Add(new NpgsqlParameter("@fprod_id_login_senha", gv.GlobalVariables.idUsuarioLogado));
            cmd.Parameters.Add(new NpgsqlParameter("@fprod_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado));

            try
            {
                return cmd.ExecuteNonQuery() > 0 ? true : false;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Renames a family only when the id belongs to the logged-in company. Another company's
        /// id, or an unknown id, updates nothing and returns false. A null fprod_nome throws in the
        /// message box line before the update.
        /// </summary>
        public bool alterar(GetSetGlobal elementList)
        {
            System.Windows.Forms.MessageBox.Show(LanguageManager.T("fprod_0dfc138cea") + elementList.fprod_nome.ToString());
            NpgsqlCommand cmd = new NpgsqlCommand(
                " UPDATE familia_produto SET fprod_nome = @fprod_nome " +
                "WHERE id_familia_produto = @id_familia_produto " +
                "AND fprod_fk_id_empresa = @idEmpresaLogada",
                mConexion.getConexionPostgreSQL()
            );

            cmd.Parameters.Add(new NpgsqlParameter("@fprod_nome", elementList.fprod_nome));
            cmd.Parameters.Add(new NpgsqlParameter("@id_familia_produto", elementList.id_familia_produto));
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
        /// Soft delete: sets fprod_excluir to "1" for the id within the current company. It returns
        /// false when nothing matched. Database exceptions reach the caller.
        /// </summary>
        public bool excluir(GetSetGlobal elementList)
        {
            string excluirValor = "1";

            System.Windows.Forms.MessageBox.Show(LanguageManager.T("mb_79194a921a"));
            NpgsqlCommand cmd = new NpgsqlCommand(
                " UPDATE familia_produto SET fprod_excluir = @excluir " +
                "WHERE id_familia_produto = @id_familia_produto " +
                "AND fprod_fk_id_empresa = @idEmpresaLogada",
                mConexion.getConexionPostgreSQL()
            );

            cmd.Parameters.Add(new NpgsqlParameter("@excluir", excluirValor));
            cmd.Parameters.Add(new NpgsqlParameter("@id_familia_produto", elementList.id_familia_produto));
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
        /// Loads one family by id within the current company. It returns null when no row matches
        /// or when an NpgsqlException is caught. A null name becomes "", and the two flags pass
        /// through Convert.ToInt32, so a text "1" becomes 1.
        /// </summary>
        public GetSetGlobal consultarFamiliaProdutoPorId(int idFamiliaProduto)
        {
            GetSetGlobal elemento = null;
            string sql =
                "SELECT\n" +
                "                                  familia_produto.id_familia_produto,\n" +
                "                                  familia_produto.fprod_nome,\n" +
                "                                  familia_produto.fprod_ativo,\n" +
                "                                  familia_produto.fprod_excluir\n" +
                "                                FROM familia_produto\n" +
                "                                WHERE familia_produto.id_familia_produto = @id\n" +
                "                                  AND familia_produto.fprod_fk_id_empresa = @idEmpresaLogada";

            NpgsqlDataReader result = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@id", idFamiliaProduto);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                result = cmd.ExecuteReader(CommandBehavior.Default);

                if (result.Read())
                {
                    elemento = new GetSetGlobal();
                    elemento.id_familia_produto = result.GetInt32(result.GetOrdinal("id_familia_produto"));
                    elemento.fprod_nome = result.IsDBNull(result.GetOrdinal("fprod_nome")) ? "" : result.GetString(result.GetOrdinal("fprod_nome"));
                    elemento.fprod_ativo = Convert.ToInt32(result.GetValue(result.GetOrdinal("fprod_ativo")));
                    elemento.fprod_excluir = Convert.ToInt32(result.GetValue(result.GetOrdinal("fprod_excluir")));
                }

                result.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar familia de produto");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return elemento;
        }


        /// <summary>
        /// Counts non-deleted families of the current company whose name equals nomeFamiliaProduto
        /// after f_norm_texto is applied to both sides. A positive idFamiliaProdutoIgnorar leaves
        /// that row out of the count, so a record being edited does not clash with itself. Pass 0
        /// for a new record. Example: when editing id 7, if only row 7 has the name the count is 0
        /// and the result is false; if row 3 shares it, the count is 1 and the result is true.
        /// </summary>
        public bool fa_VerificaDuplicadoFamiliaProdutoAtivo(int idFamiliaProdutoIgnorar, string nomeFamiliaProduto)
        {
            bool duplicado = false;

            string sql =
                "SELECT COUNT(*)\n" +
                "                                FROM familia_produto\n" +
                "                                WHERE f_norm_texto(familia_produto.fprod_nome) = f_norm_texto(@nome)\n" +
                "                                  AND familia_produto.fprod_fk_id_empresa = @idEmpresa\n" +
                "                                  AND familia_produto.fprod_excluir = '0'";

            // This guard and the one that adds @idIgnorar test the same condition, so the clause
            // and its parameter are always added together.
            if (idFamiliaProdutoIgnorar > 0)
            {
                sql += " AND familia_produto.id_familia_produto != @idIgnorar";
            }

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@nome", nomeFamiliaProduto);
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                if (idFamiliaProdutoIgnorar > 0)
                {
                    cmd.Parameters.AddWithValue("@idIgnorar", idFamiliaProdutoIgnorar);
                }

                duplicado = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar duplicidade de familia de produto");
                // A failed check reports a duplicate, so the caller does not save on a database
                // error.
                duplicado = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return duplicado;
        }


        /// <summary>
        /// Undoes a soft delete by setting fprod_excluir back to '0' within the current company.
        /// fprod_ativo is not touched. It returns false when nothing matched or when an
        /// NpgsqlException was caught and shown.
        /// </summary>
        public bool recuperarExcluidoFamiliaProduto(int idFamiliaProduto)
        {
            bool retorno = false;

            string sql =
                "UPDATE familia_produto\n" +
                "                              SET fprod_excluir = '0'\n" +
                "                              WHERE id_familia_produto = @id\n" +
                "                                AND fprod_fk_id_empresa = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@id", idFamiliaProduto);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                retorno = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao recuperar familia de produto excluida");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return retorno;
        }


        /// <summary>
        /// Undeletes and renames in one UPDATE, so the row never appears undeleted under its old
        /// name. Results and errors are handled the same way as in recuperarExcluidoFamiliaProduto.
        /// </summary>
        public bool recuperarExcluidoComNovoNomeFamiliaProduto(int idFamiliaProduto, string novoNome)
        {
            bool retorno = false;

            string sql =
                "UPDATE familia_produto\n" +
                "                              SET fprod_excluir = '0',\n" +
                "                                  fprod_nome = @novoNome\n" +
                "                              WHERE id_familia_produto = @id\n" +
                "                                AND fprod_fk_id_empresa = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@novoNome", novoNome);
                cmd.Parameters.AddWithValue("@id", idFamiliaProduto);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                retorno = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao recuperar familia de produto con nuevo nombre");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return retorno;
        }

        /// <summary>
        /// Lists the company's families newest first by id. Each family is joined through
        /// fprod_id_login_senha to the creating login and that login's area, grupo and posto. The
        /// joins are INNER, so a family whose login lacks any of these links is not returned. The
        /// WHERE clause filters only company and the optional text, so deleted and inactive rows
        /// are included, with fprod_excluir and fprod_ativo filled in so the caller can tell them
        /// apart. PostgreSQL LIKE is case-sensitive.
        /// </summary>
        public List<GetSetGlobal> consulta(string filtro)
        {
            vGetSetG = new List<GetSetGlobal>();
            string sExcluir = "0";
            string sAtivar = "1";
            string sql =
                "SELECT\n" +
                "                                  login_password.id_login_password,\n" +
                "                                  familia_produto.id_familia_produto,\n" +
                "                                  familia_produto.fprod_nome,\n" +
                "                                  familia_produto.fprod_ativo,\n" +
                "                                  familia_produto.fprod_excluir,\n" +
                "                                  familia_produto.fprod_id_login_senha,\n" +
                "                                  familia_produto.fprod_fk_id_empresa,\n" +
                "                                  area_acesso.id_area_acesso,\n" +
                "                                  area_acesso.aa_nome,\n" +
                "                                  grupo_acesso.id_grupo_acesso,\n" +
                "                                  grupo_acesso.ga_nome,\n" +
                "                                  posto_acesso.id_posto_acesso,\n" +
                "                                  posto_acesso.pa_nome\n" +
                "                                FROM familia_produto\n" +
                "                                  INNER JOIN login_password\n" +
                "                                    ON familia_produto.fprod_id_login_senha = login_password.id_login_password\n" +
                "                                  INNER JOIN area_acesso\n" +
                "                                    ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso\n" +
                "                                  INNER JOIN grupo_acesso\n" +
                "                                    ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso\n" +
                "                                  INNER JOIN posto_acesso\n" +
                "                                    ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso ";

            NpgsqlDataReader result = null;

            try
            {
                if (filtro != "")
                {
                    // Casting the id to text lets one pattern match digits as well as names; for
                    // example, "%4%" matches ids 4, 14 and 40 and any name containing "4".
                    sql += " WHERE (CAST(familia_produto.id_familia_produto AS TEXT) LIKE @filtro OR familia_produto.fprod_nome LIKE @filtro) " +
                        "AND familia_produto.fprod_fk_id_empresa = @idEmpresa ";
                }
                else
                {
                    sql += "WHERE familia_produto.fprod_fk_id_empresa = @idEmpresa ";
                }

                sql += " ORDER BY familia_produto.id_familia_produto DESC ";

                NpgsqlCommand cmd = new NpgsqlCommand(sql);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@excluir", sExcluir);
                cmd.Parameters.AddWithValue("@ativar", sAtivar);

                result = cmd.ExecuteReader(CommandBehavior.Default);

                while (result.Read())
                {
                    GetSetGlobal getSetGlobal = new GetSetGlobal();
                    getSetGlobal.id_familia_produto = result.GetInt32(result.GetOrdinal("id_familia_produto"));
                    // GetString is used without an IsDBNull check, unlike in
                    // consultarFamiliaProdutoPorId.
                    getSetGlobal.fprod_nome = result.GetString(result.GetOrdinal("fprod_nome"));
                    getSetGlobal.fprod_ativo = Convert.ToInt32(result.GetValue(result.GetOrdinal("fprod_ativo")));
                    getSetGlobal.fprod_excluir = Convert.ToInt32(result.GetValue(result.GetOrdinal("fprod_excluir")));
                    getSetGlobal.id_area_acesso = result.GetInt32(result.GetOrdinal("id_area_acesso"));
                    getSetGlobal.id_grupo_acesso = result.GetInt32(result.GetOrdinal("id_grupo_acesso"));
                    getSetGlobal.id_posto_acesso = result.GetInt32(result.GetOrdinal("id_posto_acesso"));
                    vGetSetG.Add(getSetGlobal);
                }

                result.Close();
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

        /// <summary>
        /// Builds the WHERE clause used by consultaGetSetGlobalCount and
        /// consultaGetSetGlobalPaginadoStr, so the total and the pages filter identically. It
        /// repeats the inline clause of consulta, which must be kept in step with it. An empty
        /// filtro gives the company-only clause.
        /// </summary>
        public string MontarWhereConsulta(string filtro)
        {
            if (filtro != "")
            {
                return " WHERE (CAST(familia_produto.id_familia_produto AS TEXT) LIKE @filtro OR familia_produto.fprod_nome LIKE @filtro) AND familia_produto.fprod_fk_id_empresa = @idEmpresa ";
            }
            return " WHERE familia_produto.fprod_fk_id_empresa = @idEmpresa ";
        }

        /// <summary>
        /// Counts rows with the same joins and WHERE clause as the paged query, so the total equals
        /// the number of rows paging can reach. It returns 0 when the scalar is null or DBNull, or
        /// when an NpgsqlException is caught.
        /// </summary>
        public int consultaGetSetGlobalCount(string filtro)
        {
            string sExcluir = "0";
            string sAtivar = "1";
            int total = 0;

            string sql =
                "SELECT COUNT(*)\n" +
                "                                FROM familia_produto\n" +
                "                                  INNER JOIN login_password\n" +
                "                                    ON familia_produto.fprod_id_login_senha = login_password.id_login_password\n" +
                "                                  INNER JOIN area_acesso\n" +
                "                                    ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso\n" +
                "                                  INNER JOIN grupo_acesso\n" +
                "                                    ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso\n" +
                "                                  INNER JOIN posto_acesso\n" +
                "                                    ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso ";

            sql += MontarWhereConsulta(filtro);

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@excluir", sExcluir);
                cmd.Parameters.AddWithValue("@ativar", sAtivar);

                object resultado = cmd.ExecuteScalar();
                if (resultado != null && resultado != DBNull.Value)
                {
                    total = Convert.ToInt32(resultado);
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
        /// Returns one page of the same rows consulta would return. Example: page 3 with 20 rows
        /// per page means offset 40 and limit 20, which yields rows 41 to 60 in descending id
        /// order. On an NpgsqlException the list holds whatever was read before the failure,
        /// possibly nothing.
        /// </summary>
        public List<GetSetGlobal> consultaGetSetGlobalPaginadoStr(int offset, int limit, string filtro)
        {
            string sExcluir = "0";
            string sAtivar = "1";
            List<GetSetGlobal> lista = new List<GetSetGlobal>();

            string sql =
                "SELECT\n" +
                "                                  login_password.id_login_password,\n" +
                "                                  familia_produto.id_familia_produto,\n" +
                "                                  familia_produto.fprod_nome,\n" +
                "                                  familia_produto.fprod_ativo,\n" +
                "                                  familia_produto.fprod_excluir,\n" +
                "                                  familia_produto.fprod_id_login_senha,\n" +
                "                                  familia_produto.fprod_fk_id_empresa,\n" +
                "                                  area_acesso.id_area_acesso,\n" +
                "                                  area_acesso.aa_nome,\n" +
                "                                  grupo_acesso.id_grupo_acesso,\n" +
                "                                  grupo_acesso.ga_nome,\n" +
                "                                  posto_acesso.id_posto_acesso,\n" +
                "                                  posto_acesso.pa_nome\n" +
                "                                FROM familia_produto\n" +
                "                                  INNER JOIN login_password\n" +
                "                                    ON familia_produto.fprod_id_login_senha = login_password.id_login_password\n" +
                "                                  INNER JOIN area_acesso\n" +
                "                                    ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso\n" +
                "                                  INNER JOIN grupo_acesso\n" +
                "                                    ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso\n" +
                "                                  INNER JOIN posto_acesso\n" +
                "                                    ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso ";

            sql += MontarWhereConsulta(filtro);

            // ORDER BY must come before LIMIT and OFFSET so that consecutive pages do not overlap
            // or skip rows.
            sql += " ORDER BY familia_produto.id_familia_produto DESC LIMIT @limit OFFSET @offset ";

            NpgsqlDataReader result = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@excluir", sExcluir);
                cmd.Parameters.AddWithValue("@ativar", sAtivar);
                cmd.Parameters.AddWithValue("@limit", limit);
                cmd.Parameters.AddWithValue("@offset", offset);

                result = cmd.ExecuteReader(CommandBehavior.Default);

                while (result.Read())
                {
                    GetSetGlobal getSetGlobal = new GetSetGlobal();
                    getSetGlobal.id_familia_produto = result.GetInt32(result.GetOrdinal("id_familia_produto"));
                    getSetGlobal.fprod_nome = result.GetString(result.GetOrdinal("fprod_nome"));
                    getSetGlobal.fprod_ativo = Convert.ToInt32(result.GetValue(result.GetOrdinal("fprod_ativo")));
                    getSetGlobal.fprod_excluir = Convert.ToInt32(result.GetValue(result.GetOrdinal("fprod_excluir")));
                    getSetGlobal.id_area_acesso = result.GetInt32(result.GetOrdinal("id_area_acesso"));
                    getSetGlobal.id_grupo_acesso = result.GetInt32(result.GetOrdinal("id_grupo_acesso"));
                    getSetGlobal.id_posto_acesso = result.GetInt32(result.GetOrdinal("id_posto_acesso"));
                    lista.Add(getSetGlobal);
                }

                result.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return lista;
        }

        /// <summary>
        /// Narrower listing that adds the fprod_ativo and fprod_excluir checks and fills only id
        /// and name, read through GetInt16. In SQL, AND binds tighter than OR, so the filtered
        /// branch reads as "id LIKE filtro OR (name LIKE filtro AND company AND active AND not
        /// deleted)". The unfiltered branch applies all three checks to every row.
        /// </summary>
        public List<GetSetGlobal> consulta___(string filtro)
        {
            vGetSetG = new List<GetSetGlobal>();
            string sExcluir = "0";
            string sAtivar = "1";
            string sql = "SELECT familia_produto.id_familia_produto, familia_produto.fprod_nome, familia_produto.fprod_fk_id_empresa, " +
                "familia_produto.fprod_ativo, familia_produto.fprod_excluir FROM familia_produto ";
            NpgsqlDataReader result = null;

            try
            {
                if (filtro != "")
                {
                    sql = sql + " WHERE familia_produto.id_familia_produto LIKE @filtro OR familia_produto.fprod_nome " +
                        "LIKE @filtro AND familia_produto.fprod_fk_id_empresa = @idEmpresa " +
                        "AND familia_produto.fprod_ativo = @ativar" + "  AND familia_produto.fprod_excluir = @excluir" + "  ";
                }
                else
                {
                    sql = sql + "WHERE familia_produto.fprod_fk_id_empresa = @idEmpresa AND " +
                        "familia_produto.fprod_ativo = @ativar" + "  AND familia_produto.fprod_excluir = @excluir" + "  ";
                }

                NpgsqlCommand cmd = new NpgsqlCommand(sql);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.Add(new NpgsqlParameter("@excluir", sExcluir));
                cmd.Parameters.Add(new NpgsqlParameter("@ativar", sAtivar));
                cmd.Parameters.Add(new NpgsqlParameter("@filtro", "%" + filtro + "%"));
                cmd.Parameters.Add(new NpgsqlParameter("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado));
                result = cmd.ExecuteReader(CommandBehavior.Default);

                while (result.Read())
                {
                    GetSetGlobal getSetGlobal = new GetSetGlobal();
                    getSetGlobal.id_familia_produto = result.GetInt16(result.GetOrdinal("id_familia_produto"));
                    getSetGlobal.fprod_nome = result.GetString(result.GetOrdinal("fprod_nome"));
                    vGetSetG.Add(getSetGlobal);
                }
                // The reader is closed before finally closes the connection, matching the order
                // used by the other queries.
                result.Close();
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
