/*
 * Adds, edits, soft-deletes and searches product-code rows in the PostgreSQL table codigo_produto
 * through Npgsql. Each method takes a connection from mConexion, runs one parameterized command
 * and closes the connection in a finally block, so no connection outlives a call. Inserts write
 * cp_ativo = 1 and cp_excluir = 0, and deletion only sets cp_excluir to 1. The search returns only
 * rows with cp_ativo = 1 and cp_excluir = 0 for the logged-in user's company, so a deleted row
 * drops out of every later search. Owner and company ids come from the global session values, not
 * from the object passed in.
 */
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using System.Collections.Generic;
using System.Windows.Forms;
using static gv.GlobalVariables;

namespace LANLENOR
{
    class classTblProd
    {
        /// <summary>
        /// Each method gets its connection from this wrapper and closes it again before returning
        /// or throwing.
        /// </summary>
        private ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// Holds the latest search result. The search assigns a new list before filling it, so a
        /// list handed out earlier is never cleared by a later search.
        /// </summary>
        private List<GetSetGlobal> vGetSetG;

        public classTblProd()
        {
            mConexion = new ConexionNpgsqlPostgreSQL();
            vGetSetG = new List<GetSetGlobal>();
        }

        /// <summary>
        /// Inserts one new product row and returns true if the database reports at least one
        /// inserted row. The argument is changed as a side effect: its creation date and time are
        /// overwritten before the insert. Any owner or company id in the argument is ignored,
        /// because the global session ids are used instead.
        /// </summary>
        public bool agregar(GetSetGlobal elementList)
        {
            // These are the values written to cp_excluir (0) and cp_ativo (1), so the new row
            // matches the search filter at once.
            int n0 = 0;
            int n1 = 1;

            // The stamp comes from getServerTime rather than from the caller, and it is written
            // back into elementList, so the caller sees the stored values after the call.
            elementList.cp_data_criacao = getServerTime.GetLocalData();
            elementList.cp_hora_criacao = getServerTime.GetLocalHora();

            // All values are bound by parameter name, so text such as a name or comment containing
            // quotes goes in as data and is not parsed as SQL.
            var std = new NpgsqlCommand("INSERT INTO codigo_produto (cp_codigo_produto_1, cp_codigo_produto_fab_secundario, cp_codigo_produto_2, cp_nome_produto, cp_qnt_produto_maquina, cp_vida_util_hora, cp_comentario, cp_data_criacao, cp_hora_criacao, cp_ativo, cp_excluir, cp_fk_id_cliente, cp_fk_id_familia_produto, cp_fk_id_tipo_maquina, cp_fk_id_familia_maquina, cp_fk_id_login_password, cp_fk_id_company ) values (@cp_codigo_produto_1, @cp_codigo_produto_fab_secundario, @cp_codigo_produto_2, @cp_nome_produto, @cp_qnt_produto_maquina, @cp_vida_util_hora, @cp_comentario, @cp_data_criacao, @cp_hora_criacao, @cp_ativo, @cp_excluir, @cp_fk_id_cliente, @cp_fk_id_familia_produto, @cp_fk_id_tipo_maquina, @cp_fk_id_familia_maquina, @cp_fk_id_login_password, @cp_fk_id_company)", mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                new NpgsqlParameter("@cp_codigo_produto_1", elementList.cp_codigo_produto_1),
                new NpgsqlParameter("@cp_codigo_produto_fab_secundario", elementList.cp_codigo_produto_fab_secundario),
                new NpgsqlParameter("@cp_codigo_produto_2", elementList.cp_codigo_produto_2),
                new NpgsqlParameter("@cp_nome_produto", elementList.cp_nome_produto),
                new NpgsqlParameter("@cp_qnt_produto_maquina", elementList.cp_qnt_produto_maquina),
                new NpgsqlParameter("@cp_vida_util_hora", elementList.cp_vida_util_hora),
                new NpgsqlParameter("@cp_comentario", elementList.cp_comentario),
                new NpgsqlParameter("@cp_data_criacao", elementList.cp_data_criacao),
                new NpgsqlParameter("@cp_hora_criacao", elementList.cp_hora_criacao),
                new NpgsqlParameter("@cp_ativo", n1),
                new NpgsqlParameter("@cp_excluir", n0),
                new NpgsqlParameter("@cp_fk_id_cliente", elementList.cp_fk_id_cliente),
                new NpgsqlParameter("@cp_fk_id_familia_produto", elementList.cp_fk_id_familia_produto),
                new NpgsqlParameter("@cp_fk_id_tipo_maquina", elementList.cp_fk_id_tipo_maquina),
                new NpgsqlParameter("@cp_fk_id_familia_maquina", elementList.cp_fk_id_familia_maquina),
                new NpgsqlParameter("@cp_fk_id_login_password", idUsuarioLogado),
                new NpgsqlParameter("@cp_fk_id_company", id_empresaUsuarioLogado)
                }
            };

            // This returns true when at least one row is inserted. The connection is closed in
            // finally.
            try
            {
                return std.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Overwrites the editable columns of the row whose cp_id_codigo_produto matches, and
        /// returns false when no row has that id. It never touches the creation stamps, cp_ativo,
        /// cp_excluir, the owner or the company, and the WHERE clause tests only the id.
        /// </summary>
        public bool alteraGetSetGlobal(GetSetGlobal elementList)
        {
            // MessageBox.Show is modal, so the UPDATE runs only after the user closes this
            // message.
            MessageBox.Show(LanguageManager.T("mb_39bbda59ed") + elementList.cp_codigo_produto_1.ToString());


            var std = new NpgsqlCommand(" UPDATE codigo_produto SET cp_codigo_produto_1 = @cp_codigo_produto_1, cp_codigo_produto_fab_secundario = @cp_codigo_produto_fab_secundario, cp_codigo_produto_2 = @cp_codigo_produto_2, cp_fk_id_cliente = @cp_fk_id_cliente, cp_nome_produto = @cp_nome_produto, cp_qnt_produto_maquina = @cp_qnt_produto_maquina, cp_vida_util_hora = @cp_vida_util_hora, cp_fk_id_familia_produto = @cp_fk_id_familia_produto, cp_fk_id_tipo_maquina = @cp_fk_id_tipo_maquina, cp_fk_id_familia_maquina = @cp_fk_id_familia_maquina, cp_comentario = @cp_comentario WHERE cp_id_codigo_produto = @cp_id_codigo_produto", mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                new NpgsqlParameter("@cp_id_codigo_produto", elementList.cp_id_codigo_produto),
                new NpgsqlParameter("@cp_codigo_produto_1", elementList.cp_codigo_produto_1),
                new NpgsqlParameter("@cp_codigo_produto_fab_secundario", elementList.cp_codigo_produto_fab_secundario),
                new NpgsqlParameter("@cp_codigo_produto_2", elementList.cp_codigo_produto_2),
                new NpgsqlParameter("@cp_fk_id_cliente", elementList.cp_fk_id_cliente),
                new NpgsqlParameter("@cp_nome_produto", elementList.cp_nome_produto),
                new NpgsqlParameter("@cp_qnt_produto_maquina", elementList.cp_qnt_produto_maquina),
                new NpgsqlParameter("@cp_vida_util_hora", elementList.cp_vida_util_hora),
                new NpgsqlParameter("@cp_fk_id_familia_produto", elementList.cp_fk_id_familia_produto),
                new NpgsqlParameter("@cp_fk_id_tipo_maquina", elementList.cp_fk_id_tipo_maquina),
                new NpgsqlParameter("@cp_fk_id_familia_maquina", elementList.cp_fk_id_familia_maquina),
                new NpgsqlParameter("@cp_comentario", elementList.cp_comentario)
                }
            };

            // No catch here: if ExecuteNonQuery throws, the exception reaches the caller, but the
            // connection is still closed first.
            try
            {
                return std.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Soft-deletes by setting cp_excluir to 1 on the row with the given id. The row stays in
        /// the table but no longer matches the search filter. Returns false when no row has that
        /// id.
        /// </summary>
        public bool excluirGetSetGlobal(GetSetGlobal elementList)
        {
            // 1 marks the row as deleted. The search keeps only rows where cp_excluir = 0.
            int excluirValor = 1;

            // The message is shown before the update and its result is not read, so the update
            // runs however the dialog is closed.
            MessageBox.Show(LanguageManager.T("mb_79194a921a"));
            var std = new NpgsqlCommand(" UPDATE codigo_produto SET cp_excluir = @excluirValor WHERE cp_id_codigo_produto = @cp_id_codigo_produto", mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@excluirValor", excluirValor),
                    new NpgsqlParameter("@cp_id_codigo_produto", elementList.cp_id_codigo_produto)
                }
            };

            try
            {
                return std.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Returns active, non-deleted products of the current company, with client, product
        /// family, machine type and machine family names joined in. A non-empty filtro is wrapped
        /// as %filtro%, so "12" matches id 312 or a code like "A12B". PostgreSQL LIKE is
        /// case-sensitive. On an NpgsqlException the error is shown and the rows read so far are
        /// returned, possibly none.
        /// </summary>
        public List<GetSetGlobal> consultaGetSetGlobal(string filtro)
        {
            // n0 is matched against cp_excluir and n1 against cp_ativo.
            int n0 = 0;
            int n1 = 1;
            // A fresh list on every call means rows from an earlier search never mix into this
            // result.
            vGetSetG = new List<GetSetGlobal>();

            // Every join is an INNER JOIN, so a product whose client, family, machine type,
            // machine family or company id has no matching row is left out. The company join adds
            // no column but still applies this rule.
            string std = "SELECT " +
                         "codigo_produto.cp_id_codigo_produto, " +
                         "codigo_produto.cp_codigo_produto_1,  " +
                         "codigo_produto.cp_codigo_produto_fab_secundario,  " +
                         "codigo_produto.cp_codigo_produto_2,  " +
                         "codigo_produto.cp_nome_produto,  " +
                         "codigo_produto.cp_qnt_produto_maquina,  " +
                         "codigo_produto.cp_vida_util_hora,  " +
                         "codigo_produto.cp_comentario,  " +
                         "client.cli_nome,  " +
                         "familia_produto.fprod_nome,  " +
                         "tipo_maquina.tima_nome,  " +
                         "familia_maquina.fmaq_nome,  " +
                         "codigo_produto.cp_data_criacao,  " +
                         "codigo_produto.cp_hora_criacao,  " +
                         "codigo_produto.cp_fk_id_cliente,  " +
                         "codigo_produto.cp_fk_id_familia_produto,  " +
                         "codigo_produto.cp_fk_id_tipo_maquina,  " +
                         "codigo_produto.cp_fk_id_familia_maquina,  " +
                         "codigo_produto.cp_ativo,  " +
                         "codigo_produto.cp_excluir,  " +
                         "codigo_produto.cp_fk_id_company " +
                         "FROM codigo_produto " +
                         "INNER JOIN client ON codigo_produto.cp_fk_id_cliente = client.cli_id_client " +
                         "INNER JOIN familia_produto ON codigo_produto.cp_fk_id_familia_produto = familia_produto.id_familia_produto " +
                         "INNER JOIN tipo_maquina ON codigo_produto.cp_fk_id_tipo_maquina = tipo_maquina.id_tipo_maquina " +
                         "INNER JOIN familia_maquina ON codigo_produto.cp_fk_id_familia_maquina = familia_maquina.id_familia_maquina " +
                         "INNER JOIN company ON codigo_produto.cp_fk_id_company = company.id_company ";

            NpgsqlDataReader trd = null;
            try
            {
                // A null filtro also takes this branch, since null differs from "". It becomes
                // "%%", which matches any non-null value.
                if (filtro != "")
                {
                    // The parentheses keep the status and company conditions applying to every OR
                    // match. This branch has no ORDER BY, so row order is whatever the server
                    // returns.
                    std += "WHERE (CAST(codigo_produto.cp_id_codigo_produto AS TEXT) LIKE @filtro " +
                        "OR codigo_produto.cp_codigo_produto_1 LIKE @filtro " +
                        "OR codigo_produto.cp_codigo_produto_fab_secundario LIKE @filtro " +
                        "OR codigo_produto.cp_codigo_produto_2 LIKE @filtro " +
                        "OR codigo_produto.cp_nome_produto LIKE @filtro" +
                        ")AND codigo_produto.cp_ativo = @ativar AND codigo_produto.cp_excluir = @excluir " +
                        "AND codigo_produto.cp_fk_id_company = @id_company";
                }
                else
                {
                    // Without a filter, the newest ids come first.
                    std += "WHERE codigo_produto.cp_ativo = @ativar AND codigo_produto.cp_excluir = @excluir " +
                        "AND codigo_produto.cp_fk_id_company = @id_company ORDER BY codigo_produto.cp_id_codigo_produto DESC ";
                }

                // The same four parameters are bound in both branches. @filtro only appears in the
                // filtered text.
                trd = new NpgsqlCommand(std)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters =
                {
                    new NpgsqlParameter("@excluir", n0),
                    new NpgsqlParameter("@ativar", n1),
                    new NpgsqlParameter("@filtro", "%" + filtro + "%"),
                    new NpgsqlParameter("@id_company", id_empresaUsuarioLogado),
                }
                }.ExecuteReader();

                // Columns are read by name through GetOrdinal, so reordering the SELECT list does
                // not break the mapping. A typed Get call on a NULL column throws instead of
                // yielding a default.
                while (trd.Read())
                {
                    GetSetGlobal GetSetG = new GetSetGlobal();
                    GetSetG.cp_id_codigo_produto = trd.GetInt16(trd.GetOrdinal("cp_id_codigo_produto"));
                    GetSetG.cp_codigo_produto_1 = trd.GetString(trd.GetOrdinal("cp_codigo_produto_1"));
                    GetSetG.cp_codigo_produto_fab_secundario = trd.GetString(trd.GetOrdinal("cp_codigo_produto_fab_secundario"));
                    GetSetG.cp_codigo_produto_2 = trd.GetString(trd.GetOrdinal("cp_codigo_produto_2"));
                    GetSetG.cp_nome_produto = trd.GetString(trd.GetOrdinal("cp_nome_produto"));
                    GetSetG.cp_qnt_produto_maquina = trd.GetInt16(trd.GetOrdinal("cp_qnt_produto_maquina"));
                    GetSetG.cp_vida_util_hora = trd.GetString(trd.GetOrdinal("cp_vida_util_hora"));
                    GetSetG.cp_comentario = trd.GetString(trd.GetOrdinal("cp_comentario"));
                    GetSetG.cli_nome = trd.GetString(trd.GetOrdinal("cli_nome"));
                    GetSetG.fprod_nome = trd.GetString(trd.GetOrdinal("fprod_nome"));
                    GetSetG.tima_nome = trd.GetString(trd.GetOrdinal("tima_nome"));
                    GetSetG.fmaq_nome = trd.GetString(trd.GetOrdinal("fmaq_nome"));
                    GetSetG.cp_data_criacao = trd.GetString(trd.GetOrdinal("cp_data_criacao"));
                    GetSetG.cp_hora_criacao = trd.GetString(trd.GetOrdinal("cp_hora_criacao"));
                    GetSetG.cp_fk_id_cliente = trd.GetInt16(trd.GetOrdinal("cp_fk_id_cliente"));
                    GetSetG.cp_fk_id_familia_produto = trd.GetInt16(trd.GetOrdinal("cp_fk_id_familia_produto"));
                    GetSetG.cp_fk_id_tipo_maquina = trd.GetInt16(trd.GetOrdinal("cp_fk_id_tipo_maquina"));
                    GetSetG.cp_fk_id_familia_maquina = trd.GetInt16(trd.GetOrdinal("cp_fk_id_familia_maquina"));
                    GetSetG.cp_ativo = trd.GetInt16(trd.GetOrdinal("cp_ativo"));
                    GetSetG.cp_excluir = trd.GetInt16(trd.GetOrdinal("cp_excluir"));
                    GetSetG.cp_fk_id_company = trd.GetInt16(trd.GetOrdinal("cp_fk_id_company"));
                    vGetSetG.Add(GetSetG);
                }
                // Closes the reader before finally closes the connection. On an exception this
                // line is skipped and only the connection is closed.
                trd.Close();
            }
            catch (NpgsqlException ex)
            {
                // The error is reported to the user and not rethrown, so callers cannot tell a
                // failed search from one that found nothing.
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            // vGetSetG is started anew on each call, so only this search's rows are returned.
            return vGetSetG;
        }
    }
}
