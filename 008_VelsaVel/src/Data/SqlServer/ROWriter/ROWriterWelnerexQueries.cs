/*
 * Produces T-SQL strings of two kinds. The first kind is select queries, built once when the type
 * initializes: a base work-orders query is cut at its WHERE keyword, and a per-status filter is
 * appended. The second kind is update batches that replace, append to or prepend to one notes
 * column of a row. Static fields initialize in textual order, so each derived query reads only
 * fields declared above it. GetUpdateROWriterNoteSql checks the column against a fixed set and
 * bracket-quotes the table name, then UpdateNotesSql picks the batch for the edit mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ExhaustiveMatching;
using Dalrevo.Welnerex.Dtos;
using Meldanor.Utility;

namespace VelsaVel.Data.SqlServer.ROWriter
{
    internal static class ROWriterWelnerexQueries
    {
        private static readonly string _selectActiveWorkOrdersSql = WorkOrdersQuery.GetWorkOrdersSql();

        /// <summary>
        /// Holds the base query's text up to and including its WHERE keyword, so every status query
        /// below supplies its whole condition.
        /// </summary>
        private static readonly string _selectROPrefix = BuildSelectROPrefix( _selectActiveWorkOrdersSql );
        /// <summary>
        /// Replace matches this exact, case-sensitive text; if it is absent, the ERO prefix is
        /// identical to the RO prefix.
        /// </summary>
        private static readonly string _selectEROPrefix = _selectROPrefix.Replace( "dbo.RO AS r", "dbo.ERO AS r" );

        /// <summary>
        /// Each condition starts on a new tab-indented line after the bare WHERE, and the query
        /// ends with a semicolon.
        /// </summary>
        private static readonly string _roVoided     = _selectROPrefix + "\r\n\tr.[STATUS] = N'V' AND r.REC_Status = 1 AND r.RO_NO IS NOT NULL;";
        private static readonly string _roHistorical = _selectROPrefix + "\r\n\tr.REC_Status = 0 AND r.RO_NO IS NOT NULL;";

        private static readonly string _eroOpen       = _selectEROPrefix + "\r\n\tr.[STATUS] = N'O' AND r.REC_Status = 1 AND r.RO_NO IS NOT NULL;";
        private static readonly string _eroOther      = _selectEROPrefix + "\r\n\tr.[STATUS] <> N'O' AND r.REC_Status = 1 AND r.RO_NO IS NOT NULL;";
        private static readonly string _eroHistorical = _selectEROPrefix + "\r\n\tr.REC_Status = 0 AND r.RO_NO IS NOT NULL;";

        private static string BuildSelectROPrefix( string defaultWorkOrdersSql )
        {
            var whereClauseRx = new Regex( @"\bWHERE\b", RegexOptions.CultureInvariant );
            // The regex is case-sensitive and whole-word, so "where" and "WHEREAS" are not
            // counted. Single throws if the base query holds no WHERE or more than one, including
            // one inside a subquery. For example, "SELECT * FROM dbo.RO AS r WHERE x=1" gives the
            // match index 26, plus 5, so the prefix ends at "WHERE".
            int endIndexOfWHERE = whereClauseRx.Matches( defaultWorkOrdersSql ).Cast<Match>().Single().Index + "WHERE".Length;

            var sb = new StringBuilder( defaultWorkOrdersSql.Length );

            sb.Append( defaultWorkOrdersSql, startIndex: 0, count: endIndexOfWHERE );

            return sb.ToString();
        }

        public static string GetRepairOrdersSql( ROWriterStatus status )
        {
            switch( status )
            {
            // This case returns the base query unchanged, including its own original condition.
            case ROWriterStatus.ROWip:         return _selectActiveWorkOrdersSql;
            case ROWriterStatus.ROVoided:      return _roVoided;
            case ROWriterStatus.ROHistorical:  return _roHistorical;
            case ROWriterStatus.EROOpen:       return _eroOpen;
            case ROWriterStatus.EROOther:      return _eroOther;
            case ROWriterStatus.EROHistorical: return _eroHistorical;
            // This is reached by enum values cast from integers that no case names.
            default: throw ExhaustiveMatch.Failed( status );
            }
        }

        /// <summary>
        /// The set ignores case on lookup. TryGetValue hands back the stored spelling, so the SQL
        /// always uses one of these six exact column names.
        /// </summary>
        private static readonly HashSet<string> _roNotesFields = new HashSet<string>( StringComparer.OrdinalIgnoreCase )
        {
            "RECOMENDS", "COMMENTS", "CONCERNS", "FTNotes", "VNOTES", "CNOTES"
        };

        public static string GetUpdateROWriterNoteSql( string fieldName, NoteEditMode editMode, string dboTableName )
        {
            if( fieldName == null ) throw new ArgumentNullException( nameof(fieldName) );
            if( dboTableName == null ) throw new ArgumentNullException( nameof(dboTableName) );

            // This removes any run of '[', ']' or '"' from both ends, so "[vnotes]" becomes
            // "vnotes" and then resolves to "VNOTES".
            fieldName = fieldName.Trim( _tsqlEscapeTrimChars );

            if( !_roNotesFields.TryGetValue( fieldName, out string dbColumnName ) )
            {
                throw new ArgumentOutOfRangeException( paramName: nameof(fieldName), actualValue: fieldName, $"Unrecognized RO Notes field name \"{fieldName}\"." );
            }

            // Inner ']' is doubled so the name stays one bracketed identifier. For example,
            // "[a]b]" trims to "a]b" and becomes "[a]]b]", which the batch renders as
            // "dbo.[a]]b]".
            string quotedTableName = "[" + dboTableName.Trim( _tsqlEscapeTrimChars ).Replace( "]", "]]" ) + "]";

            // Arguments go table first, then column, matching GetUpdateNoteSql's parameter order.
            return UpdateNotesSql.GetUpdateNoteSql( editMode, quotedTableName, dbColumnName ).FmtInv( dbColumnName, quotedTableName );
        }

        /// <summary>
        /// This is declared after its use, but static initializers finish before any method runs.
        /// </summary>
        private static readonly char[] _tsqlEscapeTrimChars = new [] { '[', ']', '"' };

        private static class UpdateNotesSql
        {
            #region SQL

            /// <summary>
            /// In these batches, XACT_ABORT makes any runtime error roll back the whole
            /// transaction. NOCOUNT suppresses row-count messages, so the final SELECT is the only
            /// result. BATCH_PART1 holds the text through SET, and BATCH_PART2 holds the text from
            /// OUTPUT onward.
            /// </summary>
            private const string BATCH_PART1 = @"
SET XACT_ABORT ON;
SET NOCOUNT ON;
BEGIN TRANSACTION updNoteTxn;

DECLARE @outputTable TABLE (
	RowVersion_Old binary(8)     NOT NULL,
	Text_Old       nvarchar(max)     NULL,
	RowVersion_New binary(8)     NOT NULL,
	Text_New       nvarchar(max)     NULL
);

UPDATE
	dbo.{1}
SET
	";

            /// <summary>
            /// OUTPUT INTO captures the before and after text and ROVersion of the matched rows.
            /// The final SELECT TOP 1 returns no row when nothing matches, and one row with no
            /// ORDER BY when several rows match.
            /// </summary>
            private const string BATCH_PART2 = @"
OUTPUT
	deleted .ROVersion AS RowVersion_Old,
	deleted .{0}       AS Text_Old,
	inserted.ROVersion AS RowVersion_New,
	inserted.{0}       AS Text_New
		INTO @outputTable ( RowVersion_Old, Text_Old, RowVersion_New, Text_New )
WHERE
	CSGUID = @csGuid
	AND
	LICNO = @licNo;

COMMIT TRANSACTION updNoteTxn;

SELECT TOP 1
--	t.RowVersion_Old,
	CONVERT( bigint, t.RowVersion_Old ) AS RowVersion_Old_Int64,
	t.Text_Old,

--	t.RowVersion_New,
	CONVERT( bigint, t.RowVersion_New ) AS RowVersion_New_Int64,
	t.Text_New
FROM
	@outputTable AS t;
";

            // {0} = column name, {1} = dbo table name
            private const string SQL_REPLACE = @"
SET XACT_ABORT ON;
SET NOCOUNT ON;
BEGIN TRANSACTION updNoteTxn;

DECLARE @outputTable TABLE (
	RowVersion_Old binary(8)     NOT NULL,
	Text_Old       nvarchar(max)     NULL,
	RowVersion_New binary(8)     NOT NULL,
	Text_New       nvarchar(max)     NULL
);

UPDATE
	dbo.{1}
SET
	{0} = @newValue
OUTPUT
	deleted .ROVersion AS RowVersion_Old,
	deleted .{0}       AS Text_Old,
	inserted.ROVersion AS RowVersion_New,
	inserted.{0}       AS Text_New
		INTO @outputTable ( RowVersion_Old, Text_Old, RowVersion_New, Text_New )
WHERE
	CSGUID = @csGuid
	AND
	LICNO = @licNo;

COMMIT TRANSACTION updNoteTxn;

SELECT TOP 1
--	t.RowVersion_Old,
	CONVERT( bigint, t.RowVersion_Old ) AS RowVersion_Old_Int64,
	t.Text_Old,

--	t.RowVersion_New,
	CONVERT( bigint, t.RowVersion_New ) AS RowVersion_New_Int64,
	t.Text_New
FROM
	@outputTable AS t;
";

            private const string SQL_APPEND = @"
SET XACT_ABORT ON;
SET NOCOUNT ON;
BEGIN TRANSACTION updNoteTxn;

DECLARE @outputTable TABLE (
	RowVersion_Old binary(8)     NOT NULL,
	Text_Old       nvarchar(max)     NULL,
	RowVersion_New binary(8)     NOT NULL,
	Text_New       nvarchar(max)     NULL
);

UPDATE
	dbo.{1}
SET
	{0} = CASE WHEN ( {0} IS NULL OR LEN( {0} ) = 0 ) THEN @newValue ELSE CONCAT( LTRIM(RTRIM( {0} )), NCHAR(13), NCHAR(10), NCHAR(13), NCHAR(10), @newValue ) END
OUTPUT
	deleted .ROVersion AS RowVersion_Old,
	deleted .{0}       AS Text_Old,
	inserted.ROVersion AS RowVersion_New,
	inserted.{0}       AS Text_New
		INTO @outputTable ( RowVersion_Old, Text_Old, RowVersion_New, Text_New )
WHERE
	CSGUID = @csGuid
	AND
	LICNO = @licNo;

COMMIT TRANSACTION updNoteTxn;

SELECT TOP 1
--	t.RowVersion_Old,
	CONVERT( bigint, t.RowVersion_Old ) AS RowVersion_Old_Int64,
	t.Text_Old,

--	t.RowVersion_New,
	CONVERT( bigint, t.RowVersion_New ) AS RowVersion_New_Int64,
	t.Text_New
FROM
	@outputTable AS t;
";

            /// <summary>
            /// This mirrors append with the new text first, so "old" with "x" gives "x\r\n\r\nold".
            /// </summary>
            private const string SQL_PREPEND = @"
SET XACT_ABORT ON;
SET NOCOUNT ON;
BEGIN TRANSACTION updNoteTxn;

DECLARE @outputTable TABLE (
	RowVersion_Old binary(8)     NOT NULL,
	Text_Old       nvarchar(max)     NULL,
	RowVersion_New binary(8)     NOT NULL,
	Text_New       nvarchar(max)     NULL
);

UPDATE
	dbo.{1}
SET
	{0} = CASE WHEN ( {0} IS NULL OR LEN( {0} ) = 0 ) THEN @newValue ELSE CONCAT( @newValue, NCHAR(13), NCHAR(10), NCHAR(13), NCHAR(10), LTRIM(RTRIM( {0} )) ) END
OUTPUT
	deleted .ROVersion AS RowVersion_Old,
	deleted .{0}       AS Text_Old,
	inserted.ROVersion AS RowVersion_New,
	inserted.{0}       AS Text_New
		INTO @outputTable ( RowVersion_Old, Text_Old, RowVersion_New, Text_New )
WHERE
	CSGUID = @csGuid
	AND
	LICNO = @licNo;

COMMIT TRANSACTION updNoteTxn;

SELECT TOP 1
--	t.RowVersion_Old,
	CONVERT( bigint, t.RowVersion_Old ) AS RowVersion_Old_Int64,
	t.Text_Old,

--	t.RowVersion_New,
	CONVERT( bigint, t.RowVersion_New ) AS RowVersion_New_Int64,
	t.Text_New
FROM
	@outputTable AS t;
";

            #endregion SQL

            internal static string GetUpdateNoteSql( NoteEditMode editMode, string dboTableName, string columnName )
            {
                switch( editMode )
                {
                case NoteEditMode.Replace: return SQL_REPLACE.FmtInv( columnName, dboTableName );
                case NoteEditMode.Append:  return SQL_APPEND.FmtInv( columnName, dboTableName );
                case NoteEditMode.Prepend: return SQL_PREPEND.FmtInv( columnName, dboTableName );
                default: throw ExhaustiveMatch.Failed( editMode );
                }
            }
        }
    }
}
