/*
 * Declares three ways to get ExistingInstallationInfo: from a named service registration, the
 * current executable, or the MSI install directory.
 */
namespace VelsaVel.ServiceControl
{
	public interface IExistingInstallationLocatorService
	{
		ExistingInstallationInfo GetExistingInstallationInfoFromServiceRegistration(string serviceName);
		ExistingInstallationInfo GetExistingInstallationInfoFromCurrentExecutable();
		ExistingInstallationInfo GetExistingInstallationInfoFromMsiInstallDir();
	}
}
