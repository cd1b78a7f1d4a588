/*
 * Declares two configuration imports, each returning an ActualConfigWithLoadMessage.
 */
namespace VelsaVel.ServiceControl
{
	public interface IConfigurationImporterService
	{
		ActualConfigWithLoadMessage ImportFromVelsaVelDesktop();

		ActualConfigWithLoadMessage ImportFromVelsaVelServiceXml();
	}
}
