// Stand-in for the ScriptingOptions of SQL Server Management Objects (SMO), written from the
// scripter plugins' calls; no SQL Server can run here. Of these options only Indexes changes
// what a Transfer scripts from SQLite; the others are held as set.
using System;
using System.Text;

namespace Microsoft.SqlServer.Management.Smo
{
    /// <summary>
    /// How a Transfer scripts its objects.
    /// </summary>
    public class ScriptingOptions
    {
        private ServerVersion targetServerVersion;

        public bool WithDependencies { get; set; }

        public Encoding Encoding { get; set; }

        public bool ExtendedProperties { get; set; }

        public bool IncludeIfNotExists { get; set; }

        public bool DriAll { get; set; }

        public bool DriAllConstraints { get; set; }

        public bool DriAllKeys { get; set; }

        public bool DriChecks { get; set; }

        public bool DriClustered { get; set; }

        public bool DriDefaults { get; set; }

        public bool DriForeignKeys { get; set; }

        public bool DriIncludeSystemNames { get; set; }

        public bool DriIndexes { get; set; }

        public bool DriNonClustered { get; set; }

        public bool DriPrimaryKey { get; set; }

        public bool DriUniqueKeys { get; set; }

        public bool DriWithNoCheck { get; set; }

        public bool Bindings { get; set; }

        public bool ClusteredIndexes { get; set; }

        /// <summary>
        /// Whether the indexes of scripted tables are scripted too.
        /// </summary>
        public bool Indexes { get; set; }

        public bool NonClusteredIndexes { get; set; }

        public bool Triggers { get; set; }

        public bool Default { get; set; }

        public bool FullTextCatalogs { get; set; }

        public bool FullTextIndexes { get; set; }

        public bool SchemaQualify { get; set; }

        public bool SchemaQualifyForeignKeysReferences { get; set; }

        public bool XmlIndexes { get; set; }

        public bool TimestampToBinary { get; set; }

        public void SetTargetServerVersion(ServerVersion version)
        {
            this.targetServerVersion = version;
        }
    }

    /// <summary>
    /// A server version to script for.
    /// </summary>
    public class ServerVersion
    {
        private readonly int major;
        private readonly int minor;

        public ServerVersion(int major, int minor)
        {
            this.major = major;
            this.minor = minor;
        }
    }
}
