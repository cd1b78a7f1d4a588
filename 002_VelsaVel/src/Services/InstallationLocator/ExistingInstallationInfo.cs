/*
 * Describes an installation by the fixed file names expected in its directory, building every path
 * once in the constructor. The FileInfo objects only hold paths: nothing here checks that the
 * directory or any file exists.
 */
using System;
using System.IO;

namespace VelsaVel.Services.InstallationLocator;

public class ExistingInstallationInfo
{
	/// <summary>
	/// Internal, so only code in this assembly (such as ExistingInstallationLocatorService) creates
	/// instances; a null directory throws before any path is built.
	/// </summary>
	internal ExistingInstallationInfo(DirectoryInfo installationDirectory)
	{
		InstallationDirectory = installationDirectory ?? throw new ArgumentNullException(nameof(installationDirectory));

		var idirPath = installationDirectory.FullName;
		VelsaVelExe = new FileInfo(Path.Combine(idirPath, "VelsaVel.exe"));
		VelsaVelExeAppConfig = new FileInfo(Path.Combine(idirPath, "VelsaVel.exe.config"));
		VelsaVelServiceExe = new FileInfo(Path.Combine(idirPath, "VelsaVel.Service.exe"));
		VelsaVelServiceExeAppConfig = new FileInfo(Path.Combine(idirPath, "VelsaVel.Service.exe.config"));
		VelsaVelServiceConfigurationJson = new FileInfo(Path.Combine(idirPath, "VelsaVelServiceConfiguration.json"));
	}

	public DirectoryInfo InstallationDirectory { get; }
	public FileInfo VelsaVelExe { get; }
	public FileInfo VelsaVelExeAppConfig { get; }
	public FileInfo VelsaVelServiceExe { get; }
	public FileInfo VelsaVelServiceExeAppConfig { get; }
	public FileInfo VelsaVelServiceConfigurationJson { get; }
}
