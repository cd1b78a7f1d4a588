using System;
using System.Globalization;

namespace VelsaVel.Services.Reporting
{
    public static class ProgressExtensions
    {
        /// <summary>
        /// Reports the formatted message; with no arguments the text is reported as it is, so text
        /// that was formatted already (or holds an exception's braces) is not formatted again.
        /// </summary>
        public static void ReportFmt(this IProgress<String> progress, String format, params Object?[] args)
        {
            if( progress == null ) throw new ArgumentNullException(nameof(progress));

            progress.Report( args.Length == 0 ? format : String.Format( CultureInfo.CurrentCulture, format, args ) );
        }
    }
}
