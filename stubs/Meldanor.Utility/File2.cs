// Stands in for Meldanor.Utility's File2: file-opening shortcuts.
using System.IO;

namespace Meldanor.Utility
{
    public static class File2
    {
        /// <summary>Opens <paramref name="file"/> for writing from its start, emptying it or creating it.</summary>
        public static FileStream TruncateOrCreateSequentialWriteFileStream(FileInfo file, FileShare share = FileShare.None, int writeBufferSize = 4096)
            => new FileStream(file.FullName, FileMode.Create, FileAccess.Write, share, writeBufferSize, FileOptions.SequentialScan);
    }
}
