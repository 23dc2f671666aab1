using System;

namespace Calsavio.SqlMatcher.Interfaces
{
    /// <summary>
    /// Debug text that the host reads, e.g. how far a connection got.
    /// </summary>
    public interface IProvidesDebugInfo
    {
        /// <summary>
        /// The debug text, prefixed with the plugin's class name.
        /// </summary>
        String DebugMessage { get; }

        /// <summary>
        /// Clears the debug text.
        /// </summary>
        void ClearDebugMessage();
    }
}
