/*
 * Holds the outcome of a server-level connection test: either the list of user database names, or
 * an error message with an optional exception. Which constructor is used decides success. The
 * error constructor requires a message and leaves DatabaseNames empty. The names constructor
 * leaves ErrorMessage and Exception null, so IsSuccess, which checks only ErrorMessage, is true.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using static Sfcd.Utility.CommonEnumerableExtensions;
using static Sfcd.Utility.StringFormatExtensions;

namespace VelsaVel.Data.SqlServer
{
		public class SqlServerTestResult
		{
				public SqlServerTestResult( String dataSource, String connectionString, String errorMessage, Exception exception )
				{
						this.DataSource       = dataSource ?? throw new ArgumentNullException( nameof( dataSource ) );
						this.ConnectionString = connectionString ?? throw new ArgumentNullException( nameof( connectionString ) );

						this.ErrorMessage  = errorMessage ?? throw new ArgumentNullException( nameof( errorMessage ) );
						this.Exception     = exception;
						this.DatabaseNames = Array.Empty<String>();
				}

				public SqlServerTestResult( String dataSource, String connectionString, IReadOnlyList<String> databaseNames )
				{
						this.DataSource       = dataSource       ?? throw new ArgumentNullException( nameof( dataSource ) );
						this.ConnectionString = connectionString ?? throw new ArgumentNullException( nameof( connectionString ) );

						this.DatabaseNames    = databaseNames    ?? throw new ArgumentNullException( nameof( databaseNames ) );
				}

				public String               DataSource       { get; }
				public String               ConnectionString { get; }
				public IReadOnlyList<String> DatabaseNames    { get; }
				public String               ErrorMessage     { get; }
				public Exception              Exception        { get; }
				/// <summary>
				/// Exception is not consulted, so a result counts as failed exactly when a message
				/// is set.
				/// </summary>
				public Boolean              IsSuccess        => this.ErrorMessage == null;
		}
}
