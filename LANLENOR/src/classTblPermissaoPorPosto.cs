/*
 * Reads and writes the role_permissao_posto table, where each row links one access area to one
 * access station and carries nine permission flags, and reads the area_acesso table. Most queries
 * are limited to the logged-in company id from GlobalVariables, and the list queries keep only
 * rows marked active (1) and not deleted (0). Each method builds its own SQL and parameters, takes
 * a connection from mConexion, and closes it when done, either directly or through
 * closeConexionPostgreSQL. In most methods an Npgsql error is shown through ErroHelper.Mostrar and
 * becomes false, null or a partly filled list. agregar and alterar___ catch nothing, so their
 * errors reach the caller. fa_InserirNovoPostoAcessoAux checks
 * ExisteCombinacaoAreaAcessoPostoAcesso before it inserts a row with every permission off.
 */
using Npgsql;
using NpgsqlTypes;
using LANLENOR.Class;
using gv;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace LANLENOR
{
    /// <summary>
    /// Each public method stands alone and can be called in any order. Apart from mConexion, the
    /// only state kept between calls is the three list fields, which some methods reassign and
    /// return. The logged-in user and company ids are read from GlobalVariables on every call, so
    /// they must be set before any method runs.
    /// </summary>
    internal class classTblPermissaoPorPosto
    {
        /// <summary>
        /// Every method takes its connection from this one helper. No method here calls Open, so
        /// the code relies on getConexionPostgreSQL returning a connection that can execute
        /// commands at once.
        /// </summary>
        private BD.ConexionNpgsqlPostgreSQL mConexion;

        /// <summary>
        /// Each list method starts its result list anew on every call.
        /// </summary>
        private List<GetSetManagement.GetSetGlobal> vGetSetG;
        /// <summary>
        /// Holds the last result of f_BuscaAreaAcesso. That method assigns a new list before
        /// reading, so a list a caller received earlier is not changed by a later call.
        /// </summary>
        private List<GetSetManagement.GetSetGlobal> vGetSetAreaAcesso;
        /// <summary>
        /// Holds the last result of fa_ListaPostoAcessoLastAdd, which also assigns a new list on
        /// each call before filling it.
        /// </summary>
        private List<GetSetManagement.GetSetGlobal> vGetSetPostoAcesso;

        /// <summary>
        /// Constructor
        /// </summary>
        public classTblPermissaoPorPosto()
        {
            //Initializing the connection
            this.mConexion = new BD.ConexionNpgsqlPostgreSQL();

            // Initializing the global property "GetSetGlobal"
            vGetSetG = new List<GetSetManagement.GetSetGlobal>();
            // These empty lists are only what the fields hold until their methods first run. The
            // list methods replace them rather than clearing them.
            vGetSetAreaAcesso = new List<GetSetManagement.GetSetGlobal>();
            vGetSetPostoAcesso = new List<GetSetManagement.GetSetGlobal>();
        }


        /// <summary>
        /// Método para inserir novo registro no banco de dados
        /// </summary>
        public bool agregar(GetSetManagement.GetSetGlobal elementList, DataGridView dgvDatos)
        {
            //Default excluir_role and ativar_role values
            int excluir_roleDefault = 0;
            // Every inserted row is stored as active (1) and not deleted (0). consulta,
            // consultaListaFull and fa_ListaPostoAcessoLastAdd filter on that same pair, so a row
            // written with other values would not appear in those lists.
            int ativar_roleDefault = 1;

            // This flag is overwritten for each grid row, so the result only says whether the last
            // row's insert affected a row. With three rows the return is the third row's outcome,
            // and an empty grid returns false. No transaction is started here, so if a later row
            // throws, the earlier rows have already been sent.
            bool rowCreated = false;

            // Runs one INSERT per grid row, and each row gets its own connection from mConexion,
            // closed in the finally. A grid of n rows therefore costs n separate statements.
            foreach (DataGridViewRow row in dgvDatos.Rows)
            {
                // Skips the placeholder row that DataGridView shows for typing a new record, since
                // its cells hold no entered data.
                if (!row.IsNewRow)
                {
                    // A null areaAcesso cell makes ToString throw a NullReferenceException, and
                    // nothing in this method catches it.
                    string _rpp_r_area_acesso = row.Cells["areaAcesso"].Value.ToString();
                    // The station name and id come from GlobalVariables, not from the grid. Every
                    // row of one call therefore goes to the same station, and both global values
                    // must be set before agregar is called.
                    string _rpp_r_posto_acesso = GlobalVariables.g_PostoAcessoVarAux;
                    // Convert.ToInt16 turns a checkbox value of true or false into 1 or 0, and a
                    // null cell into 0. A number outside the Int16 range throws an
                    // OverflowException. The result is widened to int before it is bound.
                    int _rpp_acessar = Convert.ToInt16(row.Cells["acessar"].Value);
                    int _rpp_somente_leitura = Convert.ToInt16(row.Cells["leitura"].Value);
                    int _rpp_agregar = Convert.ToInt16(row.Cells["agregar"].Value);
                    int _rpp_alterar = Convert.ToInt16(row.Cells["alterar"].Value);
                    int _rpp_excluir = Convert.ToInt16(row.Cells["excluir"].Value);
                    int _rpp_excluir_permanente = Convert.ToInt16(row.Cells["excluirPerm"].Value);
                    int _rpp_acessar_arq_nao_ativo = Convert.ToInt16(row.Cells["acessarArqNaoAtivo"].Value);
                    int _rpp_somente_leitura_arq_nao_ativo = Convert.ToInt16(row.Cells["leituraArqNaoAtivo"].Value);
                    int _rpp_recuperar = Convert.ToInt16(row.Cells["recuperar"].Value);
                    int _rpp_ativar_role = ativar_roleDefault;
                    int _rpp_excluir_role = excluir_roleDefault;
                    // Convert.ToInt32 of a null cell gives 0, so a row with an empty idAreaAcesso
                    // cell is inserted with area id 0 rather than failing.
                    int _id_area_acesso = Convert.ToInt32(row.Cells["idAreaAcesso"].Value);
                    int _id_posto_acesso = Convert.ToInt32(GlobalVariables.g_idPostoAcessoVarAux);


                    // Seventeen columns, each bound by name. The AddWithValue calls below
                    // therefore need not follow the column order, but every @name must match the
                    // SQL text exactly. fa_InserirNovoPostoAcessoAux uses the same statement.
                    string vSQL = "INSERT INTO role_permissao_posto ( rpp_r_area_acesso, rpp_r_posto_acesso, rpp_acessar, rpp_somente_leitura, rpp_agregar, rpp_alterar, rpp_excluir, rpp_excluir_permanente, rpp_recuperar, rpp_acessar_arq_nao_ativo, rpp_somente_leitura_arq_nao_ativo, rpp_ativar_role, rpp_excluir_role, rpp_id_area_acesso, rpp_id_posto_acesso, rpp_id_login_password, rpp_id_company ) values (@rpp_r_area_acesso, @rpp_r_posto_acesso, @rpp_acessar, @rpp_somente_leitura, @rpp_agregar, @rpp_alterar, @rpp_excluir, @rpp_excluir_permanente, @rpp_recuperar, @rpp_acessar_arq_nao_ativo, @rpp_somente_leitura_arq_nao_ativo, @rpp_ativar_role, @rpp_excluir_role, @rpp_id_area_acesso, @rpp_id_posto_acesso, @rpp_id_login_password, @rpp_id_company)";

                    NpgsqlConnection connection = mConexion.getConexionPostgreSQL();
                    try
                    {
                        using (NpgsqlCommand command = new NpgsqlCommand(vSQL, connection))
                        {
                            command.Parameters.AddWithValue("@rpp_r_area_acesso", _rpp_r_area_acesso);
                            command.Parameters.AddWithValue("@rpp_r_posto_acesso", _rpp_r_posto_acesso);
                            command.Parameters.AddWithValue("@rpp_acessar", _rpp_acessar);
                            command.Parameters.AddWithValue("@rpp_somente_leitura", _rpp_somente_leitura);
                            command.Parameters.AddWithValue("@rpp_agregar", _rpp_agregar);
                            command.Parameters.AddWithValue("@rpp_alterar", _rpp_alterar);
                            command.Parameters.AddWithValue("@rpp_excluir", _rpp_excluir);
                            command.Parameters.AddWithValue("@rpp_excluir_permanente", _rpp_excluir_permanente);
                            command.Parameters.AddWithValue("@rpp_recuperar", _rpp_recuperar);
                            command.Parameters.AddWithValue("@rpp_acessar_arq_nao_ativo", _rpp_acessar_arq_nao_ativo);
                            command.Parameters.AddWithValue("@rpp_somente_leitura_arq_nao_ativo", _rpp_somente_leitura_arq_nao_ativo);
                            command.Parameters.AddWithValue("@rpp_ativar_role", _rpp_ativar_role);
                            command.Parameters.AddWithValue("@rpp_excluir_role", _rpp_excluir_role);
                            command.Parameters.AddWithValue("@rpp_id_area_acesso", _id_area_acesso);
                            command.Parameters.AddWithValue("@rpp_id_posto_acesso", _id_posto_acesso);
                            // Each row is stamped with the logged-in user and company ids. The
                            // company id is what later reads, updates and deletes in this class
                            // filter on.
                            command.Parameters.AddWithValue("@rpp_id_login_password", GlobalVariables.idUsuarioLogado);
                            command.Parameters.AddWithValue("@rpp_id_company", GlobalVariables.id_empresaUsuarioLogado);
                            // ExecuteNonQuery returns the number of affected rows, so a single-row
                            // INSERT that succeeds gives 1 and sets the flag to true.
                            rowCreated = command.ExecuteNonQuery() > 0;
                        }
                    }
                    finally
                    {
                        // Runs even when the insert throws, so the row's connection is closed
                        // before the exception leaves agregar.
                        connection.Close();
                    }
                }

            }
            return rowCreated;
        }

        /// <summary>
        /// Overwrites the nine permission flags of the rows that match an area, a station and the
        /// logged company, taking the new values from elementList. Names, ids and the active and
        /// deleted flags are left as they are. Returns true when at least one row changed. It
        /// returns false when nothing matched or when an Npgsql error was shown, and the caller
        /// gets the same value in both cases.
        /// </summary>
        public bool alterar(GetSetManagement.GetSetGlobal elementList)
        {
            string query = "UPDATE role_permissao_posto SET rpp_acessar = @rpp_acessar, rpp_somente_leitura = @rpp_somente_leitura, rpp_agregar = @rpp_agregar, rpp_alterar = @rpp_alterar, rpp_excluir = @rpp_excluir, rpp_excluir_permanente = @rpp_excluir_permanente, rpp_recuperar = @rpp_recuperar, rpp_acessar_arq_nao_ativo = @rpp_acessar_arq_nao_ativo, rpp_somente_leitura_arq_nao_ativo = @rpp_somente_leitura_arq_nao_ativo WHERE rpp_id_area_acesso = @rpp_id_area_acesso AND rpp_id_posto_acesso = @rpp_id_posto_acesso AND rpp_id_company = @idEmpresaLogada";
            bool rowUpdate = false;
            // Declared outside the try so the finally can reach it. It stays null if
            // getConexionPostgreSQL throws, and the null check there covers that case.
            NpgsqlConnection connection = null;
            try
            {
                connection = mConexion.getConexionPostgreSQL();
                using (NpgsqlCommand command = new NpgsqlCommand(query, connection))
                {
                    // The area is matched on elementList.id_area_acesso, while the station uses
                    // rpp_id_posto_acesso. consulta fills rpp_id_area_acesso and leaves
                    // id_area_acesso unset, so a caller passing an object from consulta must set
                    // id_area_acesso itself, or no row will match.
                    command.Parameters.AddWithValue("@rpp_id_area_acesso", elementList.id_area_acesso);
                    command.Parameters.AddWithValue("@rpp_acessar", elementList.rpp_acessar);
                    command.Parameters.AddWithValue("@rpp_somente_leitura", elementList.rpp_somente_leitura);
                    command.Parameters.AddWithValue("@rpp_agregar", elementList.rpp_agregar);
                    command.Parameters.AddWithValue("@rpp_alterar", elementList.rpp_alterar);
                    command.Parameters.AddWithValue("@rpp_excluir", elementList.rpp_excluir);
                    command.Parameters.AddWithValue("@rpp_excluir_permanente", elementList.rpp_excluir_permanente);
                    command.Parameters.AddWithValue("@rpp_recuperar", elementList.rpp_recuperar);
                    command.Parameters.AddWithValue("@rpp_acessar_arq_nao_ativo", elementList.rpp_acessar_arq_nao_ativo);
                    command.Parameters.AddWithValue("@rpp_somente_leitura_arq_nao_ativo", elementList.rpp_somente_leitura_arq_nao_ativo);
                    command.Parameters.AddWithValue("@rpp_id_posto_acesso", elementList.rpp_id_posto_acesso);
                    // The company condition limits the update to the logged company's rows, even
                    // when another company has rows with the same area and station ids.
                    command.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                    rowUpdate = command.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException e)
            {
                // Only NpgsqlException is caught. Any other exception leaves the method once the
                // finally has closed the connection.
                ErroHelper.Mostrar(e, "Erro ao alterar valor no banco de dados");
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
            return rowUpdate;
        }

        //Método para alterar dados no banco de dados
        public bool alterar___(GetSetManagement.GetSetGlobal elementList)
        {
            // Runs the same kind of update as alterar, but it leaves rpp_recuperar untouched and
            // matches on the area and station ids alone, without a company condition. It has no
            // catch, so database errors reach the caller.
            string query = "UPDATE role_permissao_posto SET rpp_acessar = @rpp_acessar, rpp_somente_leitura = @rpp_somente_leitura, rpp_agregar = @rpp_agregar, rpp_alterar = @rpp_alterar, rpp_excluir = @rpp_excluir, rpp_excluir_permanente = @rpp_excluir_permanente, rpp_acessar_arq_nao_ativo = @rpp_acessar_arq_nao_ativo, rpp_somente_leitura_arq_nao_ativo = @rpp_somente_leitura_arq_nao_ativo WHERE rpp_id_area_acesso = @rpp_id_area_acesso AND rpp_id_posto_acesso = @rpp_id_posto_acesso";
            bool rowUpdate = false;
            // The using block disposes the connection at its end, including when the update
            // throws.
            using (NpgsqlConnection connection = mConexion.getConexionPostgreSQL())
            {
                using (NpgsqlCommand command = new NpgsqlCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@rpp_id_area_acesso", elementList.id_area_acesso);
                    command.Parameters.AddWithValue("@rpp_acessar", elementList.rpp_acessar);
                    command.Parameters.AddWithValue("@rpp_somente_leitura", elementList.rpp_somente_leitura);
                    command.Parameters.AddWithValue("@rpp_agregar", elementList.rpp_agregar);
                    command.Parameters.AddWithValue("@rpp_alterar", elementList.rpp_alterar);
                    command.Parameters.AddWithValue("@rpp_excluir", elementList.rpp_excluir);
                    command.Parameters.AddWithValue("@rpp_excluir_permanente", elementList.rpp_excluir_permanente);
                    command.Parameters.AddWithValue("@rpp_acessar_arq_nao_ativo", elementList.rpp_acessar_arq_nao_ativo);
                    command.Parameters.AddWithValue("@rpp_somente_leitura_arq_nao_ativo", elementList.rpp_somente_leitura_arq_nao_ativo);
                    command.Parameters.AddWithValue("@rpp_id_posto_acesso", elementList.rpp_id_posto_acesso);
                    rowUpdate = command.ExecuteNonQuery() > 0;
                }
            }
            return rowUpdate;
        }

        /// <summary>
        /// Removes every permission row of one station for the logged company, whatever their
        /// active or deleted flags. Returns true when at least one row was deleted. A station with
        /// no rows and a shown Npgsql error both return false.
        /// </summary>
        public bool ExcluirLinhasPorIdPostoAcesso(int idPostoAcesso)
        {
            bool rowDeleted = false;
            string query = "DELETE FROM role_permissao_posto WHERE rpp_id_posto_acesso = @idPostoAcesso AND rpp_id_company = @idEmpresaLogada";

            NpgsqlConnection connection = null;
            try
            {
                connection = mConexion.getConexionPostgreSQL();

                using (NpgsqlCommand command = new NpgsqlCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@idPostoAcesso", idPostoAcesso);
                    command.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                    rowDeleted = command.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados (1)");
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
            return rowDeleted;
        }


        /// <summary>
        /// Lists the stations that have permission rows for the logged company, keeping only
        /// active, not-deleted rows. It gives one entry per distinct pair of station id and name,
        /// ordered by station id.
        /// </summary>
        public List<GetSetManagement.GetSetGlobal> fa_ListaPostoAcessoLastAdd()
        {
            //Default excluir and ativar values
            int excluirDefault = 0;
            int ativarDefault = 1;
            vGetSetPostoAcesso = new List<GetSetManagement.GetSetGlobal>();

            // DISTINCT applies to both columns together. Ten area rows for station 4 that all
            // carry the same name give one entry, but a station id stored under two different
            // names gives two entries.
            string query = "SELECT DISTINCT rpp_id_posto_acesso, rpp_r_posto_acesso " +
                   "FROM role_permissao_posto " +
                   "WHERE role_permissao_posto.rpp_id_company = @empresa " +
                   "AND rpp_ativar_role = @ativar " +
                   "AND rpp_excluir_role = @excluir " +
                   "ORDER BY rpp_id_posto_acesso ASC";


            NpgsqlDataReader reader = null;
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                
                cmd.Parameters.AddWithValue("@empresa", GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@excluir", excluirDefault);
                // Parameters are matched by name, so binding @excluir before @ativar, in the
                // opposite order from the SQL, does not matter.
                cmd.Parameters.AddWithValue("@ativar", ativarDefault);

                reader = cmd.ExecuteReader(CommandBehavior.Default);

                //Accessing at the PostgreSQL response
                while (reader.Read())
                {
                    GetSetManagement.GetSetGlobal resultando = new GetSetManagement.GetSetGlobal();
                    resultando.rpp_id_posto_acesso = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_id_posto_acesso")));
                    // GetString throws an InvalidCastException on a NULL station name, and this
                    // catch, which only handles NpgsqlException, does not stop it.
                    resultando.rpp_r_posto_acesso = reader.GetString(reader.GetOrdinal("rpp_r_posto_acesso"));
                    vGetSetPostoAcesso.Add(resultando);
                }
                reader.Close();

            }
            catch (NpgsqlException ex)
            {
                // After an Npgsql error the list still holds the entries read before the failure,
                // and it is returned as it is.
                ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vGetSetPostoAcesso;

        }

        /// <summary>
        /// Returns the row with the highest station id in the whole table, across all companies and
        /// with no active or deleted filter. The result is a dictionary with at most one entry, and
        /// an empty table gives an empty dictionary.
        /// </summary>
        public Dictionary<int, string> fa_ListaPostoAcessoLastAdd_()
        {
            Dictionary<int, string> PosAceId = new Dictionary<int, string>();

            NpgsqlCommand cmd = new NpgsqlCommand("SELECT rpp_id_posto_acesso, rpp_r_posto_acesso FROM role_permissao_posto ORDER BY rpp_id_posto_acesso DESC LIMIT 1", mConexion.getConexionPostgreSQL());

            try
            {
                NpgsqlDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);

                //Accessing at the PostgreSQL response
                while (reader.Read())
                {
                    int id = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_id_posto_acesso")));
                    string nomePosto = reader.GetString(reader.GetOrdinal("rpp_r_posto_acesso"));
                    // LIMIT 1 means the loop runs at most once, so Add can never meet a duplicate
                    // key here.
                    PosAceId.Add(id, nomePosto);
                }
                reader.Close();

            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados (2)");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return PosAceId;
        }

        /// <summary>
        /// Loads every area and station pair of the logged company into a set, with one query.
        /// After that, checking whether a pair exists needs no further query, unlike
        /// ExisteCombinacaoAreaAcessoPostoAcesso, which runs a query per pair.
        /// </summary>
        public HashSet<string> f_CombinacoesExistentes()
        {
            var existentes = new HashSet<string>();

            try
            {
                using (var command = new NpgsqlCommand(@"SELECT rpp_id_area_acesso, rpp_id_posto_acesso FROM role_permissao_posto WHERE rpp_id_company = @idEmpresaLogada", mConexion.getConexionPostgreSQL()))
                {
                    command.Parameters.Add(new NpgsqlParameter("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado));
                    using (var reader = command.ExecuteReader(CommandBehavior.Default))
                    {
                        // Both column positions are looked up once, before the loop, and reused
                        // for every row.
                        int ordinalArea = reader.GetOrdinal("rpp_id_area_acesso");
                        int ordinalPosto = reader.GetOrdinal("rpp_id_posto_acesso");
                        while (reader.Read())
                        {
                            // Keys take the form "area|posto", so area 3 and station 12 give
                            // "3|12". The separator keeps area 1 with station 23 ("1|23") apart
                            // from area 12 with station 3 ("12|3"). A lookup must build its key
                            // the same way, and duplicate pairs collapse into one key.
                            var combinar = reader.GetInt32(ordinalArea) + "|" + reader.GetInt32(ordinalPosto);
                            existentes.Add(combinar);
                        }
                    }
                }
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao listar as combinacoes de area e posto");
                // Returns null after a database error but an empty set when the company has no
                // rows. Callers must check for null before using the result.
                return null;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return existentes;
        }

        /// <summary>
        /// Tells whether the logged company already has a row for this area and station, whatever
        /// its active or deleted flags. An Npgsql error is shown and reported as false.
        /// fa_InserirNovoPostoAcessoAux reads that false as "pair absent" and goes on to its
        /// insert.
        /// </summary>
        public bool ExisteCombinacaoAreaAcessoPostoAcesso(int idAreaAcesso, int idPostoAcesso)
        {

            string query = "SELECT COUNT(1) FROM role_permissao_posto WHERE rpp_id_area_acesso = @idAreaAcesso AND rpp_id_posto_acesso = @idPostoAcesso AND rpp_id_company = @idEmpresaLogada";

            NpgsqlConnection connection = null;
            bool exists = false;

            try
            {
                connection = mConexion.getConexionPostgreSQL();

                using (NpgsqlCommand command = new NpgsqlCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@idAreaAcesso", idAreaAcesso);
                    command.Parameters.AddWithValue("@idPostoAcesso", idPostoAcesso);
                    command.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

                    // COUNT comes back from ExecuteScalar as a long. Convert.ToInt32 narrows it,
                    // and any count above zero means the pair exists.
                    exists = Convert.ToInt32(command.ExecuteScalar()) > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados");
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }

            return exists;
        }

        /// <summary>
        /// Returns true when the logged company has at least one row for this station, whatever its
        /// flags. Every matching row is read and counted, so a station with five area rows gives a
        /// count of 5 and true. Zero rows, or a shown Npgsql error, give false.
        /// </summary>
        public bool fa_ExisteDuplicadoIdPostoAcesso(int idPostoAcesso)
        {
            bool ContResult = false;
            // The command and its connection are created before the try. An exception thrown while
            // getting the connection is therefore neither caught nor followed by the finally.
            NpgsqlCommand cmd = new NpgsqlCommand("SELECT rpp_id_posto_acesso FROM role_permissao_posto WHERE rpp_id_posto_acesso = @idPostoAcesso AND rpp_id_company = @idEmpresaLogada", mConexion.getConexionPostgreSQL());
            cmd.Parameters.AddWithValue("@idPostoAcesso", idPostoAcesso);
            cmd.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

            int queryResult = 0;

            try
            {
                NpgsqlDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);

                //Accessing at the PostgreSQL response
                while (reader.Read())
                {
                    int id = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_id_posto_acesso")));
                    queryResult += 1;
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados (3)");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            if (queryResult > 0)
                ContResult = true;

            return ContResult;
        }
        /// <summary>
        /// Runs the same query and gives the same result as fa_ExisteDuplicadoIdPostoAcesso. Only
        /// the text of the error it shows is different.
        /// </summary>
        public bool fa_ExisteIdPostoAcesso(int idPostoAcesso)
        {
            bool ContResult = false;
            NpgsqlCommand cmd = new NpgsqlCommand("SELECT rpp_id_posto_acesso FROM role_permissao_posto WHERE rpp_id_posto_acesso = @idPostoAcesso AND rpp_id_company = @idEmpresaLogada", mConexion.getConexionPostgreSQL());
            cmd.Parameters.AddWithValue("@idPostoAcesso", idPostoAcesso);
            cmd.Parameters.AddWithValue("@idEmpresaLogada", GlobalVariables.id_empresaUsuarioLogado);

            int queryResult = 0;

            try
            {
                NpgsqlDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);

                //Accessing at the PostgreSQL response
                while (reader.Read())
                {
                    int id = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_id_posto_acesso")));
                    queryResult += 1;
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados (4)");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            if (queryResult > 0)
                ContResult = true;

            return ContResult;
        }

        // QUERY PARA CARREGAR VALORES quando FOR PRIMEIRO PREENCHER OS DADOS DO ROLE_PERMISSAO_POSTO (comando adicional consulta já existente)
        /// <summary>
        /// Este método recupere o ID do posto de acesso existente
        /// </summary>
        public List<int> fa_ListaPostoAcessoId(int idPostoAcesso, int _id_area_acesso, string _rpp_r_area_acesso)
        {
            List<int> idPostoAcessoVarAux = new List<int>();

            // Reads each distinct station id in the table, across all companies and with no active
            // or deleted filter. With no ORDER BY, PostgreSQL returns the ids in no set order.
            NpgsqlCommand cmd = new NpgsqlCommand("SELECT DISTINCT rpp_id_posto_acesso FROM role_permissao_posto", mConexion.getConexionPostgreSQL());

            try
            {
                NpgsqlDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);

                //Accessing at the PostgreSQL response
                while (reader.Read())
                {
                    int idPostoAcessoAux = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_id_posto_acesso")));
                    idPostoAcessoVarAux.Add(idPostoAcessoAux);
                }
                reader.Close();

            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados (5)");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // After an Npgsql error the list holds the ids read before the failure and is
            // returned.
            return idPostoAcessoVarAux;

        }


        /// <summary>
        /// Método para consultar todos os registros do banco de dados
        /// </summary>
        public List<GetSetManagement.GetSetGlobal> consulta(string filtro)
        {
            //Defaukt postoAcesso values
            int _excluir = 0;
            int _ativar = 1;
            vGetSetG = new List<GetSetManagement.GetSetGlobal>();

            // Both branches below keep only the logged company's active, not-deleted rows. A
            // non-empty filter narrows them to one station, and the rows are ordered by area id.
            string query = "SELECT " +
                "role_permissao_posto.id_role_permissao_posto, " +
                "role_permissao_posto.rpp_r_area_acesso, " +
                "role_permissao_posto.rpp_r_posto_acesso, " +
                "role_permissao_posto.rpp_acessar, " +
                "role_permissao_posto.rpp_somente_leitura, " +
                "role_permissao_posto.rpp_agregar, " +
                "role_permissao_posto.rpp_alterar, " +
                "role_permissao_posto.rpp_excluir, " +
                "role_permissao_posto.rpp_excluir_permanente, " +
                "role_permissao_posto.rpp_recuperar, " +
                "role_permissao_posto.rpp_acessar_arq_nao_ativo, " +
                "role_permissao_posto.rpp_somente_leitura_arq_nao_ativo, " +
                "role_permissao_posto.rpp_id_area_acesso, " +
                "role_permissao_posto.rpp_id_posto_acesso " +
                "FROM role_permissao_posto ";
            

            NpgsqlDataReader reader = null;

            try
            {
                // An empty filter leaves out the station condition, so the company's rows for every
                // station are listed.
                if (filtro != "")
                {
                    // A null filtro also comes here, because null is not equal to "", and it is
                    // then bound as an empty string.
                    query += " WHERE  role_permissao_posto.rpp_id_posto_acesso = @filtro"
                        + " AND role_permissao_posto.rpp_ativar_role = @ativar AND role_permissao_posto.rpp_excluir_role = @excluir "
                        + " " + "AND role_permissao_posto.rpp_id_company = @empresa" + " ";
                }
                else
                {
                    query += " WHERE  role_permissao_posto.rpp_ativar_role = @ativar AND role_permissao_posto.rpp_excluir_role = @excluir "
                        + " " + "AND role_permissao_posto.rpp_id_company = @empresa" + " ";
                }
                query += "ORDER BY role_permissao_posto.rpp_id_area_acesso ASC";

                // NpgsqlDbType.Unknown sends filtro and the company id as text with no declared
                // type, so PostgreSQL takes the type from the column each value is compared with.
                // A filtro that is not a valid value for rpp_id_posto_acesso fails on the server,
                // and the error is handled by the catch below.
                NpgsqlCommand cmd = new NpgsqlCommand(query)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters =
                    {
                        new NpgsqlParameter("@excluir", _excluir),
                        new NpgsqlParameter("@ativar", _ativar),
                        new NpgsqlParameter("@filtro", NpgsqlDbType.Unknown) { Value = filtro ?? "" },
                        new NpgsqlParameter("@empresa", NpgsqlDbType.Unknown) { Value = GlobalVariables.id_empresaUsuarioLogado.ToString() }
                    }
                };
                

                reader = cmd.ExecuteReader(CommandBehavior.Default);

                //Accessing at the PostgreSQL response
                while (reader.Read())
                {
                    GetSetManagement.GetSetGlobal resultando = new GetSetManagement.GetSetGlobal();

                    // Each row fills rpp_id_area_acesso, not id_area_acesso. That matters when the
                    // object is passed on to alterar, which matches on id_area_acesso.
                    resultando.id_role_permissao_posto = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("id_role_permissao_posto")));
                    resultando.rpp_r_area_acesso = reader.GetString(reader.GetOrdinal("rpp_r_area_acesso"));
                    resultando.rpp_r_posto_acesso = reader.GetString(reader.GetOrdinal("rpp_r_posto_acesso"));
                    resultando.rpp_acessar = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_acessar")));
                    resultando.rpp_somente_leitura = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_somente_leitura")));
                    resultando.rpp_agregar = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_agregar")));
                    resultando.rpp_alterar = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_alterar")));
                    resultando.rpp_excluir = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_excluir")));
                    resultando.rpp_excluir_permanente = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_excluir_permanente")));
                    resultando.rpp_recuperar = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_recuperar")));
                    resultando.rpp_acessar_arq_nao_ativo = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_acessar_arq_nao_ativo")));
                    resultando.rpp_somente_leitura_arq_nao_ativo = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_somente_leitura_arq_nao_ativo")));
                    resultando.rpp_id_area_acesso = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_id_area_acesso")));
                    resultando.rpp_id_posto_acesso = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_id_posto_acesso")));
                    vGetSetG.Add(resultando);
                }

                reader.Close();

            }
            catch (NpgsqlException ex)
            {
                // No message text is passed to ErroHelper.Mostrar here. The list holding any rows
                // read before the error is still returned.
                ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vGetSetG;
        }

        /// <summary>
        /// Método para consultar todos os registros do banco de dados
        /// </summary>
        public List<GetSetManagement.GetSetGlobal> consultaListaFull(int j)
        {
            //Defaukt postoAcesso values
            int _excluir = 0;
            int _ativar = 1;
            vGetSetG = new List<GetSetManagement.GetSetGlobal>();

            // Uses the same columns, filters and order as consulta, but always for one station. j
            // is sent as text through NpgsqlDbType.Unknown, so j = 7 binds "7", and the server
            // compares it using the station column's type.
            string query = "SELECT " +
                "role_permissao_posto.id_role_permissao_posto, " +
                "role_permissao_posto.rpp_r_area_acesso, " +
                "role_permissao_posto.rpp_r_posto_acesso, " +
                "role_permissao_posto.rpp_acessar, " +
                "role_permissao_posto.rpp_somente_leitura, " +
                "role_permissao_posto.rpp_agregar, " +
                "role_permissao_posto.rpp_alterar, " +
                "role_permissao_posto.rpp_excluir, " +
                "role_permissao_posto.rpp_excluir_permanente, " +
                "role_permissao_posto.rpp_recuperar, " +
                "role_permissao_posto.rpp_acessar_arq_nao_ativo, " +
                "role_permissao_posto.rpp_somente_leitura_arq_nao_ativo, " +
                "role_permissao_posto.rpp_id_area_acesso, " +
                "role_permissao_posto.rpp_id_posto_acesso " +
                "FROM role_permissao_posto " +
                " WHERE  role_permissao_posto.rpp_id_posto_acesso = @posto" + " " + "AND role_permissao_posto.rpp_ativar_role = @ativar AND role_permissao_posto.rpp_excluir_role = @excluir  " + "AND role_permissao_posto.rpp_id_company = @empresa" + " " + "ORDER BY role_permissao_posto.rpp_id_area_acesso ASC";


            
            NpgsqlDataReader reader = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters =
                        {
                            new NpgsqlParameter("@excluir", _excluir),
                            new NpgsqlParameter("@ativar", _ativar),
                            new NpgsqlParameter("@posto", NpgsqlDbType.Unknown) { Value = j.ToString() },
                            new NpgsqlParameter("@empresa", NpgsqlDbType.Unknown) { Value = GlobalVariables.id_empresaUsuarioLogado.ToString() }
                            }
                };
                reader = cmd.ExecuteReader(CommandBehavior.Default);

                //Accessing at the PostgreSQL response
                while (reader.Read())
                {
                    GetSetManagement.GetSetGlobal resultando = new GetSetManagement.GetSetGlobal();

                    resultando.id_role_permissao_posto = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("id_role_permissao_posto")));
                    resultando.rpp_r_area_acesso = reader.GetString(reader.GetOrdinal("rpp_r_area_acesso"));
                    resultando.rpp_r_posto_acesso = reader.GetString(reader.GetOrdinal("rpp_r_posto_acesso"));
                    resultando.rpp_acessar = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_acessar")));
                    resultando.rpp_somente_leitura = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_somente_leitura")));
                    resultando.rpp_agregar = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_agregar")));
                    resultando.rpp_alterar = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_alterar")));
                    resultando.rpp_excluir = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_excluir")));
                    resultando.rpp_excluir_permanente = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_excluir_permanente")));
                    resultando.rpp_recuperar = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_recuperar")));
                    resultando.rpp_acessar_arq_nao_ativo = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_acessar_arq_nao_ativo")));
                    resultando.rpp_somente_leitura_arq_nao_ativo = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_somente_leitura_arq_nao_ativo")));
                    resultando.rpp_id_area_acesso = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_id_area_acesso")));
                    resultando.rpp_id_posto_acesso = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rpp_id_posto_acesso")));
                    vGetSetG.Add(resultando);
                }

                reader.Close();

            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // Returns the shared field, which this call has just replaced with a fresh list.
            return vGetSetG;
        }

        /// <summary>
        /// Creates one row for an area at a station with every permission off, unless the pair
        /// already exists. The connection is closed when the insert ends.
        /// </summary>
        public bool fa_InserirNovoPostoAcessoAux(int postoAcessoId, string postoAcesso, int _id_area_acesso, string _rpp_r_area_acesso)
        {
            // The check is limited to the logged company, as the insert is, so another company's
            // row for the same pair does not block this one. A failed check counts as "absent",
            // and the insert is still attempted.
            if (ExisteCombinacaoAreaAcessoPostoAcesso(_id_area_acesso, postoAcessoId))
            {
                // A false return here means the pair was already there. A false return after the
                // insert means it affected no row or raised an Npgsql error, and the caller
                // receives the same value in all three cases.
                return false;
            }

            bool rowCreated = false;

            //Default excluir_role and ativar_role values
            int excluir_roleDefault = 0;
            int ativar_roleDefault = 1;

            string query = "INSERT INTO role_permissao_posto ( rpp_r_area_acesso, rpp_r_posto_acesso, rpp_acessar, rpp_somente_leitura, rpp_agregar, rpp_alterar, rpp_excluir, rpp_excluir_permanente, rpp_recuperar, rpp_acessar_arq_nao_ativo, rpp_somente_leitura_arq_nao_ativo, rpp_ativar_role, rpp_excluir_role, rpp_id_area_acesso, rpp_id_posto_acesso, rpp_id_login_password, rpp_id_company ) values (@rpp_r_area_acesso, @rpp_r_posto_acesso, @rpp_acessar, @rpp_somente_leitura, @rpp_agregar, @rpp_alterar, @rpp_excluir, @rpp_excluir_permanente, @rpp_recuperar, @rpp_acessar_arq_nao_ativo, @rpp_somente_leitura_arq_nao_ativo, @rpp_ativar_role, @rpp_excluir_role, @rpp_id_area_acesso, @rpp_id_posto_acesso, @rpp_id_login_password, @rpp_id_company)";
            try
            {
                // This local connection is not closed directly. The finally closes it through
                // mConexion.closeConexionPostgreSQL instead.
                NpgsqlConnection connection = mConexion.getConexionPostgreSQL();
                using (NpgsqlCommand command = new NpgsqlCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@rpp_r_area_acesso", _rpp_r_area_acesso);
                    command.Parameters.AddWithValue("@rpp_r_posto_acesso", postoAcesso);
                    // All nine permission flags start at 0. alterar and alterar___ are the methods
                    // in this class that rewrite them afterwards.
                    command.Parameters.AddWithValue("@rpp_acessar", 0);
                    command.Parameters.AddWithValue("@rpp_somente_leitura", 0);
                    command.Parameters.AddWithValue("@rpp_agregar", 0);
                    command.Parameters.AddWithValue("@rpp_alterar", 0);
                    command.Parameters.AddWithValue("@rpp_excluir", 0);
                    command.Parameters.AddWithValue("@rpp_excluir_permanente", 0);
                    command.Parameters.AddWithValue("@rpp_recuperar", 0);
                    command.Parameters.AddWithValue("@rpp_acessar_arq_nao_ativo", 0);
                    command.Parameters.AddWithValue("@rpp_somente_leitura_arq_nao_ativo", 0);
                    command.Parameters.AddWithValue("@rpp_ativar_role", ativar_roleDefault);
                    command.Parameters.AddWithValue("@rpp_excluir_role", excluir_roleDefault);
                    command.Parameters.AddWithValue("@rpp_id_area_acesso", _id_area_acesso);
                    command.Parameters.AddWithValue("@rpp_id_posto_acesso", postoAcessoId);
                    // The new row is stamped with the logged-in user and company ids, in the same
                    // way as the rows agregar writes.
                    command.Parameters.AddWithValue("@rpp_id_login_password", GlobalVariables.idUsuarioLogado);
                    command.Parameters.AddWithValue("@rpp_id_company", GlobalVariables.id_empresaUsuarioLogado);

                    rowCreated = command.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao verificar valor no banco de dados (6)");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return rowCreated;
        }

        /// <summary>
        /// Método para consultar a tabela area_acesso
        /// </summary>
        public List<GetSetManagement.GetSetGlobal> f_BuscaAreaAcesso()
        {
            //Defaukt postoAcesso values
            int _excluir = 0;
            int _ativar = 1;
            vGetSetAreaAcesso = new List<GetSetManagement.GetSetGlobal>();

            // Reads the logged company's active, not-deleted areas from area_acesso, ordered by
            // id. The filter uses that table's own aa_ativo and aa_excluir columns, not the rpp_
            // flags.
            string query = "SELECT " +
                               "area_acesso.id_area_acesso, " +
                               "area_acesso.aa_nome, " +
                               "area_acesso.aa_comentario " +
                               "FROM area_acesso " +
                               "WHERE area_acesso.aa_ativo = @ativar AND area_acesso.aa_excluir = @excluir AND area_acesso.aa_fk_id_company = @empresa " +
                               "ORDER BY area_acesso.id_area_acesso ASC";

            NpgsqlDataReader reader = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters =
                    {
                        new NpgsqlParameter("@excluir", _excluir),
                        new NpgsqlParameter("@ativar", _ativar),
                        new NpgsqlParameter("@empresa", NpgsqlDbType.Unknown) { Value = GlobalVariables.id_empresaUsuarioLogado.ToString() }
                    }
                };
                reader = cmd.ExecuteReader(CommandBehavior.Default);

                //Accessing at the PostgreSQL response
                while (reader.Read())
                {
                    GetSetManagement.GetSetGlobal resultando = new GetSetManagement.GetSetGlobal();

                    resultando.id_area_acesso = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("id_area_acesso")));
                    resultando.aa_nome = reader.GetString(reader.GetOrdinal("aa_nome"));
                    // A NULL aa_comentario makes GetString throw an InvalidCastException, which is
                    // not caught here. Every listed area therefore needs a comment value for the
                    // list to load.
                    resultando.aa_comentario = reader.GetString(reader.GetOrdinal("aa_comentario"));
                    vGetSetAreaAcesso.Add(resultando);
                }

                reader.Close();

            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // On an Npgsql error the returned list keeps only the areas read before the failure,
            // so it may be shorter than the table.
            return vGetSetAreaAcesso;
        }

    }

}
