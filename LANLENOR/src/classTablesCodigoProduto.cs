/*
 * Stores, changes, soft-deletes and lists product codes in the MySQL table codigo_produto for the
 * logged-in user and company held in gv.GlobalVariables. Every method builds a parameterized
 * command on the connection returned by mConexion and closes that connection in a finally block,
 * so each call is a separate round trip. Deleting only sets cp_excluir to "1". The query then
 * returns only rows with cp_excluir "0" and cp_ativo "1" for the current company, so a deleted
 * code disappears from listings but stays in the table.
 */
using System.Collections.Generic;
using System.Text;
using System.Data;
using LANLENOR.BD;
using MySql.Data.MySqlClient;
using LANLENOR.GetSetManagement;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    class classTablesCodigoProduto
    {

        /// <summary>
        /// Connection helper shared by all methods. Each method takes its connection from it and
        /// closes it before returning, so no open connection is kept between calls.
        /// </summary>
        private ConexionMySqlSIAControle mConexion;

        /// <summary>
        /// Result list of consultaCodigoProduto. It is replaced with a new list on every query, so
        /// a list handed out earlier is not changed by a later query.
        /// </summary>
        private List<CodigoProduto> mcodigoProdutos;

        public classTablesCodigoProduto()
        {
            mConexion = new ConexionMySqlSIAControle();

            mcodigoProdutos = new List<CodigoProduto>();

        }

        /// <summary>
        /// Inserts one code with an empty previous code and an empty comment, stamped with the
        /// logged-in user and company ids. The code is shown in a message box before the insert. It
        /// returns true when at least one row was written. Database exceptions reach the caller
        /// after the connection is closed.
        /// </summary>
        public bool agregarCodigoProduto(CodigoProduto mcodigoProduto)
        {
            System.Windows.Forms.MessageBox.Show(mcodigoProduto.cp_codigo_produto);
            MySqlCommand cmd = new MySqlCommand("INSERT INTO codigo_produto (cp_codigo_produto_anterior, cp_codigo_produto, cp_comentario, cp_fk_id_login_password, cp_fk_id_company) " +
                        "values (@cp_codigo_produto_anterior, @cp_codigo_produto, @cp_comentario, @cp_fk_id_login_password, @cp_fk_id_company);", mConexion.getConexionSIAControle());
            cmd.Parameters.Add(new MySqlParameter("@cp_codigo_produto_anterior", ""));
            cmd.Parameters.Add(new MySqlParameter("@cp_codigo_produto", mcodigoProduto.cp_codigo_produto));
            cmd.Parameters.Add(new MySqlParameter("@cp_comentario", ""));
            cmd.Parameters.Add(new MySqlParameter("@cp_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado));
            cmd.Parameters.Add(new MySqlParameter("@cp_fk_id_company", gv.GlobalVariables.id_empresaUsuarioLogado));

            try
            {
                return cmd.ExecuteNonQuery() > 0 ? true : false;
            }
            finally
            {
                mConexion.closeConexionSIAControle();
            }
        }

        /// <summary>
        /// Renames a code, matching the row by cp_id_codigo_produto only. It returns false when no
        /// row has that id. A null cp_codigo_produto throws in the message box line before any SQL
        /// runs.
        /// </summary>
        public bool alteraCodigoProduto(CodigoProduto mcodigoProduto)
        {
            System.Windows.Forms.MessageBox.Show(LanguageManager.T("cp_acf70a8134") + mcodigoProduto.cp_codigo_produto.ToString());
            MySqlCommand cmd = new MySqlCommand(" UPDATE codigo_produto SET cp_codigo_produto = @cp_codigo_produto " +
                "WHERE cp_id_codigo_produto = @cp_id_codigo_produto", mConexion.getConexionSIAControle());
            cmd.Parameters.Add(new MySqlParameter("@cp_codigo_produto", mcodigoProduto.cp_codigo_produto));
            cmd.Parameters.Add(new MySqlParameter("@cp_id_codigo_produto", mcodigoProduto.cp_id_codigo_produto));

            try
            {
                return cmd.ExecuteNonQuery() > 0 ? true : false;
            }
            finally
            {
                mConexion.closeConexionSIAControle();
            }
        }
        /// <summary>
        /// Soft delete: sets cp_excluir to "1" instead of removing the row, so the code drops out
        /// of consultaCodigoProduto results. It returns false when the id matches no row.
        /// </summary>
        public bool excluirCodigoProduto(CodigoProduto mcodigoProduto)
        {
            string excluirValor = "1";

            System.Windows.Forms.MessageBox.Show(LanguageManager.T("cp_e6843a7ebd"));
            MySqlCommand cmd = new MySqlCommand(" UPDATE codigo_produto SET cp_excluir = @excluirValor " +
                "WHERE cp_id_codigo_produto = @cp_id_codigo_produto", mConexion.getConexionSIAControle());
            cmd.Parameters.Add(new MySqlParameter("@excluirValor", excluirValor));
            cmd.Parameters.Add(new MySqlParameter("@cp_id_codigo_produto", mcodigoProduto.cp_id_codigo_produto));

            try
            {
                return cmd.ExecuteNonQuery() > 0 ? true : false;
            }
            finally
            {
                mConexion.closeConexionSIAControle();
            }

        }
        /// <summary>
        /// Lists active, non-deleted codes of the current company. An empty filtro skips the text
        /// match. Otherwise filtro is wrapped in % and matched against both id and code; for
        /// example, "12" becomes "%12%" and matches id 112 or code "A12B".
        /// </summary>
        public List<CodigoProduto> consultaCodigoProduto(string filtro)
        {
            mcodigoProdutos = new List<CodigoProduto>();
            string sExcluir = "0";
            string sAtivar = "1";
            string mySqlSelect = "SELECT codigo_produto.cp_id_codigo_produto, codigo_produto.cp_codigo_produto " +
                                  "FROM codigo_produto ";
            MySqlDataReader result = null;

            try
            {
                if (filtro != "")
                {
                    mySqlSelect = mySqlSelect + "WHERE (codigo_produto.cp_id_codigo_produto LIKE @filtro " +
                        "OR codigo_produto.cp_codigo_produto LIKE @filtro) AND codigo_produto.cp_excluir = @excluir AND codigo_produto.cp_ativo = @ativar " +
                        "AND codigo_produto.cp_fk_id_company = @idEmpresa";
                }
                else
                {
                    mySqlSelect = mySqlSelect + "WHERE codigo_produto.cp_excluir = @excluir AND codigo_produto.cp_ativo = @ativar" +
                        " AND codigo_produto.cp_fk_id_company = @idEmpresa";
                }
                MySqlCommand cmd = new MySqlCommand(mySqlSelect);
                cmd.Connection = mConexion.getConexionSIAControle();
                cmd.Parameters.Add(new MySqlParameter("@excluir", sExcluir));
                cmd.Parameters.Add(new MySqlParameter("@ativar", sAtivar));
                cmd.Parameters.Add(new MySqlParameter("@filtro", "%" + filtro + "%"));
                cmd.Parameters.Add(new MySqlParameter("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado.ToString()));
                result = cmd.ExecuteReader();

                while (result.Read())
                {
                    CodigoProduto mcodigoProduto = new CodigoProduto();
                    mcodigoProduto.cp_id_codigo_produto = result.GetInt32("cp_id_codigo_produto");
                    mcodigoProduto.cp_codigo_produto = result.GetString("cp_codigo_produto");
                    mcodigoProdutos.Add(mcodigoProduto);
                }
                result.Close();

            }
            catch (MySqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionSIAControle();
            }

            return mcodigoProdutos;
        }
    }


}
