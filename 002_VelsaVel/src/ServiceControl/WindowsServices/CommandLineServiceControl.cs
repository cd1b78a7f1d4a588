/*
 * Changes a Windows service's run state or startup type by running sc.exe from the system
 * directory with the runas verb, which requests UAC elevation. Public methods build an sc argument
 * string around the quoted service name. The process is started and disposed without waiting, so
 * sc's exit code never reaches the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using ExhaustiveMatching;
using Meldanor.Utility;

namespace VelsaVel.ServiceControl.WindowsServices
{
	/// <summary>
	/// Controls Windows services. Should only be used for Windows services that are launchable/controllable via the `sc` command-line utility.
	/// Issue: Can only use within the same user account. Can't change startup settings for non-interactive accounts like `NT AUTHORITY\LOCAL SERVICE`.
	/// </summary>
	public static class CommandLineServiceControl
	{
		public static void StartService(string serviceName)
		{
			RunSCWithUacPrompt("start {0}".FmtInv(QuoteArgument(serviceName)));
		}

		public static void StopService(string serviceName)
		{
			RunSCWithUacPrompt("stop {0}".FmtInv(QuoteArgument(serviceName)));
		}

		public static void SetServiceStartup(string serviceName, CommandLineServiceStart start)
		{
			var startArg = GetStartArg(start);
			// sc expects the startup value as its own token after "start=", hence the space. For
			// example, DelayedAuto with the name MySvc gives: config "MySvc" start= delayed-auto.
			RunSCWithUacPrompt("config {0} start= {1}".FmtInv(QuoteArgument(serviceName), startArg));
		}

		private static string QuoteArgument(string value)
		{
			// Null becomes an empty quoted name and inner double quotes are backslash-escaped, so
			// my"svc becomes "my\"svc".
			return "\"" + (value ?? string.Empty).Replace("\"", "\\\"") + "\"";
		}

		private static string GetStartArg(CommandLineServiceStart value)
		{
			// Values outside the six named members, such as a cast integer, throw instead of
			// reaching sc.
			return value switch
			{
				CommandLineServiceStart.Boot => "boot",
				CommandLineServiceStart.System => "system",
				CommandLineServiceStart.Auto => "auto",
				CommandLineServiceStart.Demand => "demand",
				CommandLineServiceStart.Disabled => "disabled",
				CommandLineServiceStart.DelayedAuto => "delayed-auto",
				_ => throw ExhaustiveMatch.Failed(value)
			};
		}

		private static void RunSCWithUacPrompt(string args)
		{
			var scPath = Path.Combine(Environment.SystemDirectory, "sc.exe");
			RunWithUacPrompt(scPath, args);
		}

		private static void RunWithUacPrompt(string exePath, string args)
		{
			using var scProcess = new Process();
			scProcess.StartInfo = CreateElevatedProcessStartInfo(exePath, args);

			if (!scProcess.Start())
			{
				throw new InvalidOperationException("Failed to start process \"{0}\" with args \"{1}\".".FmtInv(exePath, args));
			}
		}

		private static ProcessStartInfo CreateElevatedProcessStartInfo(string executablePath, string args)
		{
			// Shell execute must be on for the runas verb to apply; without it the process would
			// start unelevated.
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
