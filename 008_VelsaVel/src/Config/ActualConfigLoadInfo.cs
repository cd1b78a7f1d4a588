/*
 * Records how one configuration load went: the app config file name and whether it existed,
 * whether the registry key existed, and any registry error text.
 */
using VelsaVel.Config;

#nullable enable

namespace VelsaVel.Config
{
	public class ActualConfigLoadInfo
	{
		/// <summary>
		/// The constructor is internal, so only this assembly creates instances.
		/// </summary>
		internal ActualConfigLoadInfo(
			string appConfigFileName,
			bool   appConfigFileExists,
			bool   registryKeyExists,
			string? registryError
		)
		{
			this.AppConfigFileName  = appConfigFileName;
			this.AppConfigFileExists    = appConfigFileExists;
			this.RegistryKeyExists      = registryKeyExists;
			this.RegistryError          = registryError;
		}

		public string   AppConfigFileName { get; }
		public bool     AppConfigFileExists { get; }
		public bool     RegistryKeyExists { get; }
		public string?  RegistryError { get; }
	}//end class ActualConfigLoadInfo;

}//end namespace
