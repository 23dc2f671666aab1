using System;

namespace Calsavio.SqlMatcher.Interfaces
{
    /// <summary>
    /// What every plugin that the host loads offers: how it is shown, and whether it can run.
    /// </summary>
    public interface ISqlMatcherPlugin
    {
        /// <summary>
        /// The text shown for the plugin in the host.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// The plugin category, e.g. "Database Scripter".
        /// </summary>
        string Category { get; }

        /// <summary>
        /// The sort order of the plugin in the host's selection list.
        /// </summary>
        double Sequence { get; }

        /// <summary>
        /// Whether the plugin can run on this platform; set by Initialize.
        /// </summary>
        bool Active { get; }

        /// <summary>
        /// Checks that what the plugin needs is available and sets Active.
        /// </summary>
        void Initialize();
    }
}
