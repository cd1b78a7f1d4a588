/*
 * Supplies the SQL that lists every repair-order phase with the number of repair orders currently
 * in it, and readers that turn its rows into StatusValuesRow objects. As with the repair-order
 * query, an override file found by SqlOverrides takes precedence over the embedded text, and
 * ExportTo writes the embedded text under the override file name.
 */
using System;
using System.Text;
using Sfcd.Utility;
using Microsoft.Data.SqlClient;

namespace VelsaVel.Data.SqlServer.Mitchell
{
    //GENERATED CODE STARTS HERE
    public static class StatusValuesQuery
    {
        internal const String SQLOVERRIDE_FILENAME = "SqlServer.Mitchell.StatusValuesQuery.sql";
        /// <summary>
        /// Counts orders per phase id in a subquery and outer-joins the result onto every phase, so
        /// a phase with no orders still appears with Count 0. Rows are ordered by phase name, and
        /// the query takes no parameters.
        /// </summary>
        private const String GetStatusValues_SQL = "\r\nSELECT\r\n\tp.Phase,\r\n\tISNULL( r.[Count], 0 ) AS [Count]\r\nFROM\r\n\tSM.RepairOrderPhase AS p\r\n\tLEFT OUTER JOIN\r\n\t(\r\n\t\tSELECT\r\n\t\t\tro.RepairOrderPhaseId,\r\n\t\t\tCOUNT(*) AS [Count]\r\n\t\tFROM\r\n\t\t\tSM.RepairOrder AS ro\r\n\t\tGROUP BY\r\n\t\t\tro.RepairOrderPhaseId\r\n\t) AS r ON r.RepairOrderPhaseId = p.RepairOrderPhaseId\r\nORDER BY\r\n\tp.Phase;";

        public static String GetStatusValuesSql() {
            return SqlOverrides.TryGetSqlFile(SQLOVERRIDE_FILENAME) ?? GetStatusValues_SQL;
        }

        internal static void ExportTo(System.IO.DirectoryInfo outputDir) {
            using var sw = new System.IO.StreamWriter( File2.TruncateOrCreateSequentialWriteFileStream(new(System.IO.Path.Combine(outputDir.FullName, SQLOVERRIDE_FILENAME)), System.IO.FileShare.None, bufferSize: 4096), Encoding2.Utf8NoBom );
            sw.Write( GetStatusValues_SQL );
        }


        public static StatusValuesRow ReadStatusValuesRowByColumnName(SqlDataReader rdr) {
            if ( rdr is null ) {
                throw new ArgumentNullException(nameof(rdr));
            }

            return new StatusValuesRow(

                phase               : rdr.GetString                 ( "Phase" ),
                count               : rdr.GetInt32                  ( "Count" ));
        }

        /// <summary>
        /// Phase is read from column offset and Count from column offset + 1.
        /// </summary>
        public static StatusValuesRow ReadStatusValuesRowByOrdinal(SqlDataReader rdr, Int32 offset = 0) {
            if ( rdr is null ) {
                throw new ArgumentNullException(nameof(rdr));
            }

            return new StatusValuesRow(

                phase               : rdr.GetString                 ( offset + 0 ),
                count               : rdr.GetInt32                  ( offset + 1 ));
        }
        //GENERATED CODE ENDS HERE
    } //!static class
} //!namespace
