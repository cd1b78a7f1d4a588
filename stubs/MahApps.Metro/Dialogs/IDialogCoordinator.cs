// Stand-in for MahApps.Metro.Controls.Dialogs.IDialogCoordinator (MahApps.Metro is not served): shows dialogs for a view model.
using System.Threading.Tasks;

namespace MahApps.Metro.Controls.Dialogs
{
    public interface IDialogCoordinator
    {
        /// <summary>Shows a message with the buttons that <paramref name="style"/> names, over the window whose view model is <paramref name="context"/>.</summary>
        Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message, MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings? settings = null);
    }
}
