using System.Collections.Generic;

namespace LANLENOR.BD
{
    public class ConexionSIAControle
    {
        protected List<(string Host, string Database, string Username, string Password)> conexoes = new List<(string, string, string, string)>
        {
            (Host: "db.example", Database: "admin_siacontrol", Username: "db_user_2", Password: "<DB_PASSWORD>")
        };
        public ConexionSIAControle()
        { } // ConexionSIAControle()
    } // ConexionSIAControle class
} // SIA.BD
