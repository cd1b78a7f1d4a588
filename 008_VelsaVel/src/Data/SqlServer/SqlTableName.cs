/*
 * Represents a schema-qualified table name that compares and hashes case-insensitively, so it can
 * serve as a HashSet key and be sorted. Create parses "schema.table" or a bare table name, which
 * gets the dbo schema, and rejects bracketed or quoted identifiers and three-part names. Equality,
 * hashing and ordering all use StringComparer.OrdinalIgnoreCase on the schema and then the table,
 * which keeps them consistent with each other. The operators route through static helpers that
 * handle null.
 */
using System;

using static Sfcd.Utility.StringFormatExtensions;
using static Sfcd.Utility.CommonEnumerableExtensions;
using static Sfcd.Utility.StringExtensions;

namespace VelsaVel.Data.SqlServer
{
		/// <summary>Immutable and comparable representation of a T-SQL Database Table name.</summary>
		public sealed class SqlTableName : IEquatable<SqlTableName>, IComparable<SqlTableName>
		{
				private const String SCHEMA_DBO = "dbo";

				/// <summary>
				/// These are the characters of bracketed or double-quoted identifiers; any of them
				/// anywhere in the input makes Create throw.
				/// </summary>
				private static readonly Char[] _escapes = new Char[] { '[', ']', '\"' };

				/// <summary>
				/// Parses each name with Create, so one invalid entry throws and no array is
				/// returned. An empty argument list returns the shared empty array.
				/// </summary>
				public static SqlTableName[] CreateArray( params String[] tableNames )
				{
						if( tableNames is null ) throw new ArgumentNullException( nameof( tableNames ) );
						if( tableNames.Length == 0 ) return Array.Empty<SqlTableName>();

						var ar = new SqlTableName[tableNames.Length];
						for( Int32 i = 0; i < tableNames.Length; i++ )
						{
								ar[i] = Create( tableNames[i] );
						}
						return ar;
				}

				/// <summary>
				/// For example, " sales.Orders " is trimmed to schema sales and table Orders,
				/// "Orders" becomes dbo.Orders, and "a.b.c" throws because its first and last dots
				/// differ. A name ending in a dot leaves an empty table part, which the constructor
				/// rejects.
				/// </summary>
				public static SqlTableName Create( String name )
				{
						if( name is null ) throw new ArgumentNullException( nameof( name ) );

						if( name.IndexOfAny( _escapes ) > -1 ) throw new ArgumentOutOfRangeException( paramName: nameof( name ), actualValue: name, message: "Escaped T-SQL identifiers are not currently supported." );

						// Trim leading and trailing whitespace in input:
						name = name.Trim();

						Int32 pos0 = name.IndexOfOrd( '.' );
						if( pos0 > 0 )
						{
								Int32 pos1 = name.LastIndexOf( '.' );
								if( pos0 != pos1 )
								{
										throw new ArgumentOutOfRangeException( paramName: nameof( name ), actualValue: name, message: "Table names cannot contain dots, excepting to separate the schema-name. 3-part names are not supported." );
								}

								String sn = name.Substring( 0, pos0 );
								String tn = name.Substring( pos0 + 1 );

								return new SqlTableName( sn, tn );
						}

						return new SqlTableName( name );
				}

				public SqlTableName( String tableName ) : this( SCHEMA_DBO, tableName )
				{
				}

				/// <summary>
				/// Null, empty or whitespace-only parts throw ArgumentNullException, so every
				/// instance has non-blank schema and table names. The values are stored without
				/// trimming or case change.
				/// </summary>
				public SqlTableName( String schemaName, String tableName )
				{
						if( String.IsNullOrWhiteSpace( schemaName ) ) throw new ArgumentNullException( nameof( schemaName ) );
						if( String.IsNullOrWhiteSpace( tableName  ) ) throw new ArgumentNullException( nameof( tableName ) );

						this.SchemaName = schemaName;
						this.TableName      = tableName;
				}

				public String SchemaName { get; }
				public String TableName      { get; }

				public String FullName => this.ToString();

				/// <summary>
				/// This is also the text returned by FullName and used by FailedMissingTables when
				/// listing missing tables.
				/// </summary>
				public override String ToString() => $"{this.SchemaName}.{this.TableName}";

				#region Equality and comparison

				public override Boolean Equals( Object? obj )
				{
						if( Object.ReferenceEquals( this, obj ) ) return true;
						if( obj is SqlTableName other ) return this.Equals( other );
						return false;
				}

				/// <summary>
				/// Both parts are compared ignoring case, so dbo.Users equals DBO.users. A null
				/// argument is never equal.
				/// </summary>
				public Boolean Equals( SqlTableName? other )
				{
						if( other == null ) return false;
						if( Object.ReferenceEquals( this, other ) ) return true;

						// Column names are case-insensitive? https://learn.microsoft.com/en-us/sql/relational-databases/databases/database-identifiers?view=sql-server-ver16#identifier-case-sensitivity
						return StringComparer.OrdinalIgnoreCase.Equals( this.SchemaName, other.SchemaName ) && StringComparer.OrdinalIgnoreCase.Equals( this.TableName, other.TableName );
				}

				/// <summary>
				/// Hashes each part with the same case-insensitive comparer that Equals uses, so
				/// equal names hash equally. unchecked keeps the multiply-add wrapping on overflow
				/// even if the project enables overflow checking.
				/// </summary>
				public override Int32 GetHashCode()
				{
						unchecked
						{
								Int32 hashCode = 193298297;
								hashCode = hashCode * -1521134295 + StringComparer.OrdinalIgnoreCase.GetHashCode( this.SchemaName );
								hashCode = hashCode * -1521134295 + StringComparer.OrdinalIgnoreCase.GetHashCode( this.TableName );
								return hashCode;
						}
				}

				/// <summary>
				/// Orders by schema and then by table, both ignoring case. For example, dbo.B and
				/// DBO.a have equal schemas, and "a" sorts before "B", so DBO.a comes first. Any
				/// instance sorts after null.
				/// </summary>
				public Int32 CompareTo( SqlTableName? other )
				{
						if( other == null ) return +1;

						Int32 schemaCmp = StringComparer.OrdinalIgnoreCase.Compare( this.SchemaName, other.SchemaName );
						if( schemaCmp != 0 ) return schemaCmp;

						return StringComparer.OrdinalIgnoreCase.Compare( this.TableName, other.TableName );
				}

				/// <summary>
				/// Two nulls are equal, while one null and one instance are not.
				/// </summary>
				private static Boolean EqualsStatic( SqlTableName? left, SqlTableName? right )
				{
						if( Object.ReferenceEquals( left, right ) ) return true;
						if( left is null || right is null ) return false;

						return left.Equals( right );
				}

				public static Boolean operator ==( SqlTableName? left, SqlTableName? right ) => EqualsStatic( left, right );
				public static Boolean operator !=( SqlTableName? left, SqlTableName? right ) => !EqualsStatic( left, right );

				/// <summary>
				/// Null sorts before any instance and two nulls compare equal. For example, null
				/// &lt; x is true and null &lt;= null is true.
				/// </summary>
				private static Int32 CompareStatic( SqlTableName? left, SqlTableName? right )
				{
						if( Object.ReferenceEquals(left, right ) ) return 0;

						if( left is null  ) return -1;
						if( right is null ) return +1;

						return left.CompareTo( right );
				}

				public static Boolean operator <(  SqlTableName? left, SqlTableName? right ) => CompareStatic( left, right ) <  0;
				public static Boolean operator >(  SqlTableName? left, SqlTableName? right ) => CompareStatic( left, right ) >  0;
				public static Boolean operator <=( SqlTableName? left, SqlTableName? right ) => CompareStatic( left, right ) <= 0;
				public static Boolean operator >=( SqlTableName? left, SqlTableName? right ) => CompareStatic( left, right ) >= 0;

				#endregion
		}
}
