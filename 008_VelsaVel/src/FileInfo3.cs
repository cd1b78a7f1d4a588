/*
 * Wraps FileInfo construction so a bad or inaccessible path gives false instead of an exception.
 * The refreshed FileInfo is handed back through the out parameter.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace VelsaVel;

public static class FileInfo3
{
    public static bool TryCreate(string filePath, [NotNullWhen(true)] out FileInfo? fileInfo)
    {
        if (filePath == null)
        {
            throw new ArgumentNullException(nameof(filePath));
        }

        try
        {
            // Refresh loads the file's attributes now, so errors from the path or from access are
            // caught here.
            fileInfo = new FileInfo(filePath);
            fileInfo.Refresh();
            return true;
        }
        catch (PathTooLongException) { }
        catch (IOException) { }
        catch (System.Security.SecurityException) { }
        catch (NotSupportedException) { }
        catch (UnauthorizedAccessException) { }
        catch (ArgumentException) { }

        // Any caught exception ends here and the out value is null.
        fileInfo = null;
        return false;
    }
}
