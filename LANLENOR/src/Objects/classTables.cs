/*
 * Reads clients from the PostgreSQL client table into Clientes objects, optionally filtered by a
 * text pattern. Each instance creates one connection wrapper, and every query ends by calling that
 * wrapper's close method.
 */
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LANLENOR.Objects
{
    class classTables
    {
        ConexionNpgsqlPostgreSQL mConexion;
        List<Clientes> mClientes;

        public classTables()
        {
            mConexion = new ConexionNpgsqlPostgreSQL();
            mClientes = new List<Clientes>();
        }
        
        public bool agregarCliente(Clientes mCliente)
        {
            return true;
        }
        /// <summary>
        /// Each call starts a new list in the field, so earlier results do not carry over.
        /// </summary>
        public List<Clientes> consultaClientes(string filtro){
            mClientes = new List<Clientes>();
            string query = "SELECT * FROM client";
            NpgsqlDataReader reader = null;
            try
            {
                // An empty filter returns all rows. Otherwise the text form of the id or the name
                // must contain the filter, e.g. "12" matches ids 12 and 120.
                if(filtro != "")
                {
                    query = query + " WHERE CAST(cli_id_client AS TEXT) LIKE @filtro OR cli_nome LIKE @filtro;";
                }

                NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                if (filtro != "")
                {
                    // The wildcards go into the bound value rather than into the SQL, so one
                    // parameter serves both LIKE tests.
                    cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                }
                reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    Clientes cli = new Clientes();
                    cli.cli_id_client = reader.GetInt16(reader.GetOrdinal("cli_id_client"));
                    cli.cli_nome = reader.GetString(reader.GetOrdinal("cli_nome"));
                    mClientes.Add(cli);

                }
                reader.Close();
                return mClientes;
            }
            catch (NpgsqlException ex)
            {
                // Database errors are shown through ErroHelper.Mostrar instead of being rethrown.
                // The method then returns the rows read before the error.
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                // Runs after success, after a handled error, and when any other exception
                // propagates.
                mConexion.closeConexionPostgreSQL();
            }

            return mClientes;
        }
    }
}
