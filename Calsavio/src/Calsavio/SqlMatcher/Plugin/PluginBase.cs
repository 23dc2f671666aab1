/*
 * Keeps a plugin's error and debug text for the error and debug interfaces. StoreExceptionDetails
 * flattens an exception chain into fullExceptionText. ErrorOccurred and ErrorMessage read that
 * text until ClearErrorMessage empties it.
 */
using System;
using Calsavio.SqlMatcher.Interfaces;

namespace Calsavio.SqlMatcher.Plugin
{
    public class PluginBase : IProvidesErrorInfo, IProvidesDebugInfo
    {
        protected String fullExceptionText = "";
        protected String innerExceptionText = "";
        protected String debugInfo = "";


        /// <summary>
        /// Follows at most five inner exceptions. For example, a chain of three gives the outer
        /// message, then inner1 and inner2 lines, then the method and stage in double angle
        /// brackets. innerExceptionText is not changed here.
        /// </summary>
        protected void StoreExceptionDetails(String methodName, String stage, Exception ex)
        {
            String innerText = "";
            Int32 i = 0;
            Exception checkEx = ex;
            innerText = ex.Message + " [" + ex.GetType().ToString() + "]";
            while (i < 5 && checkEx.InnerException != null)
            {
                i += 1;
                innerText += "\r\ninner" + i.ToString() + ": ";
                innerText += checkEx.InnerException.Message + " [" + checkEx.InnerException.GetType().ToString() + "]";
                checkEx = checkEx.InnerException;
            }
            this.fullExceptionText = innerText + " <<" + methodName + ";" + stage + ">>";
        }

        public String ErrorMessage
        {
            get { return this.fullExceptionText; }
        }

        public string InnerErrorMessage
        {
            get { return this.innerExceptionText; }
        }

        public void ClearErrorMessage()
        {
            this.fullExceptionText = "";
            this.innerExceptionText = "";
        }

        public Boolean ErrorOccurred()
        {
            // Any non-empty text counts as an error, so subclasses that set fullExceptionText
            // directly also mark a failure.
            return (this.fullExceptionText != "");
        }

        public String DebugMessage
        {
            get
            {                
                // The runtime type name comes first, so each subclass reports under its own name
                // even when debugInfo is empty.
                return this.GetType().Name + ": " + this.debugInfo;
            }            
        }

        public void ClearDebugMessage()
        {
            this.debugInfo = "";
        }

    }
}
