/*
 * Adds connection error text to the plugin base, plus helpers that turn semicolon-separated
 * version text into lists and back. setConnectionException writes both the connection fields and
 * the inherited error fields, so ErrorOccurred becomes true afterwards. Subclasses must implement
 * resetConnectionInfo.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace SMPluginBase
{
    public abstract class ScripterPluginBase : Calsavio.SqlMatcher.Plugin.PluginBase
    {
        protected String connectionExceptionText = "";
        protected String connectionInnerExceptionText = "";


        protected abstract void resetConnectionInfo();


        /// <summary>
        /// Only the direct inner exception's message is kept. When there is none, both inner fields
        /// are set to empty so earlier text does not remain.
        /// </summary>
        public void setConnectionException(Exception ex)
        {
            this.connectionExceptionText = ex.Message;
            this.fullExceptionText = ex.Message;
            if (ex.InnerException != null)
            {
                this.connectionInnerExceptionText = ex.InnerException.Message;
                this.innerExceptionText = ex.InnerException.Message;
            }
            else
            {
                this.connectionInnerExceptionText = "";
                this.innerExceptionText = "";
            }
        }


        public String GetConnectionExceptionText()
        {
            return this.connectionExceptionText;
        }

        public String GetConnectionInnerExceptionText()
        {
            return this.connectionInnerExceptionText;
        }


        /// <summary>
        /// Split keeps empty entries and duplicates, so "a;;b" gives three items and an empty
        /// string gives one empty item.
        /// </summary>
        protected List<String> getVersionsFromText(String versionText)
        {
            String[] versionArray = versionText.Split(';');
            List<String> versions = new List<String>();
            foreach(String v in versionArray)
            {
                versions.Add(v);
            }
            return versions;
        }


        protected String getVersionTextFromList(List<String> versions)
        {
            StringBuilder sb = new StringBuilder();
            foreach (String v in versions)
            {
                // The separator depends on the builder's length, not the position. So ["", "b"]
                // gives "b", not ";b", and round trips lose leading empty entries.
                if (sb.Length > 0)
                {
                    sb.Append(";");
                }
                sb.Append(v);
            }
            return sb.ToString();
        }


        protected void ensureVersionInList(List<String> newVersions, String version)
        { 
            if (!newVersions.Contains(version))
            {
                newVersions.Add(version);
            }
        }

        /// <summary>
        /// Records the message and always returns false. innerExceptionText keeps whatever it held
        /// before.
        /// </summary>
        protected Boolean handleMissingDatabase(string databaseName)
        {
            this.fullExceptionText = "Unable to find database '" + databaseName + "' on database server.";
            return false;
        }

    }
}
