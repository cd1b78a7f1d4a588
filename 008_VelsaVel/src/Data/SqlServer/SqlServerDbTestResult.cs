/*
 * Holds the result of checking one database for required tables, with enough detail to report
 * which tables were found or missing. Callers create it only through the three static factories.
 * Each factory goes through a private constructor that rejects null inputs and enforces that a
 * success carries no error while a failure carries a message or an exception.
 * ToDatabaseTestResult, which the implicit conversion also uses, reduces it to the simpler
 * DatabaseTestResult.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Sfcd.Utility;

using static Sfcd.Utility.CommonEnumerableExtensions;
using static Sfcd.Utility.StringFormatExtensions;

namespace VelsaVel.Data.SqlServer
{
		/// <summary>
		/// Instances are immutable: every property is get-only and set in the constructor.
		/// </summary>
		public class SqlServerDbTestResult
		{
				/// <summary>
				/// Converts null to null and anything else through ToDatabaseTestResult. The
				/// attribute tells the compiler the result is non-null whenever the argument is.
				/// </summary>
				[return: NotNullIfNotNull("self")]
				public static implicit operator DatabaseTestResult?( SqlServerDbTestResult? self )
				{
						return self?.ToDatabaseTestResult();
				}

				/// <summary>
				/// Builds the message from the database name and the missing tables' schema.table
				/// text joined with ", ". Only missingTables is checked here; the constructor
				/// checks the other arguments.
				/// </summary>
				public static SqlServerDbTestResult FailedMissingTables( String dataSource, String dbName, String connectionString, IReadOnlyList<SqlTableName> requiredTables, IReadOnlyList<SqlTableName> actualTables, IReadOnlyList<SqlTableName> missingTables )
				{
						if( missingTables is null ) throw new ArgumentNullException( nameof( missingTables ) );

						String errorMessage = "The following tables were not found in the {0} database: ".FmtInv( dbName ) + missingTables.Select( t => t.ToString() ).StringJoin( ", " );

						return new SqlServerDbTestResult( isSuccess: false, dataSource, dbName, connectionString, requiredTables, actualTables, missingTables: missingTables, errorMessage: errorMessage, exception: null );
				}

				/// <summary>
				/// Throws the ArgumentException that IsInvalid produces when it rejects
				/// errorMessage, and requires a non-null exception. MissingTables is always empty
				/// for this kind of failure.
				/// </summary>
				public static SqlServerDbTestResult FailedException( String dataSource, String dbName, String connectionString, IReadOnlyList<SqlTableName> requiredTables, IReadOnlyList<SqlTableName> actualTables, String errorMessage, Exception exception )
				{
						if( errorMessage.IsInvalid( nameof( errorMessage ), out ArgumentException ae ) ) throw ae;

						return new SqlServerDbTestResult(
								isSuccess: false,
								dataSource,
								dbName,
								connectionString,
								requiredTables,
								actualTables,
								missingTables: Array.Empty<SqlTableName>(),
								errorMessage,
								exception: exception ?? throw new ArgumentNullException( paramName: nameof( exception ) )
						);
				}

				public static SqlServerDbTestResult Success( String dataSource, String dbName, String connectionString, IReadOnlyList<SqlTableName> requiredTables, IReadOnlyList<SqlTableName> actualTables )
				{
						return new SqlServerDbTestResult( isSuccess: true, dataSource, dbName, connectionString, requiredTables, actualTables, missingTables: Array.Empty<SqlTableName>(), errorMessage: null, exception: null );
				}

				/// <summary>
				/// A success requires both errorMessage and exception to be null, and a failure
				/// requires at least one of them. ErrorMessage and Exception are assigned only on
				/// failure, so on success they stay null.
				/// </summary>
				private SqlServerDbTestResult( Boolean isSuccess, String dataSource, String dbName, String connectionString, IReadOnlyList<SqlTableName> requiredTables, IReadOnlyList<SqlTableName> actualTables, IReadOnlyList<SqlTableName> missingTables, String? errorMessage, Exception? exception )
				{
						this.IsSuccess        = isSuccess;
						this.DataSource       = dataSource       ?? throw new ArgumentNullException( nameof( dataSource ) );
						this.DbName           = dbName           ?? throw new ArgumentNullException( nameof( dbName ) );
						this.ConnectionString = connectionString ?? throw new ArgumentNullException( nameof( connectionString ) );

						// Computed:
						this.RequiredTables   = requiredTables   ?? throw new ArgumentNullException( nameof( requiredTables ) );
						this.ActualTables     = actualTables     ?? throw new ArgumentNullException( nameof( actualTables ) );
						this.MissingTables    = missingTables    ?? throw new ArgumentNullException( nameof( missingTables ) );

						// Error:
						if( isSuccess )
						{
								if( errorMessage != null || exception != null ) throw new ArgumentException( message: "isSuccess == true, but exception != null or errorMessage != null", paramName: nameof( isSuccess ) );
						}
						else
						{
								if( errorMessage == null && exception == null ) throw new ArgumentException( message: "isSuccess == false, but exception is null and errorMessage is null", paramName: nameof( isSuccess ) );

								this.ErrorMessage = errorMessage;
								this.Exception    = exception;
						}
				}

				// Config:

				public String                 DataSource         { get; }
				public String                 DbName             { get; }
				public String                 ConnectionString   { get; }

				// Computed:

				public IReadOnlyList<SqlTableName> RequiredTables { get; }
				public IReadOnlyList<SqlTableName> ActualTables   { get; }
				public IReadOnlyList<SqlTableName> MissingTables  { get; }

				// Error:

				public String?                ErrorMessage       { get; }
				public Exception?             Exception          { get; }
				public Boolean                IsSuccess          { get; }

				/// <summary>
				/// Maps to DatabaseTestResult.Success, or to a failure carrying the message and,
				/// when present, the exception. A failed result whose ErrorMessage is null throws
				/// InvalidOperationException here.
				/// </summary>
				public DatabaseTestResult ToDatabaseTestResult()
				{
						if( this.IsSuccess )
						{
								if( this.ErrorMessage != null ) throw new InvalidOperationException( "This should never happen." );

								return DatabaseTestResult.Success;
						}
						else
						{
								if( this.ErrorMessage is null ) throw new InvalidOperationException( "This should never happen." );

								// Results from FailedMissingTables have no exception, so they take
								// the single-argument form.
								if( this.Exception != null )
								{
										return new DatabaseTestResult( this.ErrorMessage, this.Exception );
								}
								else
								{
										return new DatabaseTestResult( this.ErrorMessage );
								}
						}
				}
		}
}
