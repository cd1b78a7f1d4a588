using System;
using System.IO;

namespace VelsaVel.Services.ErrorLogging;

/// <summary>
/// What an <see cref="IErrorLoggerService"/> saved for one exception: the report it wrote and where,
/// which an <see cref="IErrorDisplayService"/> then shows.
/// </summary>
public sealed class SavedExceptionDetails
{
    public SavedExceptionDetails(Exception exception, string humanReadableMessage, FileInfo reportFile, string reportText)
    {
        Exception = exception ?? throw new ArgumentNullException(nameof(exception));
        HumanReadableMessage = humanReadableMessage ?? string.Empty;
        ReportFile = reportFile ?? throw new ArgumentNullException(nameof(reportFile));
        ReportText = reportText ?? string.Empty;
    }

    public Exception Exception { get; }

    public string HumanReadableMessage { get; }

    public FileInfo ReportFile { get; }

    public DirectoryInfo ReportDirectory => ReportFile.Directory!;

    public string ReportText { get; }
}
