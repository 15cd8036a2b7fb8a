using System.Collections.Generic;

namespace LANLENOR.BD
{
    public class ConexionPostgreControle
    {
        protected List<(string Host, string Database, string Username, string Password)> conexoesPostgreControle = new List<(string, string, string, string)>
        {
            (Host: "203.0.113.10", Database: "admin_siacontrol", Username: "db_user", Password: "<DB_PASSWORD>")
        };
        public ConexionPostgreControle()
        { } // ConexionPostgreControle()
    } // ConexionPostgreControle class
} // SIA.BD
