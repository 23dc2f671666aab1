using System;

namespace Calsavio.SqlMatcher.Interfaces
{
    /// <summary>
    /// Error state that the host reads after a call has failed.
    /// </summary>
    public interface IProvidesErrorInfo
    {
        /// <summary>
        /// The text of the last error; empty when there is none.
        /// </summary>
        String ErrorMessage { get; }

        /// <summary>
        /// The text of the last error's inner exception, where one was kept.
        /// </summary>
        String InnerErrorMessage { get; }

        /// <summary>
        /// Clears the error and inner error texts.
        /// </summary>
        void ClearErrorMessage();

        /// <summary>
        /// Tells whether an error text is held.
        /// </summary>
        Boolean ErrorOccurred();
    }
}
