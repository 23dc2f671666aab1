// Stand-in for the Transfer of SQL Server Management Objects (SMO), written from the scripter
// plugins' calls; no SQL Server can run here. It scripts a SQLite database from its
// sqlite_master table. SQLite has no defaults, rules, procedures, functions or user types, so
// the flags for those bring nothing.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Microsoft.Data.Sqlite;

namespace Microsoft.SqlServer.Management.Smo
{
    /// <summary>
    /// Scripts the schema of a database.
    /// </summary>
    public class Transfer
    {
        private readonly Database database;

        public Transfer(Database database)
        {
            this.database = database;
            this.Options = new ScriptingOptions();
        }

        public ScriptingOptions Options { get; }

        public bool DropDestinationObjectsFirst { get; set; }

        public bool CopySchema { get; set; }

        public bool CopyAllObjects { get; set; }

        public bool CopyAllDefaults { get; set; }

        public bool CopyAllRules { get; set; }

        public bool CopyAllStoredProcedures { get; set; }

        public bool CopyAllTables { get; set; }

        public bool CopyAllUserDefinedDataTypes { get; set; }

        public bool CopyAllViews { get; set; }

        public bool CopyAllUserDefinedFunctions { get; set; }

        public bool CopyAllDatabaseTriggers { get; set; }

        /// <summary>
        /// One CREATE statement for each chosen object, as SQLite stores it, in creation order:
        /// tables (with their indexes when Options.Indexes), views and triggers. With
        /// DropDestinationObjectsFirst a DROP ... IF EXISTS for each comes first, last-created first.
        /// </summary>
        public StringCollection ScriptTransfer()
        {
            bool tables = this.CopyAllObjects || this.CopyAllTables;
            List<string[]> chosen = new List<string[]>();
            using (SqliteConnection sqlite = Database.OpenFile(this.database.FileName))
            using (SqliteCommand command = sqlite.CreateCommand())
            {
                command.CommandText = "SELECT type, name, sql FROM sqlite_master"
                    + " WHERE name NOT LIKE $own AND sql IS NOT NULL ORDER BY rowid";
                command.Parameters.AddWithValue("$own", "sqlite_%");
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string type = reader.GetString(0);
                        if ((type == "table" && tables)
                            || (type == "index" && tables && this.Options.Indexes)
                            || (type == "view" && (this.CopyAllObjects || this.CopyAllViews))
                            || (type == "trigger" && (this.CopyAllObjects || this.CopyAllDatabaseTriggers)))
                        {
                            chosen.Add(new[] { type, reader.GetString(1), reader.GetString(2) });
                        }
                    }
                }
            }

            StringCollection script = new StringCollection();
            if (this.DropDestinationObjectsFirst)
            {
                for (int i = chosen.Count - 1; i >= 0; i--)
                {
                    script.Add("DROP " + chosen[i][0].ToUpperInvariant() + " IF EXISTS \""
                        + chosen[i][1].Replace("\"", "\"\"") + "\"");
                }
            }
            foreach (string[] item in chosen)
            {
                script.Add(item[2]);
            }
            return script;
        }
    }
}
