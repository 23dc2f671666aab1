// Stand-in for the ConnectionFailureException of SQL Server Management Objects (SMO), written
// from the scripter plugins' calls; no SQL Server can run here.
using System;

namespace Microsoft.SqlServer.Management.Common
{
    /// <summary>
    /// Thrown when a ServerConnection cannot reach its server instance.
    /// </summary>
    public class ConnectionFailureException : Exception
    {
        public ConnectionFailureException(string message)
            : base(message)
        {
        }
    }
}
