/*
 * Writes one UTF-8 text report per saved exception: a header with location, message and severity,
 * a blank line, then the exception's own text. The file name comes from the exception and is made
 * unused within the folder, so earlier reports are not overwritten. The singleton holds no state,
 * and the returned details carry both the file and the text written.
 */
using System.IO;
using System.Text;

using Meldanor.Utility;

namespace VelsaVel.Services.ErrorLogging;

/// <summary>
/// The process-wide error logger: each exception becomes a report file in %TEMP%\VelsaVel, beside the
/// ones <see cref="ExceptionSaver"/> writes.
/// </summary>
public sealed class DefaultErrorLoggerService : IErrorLoggerService
{
    public static DefaultErrorLoggerService Instance { get; } = new();

    private DefaultErrorLoggerService()
    {
    }

    public static DefaultErrorLoggerService GetInstance() => Instance;

    public SavedExceptionDetails SaveException(bool isSerious, string humanReadableMessage, Exception exception, string? location = null)
    {
        if (exception is null) throw new ArgumentNullException(nameof(exception));

        string dir = Path.Combine(Path.GetTempPath(), "VelsaVel");
        // CreateDirectory does nothing when the folder already exists, so it can run on every
        // call.
        _ = Directory.CreateDirectory(dir);
        string fileName = PathUtility.GetUnusedFileName(Path.Combine(dir, exception.GenerateFileName(generateNameFromMessageInput: false)));

        var report = new StringWriter();
        report.WriteLine("Location: " + (location ?? "(none)"));
        report.WriteLine("Message: " + humanReadableMessage);
        report.WriteLine("Serious: " + (isSerious ? "yes" : "no"));
        report.WriteLine();
        exception.WriteTo(report);

        string reportText = report.ToString();
        File.WriteAllText(fileName, reportText, Encoding.UTF8);

        return new SavedExceptionDetails(exception, humanReadableMessage, new FileInfo(fileName), reportText);
    }
}
