/*
 * Describes one database on an instance, as listed by GetDatabaseNames. Identity rests on the
 * instance and the numeric database id, not on the name.
 */
using System;

namespace VelsaVel.AddUser
{
	public sealed class SqlServerDatabase : IEquatable<SqlServerDatabase>
	{
		public SqlServerDatabase( SqlServerInstance instance, String name, Int32 id, Boolean isSystemDb )
		{
			this.Instance = instance ?? throw new ArgumentNullException(nameof(instance));
			this.Name     = name     ?? throw new ArgumentNullException(nameof(name));
			this.Id       = id;
			this.IsSystemDb = isSystemDb;
		}

		public SqlServerInstance Instance { get; }
		public String Name { get; }
		public Int32 Id { get; }
		public Boolean IsSystemDb { get; }

		public override Int32 GetHashCode()
		{
			// The hash of the instance's data source name, ignoring case, is shifted into the high
			// bits and then OR'd with the id. For example, id 7 sets the low three bits.
			return StringComparer.OrdinalIgnoreCase.GetHashCode( this.Instance.DataSourceName ) << 16
				| this.Id;
		}

		public override String ToString() => this.Name;

		public override Boolean Equals( Object obj ) => obj is SqlServerDatabase o && this.Equals( o );

		public Boolean Equals( SqlServerDatabase other )
		{
			// Name and IsSystemDb are not compared; two entries are equal when their instances are
			// equivalent and their ids match.
			return other is not null && this.Instance.IsEquivalent( other.Instance ) && this.Id == other.Id;
		}
	}
}
