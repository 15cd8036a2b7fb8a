/*
 * Holds one MySQL configuration from the MySqlHost, MySqlDatabase, MySqlUser and MySqlPassword app
 * settings; ConexionMySqlSIAControle walks this list in order, so added tuples act as fallbacks.
 */
using System.Collections.Generic;

namespace LANLENOR.BD
{
    public class ConexionSIAControle
    {
        protected List<(string Host, string Database, string Username, string Password)> conexoes = new List<(string, string, string, string)>
        {
            (Host: System.Configuration.ConfigurationManager.AppSettings["MySqlHost"], Database: System.Configuration.ConfigurationManager.AppSettings["MySqlDatabase"], Username: System.Configuration.ConfigurationManager.AppSettings["MySqlUser"], Password: System.Configuration.ConfigurationManager.AppSettings["MySqlPassword"])
        };
        public ConexionSIAControle()
        { } // ConexionSIAControle()
    } // ConexionSIAControle class
} // SIA.BD
