/*
 * Saves reports of unhandled exceptions to text files under a "VelsaVel" folder in the temp
 * directory and tells the user where they went. Both event handlers pass a location label and the
 * exception to OnUnhandledException, which calls SaveException and then shows a message box. If
 * saving itself throws, the box shows that logging error instead, so the user is told something
 * either way.
 */
using Meldanor.Utility;

using System.IO;
using System.Windows;
using System.Windows.Threading;

namespace VelsaVel;

/// <summary>
/// Provides basic logging for unhandled exceptions caught by this application.
/// </summary>
public static class ExceptionSaver
{
    public static void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        OnUnhandledException("Dispatcher_UnhandledException", e.Exception);
    }

    public static void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
    {
        OnUnhandledException("CurrentDomain_UnhandledException", (System.Exception)e.ExceptionObject);
    }

    private static void OnUnhandledException(string location, System.Exception ex)
    {
        try
        {
            FileInfo file = SaveException(location, ex);
            ShowErrorMessageBox($"An unhandled exception occurred: \"{ex.Message}\".\r\n\r\nDetails have been saved to \"{file}\".");
        }
        catch (System.Exception loggingException)
        {
            ShowErrorMessageBox($"An unhandled exception occurred: \"{ex.Message}\". Details could not be saved because:\r\n\r\n{loggingException.ToString()}");
        }
    }

    private static void ShowErrorMessageBox(string message)
    {
        _ = MessageBox.Show(message, "DALREVO Connector", MessageBoxButton.OK, MessageBoxImage.Hand);
    }

    /// <exception cref="System.ArgumentNullException"/>
    /// <exception cref="System.IO.IOException"/>
    public static FileInfo SaveException(string location, System.Exception? exception)
    {
        // A missing location is written as "(null)" rather than rejected; only a null exception
        // throws.
        if (location is null) location = "(null)";
        if (exception is null) throw new System.ArgumentNullException(nameof(exception));

        string dir = Path.Combine(Path.GetTempPath(), "VelsaVel");
        // CreateDirectory does nothing when the folder already exists.
        _ = Directory.CreateDirectory(dir);

        string fileName = exception.GenerateFileName(generateNameFromMessageInput: false);
        fileName = Path.Combine(dir, fileName);

        fileName = PathUtility.GetUnusedFileName(fileName);

        // The report holds a "Location:" line, a blank line, and then the exception's own output;
        // the writer is closed before the FileInfo is returned.
        using (StreamWriter writer = new(fileName))
        {
            writer.WriteLine("Location: " + location);
            writer.WriteLine();

            exception.WriteTo(writer);
        }

        return new FileInfo(fileName);
    }
}
