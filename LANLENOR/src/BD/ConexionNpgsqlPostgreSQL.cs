using Npgsql;
using System;
using System.Data;
using System.Threading;

namespace LANLENOR.BD
{
    public class ConexionNpgsqlPostgreSQL : ConexionPostgreSQL
    {
        private NpgsqlConnection conexionPostgreSQL;
        private string cadenaConexionPostgreSQL;
        #region construtor
        /// <summary>
        /// Inicializa una nueva instancia de la clase <see cref="ConexionNpgsqlPostgreSQL"/>.
        /// </summary>
        public ConexionNpgsqlPostgreSQL()
        {
            InicializarConexion();
        } // ConexionNpgsqlPostgreSQL()
        #endregion construtor

        #region metodos privados
        /// <summary>
        /// Configura valores iniciais para la conexión PostgreSQL.
        /// </summary>
        private void InicializarConexion()
        {
            int maxAttempts = 5;
            int attempt = 0;
            foreach (var conexao in conexoesPostgreSQL)
            {
                attempt = 0;
                while (attempt < maxAttempts)
                {
                    try
                    {
                        cadenaConexionPostgreSQL = ConstruirCadenaConexion(conexao);
                        using (NpgsqlConnection conexionTest = new NpgsqlConnection(cadenaConexionPostgreSQL))
                        {
                            conexionTest.Open();
                            if (conexionTest.State == ConnectionState.Open)
                            {
                                RegistrarConexionExitosa(conexionTest);
                                conexionPostgreSQL = new NpgsqlConnection(cadenaConexionPostgreSQL);
                                return;
                            }
                        }
                    }
                    catch (NpgsqlException ex)
                    {
                        attempt++;
                        TratarErroConexion(attempt, maxAttempts, ex);
                        if (attempt >= maxAttempts)
                        {
                            break; // Passar para próxima conexão se houver
                        }
                        Thread.Sleep(2000);
                    }
                }
            }
            ValidarConexionEstabelecida();
        } // InicializarConexion()

        /// <summary>
        /// Construye la cadena de conexión PostgreSQL.
        /// </summary>
        /// <param name="conexao">Datos de conexión PostgreSQL.</param>
        /// <returns>Cadena de conexión PostgreSQL.</returns>
        private string ConstruirCadenaConexion((string Host, string Database, string Username, string Password) conexao)
        {
            return $"Host={conexao.Host}; " +
                   $"Database={conexao.Database}; " +
                   $"Username={conexao.Username}; " +
                   $"Password={conexao.Password}; " +
                   $"Pooling=true; " +
                   $"MinPoolSize=1; " +
                   $"MaxPoolSize=100; " +
                   $"Connection Idle Lifetime=300; " +
                   $"Keepalive=30;";
        } // ConstruirCadenaConexion()

        /// <summary>
        /// Registra el resultado exitoso de la conexión PostgreSQL.
        /// </summary>
        /// <param name="conn">Conexión establecida.</param>
        private void RegistrarConexionExitosa(NpgsqlConnection conn)
        {
            Console.WriteLine($"Conexion PostgreSQL establecida exitosamente. ProcessId: {conn.ProcessID}");
        } // RegistrarConexionExitosa()

        /// <summary>
        /// Trata el error de conexión PostgreSQL informando el intento actual.
        /// </summary>
        /// <param name="attempt">Número de intento actual.</param>
        /// <param name="maxAttempts">Cantidad máxima de intentos.</param>
        /// <param name="ex">Excepción capturada.</param>
        private void TratarErroConexion(int attempt, int maxAttempts, NpgsqlException ex)
        {
            Console.WriteLine($"Erro de conexao PostgreSQL (tentativa {attempt}/{maxAttempts}): {ex.Message}");
            if (attempt >= maxAttempts)
            {
                Console.WriteLine("Numero maximo de tentativas atingido para PostgreSQL.");
            }
        } // TratarErroConexion()

        /// <summary>
        /// Valida que la conexión PostgreSQL fue inicializada correctamente.
        /// </summary>
        private void ValidarConexionEstabelecida()
        {
            if (conexionPostgreSQL == null)
            {
                throw new Exception("Falha ao estabelecer conexao PostgreSQL com qualquer configuracao.");
            }
        } // ValidarConexionEstabelecida()

        /// <summary>
        /// Prueba la conexión PostgreSQL antes de entregarla al llamador.
        /// </summary>
        /// <returns>True cuando la conexión abre y cierra correctamente.</returns>
        private bool TestarConexao()
        {
            try
            {
                conexionPostgreSQL.Open();
                conexionPostgreSQL.Close();
                return true;
            }
            catch
            {
                return false;
            }
        } // TestarConexao()
        #endregion metodos privados

        #region metodos public
        /// <summary>
        /// Obtiene la conexión PostgreSQL administrada por la clase.
        /// </summary>
        /// <returns>Conexión PostgreSQL activa.</returns>
        public NpgsqlConnection getConexionPostgreSQL()
        {
            try
            {
                if (conexionPostgreSQL.State == ConnectionState.Broken)
                    conexionPostgreSQL.Close();

                if (conexionPostgreSQL.State != ConnectionState.Open)
                    conexionPostgreSQL.Open();
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao conectar ao banco de dados");
            }
            return conexionPostgreSQL;
        } // getConexionPostgreSQL()

        /// <summary>
        /// Cierra la conexión PostgreSQL.
        /// </summary>
        public void closeConexionPostgreSQL()
        {
            conexionPostgreSQL.Close();
        } // closeConexionPostgreSQL()
        #endregion metodos public
    } // ConexionNpgsqlPostgreSQL class
} // SIA.BD
