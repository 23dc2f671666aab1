// Stand-in for the ServerConnection of SQL Server Management Objects (SMO), written from the
// scripter plugins' calls; no SQL Server can run here. A server instance is a folder of SQLite
// database files (*.mdf). A SQLite file has no logins, so Login, Password, LoginSecure and
// ConnectTimeout are kept and not checked.
using System;
using System.Data.Common;
using System.IO;

namespace Microsoft.SqlServer.Management.Common
{
    /// <summary>
    /// A connection to a server instance: the folder that holds its database files.
    /// </summary>
    public class ServerConnection
    {
        /// <summary>
        /// A connection whose instance is set through ServerInstance.
        /// </summary>
        public ServerConnection()
        {
        }

        /// <summary>
        /// A connection to the instance named by the Data Source of sqlConnection, which is not
        /// opened.
        /// </summary>
        public ServerConnection(DbConnection sqlConnection)
        {
            this.ServerInstance = sqlConnection.DataSource;
        }

        public string ServerInstance { get; set; }

        public bool LoginSecure { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public int ConnectTimeout { get; set; }

        /// <summary>
        /// True between Connect and Disconnect.
        /// </summary>
        public bool IsOpen { get; private set; }

        /// <summary>
        /// Opens the connection; throws ConnectionFailureException when the instance folder does
        /// not exist.
        /// </summary>
        public void Connect()
        {
            if (!Directory.Exists(this.ServerInstance))
            {
                throw new ConnectionFailureException("Failed to connect to server " + this.ServerInstance + ".");
            }
            this.IsOpen = true;
        }

        public void Disconnect()
        {
            this.IsOpen = false;
        }
    }
}
