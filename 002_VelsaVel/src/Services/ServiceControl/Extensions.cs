/*
 * Interprets DalrevoWSStatus values: which actions a status allows, how it is shown to users, and
 * why a WindowsServiceState cannot be configured. IsInstalled, IsEnabled, CanEnable and CanDisable
 * compare enum values numerically, so they depend on the declaration order of DalrevoWSStatus.
 * CanStart and CanStop instead list the allowed states one by one.
 */
using Sfcd.Utility;

namespace VelsaVel.Services.ServiceControl
{
    public static class Extensions
    {
        /// <summary>
        /// A null state throws. Both read-failure statuses share one message. Any other status
        /// yields a text naming the enum value, such as "state.WSServiceStatus ==
        /// DalrevoWSStatus.Installed_Disabled".
        /// </summary>
        public static string GetCannotConfigureReason(this WindowsServiceState state)
        {
            if (state == null)
                throw new ArgumentNullException(nameof(state));

            switch (state.WSServiceStatus)
            {
                case DalrevoWSStatus.OtherError:
                case DalrevoWSStatus.NoReadPermission:
                    return "the Windows Service Registry could not be read";
                case DalrevoWSStatus.NotInstalled:
                    return "the service is not installed";
                default:
                    return "state.WSServiceStatus == DalrevoWSStatus.{0}".FmtInv(state.WSServiceStatus); // Debugging info
            }
        }

        #region DalrevoWSStatus

        public static bool IsRunning(this DalrevoWSStatus value)
        {
            // Only the two Running states count; the Other states are neither running nor stopped.
            return value == DalrevoWSStatus.Installed_EnabledOther_Running
                   || value == DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Running;
        }

        public static bool IsStopped(this DalrevoWSStatus value)
        {
            return value == DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Stopped
                   || value == DalrevoWSStatus.Installed_EnabledOther_Stopped;
        }

        public static bool IsInstalled(this DalrevoWSStatus value)
        {
            // Every value numerically at or above Installed_MarkedForDeletion counts as installed.
            return value >= DalrevoWSStatus.Installed_MarkedForDeletion;
        }

        public static bool IsEnabled(this DalrevoWSStatus value)
        {
            return value >= DalrevoWSStatus.Installed_EnabledOther_Stopped;
        }

        public static bool CanEnable(this DalrevoWSStatus value)
        {
            // A half-open range: Installed_Disabled is included and
            // Installed_EnabledAutomaticDelayed_Stopped is excluded, so the delayed-automatic
            // states and every value after them cannot be enabled.
            return value >= DalrevoWSStatus.Installed_Disabled && value < DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Stopped;
        }

        public static bool CanDisable(this DalrevoWSStatus value)
        {
            // Uses the same threshold as IsEnabled, so exactly the enabled states can be disabled.
            return value >= DalrevoWSStatus.Installed_EnabledOther_Stopped;
        }

        public static bool CanStart(this DalrevoWSStatus value)
        {
            // The Other states appear here and also in CanStop, so a service in a transitional
            // status can be both started and stopped.
            switch (value)
            {
                case DalrevoWSStatus.Installed_EnabledOther_Stopped:
                case DalrevoWSStatus.Installed_EnabledOther_Other:
                case DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Stopped:
                case DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Other:
                    return true;
                default:
                    return false;
            }
        }

        public static bool CanStop(this DalrevoWSStatus value)
        {
            switch (value)
            {
                case DalrevoWSStatus.Installed_EnabledOther_Other:
                case DalrevoWSStatus.Installed_EnabledOther_Running:
                case DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Other:
                case DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Running:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Running and Stopped read the same for both start modes; unlisted values fall back to the
        /// enum name.
        /// </summary>
        public static string ToHumanString(this DalrevoWSStatus value)
        {
            switch (value)
            {
                case DalrevoWSStatus.OtherError: return "Unknown";
                case DalrevoWSStatus.NoReadPermission: return "Unknown";
                case DalrevoWSStatus.NotInstalled: return "Not installed";
                case DalrevoWSStatus.Installed_MarkedForDeletion: return "Restart required";
                case DalrevoWSStatus.Installed_Disabled: return "Disabled";
                case DalrevoWSStatus.Installed_EnabledOther_Stopped: return "Stopped";
                case DalrevoWSStatus.Installed_EnabledOther_Other: return "Other";
                case DalrevoWSStatus.Installed_EnabledOther_Running: return "Running";
                case DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Stopped: return "Stopped";
                case DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Other: return "Other";
                case DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Running: return "Running";
                default: return value.ToString();
            }
        }

        #endregion
    }
}
