// Stand-in for MahApps.Metro.Controls.Dialogs.MetroDialogSettings (MahApps.Metro is not served): the settings the callers
// give a message dialog. The stand-in's dialog is a plain modal window, so it has no animation and its owner waits for it.
using System.Threading;

namespace MahApps.Metro.Controls.Dialogs
{
    public class MetroDialogSettings
    {
        public bool AnimateShow { get; set; }

        public bool AnimateHide { get; set; }

        public bool OwnerCanCloseWithDialog { get; set; }

        /// <summary>Closes the dialog, with <see cref="MessageDialogResult.Canceled"/>, when cancelled.</summary>
        public CancellationToken CancellationToken { get; set; }

        public string NegativeButtonText { get; set; } = "Cancel";

        public string FirstAuxiliaryButtonText { get; set; } = "Cancel";
    }
}
