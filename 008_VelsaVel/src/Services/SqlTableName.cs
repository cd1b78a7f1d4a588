/*
 * Immutable schema-qualified table name with value equality. SqlServerUtility.TestDatabaseAsync
 * relies on that equality for its HashSet lookup of present tables. Create and CreateArray parse
 * strings of the form schema.table into instances, defaulting the schema to dbo when the string
 * has no dot.
 */
using System;
using System.Collections.Generic;

namespace VelsaVel.Services
{
    public sealed class SqlTableName : IEquatable<SqlTableName>
    {
        /// <summary>
        /// A name without a schema goes to dbo.
        /// </summary>
        public SqlTableName(string tableName)
            : this("dbo", tableName)
        {
        }

        public SqlTableName(string schemaName, string tableName)
        {
            // A blank or whitespace-only part throws ArgumentNullException, even when the string
            // is not null.
            if (string.IsNullOrWhiteSpace(schemaName))
                throw new ArgumentNullException(nameof(schemaName));
            if (string.IsNullOrWhiteSpace(tableName))
                throw new ArgumentNullException(nameof(tableName));

            SchemaName = schemaName;
            TableName = tableName;
        }

        public string SchemaName { get; }
        public string TableName { get; }

        public override string ToString()
        {
            return SchemaName + "." + TableName;
        }

        /// <summary>
        /// Entries that are blank come back from Create as null, so the array can hold null
        /// elements at those positions.
        /// </summary>
        public static SqlTableName[] CreateArray(params string[] tableNames)
        {
            if (tableNames == null) throw new ArgumentNullException(nameof(tableNames));
            var result = new SqlTableName[tableNames.Length];
            for (int i = 0; i < tableNames.Length; i++)
            {
                result[i] = Create(tableNames[i]);
            }
            return result;
        }

        /// <summary>
        /// Returns null for blank input and splits at the first dot. For example, sales.Order.Lines
        /// gives schema sales and table Order.Lines. A leading dot, as in .Orders, makes the whole
        /// string the table under dbo. A trailing dot, as in sales., leaves an empty table name,
        /// which throws.
        /// </summary>
        public static SqlTableName Create(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return null;
            name = name.Trim();
            var dot = name.IndexOf('.');
            if (dot > 0)
            {
                var schema = name.Substring(0, dot);
                var table = name.Substring(dot + 1);
                return new SqlTableName(schema, table);
            }
            else
            {
                return new SqlTableName(name);
            }
        }

        #region Equals

        public override bool Equals(object obj)
        {
            return Equals(obj as SqlTableName);
        }

        public bool Equals(SqlTableName other)
        {
            // Compares both parts ordinally with ==, so the comparison is case-sensitive.
            return other != null &&
                SchemaName == other.SchemaName &&
                TableName == other.TableName;
        }

        public override int GetHashCode()
        {
            // Combines the two part hashes, matching Equals, so equal names land in the same hash
            // bucket.
            var hashCode = 193298297;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(SchemaName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(TableName);
            return hashCode;
        }

        #endregion Equals
    }
}
