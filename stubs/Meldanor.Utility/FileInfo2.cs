// Stand-in for Meldanor.Utility's FileInfo2 (the Meldanor.Utility library is not served by any registry): only the
// members this project's files call.
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Meldanor.Utility
{
    public static class FileInfo2
    {
        /// <summary>
        /// True with the file when <paramref name="path"/> names a file that exists; otherwise false with the reason
        /// (no path, a path that is not valid, or no such file). Never throws for a bad path.
        /// </summary>
        public static bool TryGetExtantFile(string? path, [NotNullWhen(true)] out FileInfo? file, [NotNullWhen(false)] out string? errorMessage)
        {
            file = null;
            if (string.IsNullOrWhiteSpace(path))
            {
                errorMessage = "No file path was given.";
                return false;
            }

            try
            {
                var info = new FileInfo(path);
                if (!info.Exists)
                {
                    errorMessage = "The file does not exist: \"" + info.FullName + "\".";
                    return false;
                }

                file = info;
                errorMessage = null;
                return true;
            }
            catch (Exception ex) when (ex is ArgumentException || ex is PathTooLongException || ex is NotSupportedException || ex is System.Security.SecurityException || ex is UnauthorizedAccessException)
            {
                errorMessage = ex.Message;
                return false;
            }
        }
    }
}
