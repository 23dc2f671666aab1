/*
 * Connects to a SQL Server instance through SMO, lists available servers and the instance's
 * databases, and writes a database's schema as a script file using an SMO Transfer. ConnectDB
 * stores the connection in sc and the Server in server, and the list and scripting methods read
 * that shared server. ScriptFromMDF instead builds its own Server, temporarily attaches a database
 * file, scripts it, and detaches it again. Methods that can fail report this through a false, 0 or
 * "" result and leave the details in the inherited exception text fields, which are cleared at the
 * start of such calls. SetLoginSecure and SetLoginTimeout take effect only on the next ConnectDB,
 * and RefreshSqlServerList must run before the server list getters return anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calsavio.SqlMatcher.Interfaces;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using Calsavio.Library.COM;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace SMP_SqlServer2011
{
    /// <summary>
    /// The exception text fields, debugInfo and the error-storing helpers used below are inherited
    /// from ScripterPluginBase; this class only fills them.
    /// </summary>
    public class Sql2011ScripterPlugin : SMPluginBase.ScripterPluginBase, IDatabaseScripterPlugin, ISqlMatcherPlugin, IProvidesErrorInfo, IProvidesDebugInfo
    {
        #region private members
        /// <summary>
        /// Returned unchanged by GetThisLibVersionInfo.
        /// </summary>
        private const string LIB_VERSION_INFO = "20";
        /// <summary>
        /// Consulted by ConnectDB only when a non-empty login is given; an empty login always uses
        /// integrated security.
        /// </summary>
        private bool loginSecure = false;
        /// <summary>
        /// Copied into ServerConnection.ConnectTimeout on each ConnectDB; changed through
        /// SetLoginTimeout.
        /// </summary>
        private int loginTimeout = 30;
        /// <summary>
        /// Connection opened by ConnectDB; DisconnectDB disconnects it and sets it back to null.
        /// </summary>
        private ServerConnection sc;
        /// <summary>
        /// Shared by the database list and ScriptDatabase calls; resetConnectionInfo nulls it, and
        /// ScriptFromMDF replaces it with its own Server.
        /// </summary>
        private Server server;
        /// <summary>
        /// Null until RefreshSqlServerList succeeds, so the server list getters return 0 and ""
        /// before then.
        /// </summary>
        private DataTable _serversTable = null;
        /// <summary>
        /// Null before the first ConnectDB, "" after a failed attempt, and the formatted product
        /// and version text after a successful one.
        /// </summary>
        private string versionString;
        /// <summary>
        /// Set only by Initialize, so Active is false until Initialize has run and found the
        /// assembly.
        /// </summary>
        private bool active = false;
        #endregion private members
        #region public members
        public string Description
        {
            get { return "SQL Server 2011 Database Scripter"; }
        }

        public string Category
        {
            get { return "Database Scripter"; }
        }

        public double Sequence
        {
            get { return 4; }
        }

        public bool Active
        {
            get { return active; }
        }
        #endregion public members
        #region Plugin members
        public void Initialize()
        {
            ClearErrorMessage();
            try
            {
                //This plugin will only initialize if sql server 2011 scripter is present
                System.Reflection.Assembly.Load("Microsoft.SqlServer.ConnectionInfo, Version=11.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91");
                // On success the exception text is emptied, so it never holds an older load
                // failure.
                this.fullExceptionText = "";
                this.active = true;
            }
            catch (System.IO.FileNotFoundException ex)
            {
                // Only a missing file is caught here; any other exception from Assembly.Load
                // propagates to the caller.
                this.fullExceptionText = ex.Message;
                this.active = false;
            }
        }

        /// <summary>
        /// Dropping server makes GetDatabaseListCount report 0 and GetDatabaseListItem return ""
        /// until a later connect succeeds.
        /// </summary>
        protected override void resetConnectionInfo()
        {
            this.server = null;
        }
        #endregion Plugin Members
        #region IDatabaseScripterPlugin Members

        /// <summary>
        /// Returns true only when both the connection and the version read succeed; on false, the
        /// reason is stored through setConnectionException.
        /// </summary>
        public bool ConnectDB(string serverName, string loginParam, string passwordParam)
        {
            ClearExceptionText();
            // The old server and connection are both discarded before the new attempt, so a failed
            // connect never leaves an earlier connection in use.
            this.resetConnectionInfo();
            this.DisconnectDB();
            string login = DelphiComUtils.DecodeStringParam(loginParam), password = DelphiComUtils.DecodeStringParam(passwordParam);
            this.debugInfo = "";

            try
            {
                ClearExceptionText();
                this.versionString = "";
                try
                {
                    // Each stageN assignment records the last step reached, so after a failure
                    // debugInfo shows where it stopped, with the exception markers appended.
                    this.debugInfo = "stage1";
                    this.sc = new ServerConnection();
                    this.debugInfo = "stage2";
                    this.sc.ServerInstance = serverName;
                    this.debugInfo = "stage3";
                    // Empty login means integrated security whatever loginSecure holds.
                    if (login == "")
                    {
                        this.debugInfo = "stage4";
                        this.sc.LoginSecure = true;
                        this.debugInfo = "stage5";
                    }
                    else
                    {
                        this.debugInfo = "stage6";
                        // With loginSecure true, a non-empty login still connects with integrated
                        // security and the given credentials are not used.
                        this.sc.LoginSecure = this.loginSecure;
                        this.debugInfo = "stage7";
                        if (!this.loginSecure)
                        {
                            this.debugInfo = "stage7.1";
                            this.sc.Login = login;
                            this.debugInfo = "stage8";
                            this.sc.Password = password;
                            this.debugInfo = "stage9";
                        }
                    }
                    this.debugInfo = "stage10";
                    this.sc.ConnectTimeout = this.loginTimeout;
                    this.debugInfo = "stage11";
                    this.sc.Connect();
                    this.debugInfo = "stage12";
                }
                catch (ConnectionFailureException ex)
                {
                    this.debugInfo += ";exception1";
                    setConnectionException(ex);
                    this.debugInfo += ";exception2";
                    return false;
                }
                this.debugInfo = "stage13";
                // server is assigned before the version is read, so if the version read throws,
                // the method returns false while server is already set.
                this.server = new Server(this.sc);
                this.debugInfo = "stage14";
                this.debugInfo = "stage15";
                // The version string is split on dots and its first two parts form the major.minor
                // value, e.g. "11.0.3000.0" gives "11.0" and then "Product  11.0 - 11.0.3000.0
                // (Platform)".
                string[] versionNumbers = this.server.Information.VersionString.Split('.');
                string majorMinorVersion = versionNumbers[0] + "." + versionNumbers[1];
                this.versionString = server.Information.Product + "  " + majorMinorVersion + " - " + server.Information.VersionString + " (" + server.Information.Platform + ")";
                this.debugInfo = ".";
                return true;
            }
            catch (Exception ex)
            {
                this.debugInfo += ";ex1";
                setConnectionException(ex);
                this.debugInfo += ";ex2";
                return false;
            }
        }

        /// <summary>
        /// Resets all four inherited exception text fields, so the text read after a call describes
        /// only that call.
        /// </summary>
        public void ClearExceptionText()
        {
            fullExceptionText = "";
            innerExceptionText = "";
            connectionExceptionText = "";
            connectionInnerExceptionText = "";
        }

        public string GetVersionString()
        {
            return this.versionString;
        }

        /// <summary>
        /// Returns 0 both for an empty server and for no connection; only the latter sets
        /// fullExceptionText.
        /// </summary>
        public int GetDatabaseListCount()
        {
            ClearExceptionText();
            if (this.server == null)
            {
                fullExceptionText = "Unable to retrieve databases for server- not instantiated.";
                return 0;
            }
            return this.server.Databases.Count;
        }

        /// <summary>
        /// The index goes unchanged to the SMO Databases indexer, so it is meant to lie in 0 to
        /// GetDatabaseListCount() - 1.
        /// </summary>
        public string GetDatabaseListItem(int index)
        {
            ClearExceptionText();
            if (this.server == null) return "";
            Database db = this.server.Databases[index];
            return db.Name;
        }

        /// <summary>
        /// Works in four separately guarded phases: create the Transfer, set options, generate the
        /// script, and write the file. Each failure is stored with a phase label plus dbIdentifier
        /// (the file path for the write phase), and the method returns false.
        /// </summary>
        public bool scriptDatabase_Base(Database db, string scriptFilePath, string batchSeparator, bool CopyDefaults,
            bool CopyRules, bool CopyStoredProcedures, bool CopyTables, bool CopyTriggers, bool CopyUDDTs,
            bool CopyViews, bool CopyFunctions, bool CopyExtendedProps, bool SchemaQualify, bool SQL2000Compatible,
            bool outputUnicode, string dbIdentifier)
        {
            // Set together with transfer.Options.Encoding, so the file is written in the same
            // encoding the script was generated for.
            System.Text.Encoding encoding;

            //Transfer the database schema from source to destination
            Transfer transfer;
            try
            {
                transfer = new Transfer(db);
            }
            catch (Exception exc)
            {
                StoreExceptionDetails("ScriptDatabase", "Creating transfer object: " + dbIdentifier, exc);
                return false;
            }

            System.Collections.Specialized.StringCollection transferScript;
            try
            {
                // Dependencies are included so that referenced objects appear in the script along
                // with the selected ones.
                transfer.Options.WithDependencies = true;
                if (outputUnicode)
                {
                    transfer.Options.Encoding = System.Text.Encoding.Unicode;
                    encoding = System.Text.Encoding.Unicode;
                }
                else
                {
                    transfer.Options.Encoding = System.Text.Encoding.ASCII;
                    encoding = System.Text.Encoding.ASCII;
                }
                transfer.Options.ExtendedProperties = CopyExtendedProps;
                // Together with DropDestinationObjectsFirst below, the script guards each object
                // with an existence check and drops it before recreating it.
                transfer.Options.IncludeIfNotExists = true; //this is if not exists for schema objects
                transfer.Options.DriAll = true;
                transfer.Options.DriAllConstraints = true;
                transfer.Options.DriAllKeys = true;
                transfer.Options.DriChecks = true;
                transfer.Options.DriClustered = true;
                transfer.Options.DriDefaults = true;
                transfer.Options.DriForeignKeys = true;
                transfer.Options.DriIncludeSystemNames = true;
                transfer.Options.DriIndexes = true;
                transfer.Options.DriNonClustered = true;
                transfer.Options.DriPrimaryKey = true;
                transfer.Options.DriUniqueKeys = true;
                transfer.Options.DriWithNoCheck = true;
                transfer.Options.Bindings = true;
                transfer.Options.ClusteredIndexes = true;
                transfer.Options.Indexes = true;
                transfer.Options.NonClusteredIndexes = true;
                transfer.Options.Triggers = true;
                transfer.Options.Default = true;
                transfer.Options.FullTextCatalogs = true;
                transfer.Options.FullTextIndexes = true;
                transfer.Options.SchemaQualify = SchemaQualify;
                transfer.Options.SchemaQualifyForeignKeysReferences = SchemaQualify;
                transfer.Options.XmlIndexes = true;
                transfer.Options.TimestampToBinary = false;

                if (SQL2000Compatible)
                {
                    // ServerVersion(8, 0) makes SMO emit syntax for that older target version.
                    transfer.Options.SetTargetServerVersion(new ServerVersion(8, 0));
                }

                transfer.DropDestinationObjectsFirst = true;
                transfer.CopySchema = true;
                // CopyAllObjects is true only when all nine flags are true; clearing any one flag
                // leaves selection to the individual CopyAll settings below.
                transfer.CopyAllObjects = (CopyFunctions && CopyUDDTs && CopyViews && CopyDefaults && CopyExtendedProps
                    && CopyRules && CopyStoredProcedures && CopyTables && CopyTriggers);
                transfer.CopyAllDefaults = CopyDefaults;
                transfer.CopyAllRules = CopyRules;
                transfer.CopyAllStoredProcedures = CopyStoredProcedures;
                transfer.CopyAllTables = CopyTables;
                transfer.CopyAllUserDefinedDataTypes = CopyUDDTs;
                transfer.CopyAllViews = CopyViews;
                transfer.CopyAllUserDefinedFunctions = CopyFunctions;
                transfer.CopyAllUserDefinedDataTypes = CopyUDDTs;
                transfer.CopyAllDatabaseTriggers = CopyTriggers;
            }
            catch (Exception exc)
            {
                StoreExceptionDetails("ScriptDatabase", "Setting properties: " + dbIdentifier, exc);
                return false;
            }

            try
            {
                transferScript = transfer.ScriptTransfer();

            }
            catch (Exception exc)
            {
                StoreExceptionDetails("ScriptDatabase", "Script transfer: " + dbIdentifier, exc);
                return false;
            }

            try
            {
                // The false argument overwrites any existing file at scriptFilePath instead of
                // appending.
                using (StreamWriter scriptFile = new StreamWriter(scriptFilePath, false, encoding))
                {
                    try
                    {
                        // Every generated statement is followed by its own separator line, e.g.
                        // with separator "GO" a statement S is written as S, then GO.
                        foreach (string scriptLine in transferScript)
                        {
                            scriptFile.WriteLine(scriptLine);
                            scriptFile.WriteLine(batchSeparator);
                        }
                    }
                    finally
                    {
                        scriptFile.Close();
                    }
                }
            }
            catch (Exception exc)
            {
                StoreExceptionDetails("ScriptDatabase", "Write to script file: " + scriptFilePath, exc);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Looks up the database by name on the server from ConnectDB and hands it to
        /// scriptDatabase_Base, using the name as the identifier in error text.
        /// </summary>
        public bool ScriptDatabase(string databaseName, string scriptFilePath, string batchSeparator, bool CopyDefaults,
            bool CopyRules, bool CopyStoredProcedures, bool CopyTables, bool CopyTriggers, bool CopyUDDTs,
            bool CopyViews, bool CopyFunctions, bool CopyExtendedProps, bool SchemaQualify, bool SQL2000Compatible,
            bool outputUnicode)
        {
            ClearExceptionText();
            Database db;
            try
            {
                // Without a prior successful connect, server is null and the exception thrown here
                // is stored and reported as false.
                db = this.server.Databases[databaseName];
            }
            catch (Exception ex)
            {
                StoreExceptionDetails("ScriptDatabase", "Accessing database: " + databaseName, ex);
                return false;
            }

            // A name that is not on the server yields null, which goes to handleMissingDatabase
            // rather than the scripting path.
            if (db == null)
            {
                return handleMissingDatabase(databaseName);
            }
            return scriptDatabase_Base(db, scriptFilePath, batchSeparator, CopyDefaults, CopyRules, CopyStoredProcedures, CopyTables, CopyTriggers,
                CopyUDDTs, CopyViews, CopyFunctions, CopyExtendedProps, SchemaQualify, SQL2000Compatible, outputUnicode, databaseName);
        }


        /// <summary>
        /// Attaches the data file under a fresh name, scripts it through scriptDatabase_Base and
        /// detaches it afterwards; any exception along the way is stored and returns false.
        /// </summary>
        public bool ScriptFromMDF(string serverInstance, string databaseFilePath, string scriptFilePath, string batchSeparator, bool CopyDefaults, bool CopyRules, bool CopyStoredProcedures, bool CopyTables, bool CopyTriggers, bool CopyUDDTs, bool CopyViews, bool CopyFunctions, bool CopyExtendedProps, bool SchemaQualify, bool SQL2000Compatible, bool outputUnicode)
        {
            ClearExceptionText();
            try
            {
                // Always connects with integrated security, regardless of SetLoginSecure or the
                // credentials given to ConnectDB, and replaces this.server for later calls.
                SqlConnection sqlConnection = new SqlConnection("Integrated Security=SSPI; Data Source=" + serverInstance);
                ServerConnection svrConnection = new ServerConnection(sqlConnection);
                this.server = new Server(svrConnection);
                System.Collections.Specialized.StringCollection attachFilename = new System.Collections.Specialized.StringCollection();
                attachFilename.Add(databaseFilePath);
                // A new GUID as the database name keeps the temporary attach from clashing with an
                // existing database name.
                string databaseName = Guid.NewGuid().ToString();
                Database mdfDatabase = null;
                bool doDetach = true;
                try
                {
                    server.AttachDatabase(databaseName, attachFilename);
                }
                catch (FailedOperationException exception)
                {
                    // An attach failure with an SmoException inside is checked against databases
                    // that are already attached; any other failure is rethrown to the outer catch.
                    if (exception.InnerException is SmoException)
                    {
                        foreach (Database serverDb in this.server.Databases)
                        {
                            if (serverDb.FileGroups.Count > 0)
                            {
                                if (serverDb.FileGroups[0].Files.Count > 0)
                                {
                                    // A database matches when the first file of its first
                                    // filegroup has the same path, compared case-insensitively;
                                    // that database is reused and doDetach is cleared.
                                    if (String.Compare(serverDb.FileGroups[0].Files[0].FileName, databaseFilePath, true) == 0)
                                    {
                                        mdfDatabase = serverDb;
                                        doDetach = false;
                                        break;
                                    }
                                }
                            }
                        }
                        if (mdfDatabase == null)
                        {
                            // No matching database was found, so the original attach failure is
                            // rethrown.
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
                try
                {
                    if (mdfDatabase == null)
                    {
                        mdfDatabase = this.server.Databases[databaseName];
                    }
                    return scriptDatabase_Base(mdfDatabase, scriptFilePath, batchSeparator, CopyDefaults, CopyRules, CopyStoredProcedures, CopyTables, CopyTriggers, CopyUDDTs, CopyViews, CopyFunctions, CopyExtendedProps, SchemaQualify, SQL2000Compatible, outputUnicode, databaseFilePath);
                }
                finally
                {
                    // Only a database this call attached itself is detached; a reused one stays
                    // attached. This runs even when scripting returns false or throws.
                    if (doDetach)
                    {
                        server.DetachDatabase(databaseName, false);
                    }
                }
            }
            catch (Exception ex)
            {
                StoreExceptionDetails("ScriptFromMDF", "Scripting MDF file: " + databaseFilePath, ex);
                return false;
            }
        }

        public string GetThisLibVersionInfo()
        {
            return LIB_VERSION_INFO;
        }

        /// <summary>
        /// server is not cleared here; only the connection is closed, and resetConnectionInfo is
        /// what drops server.
        /// </summary>
        public void DisconnectDB()
        {
            ClearExceptionText();
            if (this.sc != null)
            {
                this.sc.Disconnect();
                this.sc = null;
            }
        }

        public void SetLoginSecure(bool loginSecureValue)
        {
            ClearExceptionText();
            this.loginSecure = loginSecureValue;
        }

        public void SetLoginTimeout(int loginTimeoutValue)
        {
            ClearExceptionText();
            this.loginTimeout = loginTimeoutValue;
        }

        /// <summary>
        /// On failure the previous _serversTable is kept, and the message joins the outer and inner
        /// messages with "; ".
        /// </summary>
        public void RefreshSqlServerList()
        {
            ClearExceptionText();
            try
            {
                //Load all instances of servers
                this._serversTable = SmoApplication.EnumAvailableSqlServers();
            }
            catch (Exception ex)
            {
                if (ex.InnerException == null)
                {
                    this.fullExceptionText = ex.Message;
                }
                else
                {
                    this.fullExceptionText = ex.Message + "; " + ex.InnerException.Message;
                }
            }
        }

        public int GetSqlServerListCount()
        {
            if (this._serversTable == null) return 0;
            return this._serversTable.Rows.Count;
        }

        /// <summary>
        /// Out-of-range indexes return "" instead of throwing; a valid row returns its Name column.
        /// </summary>
        public string GetSqlServerItem(int index)
        {
            if (this._serversTable == null) return "";
            if (index < 0 || index >= this._serversTable.Rows.Count) return "";
            DataRow row = this._serversTable.Rows[index];
            return (string)row["Name"];
        }

        /// <summary>
        /// Creating a Server with no arguments tests whether SMO can be loaded; any exception
        /// message is kept in fullExceptionText.
        /// </summary>
        public bool IsSmoAvailable()
        {
            ClearExceptionText();
            try
            {
                new Server();
                return true;
            }
            catch (Exception e)
            {
                this.fullExceptionText = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns "" unless the text starts with the product name and has a space after the first
        /// word that follows it; e.g. "Microsoft SQL Server 11.0 ..." trims to "11.0 ...", the
        /// token is "11.0" and the result is "sv2011".
        /// </summary>
        public string GetVersionFromVersionText(string versionText)
        {
            // selects from standard SqlServer version response string "Microsoft SQL Server 2005 - 9.00..."
            const string productName = "Microsoft SQL Server";
            if (versionText.IndexOf(productName) == 0)
            {
                string tempVersionString = versionText.Substring(productName.Length).Trim();
                int spaceCharPosit = tempVersionString.IndexOf(" ");

                if (spaceCharPosit >= 0)
                {
                    string tempVersionNumberString = tempVersionString.Substring(0, spaceCharPosit);
                    // Year-style tokens are checked first and turned into labels by prefixing
                    // "sv", e.g. "2005" gives "sv2005".
                    if (tempVersionNumberString == "2008" || tempVersionNumberString == "2005")
                    {
                        return "sv" + tempVersionNumberString;
                    }
                    if (tempVersionNumberString == "11.0")
                    {
                        return "sv2011";
                    }
                    if (tempVersionNumberString == "10.50")
                    {
                        return "sv2008R2";
                    }
                    if (tempVersionNumberString == "10.0")
                    {
                        return "sv2008";
                    }
                    if (tempVersionNumberString == "9.0" || tempVersionNumberString == "9.00")
                    {
                        return "sv2005";
                    }
                    return "";
                }
                return "";
            }
            return "";
        }

        /// <summary>
        /// Starts from the parsed labels and, for each one, passes every older label in the chain
        /// sv2011, sv2008R2, sv2008, sv2005, sv2000, sv70, sv65 to ensureVersionInList; e.g. sv2005
        /// brings in sv2000, sv70 and sv65.
        /// </summary>
        public string GetCompatVersionsText(string versionText)
        {
            List<string> workList = getVersionsFromText(versionText);
            List<string> outputVersionList = new List<string>();
            outputVersionList.AddRange(workList);
            foreach (string workVersion in workList)
            {
                if (workVersion == "sv2011")
                {
                    ensureVersionInList(outputVersionList, "sv2008R2");
                    ensureVersionInList(outputVersionList, "sv2008");
                    ensureVersionInList(outputVersionList, "sv2005");
                    ensureVersionInList(outputVersionList, "sv2000");
                    ensureVersionInList(outputVersionList, "sv70");
                    ensureVersionInList(outputVersionList, "sv65");
                }
                if (workVersion == "sv2008R2")
                {
                    ensureVersionInList(outputVersionList, "sv2008");
                    ensureVersionInList(outputVersionList, "sv2005");
                    ensureVersionInList(outputVersionList, "sv2000");
                    ensureVersionInList(outputVersionList, "sv70");
                    ensureVersionInList(outputVersionList, "sv65");
                }
                if (workVersion == "sv2008")
                {
                    ensureVersionInList(outputVersionList, "sv2005");
                    ensureVersionInList(outputVersionList, "sv2000");
                    ensureVersionInList(outputVersionList, "sv70");
                    ensureVersionInList(outputVersionList, "sv65");
                }
                if (workVersion == "sv2005")
                {
                    ensureVersionInList(outputVersionList, "sv2000");
                    ensureVersionInList(outputVersionList, "sv70");
                    ensureVersionInList(outputVersionList, "sv65");
                }
                if (workVersion == "sv2000")
                {
                    ensureVersionInList(outputVersionList, "sv70");
                    ensureVersionInList(outputVersionList, "sv65");
                }
                if (workVersion == "sv70")
                {
                    ensureVersionInList(outputVersionList, "sv65");
                }
            }
            return getVersionTextFromList(outputVersionList);
        }

        public string GetClientLibraryVersion()
        {
            return "sv2011";
        }

        #endregion IDatabaseScripterPlugin Members

        /// <summary>
        /// The explicit interface implementations route straight to the base class versions.
        /// </summary>
        string IDatabaseScripterPlugin.GetConnectionExceptionText()
        {
            return base.GetConnectionExceptionText();
        }

        string IDatabaseScripterPlugin.GetConnectionInnerExceptionText()
        {
            return base.GetConnectionInnerExceptionText();
        }
    }
}
