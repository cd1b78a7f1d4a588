using System;
using System.IO;

namespace VelsaVel.Services.ErrorLogging;

/// <summary>What an error logger saved for an exception: the report's text and the file it was written to.</summary>
public sealed class SavedExceptionDetails
{
    public SavedExceptionDetails(Exception exception, string humanReadableMessage, FileInfo reportFile, string reportText)
    {
        Exception = exception ?? throw new ArgumentNullException(nameof(exception));
        HumanReadableMessage = humanReadableMessage ?? throw new ArgumentNullException(nameof(humanReadableMessage));
        ReportFile = reportFile ?? throw new ArgumentNullException(nameof(reportFile));
        ReportText = reportText ?? throw new ArgumentNullException(nameof(reportText));
    }

    public Exception Exception { get; }

    public string HumanReadableMessage { get; }

    public FileInfo ReportFile { get; }

    public DirectoryInfo ReportDirectory => ReportFile.Directory!;

    public string ReportText { get; }
}
