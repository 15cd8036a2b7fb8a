/*
 * Finds a working MySQL configuration and keeps one MySqlConnection that callers share. The
 * constructor walks the base-class tuples in order and tries each up to 5 times, pausing 2 seconds
 * after a failure. The first configuration that opens a test connection is kept as a new, still
 * closed connection with the same string, and the search stops. Exhausting the last configuration
 * throws. getConexionSIAControle opens the kept connection on demand and hands out the same
 * instance every time, and closeConexionSIAControle closes it, so all callers see one open state.
 */
using MySql.Data.MySqlClient;
using System;
using System.Data;
using System.Threading;

namespace LANLENOR.BD
{
    public class ConexionMySqlSIAControle : ConexionSIAControle
    {
        /// <summary>
        /// Created by the constructor but not opened there; it stays closed until
        /// getConexionSIAControle first runs.
        /// </summary>
        private MySqlConnection ConexionSIAControle;
        private string cadenaConexionSIAControle;

        public ConexionMySqlSIAControle()
        {

            int maxAttempts = 5;  // Número máximo de tentativas de reconexão

            // Scanear configurações disponíveis
            foreach (var conexao in conexoes)
            {
                int attempt = 0;
                while (attempt < maxAttempts)
                {
                    try
                    {
                        // Pooling keeps between 1 and 100 physical connections for this string and
                        // retires pooled connections older than 300 seconds, so the test
                        // connection below can later be reused by the kept connection.
                        cadenaConexionSIAControle = $"Database={conexao.Item2}; " +
                                    $"DataSource={conexao.Item1}; " +
                                    $"User Id={conexao.Item3}; " +
                                    $"Password={conexao.Item4}; " +
                                    $"Pooling=true; " +
                                    $"Min Pool Size=1; " +
                                    $"Max Pool Size=100; " +
                                    $"Connection Lifetime=300;";

                        // Disposing the test connection at the end of this block returns it to the
                        // pool rather than ending it at the server.
                        using (MySqlConnection conexionTest = new MySqlConnection(cadenaConexionSIAControle))
                        {
                            conexionTest.Open();
                            if (conexionTest.State == ConnectionState.Open)
                            {
                                // Verificar se é realmente uma nova conexão
                                if (conexionTest.ServerThread == 0)
                                {
                                    Console.WriteLine("Conexión nueva establecida exitosamente.");
                                }
                                else
                                {
                                    Console.WriteLine($"Conexión reutilizada do pool. Thread ID: {conexionTest.ServerThread}");
                                }
                                ConexionSIAControle = new MySqlConnection(cadenaConexionSIAControle);
                                return; // Saída do loop caso a conexão seja bem-sucedida
                            }
                        }
                    }
                    catch (MySqlException ex)
                    {
                        // Only MySqlException is retried; any other exception leaves the
                        // constructor at once.
                        Console.WriteLine($"Erro de conexão (tentativa {attempt + 1}/{maxAttempts}): {ex.Message}");
                        attempt++;
                        if (attempt >= maxAttempts)
                        {
                            Console.WriteLine("Número máximo de tentativas atingido.");
                            // Equals compares tuple values, so an earlier entry equal to the last
                            // one also throws here instead of moving on.
                            if (conexao.Equals(conexoes[conexoes.Count - 1])) // só a última configuração encerra; as anteriores passam à seguinte
                                throw new Exception("Não foi possível estabelecer a conexão com o banco de dados.", ex);
                            break;
                        }
                        // One configuration waits at most 4 pauses, or 8 seconds, because the
                        // fifth failure breaks or throws before reaching this sleep.
                        Thread.Sleep(2000); // Espera 2 segundos antes de tentar reconectar
                    }
                }
            }

            // Reached only when no configuration returned, for example with an empty list, in
            // which case the field is still null.
            if (ConexionSIAControle == null || ConexionSIAControle.State != ConnectionState.Open)
            {
                throw new Exception("Falha ao estabelecer conexão com qualquer configuração.");
            }
        } // ConexionMySqlSIAControle()

        private bool TestarConexao()
        {
            try
            {
                ConexionSIAControle.Open();
                ConexionSIAControle.Close();
                return true;
            }
            catch
            {
                return false;
            }
        } // TestarConexao()

        /// <summary>
        /// Opens the shared connection when it is not Open. If opening fails, ErroHelper reports
        /// the error and the connection is returned anyway, so a caller can receive one that is not
        /// open.
        /// </summary>
        public MySqlConnection getConexionSIAControle()
        {
            try
            {
                if (ConexionSIAControle.State != ConnectionState.Open)
                {
                    ConexionSIAControle.Open();
                }
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao conectar ao banco de dados");
            }
            return ConexionSIAControle;
        } // getConexionSIAControle()

        /// <summary>
        /// Closes the one instance that every caller holds; a later getConexionSIAControle opens it
        /// again.
        /// </summary>
        public void closeConexionSIAControle()
        {
            ConexionSIAControle.Close();
        } // closeConexionSIAControle()
    } // ConexionMySqlSIAControle class
} // SIA.BD
