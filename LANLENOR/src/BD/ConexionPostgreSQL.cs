/*
 * Same single-entry list as ConexionPostgreControle, sharing its host, user and password keys but
 * reading the database name from DbNameSensorPlatform. A missing key gives null.
 */
using System.Collections.Generic;

namespace LANLENOR.BD
{
    public class ConexionPostgreSQL
    {
        protected List<(string Host, string Database, string Username, string Password)> conexoesPostgreSQL = new List<(string, string, string, string)>
        {
            (Host: System.Configuration.ConfigurationManager.AppSettings["DbHost"], Database: System.Configuration.ConfigurationManager.AppSettings["DbNameSensorPlatform"], Username: System.Configuration.ConfigurationManager.AppSettings["DbUser"], Password: System.Configuration.ConfigurationManager.AppSettings["DbPassword"])
        };
        public ConexionPostgreSQL()
        {} // ConexionPostgreSQL()
    } // ConexionPostgreSQL class
} // SIA.BD
