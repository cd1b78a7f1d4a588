using Meldanor.Utility;

using System;
using System.IO;
using System.Linq;

namespace VelsaVel;

public class VelsaVelCommandLineArgs
{
    // Values are case-insensitive.
    private const string CLI_FLAG_SHOWSETTINGS = "--show-settings";
    private const string CLI_FLAG_EXPORTSQL = "--export-sql";

    /// <summary>
    /// With no arguments, both properties keep their defaults: false and null.
    /// </summary>
    internal VelsaVelCommandLineArgs(string[]? args)
    {
        if (args is null || args.Length == 0) return;

        // Matching is exact apart from case, so "--show-settings=x" does not count.
        this.ShowSettingsOnStartup = args.Any(a => CLI_FLAG_SHOWSETTINGS.EqualsIns(a));
        this.ExportSqlTo = TryGetExportSqlFlag(args);
    }


    public bool ShowSettingsOnStartup { get; }

    public DirectoryInfo? ExportSqlTo { get; }


    #region Private static methods

    /// <remarks>
    /// Returning a NonNull <see cref="DirectoryInfo"/> implies that the app itself should close
    /// after doing the stuff meant to be done via the given cmdline. Meaning it caused the
    /// '<paramref name="args"/>' to contain the "<see cref="CLI_FLAG_EXPORTSQL"/>" flag.
    ///<br/>
    /// Furthermore, a non-null return value represents the supplied output directory
    /// that the overall app itself wants the SQL output to be saved to.
    ///</remarks>
    private static DirectoryInfo? TryGetExportSqlFlag(string[] args)
    {
        int IndexOfFlag = -1;
        for (int i = 0; i < args.Length; i++)
        {
            string current = args[i];
            if (CLI_FLAG_EXPORTSQL.EqualsIns(current))
            {
                IndexOfFlag = i;
                break;
            }
        }
        if (IndexOfFlag == -1) return null;

        int argIndex = IndexOfFlag + 1;

        // A flag with nothing after it exports to the current directory.
        if (argIndex >= args.Length)
            return new DirectoryInfo(Environment.CurrentDirectory);

        string arg = args[argIndex];

        //if we think the next value is one of the other flags, throw it back
        if (CLI_FLAG_SHOWSETTINGS.EqualsIns(arg)) return new DirectoryInfo(Environment.CurrentDirectory);

        //supporting "." for maximum user flexibility.
        if (arg == ".") return new DirectoryInfo(Environment.CurrentDirectory);

        // The directory need not exist here; DirectoryInfo only checks that the path is well
        // formed.
        try
        {
            return new DirectoryInfo(arg);
        }
        catch (Exception ex) when
        (
            ex is IOException || //could be from dir not exists, or the path's malformed
            ex is ArgumentException || //path is invalid (invalid chars)
            ex is FormatException || //path is invalid
            ex is System.Security.SecurityException //lacking perms
        )
        {
            Console.WriteLine($"Invalid --export-sql output directory argument: {ex.Message} ({ex.GetType().FullName})");
            Console.WriteLine();
            Console.WriteLine(ex.ToString());
            // Exits the process with code 1. The return after it only satisfies the compiler.
            Environment.Exit(1);
            return null;
        }
    }

    #endregion
}
