/*
 * Captures a snapshot of the service's installation and run status and tells callers which
 * operations are possible. WindowsServiceState stores the values it is given and derives the path
 * of the service configuration file from the executable's folder. Its Can properties forward to
 * extension methods on DalrevoWSStatus. Several of those methods compare enum values with < and
 * >=, so they depend on the declared numeric order of DalrevoWSStatus and change meaning if its
 * members are reordered.
 */
using System;
using System.IO;
using VelsaVel.Config;

namespace VelsaVel.ServiceControl
{
    public class WindowsServiceState
    {
        internal WindowsServiceState( String serviceName, DalrevoWSServiceExecutableStatus serviceExecutableStatus, FileInfo serviceExecutable, Boolean isRunAsAdmin, DalrevoWSStatus serviceStatus )
        {
            this.ServiceName = serviceName;
            this.ServiceExecutableStatus = serviceExecutableStatus;
            this.ServiceExecutable = serviceExecutable;
            this.IsRunAsAdmin = isRunAsAdmin;
            this.WSServiceStatus = serviceStatus;

            // With no executable, ServiceConfigurationFile stays null. An executable without a
            // parent directory throws ArgumentException.
            if( serviceExecutable != null )
            {
                if( serviceExecutable.Directory == null ) throw new ArgumentException( $"{nameof( serviceExecutable )}.Directory is null", nameof( serviceExecutable ) );

                DirectoryInfo dir = serviceExecutable.Directory;
                // The configuration file is expected beside the executable, under
                // ServiceConfigFile.DefaultFileName.
                this.ServiceConfigurationFile = new FileInfo( Path.Combine( dir.FullName, ServiceConfigFile.DefaultFileName ) );
            }
        }

        public String ServiceName { get; }
        public DalrevoWSServiceExecutableStatus ServiceExecutableStatus { get; }
        public FileInfo ServiceExecutable { get; }

        public Boolean IsRunAsAdmin { get; }

        public DalrevoWSStatus WSServiceStatus { get; }

        public FileInfo ServiceConfigurationFile { get; }

        /// <summary>
        /// Only the two Running states count as running. The Other_Other states count as neither
        /// running nor stopped.
        /// </summary>
        public Boolean IsRunning => this.WSServiceStatus.IsRunning();

        public Boolean CanEnable => this.WSServiceStatus.CanEnable();
        public Boolean CanDisable => this.WSServiceStatus.CanDisable();
        public Boolean CanStart => this.WSServiceStatus.CanStart();
        public Boolean CanStop => this.WSServiceStatus.CanStop();

        /// <summary>
        /// A range test on the enum order: every member declared at or after Installed_Disabled
        /// counts as configurable, and members declared before it do not.
        /// </summary>
        public Boolean CanConfigure => this.WSServiceStatus >= DalrevoWSStatus.Installed_Disabled;
    }

    public static class Extensions
    {
        /// <summary>
        /// Both read failures share one message and NotInstalled has its own. Any other status,
        /// including configurable ones, yields a diagnostic text such as state.WSServiceStatus ==
        /// DalrevoWSStatus.Installed_MarkedForDeletion.
        /// </summary>
        public static String GetCannotConfigureReason( this WindowsServiceState state )
        {
            if( state == null ) throw new ArgumentNullException( nameof( state ) );

            switch( state.WSServiceStatus )
            {
                case DalrevoWSStatus.NoReadPermission:
                case DalrevoWSStatus.OtherError:
                    return "the Windows Service Registry could not be read";
                case DalrevoWSStatus.NotInstalled:
                    return "the service is not installed";
                default:
                    return $"state.WSServiceStatus == {nameof( DalrevoWSStatus )}.{state.WSServiceStatus}";
            }
        }

        /// <summary>Returns <see langword="true"/> if the service is currently running - hence the name. It doesn't mean the service is also <em>enabled</em>.</summary>
        public static Boolean IsRunning( this DalrevoWSStatus value ) => value == DalrevoWSStatus.Installed_EnabledOther_Running || value == DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Running;
        /// <summary>Returns <see langword="true"/> if the service is currently stopped - but only when its status is DalrevoWSStatus.Installed_Enabled[Other|AutomaticDelayed]_Stopped.</summary>
        public static Boolean IsStopped( this DalrevoWSStatus value ) => value == DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Stopped || value == DalrevoWSStatus.Installed_EnabledOther_Stopped;

        /// <summary>
        /// Every listed Installed member counts, including MarkedForDeletion and Disabled; all
        /// other values return false.
        /// </summary>
        public static Boolean IsInstalled( this DalrevoWSStatus value )
        {
            switch( value )
            {
                case DalrevoWSStatus.Installed_MarkedForDeletion:
                case DalrevoWSStatus.Installed_Disabled:
                case DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Other:
                case DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Running:
                case DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Stopped:
                case DalrevoWSStatus.Installed_EnabledOther_Other:
                case DalrevoWSStatus.Installed_EnabledOther_Running:
                case DalrevoWSStatus.Installed_EnabledOther_Stopped:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The same set as IsInstalled, minus MarkedForDeletion and Disabled.
        /// </summary>
        public static Boolean IsEnabled( this DalrevoWSStatus value )
        {
            switch( value )
            {
                case DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Other:
                case DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Running:
                case DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Stopped:
                case DalrevoWSStatus.Installed_EnabledOther_Other:
                case DalrevoWSStatus.Installed_EnabledOther_Running:
                case DalrevoWSStatus.Installed_EnabledOther_Stopped:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A half-open range on the enum order, from Installed_Disabled inclusive up to
        /// Installed_EnabledAutomaticDelayed_Stopped exclusive. Which members fall inside depends
        /// on the enum declaration.
        /// </summary>
        public static Boolean CanEnable( this DalrevoWSStatus value )
        {
            return value >= DalrevoWSStatus.Installed_Disabled && value < DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Stopped;
        }

        /// <summary>
        /// An open-ended range covering Installed_EnabledOther_Stopped and every member declared
        /// after it.
        /// </summary>
        public static Boolean CanDisable( this DalrevoWSStatus value )
        {
            return value >= DalrevoWSStatus.Installed_EnabledOther_Stopped;
        }

        /// <summary>
        /// The Stopped and Other states of either start type allow starting; the Running states do
        /// not.
        /// </summary>
        public static Boolean CanStart( this DalrevoWSStatus value )
        {
            return value == DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Stopped
                || value == DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Other
                || value == DalrevoWSStatus.Installed_EnabledOther_Stopped
                || value == DalrevoWSStatus.Installed_EnabledOther_Other;
        }

        /// <summary>
        /// The Running and Other states allow stopping, so an Other state allows both starting and
        /// stopping.
        /// </summary>
        public static Boolean CanStop( this DalrevoWSStatus value )
        {
            return value == DalrevoWSStatus.Installed_EnabledOther_Running
                || value == DalrevoWSStatus.Installed_EnabledOther_Other
                || value == DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Running
                || value == DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Other;
        }

        /// <summary>
        /// Both read errors show as Unknown, and the two start types map to the same words, so the
        /// text does not reveal the start type. Values not listed fall back to the member name.
        /// </summary>
        public static String ToHumanString( this DalrevoWSStatus value )
        {
            switch( value )
            {
                case DalrevoWSStatus.OtherError:                            return "Unknown";
                case DalrevoWSStatus.NoReadPermission:                      return "Unknown";
                case DalrevoWSStatus.NotInstalled:                          return "Not installed";
                case DalrevoWSStatus.Installed_MarkedForDeletion:           return "Restart required";
                case DalrevoWSStatus.Installed_Disabled:                    return "Disabled";
                case DalrevoWSStatus.Installed_EnabledOther_Stopped:        return "Stopped";
                case DalrevoWSStatus.Installed_EnabledOther_Other:          return "Other";
                case DalrevoWSStatus.Installed_EnabledOther_Running:        return "Running";
                case DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Stopped: return "Stopped";
                case DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Other:   return "Other";
                case DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Running: return "Running";
                default:                                                return value.ToString();
            }
        }

    }
}
