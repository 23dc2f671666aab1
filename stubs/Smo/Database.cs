// Stand-in for the databases of SQL Server Management Objects (SMO), written from the scripter
// plugins' calls; no SQL Server can run here. A database is one SQLite file.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace Microsoft.SqlServer.Management.Smo
{
    /// <summary>
    /// The databases of a server; names are compared case-insensitively.
    /// </summary>
    public class DatabaseCollection : IEnumerable<Database>
    {
        private readonly List<Database> databases = new List<Database>();

        public int Count
        {
            get { return this.databases.Count; }
        }

        public Database this[int index]
        {
            get { return this.databases[index]; }
        }

        /// <summary>
        /// The database of that name, or null when there is none.
        /// </summary>
        public Database this[string name]
        {
            get { return this.databases.Find(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public IEnumerator<Database> GetEnumerator()
        {
            return this.databases.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        internal void Add(Database database)
        {
            this.databases.Add(database);
        }

        internal void Remove(Database database)
        {
            this.databases.Remove(database);
        }
    }

    /// <summary>
    /// A database: one file group holding one SQLite file.
    /// </summary>
    public class Database
    {
        internal Database(string name, string fileName)
        {
            this.Name = name;
            this.FileGroups = new[] { new FileGroup(fileName) };
        }

        public string Name { get; }

        public IReadOnlyList<FileGroup> FileGroups { get; }

        internal string FileName
        {
            get { return this.FileGroups[0].Files[0].FileName; }
        }

        /// <summary>
        /// Opens a SQLite file read-only, unpooled so that no handle outlives the call.
        /// </summary>
        internal static SqliteConnection OpenFile(string fileName)
        {
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            builder.DataSource = fileName;
            builder.Mode = SqliteOpenMode.ReadOnly;
            builder.Pooling = false;
            SqliteConnection sqlite = new SqliteConnection(builder.ToString());
            sqlite.Open();
            return sqlite;
        }
    }

    public class FileGroup
    {
        internal FileGroup(string fileName)
        {
            this.Files = new[] { new DataFile(fileName) };
        }

        public IReadOnlyList<DataFile> Files { get; }
    }

    public class DataFile
    {
        internal DataFile(string fileName)
        {
            this.FileName = fileName;
        }

        /// <summary>
        /// The full path of the file.
        /// </summary>
        public string FileName { get; }
    }
}
