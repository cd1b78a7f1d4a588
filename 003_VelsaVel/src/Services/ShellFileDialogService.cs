/*
 * Shows WPF's common open and save dialogs with the given title, folder, file name and filters,
 * owned by the window whose DataContext is the asking view model. ShowDialog returns true only
 * when the user confirms, so any other result gives null.
 */
using System.Windows;

using Microsoft.Win32;

namespace VelsaVel.Services;

/// <summary>
/// <see cref="IFileDialogService"/> on the Windows common file dialogs.
/// </summary>
public sealed class ShellFileDialogService : IFileDialogService
{
    public string? ShowFileSaveDialog(object ownerViewModel, string title, string initialDirectory, string initialFileName, FileFilters filters)
    {
        // OverwritePrompt asks before replacing an existing file; AddExtension appends the
        // selected filter's extension when the typed name has none.
        var dialog = new SaveFileDialog
        {
            Title = title,
            InitialDirectory = initialDirectory,
            FileName = initialFileName,
            Filter = filters.ToString(),
            AddExtension = true,
            OverwritePrompt = true,
        };
        return dialog.ShowDialog(GetOwner(ownerViewModel)) == true ? dialog.FileName : null;
    }

    public string? ShowSingleSelectFileOpenDialog(object ownerViewModel, string title, string initialDirectory, string defaultFileName, FileFilters filters)
    {
        var dialog = new OpenFileDialog
        {
            Title = title,
            InitialDirectory = initialDirectory,
            FileName = defaultFileName,
            Filter = filters.ToString(),
            Multiselect = false,
            CheckFileExists = true,
        };
        return dialog.ShowDialog(GetOwner(ownerViewModel)) == true ? dialog.FileName : null;
    }

    /// <summary>The window bound to the view model, else the main window.</summary>
    private static Window GetOwner(object ownerViewModel)
    {
        Application app = Application.Current;
        // Windows are matched by reference on DataContext; when no open window holds the view
        // model, the main window owns the dialog.
        return app.Windows.OfType<Window>().FirstOrDefault(w => ReferenceEquals(w.DataContext, ownerViewModel)) ?? app.MainWindow;
    }
}
