/*
 * Opens a checked connection to a SQL Server instance and then runs synchronous admin tasks
 * against it: listing databases, managing logins, database users, role membership and EXECUTE
 * permission, and guessing which known application schema a database holds. TryConnectAsync is the
 * only way to get an instance: it parses the data source, opens a connection, reads the version,
 * and turns any failure into a message string. Every later operation goes through an ExecuteSql
 * overload, which opens a fresh connection from the stored connection string, switches to the
 * named database and disposes the connection afterwards, so no connection state carries from one
 * call to the next. Names put into SQL text are either limited by the letter-and-digit validators
 * or bracket-escaped, and most other values are bound as NVarChar parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Sfcd.Utility;
using static Sfcd.Utility.StringFormatExtensions;

namespace VelsaVel.AddUser
{
	/// <summary>Represents a Sql Server instance known to connect with provided credentials.</summary>
	public class ConnectedSqlServerInstance
	{
		/// <summary>
		/// Role names passed to AddDbUserToRole and the role queries. The first two are SQL
		/// Server's fixed database roles; the third is created and granted EXECUTE by
		/// EnsureDalrevoExecutorRoleIsDefined.
		/// </summary>
		public const String DBDataReaderRoleName = "db_datareader";
		public const String DBDataWriterRoleName = "db_datawriter";
		public const String DBDalrevoExecutorRoleName = "dalrevo_executor";

		/// <summary>
		/// The result holds either a connected instance or a failure message. A null builder
		/// throws, but every other problem comes back as text, so callers must check which case
		/// they got.
		/// </summary>
		public static async Task<OneOf<ConnectedSqlServerInstance,String>> TryConnectAsync( SqlConnectionStringBuilder csb, String comment, CancellationToken cancellationToken )
		{
			// comment can be null.

			if( csb is null ) throw new ArgumentNullException(nameof(csb));

			// Checked before parsing so that a missing source gets its own message instead of a
			// parse failure.
			if( String.IsNullOrWhiteSpace( csb.DataSource ) ) return "Connection-string \"Data Source\" property is not set.";

			// A null result means the data source text did not parse as an instance name; the
			// message quotes the text back.
			SqlServerInstance? inst = SqlServerInstance.TryParseConnectionStringDataSource( comment, csb.DataSource );
			if( inst is null ) return $"Could not parse \"Data Source={csb.DataSource};\" as a valid SQL Server server instance name.";

			try
			{
				// The exact text that opened successfully is stored, and every later ExecuteSql
				// call reuses it verbatim.
				String verifiedCS = csb.ToString();

				using( SqlConnection c = new SqlConnection( verifiedCS ) )
				{
					await c.OpenAsync( cancellationToken ).ConfigureAwait(false);

					using( SqlCommand cmd = c.CreateCommand() )
					{
						cmd.CommandText = "SELECT @@VERSION";

						// @@VERSION returns one text value describing the server build, and it is
						// kept as InstanceVersion.
						String versionInfo = (String)await cmd.ExecuteScalarAsync( cancellationToken ).ConfigureAwait(false);

						return new ConnectedSqlServerInstance( inst, verifiedCS, versionInfo );
					}
				}
			}
			catch( ArgumentException argEx ) when( argEx.ParamName == "connectionString" )
			{
				// Only an ArgumentException whose ParamName is "connectionString" gets the
				// "Invalid connection string" prefix. This filtered catch must stay above the
				// unfiltered ArgumentException catch, or it would never be reached.
				return "Invalid connection string: " + argEx.Message;
			}
			catch( ArgumentException argEx )
			{
				return argEx.Message;
			}
			catch( SqlException sqlEx )
			{
				// The detail text from WriteTo follows the message after a blank line.
				String details = sqlEx.WriteTo();
				return "SqlException: " + sqlEx.Message + "\r\n\r\n" + details;
			}
			catch( Exception ex )
			{
				String details = ex.WriteTo();
				return "Unexpected error: " + ex.Message + "\r\n\r\n" + details;
			}
		}

		/// <summary>
		/// Private, so only TryConnectAsync creates instances, and only after a connection has
		/// actually opened.
		/// </summary>
		private ConnectedSqlServerInstance( SqlServerInstance instance, String verifiedCS, String versionInfo )
		{
			this.InstanceInfo   = instance    ?? throw new ArgumentNullException(nameof(instance   ));
			this.ConnectionString = verifiedCS  ?? throw new ArgumentNullException(nameof(verifiedCS ));
			this.InstanceVersion  = versionInfo ?? throw new ArgumentNullException(nameof(versionInfo));
		}

		public SqlServerInstance InstanceInfo     { get; }
		public String            ConnectionString { get; }
		public String            InstanceVersion  { get; }

		/// <summary>
		/// Doubles each closing bracket so the name can sit inside [ ]. For example, a]b becomes
		/// a]]b and is written as [a]]b]. A null name stays null.
		/// </summary>
		private static String? EscapeIdentifier( String? name ) => name?.Replace( "]", "]]" );

		////////////////////////
		// ADO.NET Wrappers:
		////////////////////////

		public void ExecuteSql( String? dbName, String sql )
		{
			// Each call opens its own connection and disposes it at the end of the using block, so
			// statements in separate calls never share a session or a transaction.
			using( SqlConnection c = new SqlConnection( this.ConnectionString ) )
			using( SqlCommand cmd = c.CreateCommand() )
			{
				c.Open();
				// ChangeDatabase needs an already open connection, so it must come after Open.
				c.ChangeDatabase( dbName );
				cmd.CommandText = sql;

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// The handler gets a command tied to an open connection in dbName. The connection is
		/// disposed as soon as the handler returns, so any reader it opens must be fully consumed
		/// before then.
		/// </summary>
		public void ExecuteSql( String? dbName, Action<SqlCommand> handler )
		{
			if( handler is null ) throw new ArgumentNullException(nameof(handler));

			using( SqlConnection c = new SqlConnection( this.ConnectionString ) )
			using( SqlCommand cmd = c.CreateCommand() )
			{
				c.Open();
				c.ChangeDatabase( dbName );

				handler( cmd );
			}
		}

		/// <summary>
		/// Same as the overload above, but it returns the handler's value. The query helpers below
		/// build their results this way.
		/// </summary>
		public TResult ExecuteSql<TResult>( String? dbName, Func<SqlCommand,TResult> handler )
		{
			if( handler is null ) throw new ArgumentNullException(nameof(handler));

			using( SqlConnection c = new SqlConnection( this.ConnectionString ) )
			using( SqlCommand cmd = c.CreateCommand() )
			{
				c.Open();
				c.ChangeDatabase( dbName );
				return handler( cmd );
			}
		}

		////////////////////////
		// DB info:
		////////////////////////

		public IReadOnlyList<SqlServerDatabase> GetDatabaseNames()
		{
			// Runs in master because sys.databases lists every database on the instance. The four
			// built-in databases, the DW* databases and any distributor database are flagged as
			// system databases.
			return this.ExecuteSql( dbName: "master", cmd =>
			{
				cmd.CommandText =
@"
SELECT
	d.""name"",
	d.database_id,
	CASE
		WHEN d.""name"" IN ( N'master', N'tempdb', N'model', N'msdb'          ) THEN CONVERT(bit,1)
		WHEN d.""name"" IN ( N'DWConfiguration', N'DWDiagnostics', N'DWQueue' ) THEN CONVERT(bit,1)
		WHEN d.is_distributor = 1                                               THEN CONVERT(bit,1)
		ELSE CONVERT(bit,0)
	END AS is_system_db
FROM
	sys.databases AS d
ORDER BY
	d.""name"";
";

				// The ordinals follow the SELECT column order: 0 is name, 1 is database_id, 2 is
				// is_system_db. Rows arrive sorted by name.
				using( SqlDataReader rdr = cmd.ExecuteReader() )
				{
					List<SqlServerDatabase> result = new List<SqlServerDatabase>();
					while( rdr.Read() )
					{
						String name  = rdr.GetString     (0);
						Int32  id    = rdr.GetInt32      (1);
						Boolean isDb = rdr.GetBoolean    (2);

						result.Add( new SqlServerDatabase( this.InstanceInfo, name, id, isDb ) );
					}

					return result;
				}
			});
		}

		/// <summary>
		/// Writes the enum's numeric value as the LoginMode REG_DWORD in the instance's registry
		/// key. SQL Server reads this setting when it starts.
		/// </summary>
		public void SetSqlAuthenticationMode( SqlServerAuthMode mode )
		{
			String setCmd = String.Format( CultureInfo.InvariantCulture,
				"EXEC xp_instance_regwrite N'HKEY_LOCAL_MACHINE', N'Software\\Microsoft\\MSSQLServer\\MSSQLServer', N'LoginMode', REG_DWORD, {0};",
				(Int32)mode
			);

			this.ExecuteSql( "master", setCmd );
		}

		/// <summary>
		/// SHUTDOWN stops the whole instance, which ends this connection and every other one.
		/// </summary>
		public void StopSqlServer()
		{
			// https://www.mssqltips.com/sqlservertip/1985/shutting-down-sql-server-cleanly-and-other-ways-to-shutdown-sql-server/

			this.ExecuteSql( "master", "SHUTDOWN;" );
		}

		////////////////////////
		// ServerLogin stuff:
		////////////////////////

		public Boolean IsSqlServerAuthenticationEnabled()
		{
			// Returns true when the property is 0, which is mixed mode, where SQL logins may sign
			// in.
			return this.ExecuteSql( "master", cmd =>
			{
				cmd.CommandText = "SELECT SERVERPROPERTY('IsIntegratedSecurityOnly');";

				// IsIntegratedSecurityOnly property returns 1 if Windows Authentication is the only type of authentication mode.

				return (Int32)cmd.ExecuteScalar() == 0;
			});
		}

		public Boolean ServerLoginExists( String loginName )
		{
			// An empty name is rejected with ArgumentNullException, just as a null one is.
			if( String.IsNullOrEmpty( loginName ) ) throw new ArgumentNullException(nameof(loginName));

			return this.ExecuteSql( "master", cmd =>
			{
				cmd.CommandText = "SELECT COUNT(*) FROM sys.syslogins WHERE [name] = @name;";
				cmd.Parameters.Add( "@name", SqlDbType.NVarChar ).Value = loginName;

				// COUNT(*) comes back as Int32, and any nonzero count means the login exists.
				return (Int32)cmd.ExecuteScalar() != 0;
			});
		}

		/// <summary>Returns <c>null</c> if <paramref name="loginName"/> does not exist.</summary>
		public Boolean? ServerLoginIsEnabled( String loginName )
		{
			if( String.IsNullOrEmpty( loginName ) ) throw new ArgumentNullException(nameof(loginName));

			// sys.sql_logins lists only SQL-authenticated logins, so a Windows login also yields
			// null. When no row matches, ExecuteScalar returns null. The bit column normally
			// arrives as Boolean; the Int32 branch treats 1 as disabled.
			return this.ExecuteSql<Boolean?>( dbName: "master", cmd =>
			{
				cmd.CommandText = "SELECT is_disabled FROM sys.sql_logins WHERE [name] = @name;";
				cmd.Parameters.Add( "@name", SqlDbType.NVarChar ).Value = loginName;

				Object v = cmd.ExecuteScalar();
				if( v is Int32 i ) return i != 1;
				else if( v is null || v is DBNull ) return null;
				else if( v is Boolean isDisabled ) return !isDisabled;
				else throw new InvalidOperationException( "Unexpected result type: " + v.GetType().FullName );
			});
		}

		public void SetServerLoginEnabled( String serverLoginName )
		{
			// Restores the connect permission and clears the disabled flag in one batch. The same
			// escaped name fills both placeholders.
			String sql = "\r\nGRANT CONNECT SQL TO [{0}];\r\n\r\nALTER LOGIN [{0}] ENABLE;\r\n".Fmt( EscapeIdentifier( serverLoginName ) );

			this.ExecuteSql( "master", sql );
		}

		////////////////////////
		// CreateServerLogin stuff:
		////////////////////////

		public static Boolean ServerLoginNameIsValid( String? loginName )
		{
			// The name must start with a letter and contain only letters and digits. For example,
			// "app1" passes, while "1app" and "app_user" fail.
			if( String.IsNullOrEmpty( loginName ) ) return false;
			if( !Char.IsLetter( loginName![0] ) ) return false;
			return loginName.All( c => Char.IsDigit( c ) || Char.IsLetter( c ) );
		}

		public static Boolean ServerLoginPasswordIsValid( String? password )
		{
			// An empty password passes, because All is true on an empty sequence. Only letters and
			// digits are allowed, so the value can hold no quote to end the SQL literal it is
			// placed in.
			return password.All( c => Char.IsDigit( c ) || Char.IsLetter( c ) );
		}

		public void CreateServerLogin( String loginName, String password, String defaultDatabase )
		{
			if( !ServerLoginNameIsValid( loginName ) ) throw new ArgumentException( "Login name value is not valid.", nameof(loginName) );
			if( !ServerLoginPasswordIsValid( password ) ) throw new ArgumentException( "Password value is not valid.", nameof(password) );

			// The login name and password go in unescaped and rely on the validators above, while
			// defaultDatabase is bracket-escaped because it is not validated. Windows password
			// policy and expiry are switched off for this login.
			String sql = String.Format( CultureInfo.InvariantCulture, "CREATE LOGIN [{0}] WITH PASSWORD = '{1}', DEFAULT_DATABASE = [{2}], CHECK_POLICY = OFF, CHECK_EXPIRATION = OFF;", loginName, password, EscapeIdentifier( defaultDatabase ) );

			this.ExecuteSql( "master", sql );
		}

		////////////////////////
		// Change password:
		////////////////////////

		public Boolean IsPasswordMatch( String serverLoginName, String password )
		{
			if( !ServerLoginNameIsValid( serverLoginName ) ) throw new ArgumentException( "Login name value is not valid.", nameof(serverLoginName) );
			if( !ServerLoginPasswordIsValid( password ) ) throw new ArgumentException( "Password value is not valid.", nameof(password) );

			return this.ExecuteSql( dbName: "master", cmd =>
			{
				// PWDCOMPARE hashes the candidate password and compares it with the stored hash,
				// returning 1 on a match.
				cmd.CommandText = "SELECT PWDCOMPARE( @password, password_hash ) FROM sys.sql_logins WHERE [name] = @loginName;";

				cmd.Parameters.Add( "@loginName", SqlDbType.NVarChar ).Value = serverLoginName;
				cmd.Parameters.Add( "@password" , SqlDbType.NVarChar ).Value = password;

				Object queryResult = cmd.ExecuteScalar();
				// A DBNull result counts as a mismatch.
				if( queryResult == DBNull.Value ) return false;
				return (Int32)queryResult == 1;
			});
		}

		public void SetServerLoginPassword( String serverLoginName, String newPassword )
		{
			if( !ServerLoginNameIsValid( serverLoginName ) ) throw new ArgumentException( "Login name value is not valid.", nameof(serverLoginName) );
			if( !ServerLoginPasswordIsValid( newPassword ) ) throw new ArgumentException( "Password value is not valid.", nameof(newPassword) );

			// Both values are embedded directly, relying on the validation above to keep quotes
			// and brackets out.
			String cmd = String.Format( CultureInfo.InvariantCulture, "ALTER LOGIN [{0}] WITH PASSWORD = '{1}';", serverLoginName, newPassword );

			this.ExecuteSql( "master", cmd );
		}

		////////////////////////
		// DB User/Login mapping stuff:
		////////////////////////

		public static Boolean DbUserNameIsValid( String? dbUserName ) => ServerLoginNameIsValid( dbUserName );

		public Boolean DbUserExists( String databaseName, String dbUserName )
		{
			// If we query for a particular DB-User name then we'll still get a row if it exists but is unmapped.

			IReadOnlyList<LoginUserMapping> rows = this.GetDbUserMappedLogin( databaseName, serverLoginName: null, dbUserName );

			if( rows.Count == 0 ) return false;

			if( rows.Count == 1 )
			{
				if( StringComparer.OrdinalIgnoreCase.Equals( rows[0].DBUserName, dbUserName ) ) return true;
			}

			// Anything other than no rows, or one row with a matching name, throws, with the
			// returned rows attached under "Rows".
			throw (new InvalidOperationException( "Unexpected result returned from GetDbUserMappedLogin. See the 'Rows' data dictionary item." ))
				.SetData( "Rows", rows );
		}

		/// <summary>
		/// At least one name must be given. If both are given, rows matching either name are
		/// returned.
		/// </summary>
		public IReadOnlyList<LoginUserMapping> GetDbUserMappedLogin( String databaseName, String? serverLoginName, String? dbUserName )
		{
			if( String.IsNullOrEmpty( databaseName ) ) throw new ArgumentNullException(nameof(databaseName));

			if( dbUserName is null && serverLoginName is null ) throw new ArgumentNullException(nameof(serverLoginName), "GetDbUserMappedLogin's name parameter arguments cannot both be null." );

			StringBuilder sb = new StringBuilder();
			sb.Append(
@"
SELECT
	dp.[name] AS [database_principals.name],
	dp.[sid]  AS [database_principals.sid],

	sp.[name] AS [server_principals.name],
	sp.[sid]  AS [server_principals.sid]

FROM
	sys.database_principals AS dp
	FULL OUTER JOIN sys.server_principals AS sp ON sp.sid = dp.sid
WHERE
	
"
			);

			// wrote records whether the login condition was emitted, so OR appears only between
			// two conditions. For example, with both names set the clause becomes "sp.[name] =
			// @loginName OR dp.[name] = @dbUserName".
			Boolean wrote = false;
			if( !( serverLoginName is null ) )
			{
				sb.Append( "\tsp.[name] = @loginName" ).AppendLine();
				wrote = true;
			}

			if( !( dbUserName is null ) )
			{
				if( wrote ) sb.Append( "\tOR" ).AppendLine();

				sb.Append( "\tdp.[name] = @dbUserName" ).AppendLine();
			}

			String sql = sb.ToString();

			// Runs inside databaseName because sys.database_principals is per database, while
			// sys.server_principals is server-wide. The FULL OUTER JOIN on sid keeps users without
			// a login and logins without a user.
			return this.ExecuteSql( dbName: databaseName, cmd =>
			{
				cmd.CommandText = sql;

				if( !( serverLoginName is null ) ) cmd.Parameters.Add( "@loginName" , SqlDbType.NVarChar ).Value = serverLoginName;
				if( !(   dbUserName    is null ) ) cmd.Parameters.Add( "@dbUserName", SqlDbType.NVarChar ).Value = dbUserName;

				using( SqlDataReader rdr = cmd.ExecuteReader() )
				{
					List<LoginUserMapping> rows = new List<LoginUserMapping>();

					while( rdr.Read() )
					{
						// Each row matched one of the name conditions, so at least one name is
						// non-null and the LoginUserMapping constructor's both-null check does not
						// fire.
						String? dbUserNameRow = rdr.GetNullableString( ordinal: 0 );
						Byte[]? databaseSid   = rdr.GetNullableBytes ( ordinal: 1 );

						String? serverLoginNameRow = rdr.GetNullableString( ordinal: 2 );
						Byte[]? serverSid          = rdr.GetNullableBytes ( ordinal: 3 );

						rows.Add( new LoginUserMapping( dbUserNameRow, serverLoginNameRow ) );
					}

					return rows;
				}
			});
		}

		public void SetDbUserLoginMapping( String databaseName, String dbUserName, String serverLoginName )
		{
			// "ALTER USER… WITH LOGIN" requires SQL Server 2012: https://msdn.microsoft.com/en-us/library/mt637276.aspx

			String sqlAlterUser = "ALTER USER [{0}] WITH LOGIN = [{1}];".FmtInv( EscapeIdentifier( dbUserName ), EscapeIdentifier( serverLoginName ) );

			this.ExecuteSql( databaseName, cmd =>
			{
				cmd.CommandText = sqlAlterUser;

				cmd.ExecuteNonQuery();
			});
		}

		////////////////////////
		// DB User Role stuff:
		////////////////////////

		public Boolean DbRoleExists( String databaseName, String roleName )
		{
			// DATABASE_PRINCIPAL_ID returns an id for any principal with that name, including
			// users, not only roles. A NULL result means no such principal exists.
			return this.ExecuteSql( databaseName, cmd =>
			{
				cmd.CommandText = "SELECT DATABASE_PRINCIPAL_ID( @roleName );";
				cmd.Parameters.Add( "@roleName", SqlDbType.NVarChar ).Value = roleName;

				Object v = cmd.ExecuteScalar();
				if( v is null || v is DBNull ) return false;
				else if( v is Int32 i )
				{
					return true;
				}
				else
				{
					throw new InvalidOperationException( "Unexpected result type: " + v.GetType().FullName );
				}
			});
		}

		public Boolean? DbUserIsInRole( String databaseName, String dbUserName, String roleName )
		{
			// https://msdn.microsoft.com/en-us/library/ms190465.aspx
			// https://msdn.microsoft.com/en-us/library/ms182511.aspx

			return this.ExecuteSql<Boolean?>( databaseName, cmd =>
			{
				cmd.CommandText = "SELECT IS_ROLEMEMBER( @roleName, @userName );";
				
				cmd.Parameters.Add( "@roleName", SqlDbType.NVarChar ).Value = roleName;
				cmd.Parameters.Add( "@userName", SqlDbType.NVarChar ).Value = dbUserName;

				Object v = cmd.ExecuteScalar();
				// IS_ROLEMEMBER returns NULL when it cannot resolve the role or the user, and that
				// NULL is passed on as null.
				if( v is null || v is DBNull ) return null;
				else if( v is Int32 i )
				{
					switch( i )
					{
					// 1 means member. Every other integer, such as 0, is reported as false.
					case 1: return true;
					default: return false;
					}
				}
				else
				{
					throw new InvalidOperationException( "Unexpected result type: " + v.GetType().FullName );
				}
			});
		}

		public void CreateDbUser( String databaseName, String serverLoginName, String dbUserName )
		{
			if( !ConnectedSqlServerInstance.ServerLoginNameIsValid( serverLoginName ) ) throw new ArgumentException( "Login name value is not valid.", nameof(serverLoginName) );
			if( !ConnectedSqlServerInstance.ServerLoginNameIsValid( dbUserName       ) ) throw new ArgumentException( "User name value is not valid."   , nameof(dbUserName       ) );

			// Both names passed the letter-and-digit check, so they go inside brackets without
			// escaping.
			String sql = String.Format( CultureInfo.InvariantCulture, "CREATE USER [{0}] FOR LOGIN [{1}];", dbUserName, serverLoginName );

			this.ExecuteSql( databaseName, sql );
		}

		public Boolean? RoleIsGrantedExecute( String databaseName, String roleName )
		{
			// http://stackoverflow.com/questions/38925657/grant-customer-execute-on-a-specific-database-or-specific-schema-with-grant-exe
			// https://msdn.microsoft.com/en-us/library/ms188788.aspx
			// https://msdn.microsoft.com/en-us/library/ms176042.aspx
			// https://msdn.microsoft.com/en-us/library/ms178567.aspx

			return this.ExecuteSql<Boolean?>( databaseName, cmd =>
			{
				cmd.CommandText =
@"
DECLARE @rolePrincipalId int = ( SELECT p.principal_id FROM sys.database_principals AS p WHERE p.[name] = @roleName AND p.[type] = N'R' );

SELECT
	g.[state]
FROM
	sys.database_permissions AS g
WHERE
	g.grantee_principal_id = @rolePrincipalId
	AND
	g.[type] = N'EX'
	AND
	g.[class] = 0 /* DATABASE-wide permission */;
";
				cmd.Parameters.Add( "@roleName", SqlDbType.NVarChar ).Value = roleName;

				using( SqlDataReader rdr = cmd.ExecuteReader() )
				{
					if( !rdr.Read() ) return null;

					// Only the first row is read. 'G' means granted and 'D' means denied; any
					// other state throws.
					String state = rdr.GetString(0);

					// (No record will be returned if the role doesn't have the permission)

					if( state == "G" ) return true;
					else if( state == "D" ) return false;
					else throw new InvalidOperationException( "Unexpected result: " + state );
				}
			});
		}

		/// <summary>
		/// When the batch commits, the dalrevo_executor role exists in databaseName and holds a
		/// database-wide EXECUTE grant.
		/// </summary>
		public void EnsureDalrevoExecutorRoleIsDefined( String databaseName )
		{
			this.ExecuteSql( databaseName, cmd => 
			{
				// With XACT_ABORT on, any error rolls back the whole transaction, so the role is
				// never left created without its grant. The existence checks make repeat calls
				// harmless. The literal role name in CREATE and GRANT must stay equal to
				// DBDalrevoExecutorRoleName, which is bound to @roleName.
				cmd.CommandText =
@"
SET XACT_ABORT ON;

BEGIN TRANSACTION setUpDalrevoExecutor;

/* ------------------ */

IF( DATABASE_PRINCIPAL_ID ( @roleName ) IS NULL )
BEGIN
	
	CREATE ROLE [dalrevo_executor] AUTHORIZATION dbo;

END;

/* ------------------ */

DECLARE @rolePrincipalId int = ( SELECT p.principal_id FROM sys.database_principals AS p WHERE p.[name] = @roleName AND p.[type] = N'R' );

IF NOT EXISTS (
	SELECT
		1
	FROM
		sys.database_permissions AS g
	WHERE
		g.grantee_principal_id = @rolePrincipalId
		AND
		g.[type] = N'EX'
		AND
		g.[state] = N'G'
		AND
		g.[class] = 0 /* DATABASE-wide permission */
)
BEGIN

	GRANT EXECUTE TO [dalrevo_executor];

END;

/* ------------------ */

COMMIT TRANSACTION setUpDalrevoExecutor;
";
				cmd.Parameters.Add( "@roleName", SqlDbType.NVarChar ).Value = ConnectedSqlServerInstance.DBDalrevoExecutorRoleName;
				cmd.ExecuteNonQuery();
			});
		}

		/// <summary>Adds an existing role to an existing DB-User. The role name must have been defined manually ahead of time.</summary>
		public void AddDbUserToRole( String databaseName, String dbUserName, String roleName )
		{
			
			// The statement is chosen by the database's compatibility level. For example, at 130
			// ALTER ROLE is used, while at 110 the sp_addrolemember path runs. ALTER ROLE embeds
			// escaped names; the legacy path binds them as parameters.
			Byte compatLevel = this.GetCompatibilityLevel( databaseName );
			if( compatLevel >= 120 ) // 120 is SQL Server 2014.
			{
				// https://msdn.microsoft.com/en-us/library/mt651603.aspx
				String s = String.Format( CultureInfo.InvariantCulture, "ALTER ROLE [{0}] ADD MEMBER [{1}];", EscapeIdentifier( roleName ), EscapeIdentifier( dbUserName ) );
				this.ExecuteSql( databaseName, s );
			}
			else // Older compatibility level, use legacy method: https://msdn.microsoft.com/en-us/library/ms187750.aspx
			{
				this.ExecuteSql( databaseName, cmd =>
				{
					cmd.CommandText = "EXEC sp_addrolemember @roleName, @userName";
					cmd.Parameters.Add( "@userName", SqlDbType.NVarChar ).Value = dbUserName;
					cmd.Parameters.Add( "@roleName", SqlDbType.NVarChar ).Value = roleName;

					cmd.ExecuteNonQuery();
				});
			}
		}

		public Byte GetCompatibilityLevel( String databaseName )
		{
			//https://msdn.microsoft.com/en-us/library/bb510680.aspx
			return this.ExecuteSql( databaseName, cmd =>
			{
				// sys.databases is server-wide, so this works from inside the named database. The
				// tinyint column arrives as Byte.
				cmd.CommandText = "SELECT compatibility_level FROM sys.databases WHERE [name] = @databaseName;";

				cmd.Parameters.Add( "@databaseName", SqlDbType.NVarChar ).Value = databaseName;

				return (Byte)cmd.ExecuteScalar();
			});
		}

		////////////////////////
		// Schema detection:
		////////////////////////

		private class TargetSystemTest
		{
			/// <summary>
			/// Each test pairs a target system with table names that must all be present for that
			/// system to match.
			/// </summary>
			public readonly String[] Tables;

			public readonly SqlServerTargetSystem TargetSystem;

			private TargetSystemTest( SqlServerTargetSystem targetSystem, params String[] tables )
			{
				this.TargetSystem = targetSystem;
				this.Tables = tables;
			}

			public Boolean Execute( SqlCommand cmd, String databaseName )
			{
				StringBuilder sb = new StringBuilder();
				// USE switches the shared command's connection to databaseName before the count
				// runs.
				sb.Append( "USE [" ).Append( EscapeIdentifier( databaseName ) ).AppendLine( "]; " );

				sb.Append(
@"
SELECT
	COUNT(*) AS [Count]
FROM
	INFORMATION_SCHEMA.TABLES
WHERE
	TABLE_NAME IN ( "
);
				// Joins the names into a quoted list. For the Vast test, for example, this yields
				// ( 'ESTMTEHDR', 'ESTIMATE_INVOICE_LOG' ).
				Boolean isFirst = true;
				foreach( String table in this.Tables )
				{
					if( !isFirst ) sb.Append( ", " );

					isFirst = false;
					sb.Append( '\'' );

					sb.Append( table );

					sb.Append( '\'' );
				}
				sb.Append( " ); " );

				cmd.CommandText = sb.ToString();

				Int32 count = (Int32)cmd.ExecuteScalar();
				// A match needs the count to equal the number of names exactly.
				// INFORMATION_SCHEMA.TABLES also lists views and counts each schema separately, so
				// a name found in two schemas adds 2.
				Boolean matches = count == this.Tables.Length;
				return matches;
			}

			/// <summary>
			/// The order matters because DetectTargetSystem returns the first test that matches.
			/// Names such as Customer and Vehicle appear in more than one list.
			/// </summary>
			public static readonly TargetSystemTest[] Tests = new[]
			{
				new TargetSystemTest( SqlServerTargetSystem.AllDataServiceCenter, "ERC", "ERCHistory", "Appointment", "Customer", "Vehicle" ),
				new TargetSystemTest( SqlServerTargetSystem.MaxxTraxx, "Schedule", "Vehicles", "Customers", "Status" ),
				new TargetSystemTest( SqlServerTargetSystem.Mitchell, "RepairOrder", "RecordNumber", "Customers", "Vehicle", "SubModel", "Make", "Model", "RepairOrderPhase" ),
				new TargetSystemTest( SqlServerTargetSystem.ROWriter, "ERO", "RO", "Appoints", "Customer", "Vehicle" ),
				new TargetSystemTest( SqlServerTargetSystem.Vast, "ESTMTEHDR", "ESTIMATE_INVOICE_LOG" ),
			};
		}

		public SqlServerTargetSystem DetectTargetSystem( String databaseName )
		{
			// Every test runs on the same command and connection. If none matches, the result is
			// None.
			return this.ExecuteSql( databaseName, cmd =>
			{
				foreach( TargetSystemTest test in TargetSystemTest.Tests )
				{
					if( test.Execute( cmd, databaseName ) ) return test.TargetSystem;
				}

				return SqlServerTargetSystem.None;
			});
		}
	}
}
