// Stand-in for the exceptions of SQL Server Management Objects (SMO), written from the scripter
// plugins' calls; no SQL Server can run here.
using System;

namespace Microsoft.SqlServer.Management.Smo
{
    /// <summary>
    /// An error that the server reports.
    /// </summary>
    public class SmoException : Exception
    {
        public SmoException(string message)
            : base(message)
        {
        }

        public SmoException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// A server operation that failed; the cause is the inner exception.
    /// </summary>
    public class FailedOperationException : SmoException
    {
        public FailedOperationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
