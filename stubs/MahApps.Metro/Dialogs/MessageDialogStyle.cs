// Stand-in for MahApps.Metro.Controls.Dialogs.MessageDialogStyle (MahApps.Metro is not served): which buttons a message dialog shows.
namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative,
        AffirmativeAndNegativeAndSingleAuxiliary,
    }
}
