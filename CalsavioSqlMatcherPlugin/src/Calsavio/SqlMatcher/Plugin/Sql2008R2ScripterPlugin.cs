using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using System.Reflection;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using Calsavio.SqlMatcher.Interfaces;
using SMPluginBase;
using Calsavio.Library.COM;

namespace Calsavio.SqlMatcher.Plugin
{

	/// <summary>
	/// SQL Server 2008 R2 Database Scripter Plugin.  Uses Microsoft.SqlServer.ConnectionInfo.dll and
	/// Microsoft.SqlServer.Smo.dll for scripting a database.
	/// Usage:  For generating scripts to be run on a running server:
	/// 	1. Call ConnectDB with server, login and password.
	/// 	2. Call ScriptDatabase to script a database.
	/// For generating script from a mdf file:
	/// 	1. Call ScriptFromMDF with server name, MDF file path, output script file path,
	/// 		copy options, batch separator and UNICODE option to script the database.
	/// </summary>
	public class Sql2008R2ScripterPlugin : ScripterPluginBase, IDatabaseScripterPlugin
	{

        /// <summary>
        /// Version info will appear in the UI so the user will see differing versions for each 
        /// ADO version.
        /// </summary>
        private const string LIB_VERSION_INFO = "20";

        private ServerConnection sc;
		private Server server;

        private bool loginSecure = false;
        private int loginTimeout = 30;

		private string versionString;

        private DataTable _serversTable = null;
        private bool active = false;

        #region Interface Overrides

        /// <summary>
        /// Get description - typically the connection method used for this version of the 
        /// dll.
        /// </summary>
        public string Description
        {
            get { return "SQL Server 2008 R2 Database Scripter"; }
        }

        /// <summary>
        /// Return plugin category (Database Scripter for all plugins in this assembly)
        /// </summary>
        public string Category
        {
            get { return "Database Scripter"; }
        }

        /// <summary>
        /// Get sort sequence order - will appear in the selection list 
        /// in the UI sorted by this property.
        /// </summary>
        public double Sequence
        {
            get { return 3; }
        }

        /// <summary>
        /// Indicates whether the plugin can run on this platform.
        /// </summary>
        public bool Active
        {
            get { return this.active; }
        }

        #endregion

        #region ISqlMatcherPlugin Overrides

        /// <summary>
        /// Check assemblies herein for availablility.
        /// </summary>
        public void Initialize()
        {
            //Test to see if connection assembly can be found.
            this.ClearErrorMessage();
            try
            {
                // Loading the strong-named 10.0 ConnectionInfo assembly is the availability test;
                // only a missing file marks the plugin inactive, and any other load error
                // propagates to the caller.
                Assembly.Load("Microsoft.SqlServer.ConnectionInfo, Version=10.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91");
                this.fullExceptionText = "";
                this.active = true;
            }
            catch (FileNotFoundException exc)
            {
                this.fullExceptionText = exc.Message;
                this.active = false;
            }
        }

        #endregion     

        /// <summary>
        /// Defines common steps to take when obtaining new connection info.
        /// Re-establish old connection with new connection info locally.
        /// </summary>
        protected override void resetConnectionInfo()
        {
            this.server = null;
        }


		/// <summary>
		/// Connect to server and get a database listing.  A reference to the listing
		/// and its count will be kept in the class, where it can be queried on an 
		/// individual basis.
		/// </summary>
        public bool ConnectDB(string serverName, string loginParam, string passwordParam)
		{
            ClearExceptionText();
            // Drops any previous Server object, so a failed connect leaves the database list calls
            // returning empty results instead of data from an earlier server.
            resetConnectionInfo();
            DisconnectDB();

            //Decode strings (passed from delphi as encoded)
            string loginText = DelphiComUtils.DecodeStringParam(loginParam);
            string passwordText = DelphiComUtils.DecodeStringParam(passwordParam);

            //Added in 2.1 for verbose debugging in exception messages
            debugInfo = "";

            try
            {
                ClearExceptionText();
                this.versionString = "";

                //This is taken directly from example in MSDN and is designed to use 
                //the SMO assemblies.
                //
                //*	Bug Fix 2.0
                //New SqlConnnection precludes use because of RPC problems with 
                //Dialup networking.  This assumes users will simply use the
                //standard SqlMatcher functionality for ADO Plugins.
                //*	End Bug Fix 2.0
                try
                {                   
                    // The stage markers record how far the connection got, for use in exception
                    // messages; a failure leaves the last stage reached in debugInfo.
                    debugInfo = "stage1";
                    sc = new ServerConnection();
                    debugInfo = "stage2";
                    sc.ServerInstance = serverName;
                    debugInfo = "stage3";
                    // An empty login means Windows authentication regardless of the SetLoginSecure
                    // setting.
                    if (loginText == "")
                    {
                        debugInfo = "stage4";
                        sc.LoginSecure = true;
                        debugInfo = "stage5";
                    }
                    else
                    {
                        debugInfo = "stage6";
                        sc.LoginSecure = loginSecure;
                        debugInfo = "stage7";
                        // With loginSecure true, no credentials are sent even though a login was
                        // passed.
                        if (loginSecure == false)
                        {
                            debugInfo = "stage7.1";
                            sc.Login = loginText;
                            debugInfo = "stage8";
                            sc.Password = passwordText;
                            debugInfo = "stage9";
                        }
                    }
                    debugInfo = "stage10";
                    sc.ConnectTimeout = this.loginTimeout;
                    debugInfo = "stage11";
                    sc.Connect();
                    debugInfo = "stage12";
                }
                catch (ConnectionFailureException exc)
                {
                    debugInfo += ";exception1";
                    this.setConnectionException(exc);
                    debugInfo += ";exception2";
                    return false;
                }
                debugInfo = "stage13";
                server = new Server(sc);
                debugInfo = "stage14";

                debugInfo = "stage15";

                // Takes the major and minor parts of a dotted version, e.g. "10.50.1600.1" gives
                // "10.50"; a version with fewer than two parts throws and is reported by the outer
                // catch.
                string[] nums = server.Information.VersionString.Split('.');
                string majorMinorVersion = nums[0] + "." + nums[1];
                this.versionString = server.Information.Product + "  " + majorMinorVersion + " - " +
                                     server.Information.VersionString + " (" + server.Information.Platform + ")";
                debugInfo = ".";

                return true;
            }
            catch (Exception exc)
            {
                debugInfo += ";ex1";
                this.setConnectionException(exc);
                debugInfo += ";ex2";
                return false;
            }
		}

        /// <summary>
        /// Clear all messages from exceptions.
        /// </summary>
        public void ClearExceptionText()
        {
            this.fullExceptionText = "";
            this.innerExceptionText = "";
            this.connectionExceptionText = "";
            this.connectionInnerExceptionText = "";
        }

        /// <summary>
        /// Get database version from server.
        /// </summary>
        public string GetVersionString()
        {
            return this.versionString;
        }

        /// <summary>
        /// Return count of databases from server.
        /// </summary>
        public int GetDatabaseListCount()
        {
            ClearExceptionText();
            if (this.server == null)
            {
                // Returns 0 both for "not connected" and for an empty server; the exception text
                // tells the two apart.
                this.fullExceptionText = "Unable to retrieve databases for server- not instantiated.";
                return 0;
            }
            else
            {
                return this.server.Databases.Count;
            }
        }

        /// <summary>
        /// Get name of a database from a database list.
        /// </summary>
        public string GetDatabaseListItem(int index)
        {
            ClearExceptionText();
            if (this.server == null)
            {
                return "";
            }
            else
            {
                // Index is not range-checked here, so an out-of-range value throws to the caller,
                // unlike GetSqlServerItem.
                Database db = this.server.Databases[index];
                return db.Name;
            }
        }

        /// <summary>
        /// Script shared!!!
        /// </summary>
        public bool scriptDatabase_Base(Database db, string scriptFilePath, 
            string batchSeparator,
            bool CopyDefaults, bool CopyRules,
            bool CopyStoredProcedures, bool CopyTables,
            bool CopyTriggers, bool CopyUDDTs, bool CopyViews,
            bool CopyFunctions, bool CopyExtendedProps, bool SchemaQualify,
            bool SQL2000Compatible, bool outputUnicode, string dbIdentifier)
        {
            //*	Bug Fix 2.2
            //
            //Encoding was an incorrect parameter to Save_ALL- this parameter was designed
            //only for Save_Multiple.
            //*	End Bug Fix 2.2
            Encoding encoding;
            Transfer transfer;

            //Create transfer object.
            try
            {
                transfer = new Transfer(db);
            }
            catch (Exception exc)
            {
                this.StoreExceptionDetails("ScriptDatabase", "Creating transfer object: " + dbIdentifier, exc);
                return false;
            }

            //Set properties for the transfer.
            StringCollection transferScript;

            try
            {
                transfer.Options.WithDependencies = true;
                // The same encoding is kept in a local variable so the file writer below matches
                // what SMO was told to emit.
                if (outputUnicode)
                {
                    transfer.Options.Encoding = Encoding.Unicode;
                    encoding = Encoding.Unicode;
                }
                else
                {
                    transfer.Options.Encoding = Encoding.ASCII;
                    encoding = Encoding.ASCII;
                }

                transfer.Options.ExtendedProperties = CopyExtendedProps;
                transfer.Options.IncludeIfNotExists = true;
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
                    // Version 8.0 targets SQL Server 2000 syntax; without this flag the target
                    // version is left at the SMO default.
                    transfer.Options.SetTargetServerVersion(new ServerVersion(8, 0));
                }

                // Together with IncludeIfNotExists, each object is scripted with a guarded drop
                // before its create, so the output can be rerun against an existing database.
                transfer.DropDestinationObjectsFirst = true;
                transfer.CopySchema = true;
                // True only when every object-type flag is true; if any one is false, the
                // individual CopyAll flags below decide which object types are included.
                transfer.CopyAllObjects = (CopyFunctions & CopyUDDTs & CopyViews & CopyDefaults
                    & CopyExtendedProps & CopyRules & CopyStoredProcedures & CopyTables
                    & CopyTriggers);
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
                this.StoreExceptionDetails("ScriptDatabase", "Setting properties: " + dbIdentifier, exc);
                return false;
            }

            //Script transfer in one step
            try
            {
                transferScript = transfer.ScriptTransfer();
            }
            catch (Exception exc)
            {
                this.StoreExceptionDetails("ScriptDatabase", "Script transfer: " + dbIdentifier, exc);
                return false;
            }

            //Write output script file.
            try
            {
                // Passing false overwrites any existing file at the path instead of appending.
                using (StreamWriter str = new StreamWriter(scriptFilePath, false, encoding))
                {
                    try
                    {
                        // Each scripted statement is followed by its own separator line, so every
                        // statement ends up in its own batch when run; an empty collection writes
                        // an empty file.
                        foreach (string s in transferScript)
                        {
                            str.WriteLine(s);
                            str.WriteLine(batchSeparator);
                        }
                    }
                    finally
                    {
                        // Redundant with the using block but harmless; the writer is closed even
                        // if a write throws.
                        str.Close();
                    }
                }
            }
            catch (Exception exc)
            {
                this.StoreExceptionDetails("ScriptDatabase", "Write to script file: " + scriptFilePath, exc);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Script from a running database with the specifications
        /// included in the parameters.
        /// </summary>
        public bool ScriptDatabase(string databaseName, string scriptFilePath, string batchSeparator,
            bool CopyDefaults, bool CopyRules,
            bool CopyStoredProcedures, bool CopyTables,
            bool CopyTriggers, bool CopyUDDTs, bool CopyViews,
            bool CopyFunctions, bool CopyExtendedProps, bool SchemaQualify,
            bool SQL2000Compatible, bool outputUnicode)
        {
            ClearExceptionText();
            Database db;

            //Retrieve SMO database link
            try
            {
                // Throws if ConnectDB has not succeeded, since server is then null; that case is
                // caught and reported like any other access failure.
                db = this.server.Databases[databaseName];

            }
            catch (Exception exc)
            {
                this.StoreExceptionDetails("ScriptDatabase", "Accessing database: " + databaseName, exc);

                return false;
            }
            // SMO returns null for an unknown database name rather than throwing.
            if (db == null)
            {
                //Handle missing database- return error.
                return this.handleMissingDatabase(databaseName);
            }

            return this.scriptDatabase_Base(db, scriptFilePath, batchSeparator,
                CopyDefaults, CopyRules,
                CopyStoredProcedures, CopyTables,
                CopyTriggers, CopyUDDTs, CopyViews,
                CopyFunctions, CopyExtendedProps, SchemaQualify,
                SQL2000Compatible, outputUnicode, databaseName);
        }

        /// <summary>
        /// Added 2.1: Script a database from an MDF file.
        /// </summary>
        public bool ScriptFromMDF(string serverInstance, string databaseFilePath,
            string scriptFilePath, string batchSeparator,
            bool CopyDefaults, bool CopyRules,
            bool CopyStoredProcedures, bool CopyTables,
            bool CopyTriggers, bool CopyUDDTs, bool CopyViews,
            bool CopyFunctions, bool CopyExtendedProps, bool SchemaQualify,
            bool SQL2000Compatible, bool outputUnicode)
        {
            ClearExceptionText();

            //This code taken from http://msdn2.microsoft.com/en-us/library/ms162240.aspx
            //
            try
            {
                // Always uses Windows integrated security, ignoring the login settings used by
                // ConnectDB. This also replaces this.server, so later database listing calls see
                // this instance rather than the one from ConnectDB.
                SqlConnection conn = new SqlConnection("Integrated Security=SSPI; Data Source=" + serverInstance);
                ServerConnection scToMdf = new ServerConnection(conn);
                this.server = new Server(scToMdf);

                StringCollection mdfPath = new StringCollection();
                mdfPath.Add(databaseFilePath);

                string tempDatabase = Guid.NewGuid().ToString();

                //New in 4.3.1 Try using old database if possible
                Database oldDatabase = null;
                // Stays true only when a new temporary database is attached under the generated
                // name; once an already attached database is reused, the finally block must leave
                // it attached, since this method does not own it.
                bool doDetach = true;

                try
                {
                    // Attaching under a fresh Guid name keeps the temporary database from
                    // colliding with any existing database name on the instance, so the detach in
                    // the finally block only ever removes what this call created.
                    this.server.AttachDatabase(tempDatabase, mdfPath);
                }
                catch (FailedOperationException exc)
                {
                    //If database is already attached, we get an SmoException with
                    //exception type FailedOperationException.
                    if (exc.InnerException is SmoException)
                    {
                        //Figure out if this is still the problem.
                        //Iterate over each database and compare
                        //Database.FileGroups[0].Files[0].FileName.

                        foreach (Database d in this.server.Databases)
                        {
                            // Both count checks guard against databases with no file groups or no
                            // files, where indexing [0] would throw and abort the whole search.
                            if (d.FileGroups.Count > 0)
                            {
                                if (d.FileGroups[0].Files.Count > 0)
                                {
                                    // Case-insensitive comparison of the first file of the first
                                    // file group against the requested path; a match means the
                                    // file is already attached, so that database is scripted in
                                    // place of a new attach.
                                    if (string.Compare(d.FileGroups[0].Files[0].FileName, databaseFilePath, true) == 0)
                                    {
                                        oldDatabase = d;
                                        doDetach = false;
                                        break;
                                    }
                                }
                            }
                        }
                        // When no attached database owns the file, the attach failure has some
                        // other cause and is rethrown to the outer handler, which records it and
                        // returns false.
                        if (oldDatabase == null)
                        {
                            //No match- re-throw exception.
                            throw;
                        }
                    }
                    else
                    {
                        // Failures whose inner exception is not an SmoException are never treated
                        // as "already attached" and go straight to the outer handler.
                        throw;
                    }
                }


                bool goodResult = false;
                try
                {
                    if (oldDatabase == null)
                    {
                        oldDatabase = this.server.Databases[tempDatabase];
                    }

                    goodResult = this.scriptDatabase_Base(oldDatabase, scriptFilePath, batchSeparator,
                        CopyDefaults, CopyRules,
                        CopyStoredProcedures, CopyTables,
                        CopyTriggers, CopyUDDTs, CopyViews,
                        CopyFunctions, CopyExtendedProps, SchemaQualify,
                        SQL2000Compatible, outputUnicode, databaseFilePath);
                }
                finally
                {
                    // Runs whether scripting succeeded or threw, so a temporary attach is not left
                    // behind on the server; a reused database is left untouched.
                    if (doDetach)
                    {
                        this.server.DetachDatabase(tempDatabase, false);
                    }
                }

                return goodResult;
            }
            catch (Exception exc)
            {
                this.StoreExceptionDetails("ScriptFromMDF", "Scripting MDF file: " + databaseFilePath, exc);
                return false;
            }
        }

        #region IDatabaseScripterPlugin Members

        /// <summary>
        /// Return a version string format indicating where this code is
        /// in the lib version history.
        /// </summary>
        public string GetThisLibVersionInfo()
        {
            return LIB_VERSION_INFO;
        } 

        /// <summary>
        /// Disconnect from the server.
        /// </summary>
        public void DisconnectDB()
        {
            ClearExceptionText();
            // Repeated calls are harmless, since the connection is cleared after the first
            // disconnect.
            if (this.sc != null)
            {
                this.sc.Disconnect();
                this.sc = null;
            }
        }

        /// <summary>
        /// Set degree of login security:
        /// 	loginSecureValue
        /// 		TRUE:  Do not supply username or password.
        /// 		FALSE: Supply username and password.
        /// </summary>
        public void SetLoginSecure(bool loginSecureValue)
        {
            ClearExceptionText();

            this.loginSecure = loginSecureValue;
        }

        /// <summary>
        /// New in 2.0: Set login timeout value as in 
        /// http://www.codeproject.com/useritems/
        /// ConnectTimeout__by_RPC.asp
        /// </summary>
        public void SetLoginTimeout(int loginTimeoutValue)
        {
            ClearExceptionText();

            this.loginTimeout = loginTimeoutValue;
        }

        /// <summary>
        /// Refresh the SQL list by re-scanning.
        /// </summary>
        public void RefreshSqlServerList()
        {
            ClearExceptionText();
            try
            {
                // On failure the previous server list is kept, so the count and item calls keep
                // returning the old results.
                this._serversTable = SmoApplication.EnumAvailableSqlServers();
            }
            catch (Exception exc)
            {
                if (exc.InnerException == null)
                {
                    this.fullExceptionText = exc.Message;
                }
                else
                {
                    this.fullExceptionText = exc.Message + "; " + exc.InnerException.Message;
                }
            }
        }

        /// <summary>
        /// Get count of items in SQL server list.
        /// </summary>
        public int GetSqlServerListCount()
        {
            if (this._serversTable == null)
            {
                return 0;
            }
            else
            {
                return this._serversTable.Rows.Count;
            }
        }

        /// <summary>
        /// Get an item from the server list.
        /// </summary>
        public string GetSqlServerItem(int index)
        {
            if (this._serversTable == null)
            {
                return "";
            }
            else
                if (index >= 0 && index < this._serversTable.Rows.Count)
            {
                DataRow row = this._serversTable.Rows[index];
                return (string)row["Name"];
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Test to see if SMO library is available.
        /// </summary>
        public bool IsSmoAvailable()
        {
            ClearExceptionText();
            try
            {
                // Constructing a Server loads the SMO assembly, so failure here means the library
                // cannot be used.
                new Server();
                return true;
            }
            catch (Exception exc)
            {
                this.fullExceptionText = exc.Message;
                return false;
            }
        }

        /// <summary>
        /// Get a version string that this library understands.
        /// </summary>
        public string GetVersionFromVersionText(string versionText)
        {
            //Expecting:  Microsoft SQL Server 2005 - 9.00.2047.00 (X64)
            //Or:  Microsoft SQL Server 2008R2 - 10.50.1600.1 (x64)

            string productName = "Microsoft SQL Server";
            // The text must begin with the prefix exactly; any leading text gives "".
            if (versionText.IndexOf(productName) == 0)
            {
                string rem = versionText.Substring(productName.Length).Trim();
                // The token after the prefix must be followed by a space; a bare "Microsoft SQL
                // Server 2008" with nothing after yields "".
                int spaceInd = rem.IndexOf(" ");
                if (spaceInd >= 0)
                {
                    string version = rem.Substring(0, spaceInd);

                    // Accepts both product years and major.minor numbers, e.g. "10.50" maps to
                    // "sv2008R2"; other tokens, such as "2008R2", return "".
                    if ((version == "2008") || (version == "2005"))
                    {
                        return "sv" + version;
                    }
                    else if (version == "10.50")
                    {
                        return "sv2008R2";
                    }
                    else if (version == "10.0")
                    {
                        return "sv2008";
                    }
                    else if ((version == "9.0") || (version == "9.00"))
                    {
                        return "sv2005";
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Get a comma-delimited string indicating versions implemented by
        /// this plugin, e.g. "sv2000,sv70,sv65".  Don't need to be restrictive.
        /// </summary>
        public string GetCompatVersionsText(string versionText)
        {
            // Each version found also brings in every older version it implies, e.g. "sv2005"
            // expands to "sv2005,sv2000,sv70,sv65"; ensureVersionInList is used so repeats across
            // items are not added twice.
            List<string> versions = this.getVersionsFromText(versionText);
            List<string> newVersions = new List<string>();
            newVersions.AddRange(versions);

            foreach (string item in versions)
            {
                if (item == "sv2008R2")
                {
                    this.ensureVersionInList(newVersions, "sv2008");
                    this.ensureVersionInList(newVersions, "sv2005");
                    this.ensureVersionInList(newVersions, "sv2000");
                    this.ensureVersionInList(newVersions, "sv70");
                    this.ensureVersionInList(newVersions, "sv65");
                }
                if (item == "sv2008")
                {
                    this.ensureVersionInList(newVersions, "sv2005");
                    this.ensureVersionInList(newVersions, "sv2000");
                    this.ensureVersionInList(newVersions, "sv70");
                    this.ensureVersionInList(newVersions, "sv65");
                }
                if (item == "sv2005")
                {
                    this.ensureVersionInList(newVersions, "sv2000");
                    this.ensureVersionInList(newVersions, "sv70");
                    this.ensureVersionInList(newVersions, "sv65");
                }
                if (item == "sv2000")
                {
                    this.ensureVersionInList(newVersions, "sv70");
                    this.ensureVersionInList(newVersions, "sv65");
                }
                if (item == "sv70")
                {
                    this.ensureVersionInList(newVersions, "sv65");
                }
            }

            return getVersionTextFromList(newVersions);
        }

        /// <summary>
        /// Return version "sv2008R2", the SQL Server client components
        /// this library is built on.
        /// </summary>
        public string GetClientLibraryVersion()
        {
            return "sv2008R2";
        }

        #endregion

        #region IDatabaseScripterPlugin Members


        string IDatabaseScripterPlugin.GetConnectionExceptionText()
        {
            return base.GetConnectionExceptionText();
        }

        string IDatabaseScripterPlugin.GetConnectionInnerExceptionText()
        {
            return base.GetConnectionInnerExceptionText();
        }

        #endregion
    }

}
