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

    /// <summary>Reports that the named step has begun.</summary>
    public static void ReportEnter(this IProgress<string> progress, string name)
    {
        if (progress == null) throw new ArgumentNullException(nameof(progress));

        progress.Report("Entering " + name + ".");
    }
}
