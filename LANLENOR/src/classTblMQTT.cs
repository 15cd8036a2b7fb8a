/*
 * Runs the PostgreSQL reads and writes behind client records through Npgsql, scoping most queries
 * to the logged-in company held in gv.GlobalVariables. Each database method gets a connection from
 * the shared ConexionNpgsqlPostgreSQL field, runs one parameterized command and closes the
 * connection in finally, so calls need no particular order. Writes return true when at least one
 * row changed. Normal deletion only sets cli_excluir = 1 and can be undone, and a separate method
 * deletes the row for good. Duplicate checks come as exact counts, database-normalized counts and
 * fuzzy Levenshtein matches; most methods pass NpgsqlException to ErroHelper.Mostrar and return a
 * default value.
 */
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;


using Npgsql;
using System.Data;
using System.Collections.Generic;
using System;

using System.Linq;

using System.Text;
using System.Windows.Forms;

namespace LANLENOR
{
    internal class classTblMQTT
    {
        /// <summary>
        /// Every database method asks this helper for its connection and closes it again in
        /// finally, so one instance can serve many successive calls.
        /// </summary>
        ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// Only consultaGetSetGlobal fills this list, starting from an empty list on each call.
        /// </summary>
        List<GetSetGlobal> mGetSetGlobal;
        public classTblMQTT()
        {
            mConexion = new ConexionNpgsqlPostgreSQL();
            mGetSetGlobal = new List<GetSetGlobal>();
        }
        /// <summary>
        /// Inserts a new client under the logged-in company and user, and returns false instead of
        /// throwing when Npgsql reports an error.
        /// </summary>
        public bool agregarCliente(GetSetGlobal elementList)
        {
            string query = "INSERT INTO client (cli_nome, cli_unidade, cli_ativo, cli_excluir, cli_fk_empresa, cli_fk_id_login_password) values (@cli_nome, @cli_unidade, @cli_ativo, @cli_excluir, @cli_fk_empresa, @cli_fk_id_login_password);";
            try
            {
                NpgsqlCommand npgCommand = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                npgCommand.Parameters.AddWithValue("@cli_nome", elementList.cli_nome);
                npgCommand.Parameters.AddWithValue("@cli_unidade", elementList.cli_unidade);
                // A new client always starts active (1) and not deleted (0). excluirCliente later
                // sets cli_excluir to 1, and the recuperar methods set it back to 0.
                npgCommand.Parameters.AddWithValue("@cli_ativo", 1);
                npgCommand.Parameters.AddWithValue("@cli_excluir", 0);
                // Company and owner come from the login globals, not from elementList, so only
                // cli_nome and cli_unidade are read from the argument; the globals must already be
                // set when this runs.
                npgCommand.Parameters.AddWithValue("@cli_fk_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                npgCommand.Parameters.AddWithValue("@cli_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado);
                // ExecuteNonQuery returns the affected row count, so a successful single-row
                // insert gives 1 and true.
                return npgCommand.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao inserir no banco de dados");
                return false;
            }
            finally
            {
                // Runs on both the return and the catch path, after the result has already been
                // computed.
                mConexion.closeConexionPostgreSQL();
            }
        }
        /// <summary>
        /// Does not catch exceptions, so any failure reaches the caller; the connection is closed
        /// in finally.
        /// </summary>
        public bool agregarCliente__(GetSetGlobal elementList)
        {
            // Same insert as agregarCliente, but built with an object initializer.
            NpgsqlCommand npgCommand = new NpgsqlCommand("INSERT INTO client (cli_nome, cli_unidade, cli_ativo, cli_excluir, cli_fk_empresa, cli_fk_id_login_password) values (@cli_nome, @cli_unidade, @cli_ativo, @cli_excluir, @cli_fk_empresa, @cli_fk_id_login_password);", mConexion.getConexionPostgreSQL())
            {
                Parameters =
              {
                 new NpgsqlParameter("@cli_nome", elementList.cli_nome),
                 new NpgsqlParameter("@cli_unidade", elementList.cli_unidade),
                 new NpgsqlParameter("@cli_ativo", 1),
                 new NpgsqlParameter("@cli_excluir", (object)0),
                 new NpgsqlParameter("@cli_fk_empresa", gv.GlobalVariables.id_empresaUsuarioLogado),
                 new NpgsqlParameter("@cli_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado)
              }
            };
            try
            {
                return npgCommand.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }
        /// <summary>
        /// Updates only name and unit. Nothing is caught, so database errors reach the caller, and
        /// the connection is still closed in finally.
        /// </summary>
        public bool alteraCliente(GetSetGlobal elementList)
        {
            NpgsqlCommand npgCommand = new NpgsqlCommand(" UPDATE client SET cli_nome = @cli_nome, cli_unidade = @cli_unidade WHERE cli_id_client = @cli_id_client AND cli_fk_empresa = @idEmpresaLogada", mConexion.getConexionPostgreSQL())
            {
                Parameters =
                { new NpgsqlParameter("@cli_nome", elementList.cli_nome),
                  new NpgsqlParameter("@cli_unidade", elementList.cli_unidade),
                  new NpgsqlParameter("@cli_id_client",elementList.cli_id_client)
                }
            };
            // Added after the initializer but into the same Parameters collection. Because of the
            // company filter, an id that belongs to another company matches no row and the method
            // returns false.
            npgCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
            try
            {
                return npgCommand.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }
        /// <summary>
        /// Soft delete: the row stays in the table with cli_excluir = 1, so
        /// recuperarExcluidoCliente can undo it, while excluirPermanente removes it for good.
        /// </summary>
        public bool excluirCliente(GetSetGlobal elementList)
        {
            // The flag is sent as a parameter rather than written as a literal in the SQL.
            int excluirCliente = 1;
            NpgsqlCommand npgCommand = new NpgsqlCommand(" UPDATE client SET cli_excluir = @excluirCliente WHERE cli_id_client = @cli_id_client AND cli_fk_empresa = @idEmpresaLogada", mConexion.getConexionPostgreSQL())
            {
                Parameters =
                { new NpgsqlParameter("@excluirCliente", excluirCliente),
                  new NpgsqlParameter("@cli_id_client",elementList.cli_id_client)
                }
            };
            npgCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
            try
            {
                return npgCommand.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }
        /// <summary>
        /// Returns null when no client of the current company has this id, or when the query fails.
        /// </summary>
        public GetSetGlobal consultarClientePorId(int idCliente)
        {
            GetSetGlobal cliente = null;
            string query = @"SELECT
                                  client.cli_id_client,
                                  client.cli_nome,
                                  client.cli_unidade,
                                  client.cli_ativo,
                                  client.cli_excluir
                                FROM client
                                WHERE client.cli_id_client = @id
                                  AND client.cli_fk_empresa = @idEmpresaLogada";
            NpgsqlDataReader reader = null;
            try
            {
                NpgsqlCommand comm = new NpgsqlCommand(query)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                comm.Parameters.AddWithValue("@id", idCliente);
                comm.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                // The company filter plus the id means at most one row is expected, so only the
                // first Read is used.
                reader = comm.ExecuteReader(CommandBehavior.Default);

                if (reader.Read())
                {
                    // NULL name or unit becomes an empty string. cli_ativo and cli_excluir are
                    // read with GetInt32, so those columns must hold integers for every matched
                    // row.
                    cliente = new GetSetGlobal
                    {
                        cli_id_client = reader.GetInt32(reader.GetOrdinal("cli_id_client")),
                        cli_nome = reader.IsDBNull(reader.GetOrdinal("cli_nome")) ? "" : reader.GetString(reader.GetOrdinal("cli_nome")),
                        cli_unidade = reader.IsDBNull(reader.GetOrdinal("cli_unidade")) ? "" : reader.GetString(reader.GetOrdinal("cli_unidade")),
                        cli_ativo = reader.GetInt32(reader.GetOrdinal("cli_ativo")),
                        cli_excluir = reader.GetInt32(reader.GetOrdinal("cli_excluir"))
                    };
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                // After an Npgsql error, cliente is still null, so the caller sees the same result
                // as for "not found".
                ErroHelper.Mostrar(ex,"Erro ao consultar cliente");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return cliente;
        }
        /// <summary>
        /// Counts clients of the current company that are not soft-deleted and whose name matches
        /// nomeCliente after both sides pass through the database function f_norm_texto.
        /// </summary>
        public bool fa_VerificaDuplicadoClienteAtivo(int idClienteIgnorar, string nomeCliente)
        {
            bool temDuplicado = false;
            string query = @"SELECT COUNT(*)
                                FROM client
                                WHERE f_norm_texto(client.cli_nome) = f_norm_texto(@nome)
                                  AND client.cli_fk_empresa = @idEmpresa
                                  AND client.cli_excluir = 0";
            // A positive idClienteIgnorar leaves that record out of the count. For example, while
            // client 15 is being edited, its own name does not count as a duplicate; 0 or a
            // negative value checks every active client.
            if (idClienteIgnorar > 0)
            {
                query += " AND client.cli_id_client != @idIgnorar";
            }
            try
            {
                NpgsqlCommand comm = new NpgsqlCommand(query);
                comm.Connection = mConexion.getConexionPostgreSQL();
                comm.Parameters.AddWithValue("@nome", nomeCliente);
                comm.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                // The parameter is added under the same condition that added its placeholder,
                // keeping query text and parameters in step.
                if (idClienteIgnorar > 0)
                {
                    comm.Parameters.AddWithValue("@idIgnorar", idClienteIgnorar);
                }
                // COUNT(*) comes back as a scalar and is converted to int; any count above zero
                // means a duplicate.
                temDuplicado = Convert.ToInt32(comm.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException ex)
            {
                
                ErroHelper.Mostrar(ex, "Erro ao verificar duplicidade del cliente");
              
                // A failed check reports a duplicate, so a caller that blocks saving on true also
                // blocks it when the database can't be read.
                temDuplicado = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return temDuplicado;
        }
        /// <summary>
        /// Clears the soft-delete flag of one client of the current company and returns true only
        /// if that row existed.
        /// </summary>
        public bool recuperarExcluidoCliente(int idCliente)
        {
            bool resultado = false;
            string query = @"UPDATE client
                              SET cli_excluir = 0
                              WHERE cli_id_client = @id
                                AND cli_fk_empresa = @idEmpresaLogada;";
            try
            {
                NpgsqlCommand comm = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                comm.Parameters.AddWithValue("@id", idCliente);
                comm.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                resultado = comm.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex,"Erro ao recuperar cliente excluido");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return resultado;
        }
        /// <summary>
        /// Restores a soft-deleted client and gives it a new name in the same UPDATE.
        /// fa_VerificaDuplicadoClienteAtivo ignores deleted rows, so a restored name could match an
        /// active client; this form changes the name at the same time.
        /// </summary>
        public bool recuperarExcluidoComNovoNomeCliente(int idCliente, string novoNome)
        {
            bool resultado = false;
            string query = @"UPDATE client
                              SET cli_excluir = 0,
                                  cli_nome = @novoNome
                              WHERE cli_id_client = @id
                                AND cli_fk_empresa = @idEmpresaLogada;";
            try
            {
                NpgsqlCommand comm = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                comm.Parameters.AddWithValue("@novoNome", novoNome);
                comm.Parameters.AddWithValue("@id", idCliente);
                comm.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                resultado = comm.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex,"Erro ao recuperar cliente con nuevo nombre");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return resultado;
        }
        /// <summary>
        /// Lists the current company's clients, optionally filtered. Soft-deleted rows are not
        /// excluded; their cli_excluir value is returned with each row.
        /// </summary>
        public List<GetSetGlobal> consultaGetSetGlobal(string filtro)
        {
            mGetSetGlobal = new List<GetSetGlobal>();
            int excluirCliente = 0;
            string query = "SELECT client.cli_id_client, client.cli_nome, client.cli_timestamp, login_empresa.logemp_fk_id_empresa, client.cli_unidade, client.cli_ativo, client.cli_excluir, login_password.lp_fk_id_area_acesso, login_password.lp_fk_id_posto_acesso, login_password.lp_fk_id_grupo_acesso, login_password.id_login_password FROM login_empresa INNER JOIN login_password ON login_empresa.id_login_empresa = login_password.lp_fk_id_company INNER JOIN client ON login_password.id_login_password = client.cli_fk_id_login_password";
            // The INNER JOIN leaves out any client whose cli_fk_id_login_password has no matching
            // login_password row. The company id is read from client itself.
            query = "SELECT client.cli_id_client, client.cli_nome, client.cli_timestamp, client.cli_fk_empresa AS logemp_fk_id_empresa, client.cli_unidade, client.cli_ativo, client.cli_excluir, login_password.lp_fk_id_area_acesso, login_password.lp_fk_id_posto_acesso, login_password.lp_fk_id_grupo_acesso, login_password.id_login_password FROM client INNER JOIN login_password ON login_password.id_login_password = client.cli_fk_id_login_password";

            NpgsqlDataReader reader = null;
            try
            {
                // Only the empty string selects the unfiltered branch. A null filtro takes the
                // filter branch, and "%" + null + "%" becomes "%%", which matches every id.
                if(filtro != "")
                {
                    // The same pattern is tested against the id as text and against the name. With
                    // filtro "12", ids 12, 112 and 1203 match, as do names that contain "12".
                    // PostgreSQL LIKE is case-sensitive.
                    query += " WHERE (CAST(client.cli_id_client AS TEXT) LIKE @filtroBuscaEmpresa OR client.cli_nome LIKE @filtroBuscaEmpresa) AND client.cli_fk_empresa = @idEmpresaBusca";
                }
                else
                {
                    query += " WHERE client.cli_fk_empresa = @idEmpresaBusca";
                }    

                NpgsqlCommand comm = new NpgsqlCommand(query)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                   
                    Parameters =
                    {
                     new NpgsqlParameter("@excluirCliente", excluirCliente)
                    }
                };
                comm.Parameters.AddWithValue("@idEmpresaBusca", gv.GlobalVariables.id_empresaUsuarioLogado);
                // Wrapping the filter in % turns LIKE into a substring match anywhere in the
                // value.
                comm.Parameters.AddWithValue("@filtroBuscaEmpresa", "%" + filtro + "%");
                reader = comm.ExecuteReader(CommandBehavior.Default);
                while (reader.Read())
                {
                    // Only these eight columns are copied into each item. They must be non-NULL
                    // except name and unit, which GetInt32 would otherwise fail to read.
                    GetSetGlobal vGetSetGlobal = new GetSetGlobal();
                    vGetSetGlobal.cli_id_client = reader.GetInt32(reader.GetOrdinal("cli_id_client"));
                    vGetSetGlobal.cli_nome = reader.IsDBNull(reader.GetOrdinal("cli_nome")) ? "" : reader.GetString(reader.GetOrdinal("cli_nome"));
                    vGetSetGlobal.cli_unidade = reader.IsDBNull(reader.GetOrdinal("cli_unidade")) ? "" : reader.GetString(reader.GetOrdinal("cli_unidade"));
                    vGetSetGlobal.cli_excluir = reader.GetInt32(reader.GetOrdinal("cli_excluir"));
                    vGetSetGlobal.cli_ativo = reader.GetInt32(reader.GetOrdinal("cli_ativo"));
                    vGetSetGlobal.lp_fk_id_area_acesso = reader.GetInt32(reader.GetOrdinal("lp_fk_id_area_acesso"));
                    vGetSetGlobal.lp_fk_id_posto_acesso = reader.GetInt32(reader.GetOrdinal("lp_fk_id_posto_acesso"));
                    vGetSetGlobal.lp_fk_id_grupo_acesso = reader.GetInt32(reader.GetOrdinal("lp_fk_id_grupo_acesso"));
                    mGetSetGlobal.Add(vGetSetGlobal);
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                // On an Npgsql error, the rows read before the failure stay in the list and are
                // still returned.
                ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return mGetSetGlobal;
        }
        /// <summary>
        /// Generic existence check. tabela, campo and condicaoAdicional are placed into the SQL
        /// text as given, and only valor and valorCondicaoAdicional are sent as parameters.
        /// </summary>
        public bool fa_EntidadeExiste(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            string query = $"SELECT COUNT(*) FROM {tabela} WHERE {campo} = @valor";

            // The extra condition is used only when its column name is non-empty. In that case
            // both the clause and its parameter are added, in matching checks.
            if (!string.IsNullOrEmpty(condicaoAdicional))
            {
                query += $" AND {condicaoAdicional} = @valorCondicaoAdicional";
            }
            int count = 0;
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@valor", valor);

                if (!string.IsNullOrEmpty(condicaoAdicional))
                {
                    cmd.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);
                }

                count = Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex,"Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            // count stays 0 if the query fails, so an error reads as "does not exist".
            return count > 0;
        }
        /// <summary>
        /// Exact, case-sensitive name match within the company. Soft-deleted clients also count
        /// here, unlike in fa_VerificaDuplicadoClienteAtivo.
        /// </summary>
        public bool fa_ClienteExiste(string nomeCliente)
        {
            string query = "SELECT COUNT(*) FROM client WHERE cli_nome = @cli_nome AND cli_fk_empresa = @idEmpresa";
            int count = 0;
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@cli_nome", nomeCliente);
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                count = Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");

            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return count > 0;
        }
        /// <summary>
        /// Fuzzy form of fa_EntidadeExiste. It reads every campo value that meets the extra
        /// condition and returns true at the first one close enough to valor.
        /// </summary>
        public bool fa_EntidadeExisteTesteLevenshtein(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            string entradaNormalizada = normalizarDado(valor); // Normaliza a entrada do usuário

            // Here the WHERE clause is always built from condicaoAdicional, so that argument must
            // name a real column.
            string query = $"SELECT {campo} FROM {tabela} WHERE {condicaoAdicional} = @valorCondicaoAdicional";
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);

                NpgsqlDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);
                while (reader.Read())
                {
                    // Each value read must be non-NULL, because it is read with GetString and then
                    // trimmed.
                    string userFromDb = normalizarDado(reader.GetString(reader.GetOrdinal(campo)));
                    if (valoresSimilares(entradaNormalizada, userFromDb))
                    {
                        reader.Close();
                        return true;
                    }
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return false;
        }
        /// <summary>
        /// Fuzzy name check across every client of the company, soft-deleted ones included. It
        /// stops at the first similar name.
        /// </summary>
        public bool fa_ClienteExisteTesteLevenshtein(string nomeCliente)
        {
            string entradaNormalizada = normalizarDado(nomeCliente); // Normaliza a entrada do usuário

            string query = "SELECT cli_nome FROM client WHERE cli_fk_empresa = @idEmpresa";
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                NpgsqlDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);
                while (reader.Read())
                {
                    // Both sides are trimmed and lowercased, so "  Loja Centro" and "loja centro"
                    // have distance 0.
                    string userFromDb = normalizarDado(reader.GetString(reader.GetOrdinal("cli_nome")));
                    if (valoresSimilares(entradaNormalizada, userFromDb))
                    {
                        // Returns true right away; finally still runs and calls
                        // closeConexionPostgreSQL again.
                        mConexion.closeConexionPostgreSQL();
                        return true;
                    }
                }
                reader.Close();
                
                
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
                
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return false;
        }
        /// <summary>
        /// Two names count as similar when their edit distance is below a threshold that grows with
        /// the length of the first name (the user input).
        /// </summary>
        private bool valoresSimilares(string nome1, string nome2)
        {
            // The threshold is length(nome1) × g_FatorDistanciaLevenshtein. With a factor of 0.3,
            // a 10-character input gives 3.0, so distances 0 to 2 match. An empty input gives 0,
            // so it never matches.
            int distancia = CalcularDistanciaLevenshtein(nome1, nome2);


            // Define um limiar para considerar os nomes como similares
            double limiar = contaCaracteres(nome1) * gv.GlobalVariables.g_FatorDistanciaLevenshtein;//Fator de distancia de Levenshtein
            

            // The comparison is strict: a distance equal to the threshold is not similar.
            return distancia < limiar;
        }
        private int contaCaracteres(string nome)
        {
            return nome.Length;
        }

        /// <summary>
        /// Trims and lowercases with invariant culture, so the result does not depend on the
        /// machine's locale. A null argument throws here.
        /// </summary>
        private string normalizarDado(string nome)
        {
            // Trim() para remover espaços em branco no início e fim
            // ToLowerInvariant() para deixar tudo minúsculo
            return nome.Trim().ToLowerInvariant();
        }
        /// <summary>
        /// Classic dynamic-programming edit distance: d[i, j] is the number of single-character
        /// inserts, deletes or substitutions needed to turn the first i characters of s into the
        /// first j characters of t.
        /// </summary>
        private int CalcularDistanciaLevenshtein(string s, string t)
        {
            int n = s.Length;
            int m = t.Length;
            int[,] d = new int[n + 1, m + 1];

            // When either string is empty, the distance is simply the other string's length.
            if (n == 0)
                return m;
            if (m == 0)
                return n;

            // The empty loop bodies are intentional: the for-increment both stores the value and
            // advances, so d[i,0] = i and d[0,j] = j (the cost of deleting or inserting that many
            // characters).
            for (int i = 0; i <= n; d[i, 0] = i++)
                ;
            for (int j = 0; j <= m; d[0, j] = j++)
                ;
            for (int j = 1; j <= m; j++)
            {
                for (int i = 1; i <= n; i++)
                {
                    // Matching characters cost nothing on the diagonal; otherwise it is one
                    // substitution.
                    int custo = (t[j - 1] == s[i - 1]) ? 0 : 1;
                    // Takes the cheapest of a deletion, an insertion or a substitution/match. For
                    // "casa" against "cara", only the third letter differs, so d[4,4] ends at 1.
                    d[i, j] = System.Math.Min(System.Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + custo);
                }
            }
            return d[n, m];
        }

        /// <summary>
        /// Exact unit match within the company, soft-deleted clients included. An error makes it
        /// return false.
        /// </summary>
        public bool fa_ClienteUnidadeExiste(string cli_unidade)
        {
            string query = "SELECT COUNT(*) FROM client WHERE cli_unidade = @cli_unidade AND cli_fk_empresa = @idEmpresa";
            int count = 0;
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@cli_unidade", cli_unidade);
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                count = Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex,"Erro 1 ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return count > 0;
        }
        /// <summary>
        /// Compares against cli_unidade of the company's clients.
        /// </summary>
        public bool fa_ClienteExisteUnidadeTesteLevenshtein(string nomeCliente)
        {
            // Same fuzzy matching as fa_ClienteExisteTesteLevenshtein, applied to the unit column.
            // Every cli_unidade value read must be non-NULL.
            string entradaNormalizada = normalizarDado(nomeCliente); // Normaliza a entrada do usuário

            string query = "SELECT cli_unidade FROM client WHERE cli_fk_empresa = @idEmpresa";
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                NpgsqlDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);
                while (reader.Read())
                {
                    string userFromDb = normalizarDado(reader.GetString(reader.GetOrdinal("cli_unidade")));
                    if (valoresSimilares(entradaNormalizada, userFromDb))
                    {
                        mConexion.closeConexionPostgreSQL();
                        return true;
                    }
                }
                reader.Close();


            }
            catch (NpgsqlException ex)
            {

                ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return false;
        }
        /// <summary>
        /// Returns the zero-based position of id among the company's access areas sorted by id, or
        /// -1 when it is absent or the query fails. For example, areas 3, 7 and 12 give position 1
        /// for id 7.
        /// </summary>
        public int ObterPosicaoRanking(int id)
        {
            int posicao = -1; // Inicializa com -1 para indicar que o ID não foi encontrado
            string query = "SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso";
            NpgsqlConnection conn = mConexion.getConexionPostgreSQL();
            NpgsqlCommand cmd = new NpgsqlCommand(query, conn);
            // The company here comes from g_LoginPasswordIdEmpresa, not from
            // id_empresaUsuarioLogado as in the client methods.
            cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.g_LoginPasswordIdEmpresa);

            try
            {
                NpgsqlDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);
                int indice = 0;
                while (reader.Read())
                {
                    // The loop stops at the first match, so the position is the count of rows read
                    // before it.
                    if (reader.GetInt32(reader.GetOrdinal("id_area_acesso")) == id)
                    {
                        posicao = indice;
                        break;
                    }
                    indice++;
                }
            }
            catch (NpgsqlException ex)
            {
                // Errors here are only written to the console and are not shown through
                // ErroHelper.
                Console.WriteLine("Erro ao acessar o banco de dados: " + ex.Message);
            }
            finally
            {
                // Closes the connection directly rather than through closeConexionPostgreSQL, and
                // only if it is open.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            return posicao;
        }
        /// <summary>
        /// The argument order must match the grid's column order: id, name, unit, area, post,
        /// group.
        /// </summary>
        public void AdicionarLinhaAoDataGridView(DataGridView dgvDatos, GetSetGlobal vGetSetGItem)
        {

            dgvDatos.Rows.Add(
           vGetSetGItem.cli_id_client,
           vGetSetGItem.cli_nome,
           vGetSetGItem.cli_unidade,
           vGetSetGItem.lp_fk_id_area_acesso,
           vGetSetGItem.lp_fk_id_posto_acesso,
           vGetSetGItem.lp_fk_id_grupo_acesso
           );

        }
        /// <summary>
        /// A hard delete, limited to clients of the current company.
        /// </summary>
        public bool excluirPermanente(int id)
        {
            // Stays false when no row matched the id within this company, or when Npgsql reports
            // an error.
            bool isDeleted = false;
            NpgsqlConnection conn = null;
            string query = "DELETE FROM client WHERE cli_id_client = @cli_id_client AND cli_fk_empresa = @idEmpresaLogada";

            try
            {
                conn = mConexion.getConexionPostgreSQL();
                // The using block disposes the command right after execution, before the
                // connection is closed in finally.
                using (NpgsqlCommand comm = new NpgsqlCommand(query, conn))
                {
                    comm.Parameters.Add(new NpgsqlParameter("@cli_id_client", id));
                    comm.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                    isDeleted = comm.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao excluir permanentemente o elemento no banco de dados");

            }
            finally
            {
                // conn stays null only if getConexionPostgreSQL threw before returning, so in that
                // case there is nothing to close.
                if (conn != null)
                {
                    conn.Close();
                }
            }

            return isDeleted;


        }
    }
}
