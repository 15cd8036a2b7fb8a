/*
 * Holds one PostgreSQL configuration, read from the DbHost, DbNameControle, DbUser and DbPassword
 * app settings, that a derived class tries in list order. A missing key leaves null in its slot.
 */
using System.Collections.Generic;

namespace LANLENOR.BD
{
    public class ConexionPostgreControle
    {
        protected List<(string Host, string Database, string Username, string Password)> conexoesPostgreControle = new List<(string, string, string, string)>
        {
            (Host: System.Configuration.ConfigurationManager.AppSettings["DbHost"], Database: System.Configuration.ConfigurationManager.AppSettings["DbNameControle"], Username: System.Configuration.ConfigurationManager.AppSettings["DbUser"], Password: System.Configuration.ConfigurationManager.AppSettings["DbPassword"])
        };
        public ConexionPostgreControle()
        { } // ConexionPostgreControle()
    } // ConexionPostgreControle class
} // SIA.BD
