/*
 * Checks that the two scripter plugin types behave the same way against a server faked as a folder
 * of SQLite database files. Each test builds its plugin by reflection through Create and goes
 * through the plugin interface: it connects, lists, scripts to a file, parses version text, and
 * reads error and debug text. The constructor writes fresh database files under a unique temporary
 * root, and Dispose deletes that root. Several tests rely on call order: database listing and
 * ScriptDatabase work only after a successful ConnectDB, while ScriptFromMDF needs no earlier
 * connect.
 */
using System;
using System.IO;
using Calsavio.SqlMatcher.Interfaces;
using Calsavio.SqlMatcher.Plugin;
using Microsoft.Data.Sqlite;
using SMP_SqlServer2011;
using SMPluginBase;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The jobs of both plugins, run on a server instance folder of SQLite files made here:
    /// inst/Shop.mdf (two tables, an index, a view, a trigger), inst/alpha.mdf, and Loose.mdf
    /// beside the folder.
    /// </summary>
    public class ScripterPluginTests : IDisposable
    {
        /// <summary>
        /// The objects are created in this order. The expected drop statements run in exactly the
        /// reverse order, and the create statements keep this order. The trigger body keeps its
        /// inner semicolon, but each statement's closing semicolon is absent from the script lines.
        /// </summary>
        private const string Schema =
            "CREATE TABLE Customer (Id INTEGER PRIMARY KEY, Name TEXT);" +
            "CREATE INDEX IX_Name ON Customer (Name);" +
            "CREATE TABLE Sale (Id INTEGER PRIMARY KEY, CustomerId INTEGER);" +
            "CREATE VIEW Names AS SELECT Name FROM Customer;" +
            "CREATE TRIGGER Clean AFTER DELETE ON Customer BEGIN DELETE FROM Sale; END;";

        /// <summary>
        /// xUnit makes a new instance of the class for each test, so every test gets its own root
        /// folder and its own database files.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// This folder is passed wherever the plugins take a server name. The plugins treat each
        /// .mdf file in it as one database.
        /// </summary>
        private readonly string instance;
        /// <summary>
        /// Each scripting call writes here. A later call replaces the file rather than appending,
        /// which the tables-only check depends on.
        /// </summary>
        private readonly string script;

        public ScripterPluginTests()
        {
            this.instance = Path.Combine(this.root, "inst");
            this.script = Path.Combine(this.root, "out.sql");
            Directory.CreateDirectory(this.instance);
            // This folder holds no database files. The server-list test uses it to show that such
            // a folder is not listed.
            Directory.CreateDirectory(Path.Combine(this.root, "empty"));
            MakeDatabase(Path.Combine(this.instance, "Shop.mdf"), Schema);
            // The lowercase name lets the listing test show the order ignores case. An ordinal
            // sort would put "Shop" first, because 'S' (83) is less than 'a' (97).
            MakeDatabase(Path.Combine(this.instance, "alpha.mdf"), "CREATE TABLE T (X);");
            // This file has the same schema as Shop.mdf but sits outside the instance folder.
            // Scripting it must give the same text as scripting the held Shop.mdf.
            MakeDatabase(Path.Combine(this.root, "Loose.mdf"), Schema);
        }

        public void Dispose()
        {
            // The delete is recursive and needs every database file to be closed, which is why
            // MakeDatabase turns pooling off.
            Directory.Delete(this.root, true);
        }

        private static void MakeDatabase(string path, string sql)
        {
            // With pooling off, disposing the connection releases the file handle, so Dispose can
            // delete the folder afterwards.
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + path + ";Pooling=False"))
            {
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    // One call runs every statement in the multi-statement text, so one string
                    // builds a whole schema.
                    command.ExecuteNonQuery();
                }
            }
        }

        private static IDatabaseScripterPlugin Create(Type pluginType)
        {
            // Initialize runs before any other member is used. Every test gets its plugin only
            // through this method.
            IDatabaseScripterPlugin plugin = (IDatabaseScripterPlugin)Activator.CreateInstance(pluginType);
            plugin.Initialize();
            return plugin;
        }

        private static IProvidesErrorInfo Errors(IDatabaseScripterPlugin plugin)
        {
            return (IProvidesErrorInfo)plugin;
        }

        /// <summary>
        /// Of the twelve flags, the fourth and tenth are always true and the last two always false.
        /// The other eight follow the all flag. With all set to false, the script keeps only tables
        /// and indexes.
        /// </summary>
        private bool Script(IDatabaseScripterPlugin plugin, string database, bool all)
        {
            return plugin.ScriptDatabase(database, this.script, "GO",
                all, all, all, true, all, all, all, all, all, true, false, false);
        }

        private bool ScriptFile(IDatabaseScripterPlugin plugin, string databaseFile)
        {
            // The instance folder is the server, and the file may be inside or outside it. Ten
            // flags are true and the last two false.
            return plugin.ScriptFromMDF(this.instance, databaseFile, this.script, "GO",
                true, true, true, true, true, true, true, true, true, true, false, false);
        }

        [Theory]
        [InlineData(typeof(Sql2008R2ScripterPlugin), "SQL Server 2008 R2 Database Scripter", 3, "sv2008R2")]
        [InlineData(typeof(Sql2011ScripterPlugin), "SQL Server 2011 Database Scripter", 4, "sv2011")]
        public void IdentityAndInitialize(Type pluginType, string description, double sequence, string clientVersion)
        {
            IDatabaseScripterPlugin plugin = Create(pluginType);

            Assert.Equal(description, plugin.Description);
            Assert.Equal("Database Scripter", plugin.Category);
            Assert.Equal(sequence, plugin.Sequence);
            Assert.Equal("20", plugin.GetThisLibVersionInfo());
            Assert.Equal(clientVersion, plugin.GetClientLibraryVersion());
            Assert.True(plugin.Active);
            Assert.False(Errors(plugin).ErrorOccurred());
        }

        [Theory]
        [InlineData(typeof(Sql2008R2ScripterPlugin))]
        [InlineData(typeof(Sql2011ScripterPlugin))]
        public void ConnectReadsVersionAndDisconnects(Type pluginType)
        {
            IDatabaseScripterPlugin plugin = Create(pluginType);
            plugin.SetLoginSecure(false);
            plugin.SetLoginTimeout(5);

            Assert.True(plugin.ConnectDB(this.instance, ":sa", ":secret"));
            // The expected shape is "SQLite", two spaces, a major.minor number, a dash, a
            // three-part version and a word in parentheses. This is the same layout that
            // GetVersionFromVersionText reads.
            Assert.Matches(@"^SQLite  \d+\.\d+ - \d+\.\d+\.\d+ \(\w+\)$", plugin.GetVersionString());
            plugin.DisconnectDB();
            Assert.False(Errors(plugin).ErrorOccurred());
        }

        [Theory]
        [InlineData(typeof(Sql2008R2ScripterPlugin))]
        [InlineData(typeof(Sql2011ScripterPlugin))]
        public void ConnectToMissingServerFailsAndDropsEarlierServer(Type pluginType)
        {
            IDatabaseScripterPlugin plugin = Create(pluginType);
            string missing = Path.Combine(this.root, "missing");
            Assert.True(plugin.ConnectDB(this.instance, "", ""));

            // This connect fails after a good one. The empty version and the zero database count
            // show the earlier server is no longer held.
            Assert.False(plugin.ConnectDB(missing, "", ""));
            Assert.Contains(missing, plugin.GetConnectionExceptionText());
            Assert.Equal(plugin.GetConnectionExceptionText(), Errors(plugin).ErrorMessage);
            Assert.Equal("", plugin.GetVersionString());
            // The stage markers are appended after the plugin-name prefix that debug text always
            // starts with.
            Assert.EndsWith(": stage11;exception1;exception2", ((IProvidesDebugInfo)plugin).DebugMessage);
            Assert.Equal(0, plugin.GetDatabaseListCount());
        }

        [Theory]
        [InlineData(typeof(Sql2008R2ScripterPlugin))]
        [InlineData(typeof(Sql2011ScripterPlugin))]
        public void ListsDatabasesInNameOrderOnlyOnceConnected(Type pluginType)
        {
            IDatabaseScripterPlugin plugin = Create(pluginType);
            Assert.Equal(0, plugin.GetDatabaseListCount());
            // Before any connect, listing fails softly: it returns a count of 0, sets the error
            // message, and gives an empty item instead of throwing.
            Assert.Equal("Unable to retrieve databases for server- not instantiated.", Errors(plugin).ErrorMessage);
            Assert.Equal("", plugin.GetDatabaseListItem(0));

            Assert.True(plugin.ConnectDB(this.instance, "", ""));
            Assert.Equal(2, plugin.GetDatabaseListCount());
            Assert.Equal("alpha", plugin.GetDatabaseListItem(0));
            Assert.Equal("Shop", plugin.GetDatabaseListItem(1));
        }

        [Theory]
        [InlineData(typeof(Sql2008R2ScripterPlugin))]
        [InlineData(typeof(Sql2011ScripterPlugin))]
        public void ScriptsDatabaseWithDropsFirst(Type pluginType)
        {
            IDatabaseScripterPlugin plugin = Create(pluginType);
            Assert.True(plugin.ConnectDB(this.instance, "", ""));

            // The lowercase "shop" still finds Shop.mdf, so the database lookup ignores case. Each
            // statement is followed by a line holding only the separator "GO".
            Assert.True(this.Script(plugin, "shop", true));
            Assert.Equal(new[]
            {
                "DROP TRIGGER IF EXISTS \"Clean\"", "GO",
                "DROP VIEW IF EXISTS \"Names\"", "GO",
                "DROP TABLE IF EXISTS \"Sale\"", "GO",
                "DROP INDEX IF EXISTS \"IX_Name\"", "GO",
                "DROP TABLE IF EXISTS \"Customer\"", "GO",
                "CREATE TABLE Customer (Id INTEGER PRIMARY KEY, Name TEXT)", "GO",
                "CREATE INDEX IX_Name ON Customer (Name)", "GO",
                "CREATE TABLE Sale (Id INTEGER PRIMARY KEY, CustomerId INTEGER)", "GO",
                "CREATE VIEW Names AS SELECT Name FROM Customer", "GO",
                "CREATE TRIGGER Clean AFTER DELETE ON Customer BEGIN DELETE FROM Sale; END", "GO",
            }, File.ReadAllLines(this.script));

            // Run again with all false. Views and triggers drop out, but the index is kept with
            // its table.
            Assert.True(this.Script(plugin, "Shop", false));
            string tablesOnly = File.ReadAllText(this.script);
            Assert.Contains("CREATE INDEX IX_Name", tablesOnly);
            Assert.DoesNotContain("VIEW", tablesOnly);
            Assert.DoesNotContain("TRIGGER", tablesOnly);
        }

        [Theory]
        [InlineData(typeof(Sql2008R2ScripterPlugin))]
        [InlineData(typeof(Sql2011ScripterPlugin))]
        public void ScriptDatabaseFailsForUnknownDatabaseOrNoServer(Type pluginType)
        {
            IDatabaseScripterPlugin plugin = Create(pluginType);
            Assert.False(this.Script(plugin, "Shop", true));
            // Without a server, the error message ends with a marker naming the method and the
            // database it tried to reach.
            Assert.EndsWith("<<ScriptDatabase;Accessing database: Shop>>", Errors(plugin).ErrorMessage);

            Assert.True(plugin.ConnectDB(this.instance, "", ""));
            Assert.False(this.Script(plugin, "Nothing", true));
            Assert.Equal("Unable to find database 'Nothing' on database server.", Errors(plugin).ErrorMessage);
            // Neither failure creates the output file, so no partial script is written.
            Assert.False(File.Exists(this.script));
        }

        [Theory]
        [InlineData(typeof(Sql2008R2ScripterPlugin))]
        [InlineData(typeof(Sql2011ScripterPlugin))]
        public void ScriptsDatabaseFileAttachedOrAlreadyHeld(Type pluginType)
        {
            IDatabaseScripterPlugin plugin = Create(pluginType);
            string held = Path.Combine(this.instance, "Shop.mdf");

            // No ConnectDB call comes first, so ScriptFromMDF connects to the instance itself.
            // Afterwards the list still shows only the two databases in the folder.
            Assert.True(this.ScriptFile(plugin, Path.Combine(this.root, "Loose.mdf")));
            string attached = File.ReadAllText(this.script);
            Assert.Contains("CREATE VIEW Names", attached);
            Assert.Equal(2, plugin.GetDatabaseListCount());

            Assert.True(this.ScriptFile(plugin, held));
            // The held Shop.mdf gives exactly the text of the loose copy, since both have the same
            // schema.
            Assert.Equal(attached, File.ReadAllText(this.script));
            Assert.Equal("Shop", plugin.GetDatabaseListItem(1));

            string missing = Path.Combine(this.root, "none.mdf");
            Assert.False(this.ScriptFile(plugin, missing));
            // For a missing file, the message holds the outer text, a CRLF, a line starting
            // "inner1: ", and then a method marker naming the file path.
            Assert.Contains("\r\ninner1: ", Errors(plugin).ErrorMessage);
            Assert.EndsWith("<<ScriptFromMDF;Scripting MDF file: " + missing + ">>", Errors(plugin).ErrorMessage);
        }

        [Theory]
        [InlineData(typeof(Sql2008R2ScripterPlugin))]
        [InlineData(typeof(Sql2011ScripterPlugin))]
        public void ListsServerFoldersThatHoldDatabases(Type pluginType)
        {
            IDatabaseScripterPlugin plugin = Create(pluginType);
            Assert.Equal(0, plugin.GetSqlServerListCount());
            // The server list starts empty, and an out-of-range index returns "" rather than
            // throwing.
            Assert.Equal("", plugin.GetSqlServerItem(0));

            string current = Directory.GetCurrentDirectory();
            try
            {
                // The search looks under the current directory, which is shared by the whole
                // process. So it is set to the root only for the refresh and restored in finally
                // even if the refresh throws.
                Directory.SetCurrentDirectory(this.root);
                plugin.RefreshSqlServerList();
            }
            finally
            {
                Directory.SetCurrentDirectory(current);
            }
            // Only "inst" is listed. The "empty" folder has no databases, and Loose.mdf is a file,
            // not a folder.
            Assert.Equal(1, plugin.GetSqlServerListCount());
            Assert.Equal("inst", plugin.GetSqlServerItem(0));
            Assert.Equal("", plugin.GetSqlServerItem(1));
        }

        [Theory]
        [InlineData(typeof(Sql2008R2ScripterPlugin))]
        [InlineData(typeof(Sql2011ScripterPlugin))]
        public void SmoIsAvailable(Type pluginType)
        {
            IDatabaseScripterPlugin plugin = Create(pluginType);
            Assert.True(plugin.IsSmoAvailable());
            Assert.Equal("", Errors(plugin).ErrorMessage);
        }

        [Theory]
        [InlineData(typeof(Sql2008R2ScripterPlugin), "")]
        [InlineData(typeof(Sql2011ScripterPlugin), "sv2011")]
        public void VersionTextGivesVersionAndCompatVersions(Type pluginType, string version11)
        {
            IDatabaseScripterPlugin plugin = Create(pluginType);
            // A year after the product words, followed by " - " and a build, maps to that year's
            // code. The compat list is that code followed by the older codes.
            string version = plugin.GetVersionFromVersionText("Microsoft SQL Server 2008 - 10.0.1600.22 (X64)");
            Assert.Equal("sv2008", version);
            Assert.Equal("sv2008;sv2005;sv2000;sv70;sv65", plugin.GetCompatVersionsText(version));

            // Without a year, the major.minor number picks the code. "11.0" is known only to the
            // 2011 plugin, and the 2008 R2 plugin returns "".
            Assert.Equal("sv2008R2", plugin.GetVersionFromVersionText("Microsoft SQL Server  10.50 - 10.50.1600.1 (X64)"));
            Assert.Equal("sv2005", plugin.GetVersionFromVersionText("Microsoft SQL Server  9.00 - 9.00.2047.00 (X64)"));
            Assert.Equal(version11, plugin.GetVersionFromVersionText("Microsoft SQL Server  11.0 - 11.0.2100.60 (X64)"));
            // A year with a suffix, a missing dash part, or a leading space all give "".
            Assert.Equal("", plugin.GetVersionFromVersionText("Microsoft SQL Server 2008R2 - 10.50.1600.1 (X64)"));
            Assert.Equal("", plugin.GetVersionFromVersionText("Microsoft SQL Server 2008"));
            Assert.Equal("", plugin.GetVersionFromVersionText(" Microsoft SQL Server 2008 - 10.0"));
            // Given a list, the result follows the chain from sv2005. An unknown code comes back
            // unchanged.
            Assert.Equal("sv2005;sv2000;sv70;sv65", plugin.GetCompatVersionsText("sv2005;sv2000"));
            Assert.Equal("sv99", plugin.GetCompatVersionsText("sv99"));
        }

        [Theory]
        [InlineData(typeof(Sql2008R2ScripterPlugin))]
        [InlineData(typeof(Sql2011ScripterPlugin))]
        public void ErrorAndDebugInfoAreKeptUntilCleared(Type pluginType)
        {
            IDatabaseScripterPlugin plugin = Create(pluginType);
            IProvidesDebugInfo debug = (IProvidesDebugInfo)plugin;
            Assert.False(plugin.ConnectDB(Path.Combine(this.root, "missing"), "", ""));
            Assert.True(Errors(plugin).ErrorOccurred());
            // Clearing the error leaves the debug text alone, which still holds the stage markers
            // from the failed connect.
            Errors(plugin).ClearErrorMessage();
            Assert.False(Errors(plugin).ErrorOccurred());
            Assert.Equal("", Errors(plugin).ErrorMessage);
            Assert.Contains("stage11", debug.DebugMessage);
            debug.ClearDebugMessage();
            // After clearing, the debug text falls back to the plugin class name plus ": ", the
            // prefix every debug message starts with.
            Assert.Equal(pluginType.Name + ": ", debug.DebugMessage);

            ScripterPluginBase scripter = (ScripterPluginBase)plugin;
            scripter.setConnectionException(new Exception("outer", new Exception("inner")));
            Assert.Equal("inner", Errors(plugin).InnerErrorMessage);
            Assert.Equal("inner", plugin.GetConnectionInnerExceptionText());
            // An exception with no inner exception sets the error message and clears the inner
            // text to "". Stale inner text from the earlier exception is not kept.
            scripter.setConnectionException(new Exception("next"));
            Assert.Equal("next", Errors(plugin).ErrorMessage);
            Assert.Equal("", Errors(plugin).InnerErrorMessage);
            Assert.Equal("", plugin.GetConnectionInnerExceptionText());
        }
    }
}
