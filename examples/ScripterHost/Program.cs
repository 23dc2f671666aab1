/*
 * Runs one command-line command against a scripter plugin. Main builds a 2008R2 or 2011 plugin
 * from the first argument, calls Initialize, then dispatches on the command name and its argument
 * count. Each command calls the IDatabaseScripterPlugin methods in the order they need, connecting
 * before it lists or scripts and disconnecting after a successful run. On a failed call, Fail
 * prints the plugin's error, connection and debug texts. The exit code is 0 for success, 1 for a
 * failed plugin call and 2 for bad usage.
 */
using System;
using Calsavio.SqlMatcher.Interfaces;
using Calsavio.SqlMatcher.Plugin;
using SMP_SqlServer2011;

namespace ScripterHost
{
    /// <summary>
    /// Does the part of the host program that loads the scripter plugins: creates one plugin,
    /// initializes it and runs one command through IDatabaseScripterPlugin.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Main accepts a command only with exactly as many arguments as listed here, because the
        /// argument count is part of its switch key.
        /// </summary>
        private const string Usage =
            "usage: ScripterHost 2008R2|2011 COMMAND\n" +
            "  info\n" +
            "  servers\n" +
            "  databases SERVER LOGIN PASSWORD\n" +
            "  script SERVER LOGIN PASSWORD DATABASE SCRIPTFILE\n" +
            "  mdf SERVER MDFFILE SCRIPTFILE\n" +
            "  version TEXT";

        public static int Main(string[] args)
        {
            IDatabaseScripterPlugin plugin = null;
            // Both checks need args.Length >= 2 so that args[1], the command, exists below. An
            // unknown first argument leaves plugin null, which prints the usage text and exits
            // with code 2.
            if (args.Length >= 2 && args[0] == "2008R2")
            {
                plugin = new Sql2008R2ScripterPlugin();
            }
            else if (args.Length >= 2 && args[0] == "2011")
            {
                plugin = new Sql2011ScripterPlugin();
            }
            if (plugin == null)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            // Initialize sets Active. Only info reports Active; the other commands run whatever
            // its value.
            plugin.Initialize();

            // The key joins the command with the count of arguments after it. For example,
            // {"2011","databases","srv","sa","pw"} gives "databases 3". A wrong count falls to
            // default.
            switch (args[1] + " " + (args.Length - 2))
            {
                case "info 0":
                    Console.WriteLine("Description: " + plugin.Description);
                    Console.WriteLine("Category: " + plugin.Category);
                    Console.WriteLine("Sequence: " + plugin.Sequence);
                    Console.WriteLine("Library version: " + plugin.GetThisLibVersionInfo());
                    Console.WriteLine("Client library version: " + plugin.GetClientLibraryVersion());
                    Console.WriteLine("Active: " + plugin.Active);
                    if (!plugin.Active)
                    {
                        Console.WriteLine("ErrorMessage: " + ((IProvidesErrorInfo)plugin).ErrorMessage);
                    }
                    bool smoAvailable = plugin.IsSmoAvailable();
                    Console.WriteLine("SMO available: " + smoAvailable);
                    // The exit code is 0 only when SMO can be loaded; otherwise Fail prints the
                    // stored error texts.
                    return smoAvailable ? 0 : Fail(plugin);

                case "servers 0":
                    plugin.RefreshSqlServerList();
                    // RefreshSqlServerList returns nothing, so a failure can only be seen through
                    // the error state.
                    if (((IProvidesErrorInfo)plugin).ErrorOccurred())
                    {
                        return Fail(plugin);
                    }
                    for (int i = 0; i < plugin.GetSqlServerListCount(); i++)
                    {
                        Console.WriteLine(plugin.GetSqlServerItem(i));
                    }
                    return 0;

                case "databases 3":
                    if (!plugin.ConnectDB(args[2], args[3], args[4]))
                    {
                        return Fail(plugin);
                    }
                    Console.WriteLine(plugin.GetVersionString());
                    // The database list comes from the server that ConnectDB opened above.
                    for (int i = 0; i < plugin.GetDatabaseListCount(); i++)
                    {
                        Console.WriteLine(plugin.GetDatabaseListItem(i));
                    }
                    plugin.DisconnectDB();
                    return 0;

                case "script 5":
                    // The || operator short-circuits, so a failed ConnectDB skips ScriptDatabase.
                    // The ten true flags copy every object kind, extended properties and schema
                    // qualification; SQL2000Compatible and outputUnicode are false, and "GO"
                    // separates batches.
                    if (!plugin.ConnectDB(args[2], args[3], args[4])
                        || !plugin.ScriptDatabase(args[5], args[6], "GO",
                            true, true, true, true, true, true, true, true, true, true, false, false))
                    {
                        return Fail(plugin);
                    }
                    plugin.DisconnectDB();
                    return 0;

                case "mdf 3":
                    // There is no ConnectDB here, because ScriptFromMDF takes the server instance
                    // itself. It uses the same flags as script.
                    return plugin.ScriptFromMDF(args[2], args[3], args[4], "GO",
                        true, true, true, true, true, true, true, true, true, true, false, false) ? 0 : Fail(plugin);

                case "version 1":
                    // The tag from this call feeds GetCompatVersionsText, which adds the older
                    // versions it implies.
                    string version = plugin.GetVersionFromVersionText(args[2]);
                    Console.WriteLine(version);
                    Console.WriteLine(plugin.GetCompatVersionsText(version));
                    return 0;

                default:
                    Console.Error.WriteLine(Usage);
                    return 2;
            }
        }

        /// <summary>
        /// Prints what the plugin holds of its last failure and gives the exit code 1.
        /// </summary>
        private static int Fail(IDatabaseScripterPlugin plugin)
        {
            // These casts require the plugin to also implement IProvidesErrorInfo and
            // IProvidesDebugInfo; otherwise they throw InvalidCastException.
            IProvidesErrorInfo errorInfo = (IProvidesErrorInfo)plugin;
            Console.Error.WriteLine("ErrorMessage: " + errorInfo.ErrorMessage);
            Console.Error.WriteLine("InnerErrorMessage: " + errorInfo.InnerErrorMessage);
            Console.Error.WriteLine("Connection exception: " + plugin.GetConnectionExceptionText());
            Console.Error.WriteLine("Connection inner exception: " + plugin.GetConnectionInnerExceptionText());
            Console.Error.WriteLine("DebugMessage: " + ((IProvidesDebugInfo)plugin).DebugMessage);
            return 1;
        }
    }
}
