/*
 * Stores a window's placement as one registry string so it can be restored later. Reload reads the
 * string through ActualConfig and parses its eleven comma-separated integers into a
 * WINDOWPLACEMENT, setting Placement to null on any malformed input. Save writes the same fields
 * back in the same order, or an empty string when there is no placement. Both methods use the
 * "WindowPlacement" key, so the field order in TryParse and Serialize must stay in step.
 */
namespace VelsaVel.Views
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using ControlzEx.Standard;
    using MahApps.Metro.Controls;
    using VelsaVel.Config;
    using VelsaVel.Services.ErrorLogging;
    using Sfcd.Utility;

    public sealed class DalrevoRegistryWindowPlacementSettings : IWindowPlacementSettings
    {
        /// <summary>
        /// Expects exactly 11 fields in the order Serialize writes them: length, flags, showCmd,
        /// min X and Y, max X and Y, then normal Left, Top, Right and Bottom. Blank input, a wrong
        /// field count or a number that won't parse returns false with values left null.
        /// </summary>
        private static bool TryParse([NotNullWhen(true)] string value, [NotNullWhen(true)] out WINDOWPLACEMENT? values)
        {
            values = null;

            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            var parts = value.Split(',');
            if (parts.Length != 11)
            {
                return false;
            }

            // Each kind of int.Parse failure is caught and turned into false, so a corrupt
            // registry value counts as no saved placement.
            try
            {
                // showCmd is parsed case-insensitively as an SW value. An unrecognized value falls
                // back to SW_SHOWNORMAL instead of rejecting the whole string.
                var showCmd = !Enum.TryParse(parts[2], true, out SW result) ? SW.SW_SHOWNORMAL : result;
                values = new WINDOWPLACEMENT
                {
                    length = int.Parse(parts[0], CultureInfo.InvariantCulture),
                    flags = int.Parse(parts[1], CultureInfo.InvariantCulture),
                    showCmd = showCmd,
                    minPosition = new POINT
                    {
                        X = int.Parse(parts[3], CultureInfo.InvariantCulture),
                        Y = int.Parse(parts[4], CultureInfo.InvariantCulture),
                    },
                    maxPosition = new POINT
                    {
                        X = int.Parse(parts[5], CultureInfo.InvariantCulture),
                        Y = int.Parse(parts[6], CultureInfo.InvariantCulture),
                    },
                    normalPosition = new RECT
                    {
                        Left = int.Parse(parts[7], CultureInfo.InvariantCulture),
                        Top = int.Parse(parts[8], CultureInfo.InvariantCulture),
                        Right = int.Parse(parts[9], CultureInfo.InvariantCulture),
                        Bottom = int.Parse(parts[10], CultureInfo.InvariantCulture),
                    },
                };

                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
        }

        /// <summary>
        /// Each field is written with FmtInv and joined with commas, giving the 11 fields that
        /// TryParse expects.
        /// </summary>
        private static string Serialize(WINDOWPLACEMENT value)
        {
            var text = string.Join(
                ",",
                value.length.FmtInv(),
                value.flags.FmtInv(),
                value.showCmd.FmtInv(),
                value.minPosition.X.FmtInv(),
                value.minPosition.Y.FmtInv(),
                value.maxPosition.X.FmtInv(),
                value.maxPosition.Y.FmtInv(),
                value.normalPosition.Left.FmtInv(),
                value.normalPosition.Top.FmtInv(),
                value.normalPosition.Right.FmtInv(),
                value.normalPosition.Bottom.FmtInv());
            return text;
        }

        public WINDOWPLACEMENT? Placement { get; set; }

        public bool UpgradeSettings { get; set; } = true;

        public void Reload()
        {
            // A missing or malformed value clears Placement rather than keeping the previous
            // value.
            if (TryParse(ActualConfig.GetVelsaVelRegistryString("WindowPlacement"), out var newValue))
            {
                this.Placement = newValue;
            }
            else
            {
                this.Placement = null;
            }
        }

        public void Save()
        {
            // TryParse rejects an empty string first, so saving no placement turns back into a
            // null Placement on the next Reload.
            if (this.Placement == null)
            {
                ActualConfig.SetVelsaVelRegistryString("WindowPlacement", string.Empty);
                return;
            }

            try
            {
                var value = Serialize(this.Placement);
                ActualConfig.SetVelsaVelRegistryString("WindowPlacement", value);
            }
            catch (Exception exception)
            {
                // Serialization or registry failures are logged and not rethrown, so Save never
                // throws from this block.
                DefaultErrorLoggerService.Instance.SaveException(false, "Couldn't save window size and position settings.", exception, "DalrevoRegistryWindowPlacementSettings.Save");
            }
        }

        public void Upgrade()
        {
        }
    }
}
