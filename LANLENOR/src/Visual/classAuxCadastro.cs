/*
 * Registers a new user for the logged-in company in PostgreSQL, and checks logins and e-mails for
 * duplicates beforehand. agregar drives the registration: it inserts the login_password row,
 * stores the returned id on the GetSetGlobal object, then calls alterarCadastroInicialPessoa and
 * agregarLoginEmpresa, and only then commits and closes. All three get their connection from the
 * shared mConexion while the transaction is open. The company and the acting user come from
 * GlobalVariables, not from the parameter object. Each duplicate check runs one COUNT query and
 * closes the connection itself, whatever the outcome.
 */
using MySql.Data.MySqlClient;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using LANLENOR.Class;
using LANLENOR.BD;
using LANLENOR.GetSetManagement;
using gv;

namespace LANLENOR.Visual
{
    class classAuxCadastro
    {
        /// <summary>
        /// Single connection holder used by every method. agregar's helpers take their connection
        /// from it while the transaction is open, so they must leave it open.
        /// </summary>
        private ConexionNpgsqlPostgreSQL mConexion;
        List<GetSetGlobal> vGetSetG;

        //CONSTRUTOR
        public classAuxCadastro()
        {
            // Each instance builds its own connection holder, so two instances do not share a
            // transaction.
            this.mConexion = new ConexionNpgsqlPostgreSQL();
            this.vGetSetG = new List<GetSetGlobal>();
        }

        public bool agregar(GetSetGlobal elementList)
        {
            // Flag values used for new rows: active is 1, deleted is 0, and user type is 1.
            int inativo = 0;
            int isAtivo = 1;
            int tipo_usuario = 1;

            // Login, pessoa e login_empresa numa transação: se um passo falha, ela é desfeita ao sair sem Commit e nenhum login fica órfão
            using NpgsqlTransaction transacao = this.mConexion.getConexionPostgreSQL().BeginTransaction();

            //Primeiro grava na tabela  Login Password
            NpgsqlCommand sqlCommandInsert = new NpgsqlCommand("INSERT INTO login_password " +
            "( lp_login, " +
            "lp_password, " +
            "lp_ativar, " +
            "lp_excluir, " +
            "lp_tipo_usuario, " +
            "lp_fk_id_grupo_acesso, " +
            "lp_fk_id_area_acesso, " +
            "lp_fk_id_company " +
            ")  VALUES " +
            "( @lp_login, " +
            "@lp_password, " +
            "@lp_ativar, " +
            "@lp_excluir, " +
            "@lp_tipo_usuario, " +
            "@lp_fk_id_grupo_acesso, " +
            "@lp_fk_id_area_acesso, " +
            "@lp_fk_id_company" +
            ") " +
            "RETURNING id_login_password; ", this.mConexion.getConexionPostgreSQL())
            {
                Parameters =
                    {
                        new NpgsqlParameter("@lp_login", elementList.lp_login),
                        new NpgsqlParameter("@lp_password", elementList.lp_password),
                        new NpgsqlParameter("@lp_ativar", isAtivo),
                        new NpgsqlParameter("@lp_excluir", inativo),
                        new NpgsqlParameter("@lp_tipo_usuario", tipo_usuario),
                        new NpgsqlParameter("@lp_fk_id_grupo_acesso", elementList.lp_fk_id_grupo_acesso),
                        new NpgsqlParameter("@lp_fk_id_area_acesso", elementList.lp_fk_id_area_acesso),
                        new NpgsqlParameter("@lp_fk_id_company", GlobalVariables.id_empresaUsuarioLogado)
                    }
            };

            //Pega o resultado da inserțăo em LOGIN_PASSWORD
            int resultInserts = Convert.ToInt32(sqlCommandInsert.ExecuteScalar());

            // This must be set before alterarCadastroInicialPessoa runs, because its UPDATE finds
            // the pessoa row by this login id.
            elementList.fk_pessoa_id_login_password = resultInserts;

            // Its result array is ignored here, so an update that matches no pessoa row does not
            // stop the commit.
            alterarCadastroInicialPessoa(elementList);

            agregarLoginEmpresa(elementList, resultInserts);

            transacao.Commit();
            mConexion.closeConexionPostgreSQL();

            // resultInserts is the new id returned by RETURNING, so any positive id counts as
            // success.
            return resultInserts > 0 ? true : false;
        }


        /// <summary>
        /// Fills in the pessoa row linked to elementList.fk_pessoa_id_login_password; it changes
        /// nothing unless such a row already exists. It returns a two-slot array: slot 0 is 1 if a
        /// row was updated and 0 otherwise, and slot 1 is the returned id_pessoa. The date and time
        /// come from getServerTime, and pessoa_id_login_senha gets the logged-in user's id, not the
        /// new login's id.
        /// </summary>
        public int[] alterarCadastroInicialPessoa(GetSetGlobal elementList)
        {
            int[] results = new int[2];
            int inativo = 0;
            int isAtivo = 1;

            MessageBox.Show(LanguageManager.T(""));

            //Pega o id FK de loginpassword e atualiza o nome do zero
            NpgsqlCommand sqlCommandUpdate3 = new NpgsqlCommand(" UPDATE pessoa " +
            "SET " +
            "pessoa_nome = @pessoa_nome, " +
            "pessoa_sobrenome = @pessoa_sobrenome, " +
            "pessoa_email = @pessoa_email, " +
            "pessoa_data = @pessoa_data, " +
            "pessoa_hora = @pessoa_hora, " +
            "pessoa_id_login_senha = @pessoa_id_login_senha, " +
            "pessoa_id_empresa = @pessoa_id_empresa, " +
            "pessoa_ativar = @pessoa_ativar, " +
            "pessoa_excluir = @pessoa_excluir " +
            "WHERE " +
            "fk_pessoa_id_login_password = @fk_pessoa_id_login_password " +
            "RETURNING id_pessoa;", this.mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@fk_pessoa_id_login_password", elementList.fk_pessoa_id_login_password),
                    new NpgsqlParameter("@pessoa_nome", elementList.pessoa_nome),
                    new NpgsqlParameter("@pessoa_sobrenome", elementList.pessoa_sobrenome),
                    new NpgsqlParameter("@pessoa_email", elementList.pessoa_email),
                    new NpgsqlParameter("@pessoa_data", getServerTime.GetLocalData()),
                    new NpgsqlParameter("@pessoa_hora", getServerTime.GetLocalHora()),
                    new NpgsqlParameter("@pessoa_id_login_senha", GlobalVariables.idUsuarioLogado),
                    new NpgsqlParameter("@pessoa_id_empresa", GlobalVariables.id_empresaUsuarioLogado),
                    new NpgsqlParameter("@pessoa_ativar", isAtivo),
                    new NpgsqlParameter("@pessoa_excluir", inativo)
                }
            };

            object idPessoa = sqlCommandUpdate3.ExecuteScalar(); // RETURNING gives the updated row's id (null when no row matched); the UPDATE runs once
            // Example: with no matching row, ExecuteScalar returns null and Convert.ToInt32(null)
            // gives 0, so the result is {0, 0}. A match on id 42 gives {1, 42}. If several rows
            // match, only the first returned id is kept.
            int resultUpdate3 = idPessoa != null ? 1 : 0;
            int idPessoaLast = Convert.ToInt32(idPessoa);

            results[0] = resultUpdate3 > 0 ? 1 : 0;
            results[1] = idPessoaLast;
            return results;
        }


        /// <summary>
        /// Inserts the link between the new login (idLastLPa, the id from agregar) and the
        /// logged-in user's company. id_login_empresa is written explicitly from elementList rather
        /// than generated here, so the caller has to set it.
        /// </summary>
        public bool agregarLoginEmpresa(GetSetGlobal elementList, int idLastLPa)
        {
            int idLastLP = idLastLPa; 
            int inativo = 0;
            int isAtivo = 1;


            NpgsqlCommand sqlCommandInsert2 = new NpgsqlCommand("INSERT INTO login_empresa " +
            "( " +
            "id_login_empresa, " +
            "logemp_data, " +
            "logemp_hora, " +
            "logemp_ativar, " +
            "logemp_excluir, " +
            "logemp_fk_id_login_password, " +
            "logemp_fk_id_empresa " +
            ") values " +
            "(" +
            "@id_login_empresa, " +
            "@logemp_data, " +
            "@logemp_hora, " +
            "@logemp_ativar, " +
            "@logemp_excluir, " +
            "@logemp_fk_id_login_password, " +
            "@logemp_fk_id_empresa" +
            ")", this.mConexion.getConexionPostgreSQL())
            {
                Parameters =
                    {
                        new NpgsqlParameter("@id_login_empresa", elementList.id_login_empresa),
                        new NpgsqlParameter("@logemp_data", getServerTime.GetLocalData()),
                        new NpgsqlParameter("@logemp_hora", getServerTime.GetLocalHora()),                        
                        new NpgsqlParameter("@logemp_ativar", isAtivo),
                        new NpgsqlParameter("@logemp_excluir", inativo),
                        new NpgsqlParameter("@logemp_fk_id_login_password", idLastLP),
                        new NpgsqlParameter("@logemp_fk_id_empresa", GlobalVariables.id_empresaUsuarioLogado)
                    }
            };

            // ExecuteNonQuery returns the number of rows affected, which is 1 for this single-row
            // insert. Convert.ToInt32 on an int leaves it unchanged.
            int resultInserts2 = Convert.ToInt32(sqlCommandInsert2.ExecuteNonQuery());

            MessageBox.Show("resultAgregarLoginEmpresa = " + resultInserts2);
            // a conexão fica aberta: agregar confirma a transação e a fecha

            return resultInserts2 > 0 ? true : false;
        }

        /// <summary>
        /// Returns true when a different login_password row already has the same login, comparing
        /// with f_norm_texto applied to both sides. id leaves out the record being edited so it
        /// does not match itself: editing row 7 while keeping its own login counts 0 and returns
        /// false. On a database error the message is shown and false is returned, which reads the
        /// same as "no duplicate".
        /// </summary>
        public bool fa_verificaDuplicadoLogin(int id, string valor)
        {
            //Verifica se o Login cadastrado já existe para outro login_password diferente.

            bool encontrado = false;

            NpgsqlCommand sqlCommandSelect = new NpgsqlCommand("SELECT COUNT(*) " +
            "FROM login_password  " +
            "WHERE f_norm_texto(lp_login) = f_norm_texto(@valor) and id_login_password != @id", mConexion.getConexionPostgreSQL());

            sqlCommandSelect.Parameters.Add(new NpgsqlParameter("@id", id));
            sqlCommandSelect.Parameters.Add(new NpgsqlParameter("@valor", valor));

            try
            {
                if (Convert.ToInt32(sqlCommandSelect.ExecuteScalar()) > 0)
                {
                    encontrado = true;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados");
            }
            finally
            {
                // Closing the shared connection here means this check must not run in the middle
                // of agregar's open transaction.
                this.mConexion.closeConexionPostgreSQL();
            }
            return encontrado;
        }

        // Verifica duplicidade de e-mail em pessoa, usado ao adicionar usuário pelo admin
        public bool fa_verificaDuplicadoEmail(int id, string valor)
        {
            bool encontrado = false;

            // id is compared with fk_pessoa_id_login_password, so callers pass a login_password
            // id, not an id_pessoa. Errors are handled as in the login check: the message is shown
            // and false is returned.
            NpgsqlCommand sqlCommandSelect = new NpgsqlCommand(
                "SELECT COUNT(*) FROM pessoa " +
                "WHERE f_norm_texto(pessoa_email) = f_norm_texto(@valor) AND fk_pessoa_id_login_password != @id",
                mConexion.getConexionPostgreSQL());

            sqlCommandSelect.Parameters.Add(new NpgsqlParameter("@id", id));
            sqlCommandSelect.Parameters.Add(new NpgsqlParameter("@valor", valor));

            try
            {
                if (Convert.ToInt32(sqlCommandSelect.ExecuteScalar()) > 0)
                {
                    encontrado = true;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados");
            }
            finally
            {
                this.mConexion.closeConexionPostgreSQL();
            }
            return encontrado;
        }

    }
}
