using Npgsql;
using System;
using System.Data;
using System.Threading;

namespace LANLENOR.BD
{
    public class ConexionNpgsqlPostgreControle : ConexionPostgreControle
    {
        private NpgsqlConnection conexionPostgreControle;
        private string cadenaConexionPostgreControle;
        #region construtor
        /// <summary>
        /// Inicializa una nueva instancia de la clase <see cref="ConexionNpgsqlPostgreControle"/>.
        /// </summary>
        public ConexionNpgsqlPostgreControle()
        {
            InicializarConexion();
        } // ConexionNpgsqlPostgreControle()
        #endregion construtor

        #region metodos privados
        /// <summary>
        /// Configura valores iniciais para la conexión PostgreSQL admin_siacontrol.
        /// </summary>
        private void InicializarConexion()
        {
            int maxAttempts = 5;

            foreach (var conexao in conexoesPostgreControle)
            {
                int attempt = 0;
                while (attempt < maxAttempts)
                {
                    try
                    {
                        cadenaConexionPostgreControle = ConstruirCadenaConexion(conexao);
                        using (NpgsqlConnection conexionTest = new NpgsqlConnection(cadenaConexionPostgreControle))
                        {
                            conexionTest.Open();
                            if (conexionTest.State == ConnectionState.Open)
                            {
                                RegistrarConexionExitosa(conexionTest);
                                conexionPostgreControle = new NpgsqlConnection(cadenaConexionPostgreControle);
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
                            if (conexao.Equals(conexoesPostgreControle[conexoesPostgreControle.Count - 1])) // só a última configuração encerra; as anteriores passam à seguinte
                                throw new Exception("Nao foi possivel estabelecer a conexao com o banco de dados PostgreSQL (admin_siacontrol).", ex);
                            break;
                        }
                        Thread.Sleep(2000);
                    }
                }
            }

            ValidarConexionEstabelecida();
        } // InicializarConexion()

        /// <summary>
        /// Construye la cadena de conexión PostgreSQL admin_siacontrol.
        /// </summary>
        /// <param name="conexao">Datos de conexión PostgreSQL.</param>
        /// <returns>Cadena de conexión PostgreSQL admin_siacontrol.</returns>
        private string ConstruirCadenaConexion((string Host, string Database, string Username, string Password) conexao)
        {
            return $"Host={conexao.Host}; " +
                   $"Database={conexao.Database}; " +
                   $"Username={conexao.Username}; " +
                   $"Password={conexao.Password}; " +
                   "Pooling=true; " +
                   "MinPoolSize=1; " +
                   "MaxPoolSize=100; " +
                   "Connection Idle Lifetime=300; " +
                   "Keepalive=30;";
        } // ConstruirCadenaConexion()

        /// <summary>
        /// Registra el resultado exitoso de la conexión admin_siacontrol.
        /// </summary>
        /// <param name="conn">Conexión establecida.</param>
        private void RegistrarConexionExitosa(NpgsqlConnection conn)
        {
            Console.WriteLine($"Conexion PostgreSQL (admin_siacontrol) establecida exitosamente. ProcessId: {conn.ProcessID}");
        } // RegistrarConexionExitosa()

        /// <summary>
        /// Trata el error de conexión PostgreSQL admin_siacontrol informando el intento actual.
        /// </summary>
        /// <param name="attempt">Número de intento actual.</param>
        /// <param name="maxAttempts">Cantidad máxima de intentos.</param>
        /// <param name="ex">Excepción capturada.</param>
        private void TratarErroConexion(int attempt, int maxAttempts, NpgsqlException ex)
        {
            Console.WriteLine($"Erro de conexao PostgreSQL admin_siacontrol (tentativa {attempt}/{maxAttempts}): {ex.Message}");
            if (attempt >= maxAttempts)
            {
                Console.WriteLine("Numero maximo de tentativas atingido para PostgreSQL admin_siacontrol.");
            }
        } // TratarErroConexion()

        /// <summary>
        /// Valida que la conexión PostgreSQL admin_siacontrol fue inicializada correctamente.
        /// </summary>
        private void ValidarConexionEstabelecida()
        {
            if (conexionPostgreControle == null)
            {
                throw new Exception("Falha ao estabelecer conexao PostgreSQL admin_siacontrol com qualquer configuracao.");
            }
        } // ValidarConexionEstabelecida()

        /// <summary>
        /// Prueba la conexión Postgrecontrole antes de entregarla al llamador.
        /// </summary>
        /// <returns>True cuando la conexión abre y cierra correctamente.</returns>
        private bool TestarConexao()
        {
            try
            {
                conexionPostgreControle.Open();
                conexionPostgreControle.Close();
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
        /// Obtiene la conexión PostgreSQL admin_siacontrol administrada por la clase.
        /// </summary>
        /// <returns>Conexión Postgrecontrole activa.</returns>
        public NpgsqlConnection getConexionPostgreControle()
        {
            try
            {
                if (conexionPostgreControle.State == ConnectionState.Broken)
                    conexionPostgreControle.Close();

                if (conexionPostgreControle.State != ConnectionState.Open)
                    conexionPostgreControle.Open();
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao conectar ao banco de dados");
            }
            return conexionPostgreControle;
        } // getConexionPostgreControle()

        /// <summary>
        /// Cierra la conexión PostgreSQL admin_siacontrol cuando ya está establecida.
        /// </summary>
        public void closeConexionPostgreControle()
        {
            if (conexionPostgreControle != null && conexionPostgreControle.State != ConnectionState.Closed)
                conexionPostgreControle.Close();
        } // closeConexionPostgreControle()
        #endregion metodos public
    } // ConexionNpgsqlPostgreControle class
} // SIA.BD
