using System;

namespace Calsavio.Library.COM
{
    /// <summary>
    /// Static functions for dealing with COM Delphi types
    /// </summary>
    public class DelphiComUtils
    {
        /// <summary>
        /// Convert the Delphi string parameter and decode it.
        /// A parameter starting with ':' has that marker removed; any other parameter is returned unchanged.
        /// </summary>
        /// <param name="param">The string parameter passed from a Delphi caller.</param>
        /// <returns>The decoded string.</returns>
        public static string DecodeStringParam(string param)
        {
            // A null param throws here. StartsWith(string) is culture-sensitive; only one leading
            // ':' is stripped, so "::x" becomes ":x".
            if (param.StartsWith(":"))
            {
                // For ":" alone this returns an empty string.
                return param.Substring(1);
            }
            else
            {
                return param;
            }
        }
    }
}
