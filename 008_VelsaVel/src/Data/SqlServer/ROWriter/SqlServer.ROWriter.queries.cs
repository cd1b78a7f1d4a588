/*
 * Holds the query that reads the R.O. Writer row from dbo.AppSchemaVersion, letting an override
 * file replace the built-in text, and maps a result row into an AppSchemaVersionRow by column name
 * or by position.
 */
using System;
using System.IO;

using Sfcd.Utility;

namespace VelsaVel.Data.SqlServer.ROWriter {
    public static class AppSchemaVersionQuery {

        internal const string SQLOVERRIDE_FILENAME = "SqlServer.ROWriter.AppSchemaVersionQuery.sql";

        /// <summary>
        /// A non-null override file wins; the constant below is used only when none is found.
        /// </summary>
        public static string GetAppSchemaVersionSql() {
            return
                SqlOverrides.TryGetSqlFile(SQLOVERRIDE_FILENAME)
                    ??
                GetAppSchemaVersion_SQL;
        }

        private const string GetAppSchemaVersion_SQL = @"
SELECT
	TOP 1
	a.AppName,
	a.ReleaseVer,
	a.ReleaseDate



FROM
	dbo.AppSchemaVersion AS a
WHERE
	a.AppName = N'R.O. Writer';";

        /// <summary>
        /// Exports the built-in constant even when an override is active, replacing any existing
        /// file of that name.
        /// </summary>
        internal static void ExportTo(DirectoryInfo outputDir) {
            using (var outputFile = File2.TruncateOrCreateSequentialWriteFileStream(
                new FileInfo(Path.Combine(outputDir.FullName, SQLOVERRIDE_FILENAME)),
                FileShare.None,
                4096))
            using (var out1 = new StreamWriter(outputFile, Encoding2.Utf8NoBom)) {
                out1.Write(GetAppSchemaVersion_SQL);
            }
        }

        public static AppSchemaVersionRow ReadAppSchemaVersionRowByColumnName(
            Microsoft.Data.SqlClient.SqlDataReader rdr) {
            if (rdr == null) {
                throw new ArgumentNullException(nameof(rdr));
            }

            return new AppSchemaVersionRow(
                rdr.GetString("AppName"),
                rdr.GetString("ReleaseVer"),
                rdr.GetDateTime("ReleaseDate").SpecifyLocalKind());
        }

        /// <summary>
        /// Reads AppName, ReleaseVer and ReleaseDate from three consecutive columns starting at
        /// offset, so offset 0 reads columns 0 to 2 and offset 3 reads columns 3 to 5 of a wider
        /// row.
        /// </summary>
        public static AppSchemaVersionRow ReadAppSchemaVersionRowByOrdinal(
            Microsoft.Data.SqlClient.SqlDataReader rdr,
            int offset=0) {
            if (rdr == null) {
                throw new ArgumentNullException(nameof(rdr));
            }

            return new AppSchemaVersionRow(
                rdr.GetString(offset),
                rdr.GetString(offset + 1),
                rdr.GetDateTime(offset + 2).SpecifyLocalKind());
        }
    }
}
