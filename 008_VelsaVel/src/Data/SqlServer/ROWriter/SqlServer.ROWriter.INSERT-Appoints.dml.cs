/*
 * Returns the SQL for this DML step, taking an override file when one is found and otherwise the
 * script embedded as a resource, which is read once when the class is first used.
 */
using System.IO;

using Sfcd.Utility;
using Sfcd.Utility.Reflection;

namespace VelsaVel.Data.SqlServer.ROWriter {
    public static class InsertAppointsDml {
        internal const string SQLOVERRIDE_FILENAME = "SqlServer.ROWriter.INSERT-Appoints.dmlQuery.sql";
        private static readonly string _dmlSqlText = DmlScripts.RequireResourceString(
            "SqlServer.ROWriter.InsertAppoints.dml.sql");

        public static string GetDmlSqlText() {
            return
                SqlOverrides.TryGetSqlFile(SQLOVERRIDE_FILENAME)
                    ??
                _dmlSqlText;
        }

        /// <summary>
        /// Always writes the embedded script, never an override, under the override file name,
        /// replacing any existing file in UTF-8 without a byte order mark.
        /// </summary>
        internal static void ExportTo(DirectoryInfo outputDir) {
            using (var outputFile = File2.TruncateOrCreateSequentialWriteFileStream(
                new FileInfo(Path.Combine(outputDir.FullName, SQLOVERRIDE_FILENAME)),
                FileShare.None,
                4096))
            using (var out1 = new StreamWriter(outputFile, Encoding2.Utf8NoBom)) {
                out1.Write(_dmlSqlText);
            }
        }
    }
}
