// Stands in for Sfcd.Utility's File2: file-opening shortcuts.
using System.IO;

namespace Sfcd.Utility
{
    public static class File2
    {
        /// <summary>Opens <paramref name="file"/> for writing from its start, emptying it or creating it.</summary>
        public static FileStream TruncateOrCreateSequentialWriteFileStream(FileInfo file, FileShare share, int bufferSize)
            => new FileStream(file.FullName, FileMode.Create, FileAccess.Write, share, bufferSize, FileOptions.SequentialScan);
    }
}
