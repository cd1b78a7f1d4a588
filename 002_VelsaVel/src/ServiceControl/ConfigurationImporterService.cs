/*
 * Builds an ActualConfig from an existing installation and pairs it with a message for the user.
 * Each import method asks the injected locator for an installation directory, tries a primary
 * source first and then the folder of the running executable, and loads configuration from the
 * executable found there. On every path Message is set, but Config is null whenever nothing usable
 * was loaded, so callers must check Config before using it.
 */
using System;
using VelsaVel.Config;
using Sfcd.Utility;

namespace VelsaVel.ServiceControl
{
    public class ConfigurationImporterService : IConfigurationImporterService
    {
        private readonly IExistingInstallationLocatorService existingInstallationLocator;

        /// <summary>
        /// A null locator throws here, so the import methods can call it without further checks.
        /// </summary>
        public ConfigurationImporterService( IExistingInstallationLocatorService existingInstallationLocator )
        {
            this.existingInstallationLocator = existingInstallationLocator ?? throw new ArgumentNullException( nameof( existingInstallationLocator ) );
        }

        public ActualConfigWithLoadMessage ImportFromVelsaVelDesktop()
        {
            // Prefers the install location recorded under the registry and falls back to the
            // folder holding the running executable.
            ExistingInstallationInfo existingInstallation =
                this.existingInstallationLocator.GetExistingInstallationInfoFromMsiInstallDir()
                ?? this.existingInstallationLocator.GetExistingInstallationInfoFromCurrentExecutable();

            if ( existingInstallation == null )
                return new ActualConfigWithLoadMessage( null, "Could not detect VelsaVel.exe installation." );

            ActualConfig config = ActualConfig.LoadFromExe( existingInstallation.VelsaVelExe.FullName, allowRegistry: true );

            // Import succeeds only when load info was recorded and the .exe.config file existed; a
            // null LastLoadInfo counts as false. For a config file name F with the registry key
            // present, the message ends with loaded from "F" and the registry.
            if ( config.LastLoadInfo?.AppConfigFileExists ?? false )
            {
                ActualConfig actualConfig = config;
                string message = $"DALREVO Connector Desktop configuration loaded from \"{actualConfig.LastLoadInfo.AppConfigFileName}\"";
                if ( actualConfig.LastLoadInfo.RegistryKeyExists )
                    message += " and the registry.";
                else
                    message += " without using the registry.";

                return new ActualConfigWithLoadMessage( actualConfig, message );
            }
            else
            {
                return new ActualConfigWithLoadMessage( null, $"DALREVO Connector Desktop located in \"{existingInstallation.VelsaVelExe.FullName}\" but no .config file was detected." );
            }
        }

        public ActualConfigWithLoadMessage ImportFromVelsaVelServiceXml()
        {
            // Looks up the Windows service registered under ServiceValues.ServiceName first. With
            // ExistingInstallationLocatorService, a registration that exists but is not OK throws
            // instead of reaching the executable-folder lookup.
            ExistingInstallationInfo existingInstallation =
                this.existingInstallationLocator.GetExistingInstallationInfoFromServiceRegistration( ServiceValues.ServiceName )
                ?? this.existingInstallationLocator.GetExistingInstallationInfoFromCurrentExecutable();

            if ( existingInstallation == null )
                return new ActualConfigWithLoadMessage( null, "Could not detect VelsaVel.Service.exe installation." );

            ServiceActualConfig serviceConfig = ServiceConfigUtility.LoadServiceActualConfigFromLegacyAppConfig( existingInstallation.VelsaVelServiceExe.FullName );
            // A null result from the legacy loader means no usable app config was found, so Config
            // is returned as null.
            if ( serviceConfig != null )
            {
                return new ActualConfigWithLoadMessage( serviceConfig.ToActualConfig(), $"DALREVO Connector Service legacy configuration loaded from \"{existingInstallation.VelsaVelServiceExe.FullName}\"" );
            }
            else
            {
                return new ActualConfigWithLoadMessage( null, $"DALREVO Connector Service legacy configuration loaded from \"{existingInstallation.VelsaVelServiceExe.FullName}\" but no .config file was detected." );
            }

        }
    }
}
