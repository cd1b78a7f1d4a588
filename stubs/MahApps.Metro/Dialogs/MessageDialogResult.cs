// Stand-in for MahApps.Metro.Controls.Dialogs.MessageDialogResult (MahApps.Metro is not served): the button that closed
// a message dialog; Canceled when it was closed another way.
namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogResult
    {
        Canceled,
        Affirmative,
        Negative,
        FirstAuxiliary,
    }
}
