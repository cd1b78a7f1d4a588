using System.Diagnostics;
using System.IO;
using Sfcd.Utility;

namespace VelsaVel.Services.ServiceControl
{
    /// <summary>
    /// Maintains a Windows Service state, including an installed service, using the command line
    /// <c>sc.exe</c> executable. This class allows the start up mode of the Windows Service to be
    /// configured as "delayed automatic".
    /// </summary>
    public static class CommandLineServiceControl
    {
        /// <summary>
        /// Each call raises a UAC prompt and returns once sc.exe has been launched, without waiting
        /// for it to finish or checking its exit code.
        /// </summary>
        public static void StartService(string serviceName) => RunSCWithUacPrompt("start {0}".FmtInv(QuoteArg(serviceName)));

        public static void StopService(string serviceName) => RunSCWithUacPrompt("stop {0}".FmtInv(QuoteArg(serviceName)));

        public static void SetServiceStartup(string serviceName, CommandLineServiceStart start)
        {
            string startArg = GetStartArg(start);
            // sc.exe parses "start=" and its value as separate tokens, so omitting the space makes
            // it reject the command.
            RunSCWithUacPrompt("config {0} start= {1}".FmtInv(QuoteArg(serviceName), startArg)); // A space must follow the "=".
        }

        /// <summary>
        /// Wraps a value in double quotes so that it is passed to <c>sc.exe</c> as a single argument.
        /// </summary>
        private static string QuoteArg(string? value) => "\"" + (value ?? string.Empty).Replace("\"", string.Empty) + "\"";

        private static string GetStartArg(CommandLineServiceStart value)
        {
            switch (value)
            {
                case CommandLineServiceStart.Boot: return "boot";
                case CommandLineServiceStart.System: return "system";
                case CommandLineServiceStart.Auto: return "auto";
                case CommandLineServiceStart.Demand: return "demand";
                case CommandLineServiceStart.Disabled: return "disabled";
                case CommandLineServiceStart.DelayedAuto: return "delayed-auto";
                default:
                    // Any value not listed, such as an undefined cast integer, throws.
                    throw ExhaustiveMatching.ExhaustiveMatch.Failed(value);
            }
        }

        private static void RunSCWithUacPrompt(string args)
        {
            // The full system-directory path is used so that any other sc.exe on the search path
            // is not the one run.
            string scPath = Path.Combine(Environment.SystemDirectory, "sc.exe");
            RunWithUacPrompt(scPath, args);
        }

        /// <summary>
        /// Raises the UAC elevation prompt to run as a different user.
        /// </summary>
        private static void RunWithUacPrompt(string exePath, string args)
        {
            using (Process process = new Process())
            {
                process.StartInfo = CreateElevatedProcessStartInfo(exePath, args);

                // With shell execute, the user declining the UAC prompt throws a Win32Exception
                // from Start rather than returning false.
                if (!process.Start())
                    throw new InvalidOperationException("Failed to start process \"{0}\" with args \"{1}\".".FmtInv(exePath, args));
            }
        }

        private static ProcessStartInfo CreateElevatedProcessStartInfo(string executablePath, string args)
        {
            return new ProcessStartInfo
            {
                UseShellExecute = true,
                FileName = executablePath ?? throw new ArgumentNullException(nameof(executablePath)),
                Arguments = args,
                Verb = "runas",
            };
        }
    }
}
