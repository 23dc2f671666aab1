// Stand-in for the Server of SQL Server Management Objects (SMO), written from the scripter
// plugins' calls; no SQL Server can run here. A server instance is a folder: each *.mdf file
// directly in it is one database, a SQLite file named by its file name without extension.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Smo
{
    /// <summary>
    /// A server instance and the databases in its folder.
    /// </summary>
    public class Server
    {
        private readonly ServerConnection connection;
        private Information information;
        private DatabaseCollection databases;

        /// <summary>
        /// A server with no connection; creating it only loads this assembly.
        /// </summary>
        public Server()
        {
        }

        public Server(ServerConnection serverConnection)
        {
            this.connection = serverConnection;
        }

        public Information Information
        {
            get
            {
                if (this.information == null)
                {
                    this.information = new Information();
                }
                return this.information;
            }
        }

        /// <summary>
        /// The databases of the instance folder in name order, read when first used; connects
        /// first where the connection is not open.
        /// </summary>
        public DatabaseCollection Databases
        {
            get
            {
                if (this.databases == null)
                {
                    if (!this.connection.IsOpen)
                    {
                        this.connection.Connect();
                    }
                    this.databases = new DatabaseCollection();
                    foreach (string file in Directory.GetFiles(this.connection.ServerInstance, "*.mdf")
                        .OrderBy(f => Path.GetFileNameWithoutExtension(f), StringComparer.OrdinalIgnoreCase))
                    {
                        this.databases.Add(new Database(Path.GetFileNameWithoutExtension(file), Path.GetFullPath(file)));
                    }
                }
                return this.databases;
            }
        }

        /// <summary>
        /// Adds the first of files as database name. Throws FailedOperationException, with an
        /// SmoException inside, when the file does not exist, is not a SQLite database or is
        /// already the file of one of this server's databases.
        /// </summary>
        public void AttachDatabase(string name, StringCollection files)
        {
            string fileName = Path.GetFullPath(files[0]);
            string failure = "Attach database failed for Server '" + this.connection.ServerInstance + "'.";
            if (!File.Exists(fileName))
            {
                throw new FailedOperationException(failure, new SmoException("The file '" + fileName + "' does not exist."));
            }
            foreach (Database database in this.Databases)
            {
                if (string.Equals(database.FileName, fileName, StringComparison.OrdinalIgnoreCase))
                {
                    throw new FailedOperationException(failure,
                        new SmoException("The file '" + fileName + "' is in use by database '" + database.Name + "'."));
                }
            }
            try
            {
                using (SqliteConnection sqlite = Database.OpenFile(fileName))
                using (SqliteCommand command = sqlite.CreateCommand())
                {
                    command.CommandText = "SELECT count(*) FROM sqlite_master";
                    command.ExecuteScalar();
                }
            }
            catch (SqliteException exc)
            {
                throw new FailedOperationException(failure, new SmoException(exc.Message, exc));
            }
            this.Databases.Add(new Database(name, fileName));
        }

        /// <summary>
        /// Removes database name from this server; its file stays.
        /// </summary>
        public void DetachDatabase(string name, bool updateStatistics)
        {
            this.Databases.Remove(this.Databases[name]);
        }
    }

    /// <summary>
    /// What the server reports of itself: the SQLite library that holds its databases.
    /// </summary>
    public class Information
    {
        internal Information()
        {
            using (SqliteConnection sqlite = new SqliteConnection("Data Source=:memory:"))
            {
                sqlite.Open();
                this.VersionString = sqlite.ServerVersion;
            }
        }

        public string Product
        {
            get { return "SQLite"; }
        }

        /// <summary>
        /// The SQLite library's version as SQLite reports it, e.g. "3.46.1".
        /// </summary>
        public string VersionString { get; }

        public string Platform
        {
            get { return RuntimeInformation.ProcessArchitecture.ToString(); }
        }
    }
}
