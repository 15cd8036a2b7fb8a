/*
 * Reads and writes the area_acesso table, and the area's rows in role_permissao_posto, always
 * scoped to the company held in GlobalVariables.id_empresaUsuarioLogado. Each method builds its
 * own parameterized Npgsql command on a connection taken from the shared helper, runs it, and in
 * most cases shows any NpgsqlException through ErroHelper.Mostrar and closes the connection in a
 * finally block. Insert methods pass their results back on the GetSetGlobal they receive: agregar
 * fills IdAreaAcessoAgregar, which AdicionarAreaAcessoPermissaoPostoRole then uses to create the
 * area's permission rows. Deletion is either soft, by setting the aa_excluir or rpp_excluir_role
 * flags that the recovery methods clear again, or permanent by DELETE. Both excluir and
 * excluirPermanente first refuse id 1 and admin-reserved areas.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using gv;

namespace LANLENOR
{
    /// <summary>
    /// Data access for access areas. The class keeps no state between calls except the connection
    /// helper and the list that consulta rebuilds on each call.
    /// </summary>
    internal class classTblAreaAcesso
    {
        /// <summary>
        /// Holds one id/name pair read by ObterPostosDeAcessoUnicos.
        /// AdicionarAreaAcessoPermissaoPostoRole uses these pairs to create one permission row for
        /// each posto.
        /// </summary>
        public class PostoDeAcesso
        {
            public int Id { get; set; }
            public string Nome { get; set; }
        }


        /// <summary>
        /// Supplies the connection for every command. Methods release it either through
        /// closeConexionPostgreSQL or by calling Close on the connection they got from it.
        /// </summary>
        private ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// consulta replaces this with a new list on each call, so a list returned earlier keeps
        /// its rows after later queries.
        /// </summary>
        List<GetSetGlobal> vGetSetG;

        /// <summary>
        /// Construtor
        /// </summary>
        public classTblAreaAcesso()
        {
            mConexion = new ConexionNpgsqlPostgreSQL();
            vGetSetG = new List<GetSetGlobal>();    //incializa o construtor
        }

        /// <summary>
        /// Returns true when another area of the logged company has the same name once both sides
        /// pass through f_norm_texto. Excluding idAreaAcesso lets an edit keep its own name without
        /// matching itself. Rows flagged with aa_excluir are counted too, unlike in
        /// fa_VerificaDuplicadoAreaAcessoAtivo.
        /// </summary>
        public bool fa_verificaDuplicadoAreaAcesso(int idAreaAcesso, string valor)
        {
            bool resultado = false;

            NpgsqlCommand vNpgsqlCommand = new NpgsqlCommand("SELECT COUNT(*) FROM area_acesso WHERE f_norm_texto(area_acesso.aa_nome) = f_norm_texto(@valor) AND area_acesso.id_area_acesso != @id_area_acesso AND area_acesso.aa_fk_id_company = @idEmpresaDuplicado", mConexion.getConexionPostgreSQL());

            vNpgsqlCommand.Parameters.Add(new NpgsqlParameter("@valor", valor));
            vNpgsqlCommand.Parameters.Add(new NpgsqlParameter("@id_area_acesso", idAreaAcesso));
            vNpgsqlCommand.Parameters.AddWithValue("@idEmpresaDuplicado", GlobalVariables.id_empresaUsuarioLogado);

            try
            {

                // COUNT(*) comes back as a bigint object, so Convert.ToInt32 is used rather than a
                // cast. Any count of 1 or more means a duplicate.
                int count = Convert.ToInt32(vNpgsqlCommand.ExecuteScalar());

                if (count > 0)
                {
                    resultado = true;
                }
            }
            catch (NpgsqlException ex)
            {
                // After an error resultado stays false, so a failed check reads as no duplicate.
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados");
            }
            finally
            {
                // The connection is closed through the helper on every path, including after an
                // exception.
                mConexion.closeConexionPostgreSQL();
            }

            return resultado;
        }

        /// <summary>
        /// Inserts a new area, always marked active (1) and not deleted (0), owned by the logged
        /// user and company. There is no catch here, so an NpgsqlException reaches the caller once
        /// the finally block has closed the connection.
        /// </summary>
        public bool agregar___(GetSetGlobal elementList)
        {
            int ga_excluir = 0;
            int ga_ativo = 1;

            NpgsqlCommand vNpgsqlCommand = new NpgsqlCommand("INSERT INTO area_acesso ( aa_nome, aa_comentario, aa_ativo, aa_excluir, aa_fk_id_login_password, aa_fk_id_company ) values (@aa_nome, @aa_comentario, @aa_ativo, @aa_excluir, @aa_fk_id_login_password, @aa_fk_id_company)", mConexion.getConexionPostgreSQL())
            {
                Parameters =
                    {
                        new NpgsqlParameter("@aa_nome", elementList.aa_nome),
                        new NpgsqlParameter("@aa_comentario", elementList.aa_comentario),
                        new NpgsqlParameter("@aa_ativo", ga_ativo),
                        new NpgsqlParameter("@aa_excluir", ga_excluir),
                        new NpgsqlParameter("@aa_fk_id_login_password", GlobalVariables.idUsuarioLogado),
                        new NpgsqlParameter("@aa_fk_id_company", GlobalVariables.id_empresaUsuarioLogado)
                    }
            };

            try
            {
                // ExecuteNonQuery returns the number of affected rows. A single-row INSERT yields
                // 1, which gives true.
                return vNpgsqlCommand.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Runs the same insert as agregar___, but catches database errors, shows them, and returns
        /// false instead of throwing.
        /// </summary>
        public bool agregar__(GetSetGlobal elementList)
        {
            int ga_excluir = 0;
            int ga_ativo = 1;

            string query = "INSERT INTO area_acesso (aa_nome, aa_comentario, aa_ativo, aa_excluir, aa_fk_id_login_password, aa_fk_id_company) " +
                              "VALUES (@aa_nome, @aa_comentario, @aa_ativo, @aa_excluir, @aa_fk_id_login_password, @aa_fk_id_company)";

            NpgsqlConnection connection = null;

            try
            {
                connection = mConexion.getConexionPostgreSQL();

                using (var vNpgsqlCommand = new NpgsqlCommand(query, connection))
                {
                    vNpgsqlCommand.Parameters.AddWithValue("@aa_nome", elementList.aa_nome);
                    vNpgsqlCommand.Parameters.AddWithValue("@aa_comentario", elementList.aa_comentario);
                    vNpgsqlCommand.Parameters.AddWithValue("@aa_ativo", ga_ativo);
                    vNpgsqlCommand.Parameters.AddWithValue("@aa_excluir", ga_excluir);
                    vNpgsqlCommand.Parameters.AddWithValue("@aa_fk_id_login_password", GlobalVariables.idUsuarioLogado);
                    vNpgsqlCommand.Parameters.AddWithValue("@aa_fk_id_company", GlobalVariables.id_empresaUsuarioLogado);

                    int rowsAffected = vNpgsqlCommand.ExecuteNonQuery();

                    return rowsAffected > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao inserir valor no banco de dados");
                return false;
            }
            finally
            {
                // connection is still null when getConexionPostgreSQL throws before the
                // assignment, so the null check avoids a second exception inside finally.
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Runs the same insert but reports the outcome on elementList.resultadoAgregarAreaAcesso
        /// and returns the same object. It does not read back the new row's id.
        /// </summary>
        public GetSetGlobal agregar_(GetSetGlobal elementList)
        {
            int ga_excluir = 0;
            int ga_ativo = 1;

            // This method never writes these two fields again, so the caller always gets them back
            // with the values set here, whether or not the insert succeeds.
            elementList.nomeAreaAcessoAgregar = "x1x1x1";       //nome que fica em memoria caso de algum erro na hora de inserir
            elementList.IdAreaAcessoAgregar = 999999999;        //Id que fica em memoria caso de algum erro na hora de inserir

            string query = "INSERT INTO area_acesso (aa_nome, aa_comentario, aa_ativo, aa_excluir, aa_fk_id_login_password, aa_fk_id_company) " +
                              "VALUES (@aa_nome, @aa_comentario, @aa_ativo, @aa_excluir, @aa_fk_id_login_password, @aa_fk_id_company)";

            NpgsqlConnection connection = null;

            try
            {
                connection = mConexion.getConexionPostgreSQL();

                using (var vNpgsqlCommand = new NpgsqlCommand(query, connection))
                {
                    vNpgsqlCommand.Parameters.AddWithValue("@aa_nome", elementList.aa_nome);
                    vNpgsqlCommand.Parameters.AddWithValue("@aa_comentario", elementList.aa_comentario);
                    vNpgsqlCommand.Parameters.AddWithValue("@aa_ativo", ga_ativo);
                    vNpgsqlCommand.Parameters.AddWithValue("@aa_excluir", ga_excluir);
                    vNpgsqlCommand.Parameters.AddWithValue("@aa_fk_id_login_password", GlobalVariables.idUsuarioLogado);
                    vNpgsqlCommand.Parameters.AddWithValue("@aa_fk_id_company", GlobalVariables.id_empresaUsuarioLogado);


                    // true when one row was inserted. A database error sets it to false in the
                    // catch block below.
                    elementList.resultadoAgregarAreaAcesso = vNpgsqlCommand.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao inserir valor no banco de dados");
                elementList.resultadoAgregarAreaAcesso = false;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }

            return elementList;
        }
        /// <summary>
        /// Inserts the area and uses RETURNING id_area_acesso, so ExecuteScalar yields the
        /// generated key from the first column of the single returned row. The caller must read
        /// IdAreaAcessoAgregar from the returned object before calling
        /// AdicionarAreaAcessoPermissaoPostoRole, which writes that id into every permission row.
        /// </summary>
        public GetSetGlobal agregar(GetSetGlobal elementList)
        {
            int ga_excluir = 0;
            int ga_ativo = 1;

            string query = "INSERT INTO area_acesso (aa_nome, aa_comentario, aa_ativo, aa_excluir, aa_fk_id_login_password, aa_fk_id_company) " +
                              "VALUES (@aa_nome, @aa_comentario, @aa_ativo, @aa_excluir, @aa_fk_id_login_password, @aa_fk_id_company) RETURNING id_area_acesso;";

            NpgsqlConnection connection = null;

            try
            {
                connection = mConexion.getConexionPostgreSQL();

                using (var vNpgsqlCommand = new NpgsqlCommand(query, connection))
                {
                    vNpgsqlCommand.Parameters.AddWithValue("@aa_nome", elementList.aa_nome);
                    vNpgsqlCommand.Parameters.AddWithValue("@aa_comentario", elementList.aa_comentario);
                    vNpgsqlCommand.Parameters.AddWithValue("@aa_ativo", ga_ativo);
                    vNpgsqlCommand.Parameters.AddWithValue("@aa_excluir", ga_excluir);
                    vNpgsqlCommand.Parameters.AddWithValue("@aa_fk_id_login_password", GlobalVariables.idUsuarioLogado);
                    vNpgsqlCommand.Parameters.AddWithValue("@aa_fk_id_company", GlobalVariables.id_empresaUsuarioLogado);

                    var result = vNpgsqlCommand.ExecuteScalar();

                    // ExecuteScalar gives null only when no row came back, and that case is
                    // reported as a failed insert. IdAreaAcessoAgregar is then left unchanged.
                    if (result != null)
                    {
                        elementList.IdAreaAcessoAgregar = Convert.ToInt32(result);
                        elementList.resultadoAgregarAreaAcesso = true;
                    }
                    else
                    {
                        elementList.resultadoAgregarAreaAcesso = false;
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao inserir valor no banco de dados");
                // After an error IdAreaAcessoAgregar keeps whatever value the caller passed in, so
                // callers should check resultadoAgregarAreaAcesso first.
                elementList.resultadoAgregarAreaAcesso = false;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }

            return elementList;
        }

        /// <summary>
        /// Updates only the name and the comment. The company condition means an id belonging to
        /// another company matches 0 rows and returns false. Database exceptions are not caught
        /// here and reach the caller.
        /// </summary>
        public bool alterar(GetSetGlobal elementList)
        {
            NpgsqlCommand vNpgsqlCommand = new NpgsqlCommand(
                " UPDATE area_acesso " +
                " SET aa_nome = @aa_nome, aa_comentario = @aa_comentario " +
                " WHERE id_area_acesso = @id_area_acesso AND aa_fk_id_company = @idEmpresaLogada"
                , mConexion.getConexionPostgreSQL())
            { Parameters = { new NpgsqlParameter("@id_area_acesso", elementList.id_area_acesso) } };

            // Npgsql binds parameters by name, so the order in which they are added does not have
            // to follow the SQL text.
            vNpgsqlCommand.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);
            vNpgsqlCommand.Parameters.Add(new NpgsqlParameter("@aa_nome", elementList.aa_nome));
            vNpgsqlCommand.Parameters.Add(new NpgsqlParameter("@aa_comentario", elementList.aa_comentario));

            try
            {
                return vNpgsqlCommand.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Shows a message, then soft-deletes by setting aa_excluir to 1, matching on
        /// id_area_acesso alone. It runs no id-1 or admin-reserved check, and exceptions propagate
        /// after the connection is closed.
        /// </summary>
        public bool excluir___(GetSetGlobal elementList) //escluir o grupo
        {
            int ga_Excluir = 1;
            MessageBox.Show(LanguageManager.T("mb_79194a921a"));

            NpgsqlCommand vNpgsqlCommand = new NpgsqlCommand(
                " UPDATE area_acesso " +
                " SET aa_excluir = @aa_excluir " +
                " WHERE id_area_acesso = @id_area_acesso"
                , mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@aa_excluir", ga_Excluir),
                    new NpgsqlParameter("@id_area_acesso", elementList.id_area_acesso)
                }
            };

            try
            {
                return vNpgsqlCommand.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Returns true when the area belongs to the logged company and has aa_ref_admin equal to
        /// 1. COALESCE makes a NULL aa_ref_admin count as 0, so such areas are not reserved.
        /// </summary>
        public bool f_EhAreaReservadaAdministrador(int idAreaAcesso)
        {
            bool resultado = false;

            string query = "SELECT COUNT(*) FROM area_acesso WHERE id_area_acesso = @id AND aa_fk_id_company = @idEmpresaLogada AND COALESCE(aa_ref_admin, 0) = 1";

            try
            {
                NpgsqlCommand vNpgsqlCommand = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL())
                { Parameters = { new NpgsqlParameter("@id", idAreaAcesso) } };

                vNpgsqlCommand.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                // An id from another company or a missing id counts 0 rows and gives false.
                resultado = Convert.ToInt32(vNpgsqlCommand.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao verificar área reservada do administrador");
                // After an error the area is reported as reserved, so excluir and
                // excluirPermanente refuse the deletion rather than go ahead.
                resultado = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return resultado;
        }

        /// <summary>
        /// Soft-deletes an area in three steps: refuse id 1, refuse admin-reserved areas, then set
        /// aa_excluir to 1 for the logged company. Each refusal shows a warning and returns false
        /// before any UPDATE runs.
        /// </summary>
        public bool excluir(GetSetGlobal elementList) //escluir o grupo
        {
            int ga_Excluir = 1;
            bool vResultado = false;

            NpgsqlConnection connection = null;

            // Id 1 is refused in every company, before the database is queried.
            if (elementList.id_area_acesso == 1)
            {
                MessageBox.Show(LanguageManager.T("CValidacao_nao_e_possivel_excluir_o_primeiro_posto_de_acesso"), "LANLENOR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // This check opens and closes its own connection through the helper before this method
            // asks for one.
            if (f_EhAreaReservadaAdministrador(elementList.id_area_acesso))
            {
                MessageBox.Show(LanguageManager.T("mb_090577feb1"), "LANLENOR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }


            string query = " UPDATE area_acesso " +
                                " SET aa_excluir = @aa_excluir " +
                                " WHERE id_area_acesso = @id_area_acesso AND aa_fk_id_company = @idEmpresaLogada";

            try
            {

                connection = mConexion.getConexionPostgreSQL();

                using (var vNpgsqlCommand = new NpgsqlCommand(query, connection)
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@aa_excluir", ga_Excluir),
                        new NpgsqlParameter("@id_area_acesso", elementList.id_area_acesso)
                    }
                })
                {
                    vNpgsqlCommand.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                    // No row matches when the id belongs to another company or does not exist, so
                    // the result is false and no message is shown.
                    vResultado = vNpgsqlCommand.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao excluir elemento no banco de dados");
            }
            finally
            {
                if (connection != null)
                    connection.Close();
            }

            return vResultado;
        }

        /// <summary>
        /// Permanently removes the area row, with the same two guards as excluir. The area's
        /// role_permissao_posto rows are not touched here;
        /// ExcluirLinhasPorIdAreaAcessoPermissaoPosto deletes those in a separate call.
        /// </summary>
        public bool excluirPermanente(GetSetGlobal elementList)
        {
            bool resultado = false;
            NpgsqlConnection connection = null;

            if (elementList.id_area_acesso == 1)
            {
                MessageBox.Show(LanguageManager.T("Não é possivel excluir o posto de acesso Inicial"), "LANLENOR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // resultado is still false at this point, so this return gives false like the
                // admin-reserved refusal below.
                return resultado;
            }

            if (f_EhAreaReservadaAdministrador(elementList.id_area_acesso))
            {
                MessageBox.Show(LanguageManager.T("mb_090577feb1"), "LANLENOR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            string query =
                "DELETE FROM area_acesso " +
                "WHERE id_area_acesso = @id_area_acesso AND aa_fk_id_company = @idEmpresaLogada";

            try
            {
                connection = mConexion.getConexionPostgreSQL();

                using (var vNpgsqlCommand = new NpgsqlCommand(query, connection)
                {
                    Parameters =
                {
                    new NpgsqlParameter("@id_area_acesso", elementList.id_area_acesso)
                }
                })
                {
                    vNpgsqlCommand.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                    // true only when the DELETE removed the row. An id from another company
                    // removes nothing and returns false.
                    resultado = vNpgsqlCommand.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao excluir permanentemente o elemento no banco de dados");
            }
            finally
            {
                if (connection != null)
                    connection.Close();
            }

            return resultado;
        }

        /// <summary>
        /// Creates one role_permissao_posto row linking the new area to each distinct posto already
        /// present for the logged company. Every right is set to 0, rpp_ativar_role to 1 and
        /// rpp_excluir_role to 0. Example: if ObterPostosDeAcessoUnicos finds postos 3 and 7, two
        /// rows are inserted, both using elementList.aa_nome and elementList.IdAreaAcessoAgregar.
        /// When no postos exist, the loop does not run and the method returns true.
        /// </summary>
        public bool AdicionarAreaAcessoPermissaoPostoRole(GetSetGlobal elementList)
        {
            // Obtém a lista de postos de acesso
            List<PostoDeAcesso> postosDeAcesso = ObterPostosDeAcessoUnicos();

            // Loop para processar cada posto de acesso
            bool vResultado = true;

            // Query de inserção
            string query =
                "INSERT INTO role_permissao_posto (rpp_r_area_acesso, rpp_r_posto_acesso, rpp_acessar, rpp_somente_leitura, rpp_agregar, rpp_alterar, " +
                "rpp_excluir, rpp_excluir_permanente, rpp_recuperar, rpp_acessar_arq_nao_ativo, rpp_somente_leitura_arq_nao_ativo, rpp_ativar_role, " +
                "rpp_excluir_role, rpp_id_area_acesso, rpp_id_posto_acesso, rpp_id_login_password, rpp_id_company) VALUES (@rpp_r_area_acesso, @rpp_r_posto_acesso, @rpp_acessar, @rpp_somente_leitura, " +
                "@rpp_agregar, @rpp_alterar, @rpp_excluir, @rpp_excluir_permanente, @rpp_recuperar, @rpp_acessar_arq_nao_ativo, @rpp_somente_leitura_arq_nao_ativo, " +
                "@rpp_ativar_role, @rpp_excluir_role, @rpp_id_area_acesso, @rpp_id_posto_acesso, @rpp_id_login_password, @rpp_id_company)";

            NpgsqlConnection connection = null;
            NpgsqlCommand command = null;

            try
            {
                connection = mConexion.getConexionPostgreSQL();
                // One command is reused for every posto, with only its parameter values replaced
                // on each pass.
                command = new NpgsqlCommand(query, connection);

                foreach (var posto in postosDeAcesso)
                {

                    // The parameters are cleared because they are added again on every pass.
                    // Without this, the same parameter names would pile up in the collection.
                    command.Parameters.Clear();

                    // Adiciona os parâmetros com valores específicos para cada posto de acesso
                    command.Parameters.AddWithValue("@rpp_r_area_acesso", elementList.aa_nome);
                    command.Parameters.AddWithValue("@rpp_r_posto_acesso", posto.Nome);
                    command.Parameters.AddWithValue("@rpp_acessar", 0);
                    command.Parameters.AddWithValue("@rpp_somente_leitura", 0);
                    command.Parameters.AddWithValue("@rpp_agregar", 0);
                    command.Parameters.AddWithValue("@rpp_alterar", 0);
                    command.Parameters.AddWithValue("@rpp_excluir", 0);
                    command.Parameters.AddWithValue("@rpp_excluir_permanente", 0);
                    command.Parameters.AddWithValue("@rpp_recuperar", 0);
                    command.Parameters.AddWithValue("@rpp_acessar_arq_nao_ativo", 0);
                    command.Parameters.AddWithValue("@rpp_somente_leitura_arq_nao_ativo", 0);
                    command.Parameters.AddWithValue("@rpp_ativar_role", 1);
                    command.Parameters.AddWithValue("@rpp_excluir_role", 0);
                    // This id has to come from a prior successful agregar call, which stored the
                    // key returned by the database on this object.
                    command.Parameters.AddWithValue("@rpp_id_area_acesso", elementList.IdAreaAcessoAgregar);
                    command.Parameters.AddWithValue("@rpp_id_posto_acesso", posto.Id);
                    command.Parameters.AddWithValue("@rpp_id_login_password", GlobalVariables.idUsuarioLogado);
                    command.Parameters.AddWithValue("@rpp_id_company", GlobalVariables.id_empresaUsuarioLogado);

                    // Executa o comando
                    vResultado = command.ExecuteNonQuery() > 0;
                }

            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao inserir valor no banco de dados");
                // The loop does not run inside a transaction, so rows inserted before the failing
                // one stay in the table when false is returned.
                return false;
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
                // Close is called only when the connection is still open.
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                {
                    connection.Close();
                }
            }

            return vResultado;
        }

        /// <summary>
        /// Lists the postos known to the logged company, as found in its role_permissao_posto rows.
        /// DISTINCT applies to the id and name pair, so a posto id stored under two different names
        /// appears twice and receives two permission rows in AdicionarAreaAcessoPermissaoPostoRole.
        /// </summary>
        private List<PostoDeAcesso> ObterPostosDeAcessoUnicos()
        {
            List<PostoDeAcesso> lista = new List<PostoDeAcesso>();

            // Query para buscar os postos de acesso únicos
            string query =
                "SELECT DISTINCT rpp_id_posto_acesso, rpp_r_posto_acesso FROM role_permissao_posto WHERE rpp_id_company = @idEmpresaLogada";

            // Conectar-se ao banco de dados e executar a query
            NpgsqlConnection connection = mConexion.getConexionPostgreSQL();
            {
                using (NpgsqlCommand command = new NpgsqlCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                    using (NpgsqlDataReader reader = command.ExecuteReader(CommandBehavior.Default))
                    {
                        // Ler os resultados da consulta
                        while (reader.Read())
                        {
                            // Criar um objeto PostoDeAcesso com os dados retornados
                            PostoDeAcesso posto = new PostoDeAcesso
                            {
                                Id = reader.GetInt32(reader.GetOrdinal("rpp_id_posto_acesso")),
                                Nome = reader.GetString(reader.GetOrdinal("rpp_r_posto_acesso"))
                            };

                            // Adicionar o posto de acesso à lista
                            lista.Add(posto);
                        }
                    }
                }
            }

            // Retorna a lista com todos os postos de acesso únicos
            return lista;
        }

        /// <summary>
        /// Returns true when the logged company already has a permission row for this area and
        /// posto pair. The using blocks dispose the command and the connection when the method
        /// returns or throws.
        /// </summary>
        private bool ExisteCombinacaoAreaAcessoPostoAcesso(int idAreaAcesso, int idPostoAcesso)
        {
            // Consulta SQL para verificar se a combinação existe
            string query = "SELECT COUNT(1) FROM role_permissao_posto " +
                           "WHERE rpp_id_area_acesso = @idAreaAcesso AND rpp_id_posto_acesso = @idPostoAcesso " +
                           "AND rpp_id_company = @idEmpresaLogada";

            using (NpgsqlConnection connection = mConexion.getConexionPostgreSQL())
            {
                using (NpgsqlCommand command = new NpgsqlCommand(query, connection))
                {
                    // Adiciona parâmetros à consulta
                    command.Parameters.AddWithValue("@idAreaAcesso", idAreaAcesso);
                    command.Parameters.AddWithValue("@idPostoAcesso", idPostoAcesso);
                    command.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                    // Executa a consulta e verifica se o resultado é maior que zero
                    return Convert.ToInt32(command.ExecuteScalar()) > 0;
                }
            }
        }


        /// <summary>
        /// recuperar permissões das linhas do banco role_permissao_posto quando o banco de area_acesso é realimentado
        /// </summary>
        /// <param name="idAreaAcesso"></param>
        /// <returns></returns>
        public bool RecuperaLinhasPorIdAreaAcessoPermissaoPostoRecuperarRole(int idAreaAcesso)
        {
            // Clears rpp_excluir_role on every permission row of the area in the logged company.
            // It returns true whenever the UPDATE runs without error, even when 0 rows matched,
            // unlike AlteraLinhasPorIdAreaAcessoPermissaoPostorExcluirRole, which compares the row
            // count.
            bool vResultado = false;

            string query =
                "UPDATE role_permissao_posto " +
                "SET rpp_excluir_role = 0 " +
                "WHERE rpp_id_area_acesso = @idAreaAcesso AND rpp_id_company = @idEmpresaLogada";

            NpgsqlConnection connection = null;

            try
            {
                connection = mConexion.getConexionPostgreSQL();

                using (var vNpgsqlCommand = new NpgsqlCommand(query, connection))
                {
                    vNpgsqlCommand.Parameters.AddWithValue("@idAreaAcesso", idAreaAcesso);
                    vNpgsqlCommand.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);
                    vNpgsqlCommand.ExecuteNonQuery();
                    vResultado = true;
                }
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao restaurar permissoes del area de acceso");
            }
            finally
            {
                // The close goes through the helper rather than through the local variable, and
                // only when a connection was obtained.
                if (connection != null)
                    mConexion.closeConexionPostgreSQL();
            }

            return vResultado;
        }

        /// <summary>
        /// Loads one area of the logged company by id. It returns null when there is no match or
        /// after a database error.
        /// </summary>
        public GetSetGlobal consultarAreaAcessoPorId(int idAreaAcesso)
        {
            GetSetGlobal result = null;

            string query =
                "SELECT" +
                "  area_acesso.id_area_acesso," +
                "  area_acesso.aa_nome," +
                "  area_acesso.aa_ativo," +
                "  area_acesso.aa_excluir " +
                "FROM area_acesso " +
                "WHERE area_acesso.id_area_acesso = @id" +
                "  AND area_acesso.aa_fk_id_company = @idEmpresaLogada";

            NpgsqlDataReader reader = null;

            try
            {
                // The connection is assigned after the command is built, and it must be in place
                // before ExecuteReader.
                NpgsqlCommand command = new NpgsqlCommand(query);
                command.Connection = mConexion.getConexionPostgreSQL();
                command.Parameters.AddWithValue("@id", idAreaAcesso);
                command.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                reader = command.ExecuteReader(CommandBehavior.Default);
                if (reader.Read())
                {
                    result = new GetSetGlobal();
                    result.id_area_acesso = reader.GetInt32(reader.GetOrdinal("id_area_acesso"));
                    // Only aa_nome is checked for NULL, and it becomes an empty string. The name
                    // goes into ga_nome and the flags into ga_ativo and ga_excluir, not into the
                    // aa_ fields.
                    result.ga_nome = reader.IsDBNull(reader.GetOrdinal("aa_nome")) ? "" : reader.GetString(reader.GetOrdinal("aa_nome"));
                    result.ga_ativo = reader.GetInt32(reader.GetOrdinal("aa_ativo"));
                    result.ga_excluir = reader.GetInt32(reader.GetOrdinal("aa_excluir"));
                }

                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao consultar area de acceso");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return result;
        }

        /// <summary>
        /// Looks for a non-deleted area (aa_excluir = 0) with the same normalized name in the
        /// logged company. An id above 0 is left out of the search. Example: ("Sala A", 5) ignores
        /// row 5, while ("Sala A", 0) checks every active row, as when creating a new area.
        /// </summary>
        public bool fa_VerificaDuplicadoAreaAcessoAtivo(int idAreaAcessoIgnorar, string nomeAreaAcesso)
        {
            bool resultado = false;

            string query =
                "SELECT COUNT(*) " +
                "FROM area_acesso " +
                "WHERE f_norm_texto(area_acesso.aa_nome) = f_norm_texto(@nome) " +
                "  AND area_acesso.aa_fk_id_company = @idEmpresa" +
                "  AND area_acesso.aa_excluir = 0";

            // The id clause and its parameter are added under the same condition, so the SQL never
            // refers to a parameter that has not been added.
            if (idAreaAcessoIgnorar > 0)
            {
                query += " AND area_acesso.id_area_acesso != @idIgnorar";
            }

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query);
                command.Connection = mConexion.getConexionPostgreSQL();
                command.Parameters.AddWithValue("@nome", nomeAreaAcesso);
                command.Parameters.AddWithValue("@idEmpresa", GlobalVariables.id_empresaUsuarioLogado);

                if (idAreaAcessoIgnorar > 0)
                {
                    command.Parameters.AddWithValue("@idIgnorar", idAreaAcessoIgnorar);
                }

                resultado = Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao verificar duplicidade del area de acceso");
                // After an error the name is reported as a duplicate, which stops the caller from
                // saving.
                resultado = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return resultado;
        }

        /// <summary>
        /// Clears aa_excluir on the area. The area's permission rows are restored separately by
        /// RecuperaLinhasPorIdAreaAcessoPermissaoPostoRecuperarRole.
        /// </summary>
        public bool recuperarExcluidoAreaAcesso(int idAreaAcesso)
        {
            bool resultado = false;

            string query =
                "UPDATE area_acesso " +
                "SET aa_excluir = 0 " +
                "WHERE id_area_acesso = @id" +
                "  AND aa_fk_id_company = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@id", idAreaAcesso);
                command.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);
                // false when the id does not exist or belongs to another company.
                resultado = command.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao recuperar area de acceso excluida");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return resultado;
        }

        /// <summary>
        /// Clears aa_excluir and sets a new name in a single UPDATE, so both changes apply together
        /// or not at all.
        /// </summary>
        public bool recuperarExcluidoComNovoNomeAreaAcesso(int idAreaAcesso, string novoNome)
        {
            bool resultado = false;

            string query =
                "UPDATE area_acesso " +
                "SET aa_excluir = 0," +
                "    aa_nome = @novoNome " +
                "WHERE id_area_acesso = @id" +
                "  AND aa_fk_id_company = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@novoNome", novoNome);
                command.Parameters.AddWithValue("@id", idAreaAcesso);
                command.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);
                resultado = command.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao recuperar area de acceso con nuevo nombre");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return resultado;
        }



        /// <summary>
        /// // Alterar elemento do banco para excluir do banco
        /// </summary>
        /// <param name="idAreaAcesso"></param>
        /// <returns></returns>
        public bool AlteraLinhasPorIdAreaAcessoPermissaoPostorExcluirRole(int idAreaAcesso)
        {

            // Retorno do método indicando sucesso ou falha na operação
            bool vResultado = false;

            // Query SQL 
            string query =
                "UPDATE role_permissao_posto " +
                "SET rpp_excluir_role = 1 " +
                "WHERE rpp_id_area_acesso = @idAreaAcesso AND rpp_id_company = @idEmpresaLogada";


            // Passo 2: Declarar a variável de conexão para o PostgreSQL
            NpgsqlConnection connection = null;

            // Sets rpp_excluir_role to 1 on every permission row of the area in the logged
            // company. This is the soft-delete counterpart of
            // RecuperaLinhasPorIdAreaAcessoPermissaoPostoRecuperarRole. It returns false when the
            // area has no permission rows, as well as after an error.
            try
            {
                // Passo 3: Estabelecer a conexão com o banco de dados PostgreSQL
                connection = mConexion.getConexionPostgreSQL();

                // Passo 4: Criar e configurar o comando SQL
                using (var vNpgsqlCommand = new NpgsqlCommand(query, connection))
                {
                    vNpgsqlCommand.Parameters.AddWithValue("@idAreaAcesso", idAreaAcesso);
                    vNpgsqlCommand.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                    // Executa o comando e verifica se a atualização foi bem-sucedida
                    vResultado = vNpgsqlCommand.ExecuteNonQuery() > 0;
                }



            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao atualizar o estado no banco de dados");
            }
            finally
            {
                // Garante que a conexão será fechada, mesmo em caso de erro
                if (connection != null)
                {
                    connection.Close();
                }
            }

            // Retorna o resultado da operação
            return vResultado;
        }


        /// <summary>
        /// Excluir todo os dados do banco permanentemente
        /// </summary>
        /// <returns></returns>
        public bool ExcluirLinhasPorIdAreaAcessoPermissaoPosto(int idAreaAcesso)
        {
            // Retorno do método indicando sucesso ou falha na operação
            bool vResultado = false;

            // Query SQL para excluir as linhas com o idAreaAcesso informado
            string query =
                "DELETE FROM role_permissao_posto " +
                "WHERE rpp_id_area_acesso = @idAreaAcesso AND rpp_id_company = @idEmpresaLogada";


            // Passo 2: Declarar a variável de conexão para o PostgreSQL
            NpgsqlConnection connection = null;

            // Deletes every permission row of the area in the logged company. It returns false
            // when none existed, even though nothing failed.
            try
            {
                // Passo 3: Estabelecer a conexão com o banco de dados PostgreSQL
                connection = mConexion.getConexionPostgreSQL();

                // Passo 4: Criar e configurar o comando SQL
                using (var vNpgsqlCommand = new NpgsqlCommand(query, connection))
                {
                    vNpgsqlCommand.Parameters.AddWithValue("@idAreaAcesso", idAreaAcesso);
                    vNpgsqlCommand.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                    // Executa o comando e verifica se a deleção foi bem-sucedida
                    vResultado = vNpgsqlCommand.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao excluir linhas no banco de dados");
            }
            finally
            {
                // Garante que a conexão será fechada, mesmo em caso de erro
                if (connection != null)
                {
                    connection.Close();
                }
            }

            // Retorna o resultado da operação
            return vResultado;
        }



        /// <summary>
        /// consulta tabela no banco
        /// </summary>
        /// <param name="filtro"></param>
        /// <returns></returns>
        public List<GetSetGlobal> consulta(string filtro)
        {
            // A new list is built on each call, so callers do not see rows from an earlier query.
            vGetSetG = new List<GetSetGlobal>();
            int ga_excluir = 0;
            int ga_ativo = 1;

            // The two INNER JOINs follow aa_fk_id_login_password to the login that created the
            // area, then follow that login's lp_fk_id_area_acesso to the creator's area. An area
            // whose creator login, or that login's area, is missing is left out of the result.
            string query = "SELECT " +
                                "area_acesso.id_area_acesso," +
                                "area_acesso.aa_nome," +
                                "area_acesso.aa_comentario," +
                                "area_acesso.aa_excluir," +
                                "area_acesso.aa_ativo," +
                                "area_acesso.aa_fk_id_company," +
                                "area_criador.id_area_acesso AS id_area_acesso_criador " +
                                "FROM area_acesso " +
                                "INNER JOIN login_password " +
                                "  ON area_acesso.aa_fk_id_login_password = login_password.id_login_password " +
                                "INNER JOIN area_acesso area_criador " +
                                "  ON login_password.lp_fk_id_area_acesso = area_criador.id_area_acesso ";

            NpgsqlDataReader reader = null;

            try
            {
                // An empty filtro lists every area of the company. A null filtro differs from ""
                // and takes the filtered branch, where it becomes the pattern "%%".
                if (filtro != "")
                {
                    // The id is cast to text so the same pattern can match it. Example: filtro
                    // "12" matches ids 12, 112 and 120, and any name containing "12". In
                    // PostgreSQL, LIKE is case-sensitive.
                    query += " WHERE (CAST(area_acesso.id_area_acesso AS TEXT) LIKE @filtro OR  area_acesso.aa_nome LIKE @filtro) "
                          + " AND area_acesso.aa_fk_id_company = @idEmpresaLogada ORDER BY area_acesso.id_area_acesso DESC ";
                }
                else
                {
                    query += "WHERE area_acesso.aa_fk_id_company = @idEmpresaLogada ORDER BY area_acesso.id_area_acesso DESC ";
                }

                NpgsqlCommand command = new NpgsqlCommand(query);
                command.Connection = mConexion.getConexionPostgreSQL();
                command.Parameters.Add(new NpgsqlParameter("@excluir", ga_excluir));
                command.Parameters.Add(new NpgsqlParameter("@ativar", ga_ativo));
                command.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                if (filtro != "")
                {
                    // Wrapping the value in % turns the filter into a substring match on both the
                    // id and the name.
                    command.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                }

                reader = command.ExecuteReader(CommandBehavior.Default);
                while (reader.Read())
                {
                    GetSetGlobal result = new GetSetGlobal();
                    // The area's own id is stored in id_grupo_acesso, while id_area_acesso
                    // receives the creator's area id from the join. Callers must read the two
                    // fields with that mapping in mind.
                    result.id_grupo_acesso = reader.GetInt32(reader.GetOrdinal("id_area_acesso"));
                    result.ga_nome = reader.GetString(reader.GetOrdinal("aa_nome"));
                    result.ga_comentario = reader.GetString(reader.GetOrdinal("aa_comentario"));
                    result.ga_excluir = reader.GetInt32(reader.GetOrdinal("aa_excluir"));
                    result.ga_ativo = reader.GetInt32(reader.GetOrdinal("aa_ativo"));
                    result.ga_fk_id_company = reader.GetInt32(reader.GetOrdinal("aa_fk_id_company"));
                    result.id_area_acesso = reader.GetInt32(reader.GetOrdinal("id_area_acesso_criador"));
                    vGetSetG.Add(result);
                }

                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                // After an error the method still returns the list, holding whatever rows were
                // read before the failure.
                LANLENOR.Class.ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vGetSetG;
        }

    }
}
