using System.Collections.Generic;

namespace LANLENOR.BD
{
    public class ConexionPostgreSQL
    {
        protected List<(string Host, string Database, string Username, string Password)> conexoesPostgreSQL = new List<(string, string, string, string)>
        {
            (Host: "203.0.113.10", Database: "SensorPlatform", Username: "db_user", Password: "<DB_PASSWORD>")
        };
        public ConexionPostgreSQL()
        {} // ConexionPostgreSQL()
    } // ConexionPostgreSQL class
} // SIA.BD
