/*
 * Finds the directory of an existing installation in three ways: from the image path of a
 * registered Windows service, from the folder of the running assembly, or from the InstallLocation
 * value stored under HKLM. The not-found cases return null, which lets callers chain lookups with
 * ??.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security;
using Microsoft.Win32;
using VelsaVel.ServiceControl.WindowsServices;

namespace VelsaVel.ServiceControl
{
    public class ExistingInstallationLocatorService : IExistingInstallationLocatorService
    {
        public ExistingInstallationInfo GetExistingInstallationInfoFromServiceRegistration( string serviceName )
        {
            WindowsServiceRegistryEntry entry = WindowsServiceRegistry.GetServiceEntry( serviceName );

            // A missing service returns null. Any other status that is not OK throws
            // InvalidOperationException, with the status included in the message.
            if( entry.EntryStatus == WindowsServiceRegistryEntryStatus.NotFound )
                return null;
            if( entry.EntryStatus != WindowsServiceRegistryEntryStatus.OK )
                throw new InvalidOperationException( $"Could not load the \"{serviceName}\" service registration: EntryStatus == {entry.EntryStatus}" );

            return new ExistingInstallationInfo( entry.ImagePath.Directory );
        }

        public ExistingInstallationInfo GetExistingInstallationInfoFromCurrentExecutable()
        {
            // Always builds an instance, even when the folder holds neither executable.
            FileInfo currentExecutableFilePath = new FileInfo( Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName );
            return new ExistingInstallationInfo( currentExecutableFilePath.Directory );
        }

        public ExistingInstallationInfo GetExistingInstallationInfoFromMsiInstallDir()
        {
            // Opens the 32-bit registry view explicitly, so on a 64-bit system the key is read
            // from the WOW64 branch.
            using( RegistryKey hklm = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry32 ) )
            using( RegistryKey productRegistryKey = hklm.OpenSubKey( @"SOFTWARE\CydeVex\InstalledProducts\VelsaVel", false ) )
            {
                if( productRegistryKey == null ) return null;
                string installLocation = productRegistryKey.GetValue( "InstallLocation", null ) as string;
                if( installLocation != null )
                {
                    // Malformed, overlong or disallowed paths are turned into null instead of
                    // being thrown.
                    try
                    {
                        DirectoryInfo installationDirectory = new DirectoryInfo( installLocation );
                        return new ExistingInstallationInfo( installationDirectory );
                    }
                    catch( ArgumentException ) { return null; }
                    catch( PathTooLongException ) { return null; }
                    catch( SecurityException ) { return null; }

                }

                return null;
            }
        }

    }
}
