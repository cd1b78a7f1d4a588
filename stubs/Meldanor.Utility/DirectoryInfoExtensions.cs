// Stands in for Meldanor.Utility's DirectoryInfo extensions: the members this project's files call.
using System.IO;

namespace Meldanor.Utility
{
    public static class DirectoryInfoExtensions
    {
        /// <summary>The file named <paramref name="fileName"/> inside the directory.</summary>
        public static FileInfo CombinePathToFile(this DirectoryInfo directory, string fileName) => new FileInfo(Path.Combine(directory.FullName, fileName));
    }
}
