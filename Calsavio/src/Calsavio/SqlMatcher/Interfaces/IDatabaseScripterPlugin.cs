using System;

namespace Calsavio.SqlMatcher.Interfaces
{
    /// <summary>
    /// A plugin that connects to a database server, lists its servers and databases, and
    /// scripts a database or a detached database file into a SQL script. A method that fails
    /// returns false, 0 or "" and leaves its error in the plugin's IProvidesErrorInfo.
    /// </summary>
    public interface IDatabaseScripterPlugin : ISqlMatcherPlugin
    {
        /// <summary>
        /// Connects to a server; login and password come encoded from the host.
        /// </summary>
        bool ConnectDB(string serverName, string loginParam, string passwordParam);

        /// <summary>
        /// Clears all exception texts.
        /// </summary>
        void ClearExceptionText();

        /// <summary>
        /// The version text of the connected server.
        /// </summary>
        string GetVersionString();

        /// <summary>
        /// The number of databases on the connected server.
        /// </summary>
        int GetDatabaseListCount();

        /// <summary>
        /// The name of the database at index.
        /// </summary>
        string GetDatabaseListItem(int index);

        /// <summary>
        /// Scripts a database of the connected server into scriptFilePath.
        /// </summary>
        bool ScriptDatabase(string databaseName, string scriptFilePath, string batchSeparator,
            bool CopyDefaults, bool CopyRules,
            bool CopyStoredProcedures, bool CopyTables,
            bool CopyTriggers, bool CopyUDDTs, bool CopyViews,
            bool CopyFunctions, bool CopyExtendedProps, bool SchemaQualify,
            bool SQL2000Compatible, bool outputUnicode);

        /// <summary>
        /// Scripts a database file into scriptFilePath through serverInstance.
        /// </summary>
        bool ScriptFromMDF(string serverInstance, string databaseFilePath,
            string scriptFilePath, string batchSeparator,
            bool CopyDefaults, bool CopyRules,
            bool CopyStoredProcedures, bool CopyTables,
            bool CopyTriggers, bool CopyUDDTs, bool CopyViews,
            bool CopyFunctions, bool CopyExtendedProps, bool SchemaQualify,
            bool SQL2000Compatible, bool outputUnicode);

        /// <summary>
        /// Where this library stands in the library version history.
        /// </summary>
        string GetThisLibVersionInfo();

        /// <summary>
        /// Closes the connection made by ConnectDB.
        /// </summary>
        void DisconnectDB();

        /// <summary>
        /// True: connect without login and password; false: send them.
        /// </summary>
        void SetLoginSecure(bool loginSecureValue);

        /// <summary>
        /// Sets the login timeout in seconds.
        /// </summary>
        void SetLoginTimeout(int loginTimeoutValue);

        /// <summary>
        /// Scans again for available servers.
        /// </summary>
        void RefreshSqlServerList();

        /// <summary>
        /// The number of servers found by the last scan.
        /// </summary>
        int GetSqlServerListCount();

        /// <summary>
        /// The name of the server at index, or "" when out of range.
        /// </summary>
        string GetSqlServerItem(int index);

        /// <summary>
        /// Whether the SMO library can be loaded.
        /// </summary>
        bool IsSmoAvailable();

        /// <summary>
        /// Maps a server version text to a version tag such as "sv2008".
        /// </summary>
        string GetVersionFromVersionText(string versionText);

        /// <summary>
        /// Expands a list of version tags with the older versions that each implies.
        /// </summary>
        string GetCompatVersionsText(string versionText);

        /// <summary>
        /// The version tag of the client library this plugin is built on.
        /// </summary>
        string GetClientLibraryVersion();

        /// <summary>
        /// The text of the last connection exception.
        /// </summary>
        String GetConnectionExceptionText();

        /// <summary>
        /// The text of the last connection exception's inner exception.
        /// </summary>
        String GetConnectionInnerExceptionText();
    }
}
