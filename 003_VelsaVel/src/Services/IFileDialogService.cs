namespace VelsaVel.Services;

/// <summary>
/// Open and save file dialogs, shown over the window of the view model that asks. Each returns the
/// chosen path, or null when the user cancels.
/// </summary>
public interface IFileDialogService
{
    string? ShowFileSaveDialog(object ownerViewModel, string title, string initialDirectory, string initialFileName, FileFilters filters);

    string? ShowSingleSelectFileOpenDialog(object ownerViewModel, string title, string initialDirectory, string defaultFileName, FileFilters filters);
}
