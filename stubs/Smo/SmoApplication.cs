// Stand-in for the SmoApplication of SQL Server Management Objects (SMO), written from the
// scripter plugins' calls; no SQL Server can run here, and a server instance is a folder of
// SQLite *.mdf files.
using System;
using System.Data;
using System.IO;
using System.Linq;

namespace Microsoft.SqlServer.Management.Smo
{
    public static class SmoApplication
    {
        /// <summary>
        /// A table with a Name column: one row for each folder directly under the current folder
        /// that holds at least one *.mdf file, named as a ServerConnection takes it.
        /// </summary>
        public static DataTable EnumAvailableSqlServers()
        {
            DataTable servers = new DataTable();
            servers.Columns.Add("Name", typeof(string));
            foreach (string folder in Directory.GetDirectories(".").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                if (Directory.EnumerateFiles(folder, "*.mdf").Any())
                {
                    servers.Rows.Add(Path.GetFileName(folder));
                }
            }
            return servers;
        }
    }
}
