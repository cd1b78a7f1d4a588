using System;
using System.Globalization;

namespace VelsaVel.Services.Reporting;

public static class ProgressExtensions
{
    /// <summary>Reports the message formatted with the current culture, as the library's Fmt does.</summary>
    public static void ReportFmt(this IProgress<string> progress, string format, params object?[] args)
    {
        if (progress == null) throw new ArgumentNullException(nameof(progress));
        if (format == null) throw new ArgumentNullException(nameof(format));

        progress.Report(args.Length == 0 ? format : string.Format(CultureInfo.CurrentCulture, format, args));
    }
}
