/*
 * Holds the database user name and server login name from one row of a user-to-login lookup, where
 * either side may be null but not both. The checks compare names case-insensitively and ordinally,
 * and a null side never matches.
 */
using System;

namespace VelsaVel.AddUser
{
	public sealed class LoginUserMapping
	{
		public LoginUserMapping( String? dbUserName, String? serverLoginName )
		{
			// The null-name guard belongs to the parameter name serverLoginName, even though it is
			// the combination of both arguments that fails.
			if( dbUserName is null && serverLoginName is null ) throw new ArgumentNullException(nameof(serverLoginName), "LoginUserMapping's ctor parameter arguments cannot both be null." );

			this.DBUserName = dbUserName;
			this.ServerLoginName = serverLoginName;
		}

		public String? DBUserName     { get; }
		public String? ServerLoginName { get; }

		public Boolean IsForUser( String dbUserName )
		{
			if( dbUserName is null ) throw new ArgumentNullException(nameof(dbUserName));

			// Returns false when no database user is on this row, whatever name is passed in.
			return this.DBUserName is not null && StringComparer.OrdinalIgnoreCase.Equals( this.DBUserName, dbUserName );
		}

		public Boolean IsForLogin( String serverLoginName )
		{
			if( serverLoginName is null ) throw new ArgumentNullException(nameof(serverLoginName));

			return this.ServerLoginName is not null && StringComparer.OrdinalIgnoreCase.Equals( this.ServerLoginName, serverLoginName );
		}

		/// <summary>
		/// Returns true only when both sides are present and each matches, as in a user correctly
		/// linked to its login.
		/// </summary>
		public Boolean IsMappingFor( String dbUserName, String serverLoginName )
		{
			if( dbUserName      is null ) throw new ArgumentNullException(nameof(dbUserName));
			if( serverLoginName is null ) throw new ArgumentNullException(nameof(serverLoginName));

			return this.DBUserName is not null && StringComparer.OrdinalIgnoreCase.Equals( this.DBUserName, dbUserName )
				&& this.ServerLoginName is not null && StringComparer.OrdinalIgnoreCase.Equals( this.ServerLoginName, serverLoginName );
		}
	}
}
