/*
 * Helpers for reading SqlClient results with row-count checks and for adding typed input
 * parameters. The SqlCommand extensions execute the command, map rows through the caller's
 * function and dispose the reader. If a SqlException occurs, they let it propagate after an
 * exception filter calls AddData with the command text. The SqlDataReader extensions work on a
 * reader the caller already owns, so several result sets of one batch can be read in order. A
 * typical sequence reads the first set, calls RequireNextResultSetAsync, reads the next set, and
 * finishes with RequireEndOfResultSetsAsync. The AddInParameter overloads pick a SqlDbType per CLR
 * type and send null as DBNull.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Data.SqlClient;

using DbDataReader = System.Data.Common.DbDataReader;

namespace VelsaVel.Data.SqlServer
{
		public static class SqlCommandExtensions
		{
				/// <summary>
				/// Requires exactly one row: zero rows, or a second row, throws
				/// InvalidOperationException. The mapper runs once, on the first row, before the
				/// second read checks for more.
				/// </summary>
				public static async Task<T> ReadSingleAsync<T>( this SqlCommand cmd, Func<SqlDataReader, T> reader, CancellationToken cancellationToken )
				{
						if( cmd is null ) throw new ArgumentNullException( nameof( cmd ) );
						if( reader is null ) throw new ArgumentNullException( nameof( reader ) );

						try
						{
								using( SqlDataReader rdr = await cmd.ExecuteReaderAsync( cancellationToken ).ConfigureAwait( false ) )
								{
										Boolean exists = await rdr.ReadAsync( cancellationToken ).ConfigureAwait( false );
										if( !exists ) throw new InvalidOperationException( "Couldn't read first row from DataReader." );

										T w = reader( rdr );

										exists = await rdr.ReadAsync( cancellationToken ).ConfigureAwait( false );
										if( exists ) throw new InvalidOperationException( "Encountered second row after expected first (single) row." );

										return w;
								}
						}
						catch( SqlException ex ) when( ex.AddData( "SqlCommand.CommandText", cmd.CommandText ) )
						{

								// The filter runs AddData before any unwinding. Whatever the
								// filter returns, the SqlException leaves the method, and when it
								// is caught here it is rethrown with its stack trace kept.
								throw;
						}
				}

				/// <summary>
				/// Works like ReadSingleAsync except that no row returns null instead of throwing.
				/// T is limited to reference types so null can serve as the empty answer, but a
				/// mapper that returns null for a real row looks the same to the caller.
				/// </summary>
				public static async Task<T?> ReadZeroOrOneAsync<T>( this SqlCommand cmd, Func<SqlDataReader, T> reader, CancellationToken cancellationToken ) where T: class
				{
						if( cmd is null ) throw new ArgumentNullException( nameof( cmd ) );
						if( reader is null ) throw new ArgumentNullException( nameof( reader ) );

						try
						{
								using( SqlDataReader rdr = await cmd.ExecuteReaderAsync( cancellationToken ).ConfigureAwait( false ) )
								{
										Boolean exists = await rdr.ReadAsync( cancellationToken ).ConfigureAwait( false );
										if( !exists ) return null;

										T w = reader( rdr );

										exists = await rdr.ReadAsync( cancellationToken ).ConfigureAwait( false );
										if( exists ) throw new InvalidOperationException( "Encountered second row after expected first (single) row." );

										return w;
								}
						}
						catch( SqlException ex ) when( ex.AddData( "SqlCommand.CommandText", cmd.CommandText ) )
						{

								throw;
						}
				}

				/// <summary>
				/// Maps every row of the first result set, and zero rows give an empty list. The
				/// list is created before the try so it can be returned after the reader is
				/// disposed.
				/// </summary>
				public static async Task<List<T>> ReadListAsync<T>( this SqlCommand cmd, Func<SqlDataReader, T> reader, CancellationToken cancellationToken )
				{
						if( cmd is null ) throw new ArgumentNullException( nameof( cmd ) );
						if( reader is null ) throw new ArgumentNullException( nameof( reader ) );

						List<T> list = new List<T>();
						try
						{
								using( SqlDataReader rdr = await cmd.ExecuteReaderAsync( cancellationToken ).ConfigureAwait( false ) )
								{
										while( await rdr.ReadAsync( cancellationToken ).ConfigureAwait( false ) )
										{
												list.Add( reader( rdr ) );
										}
								}
						}
						catch( SqlException ex ) when( ex.AddData( "SqlCommand.CommandText", cmd.CommandText ) )
						{

								throw;
						}
						return list;
				}
		}

		public static class SqlDataReaderExtensions
		{
				/// <summary>
				/// Consumes the current result set, which must hold exactly one row. It leaves the
				/// reader at the end of that set, so RequireNextResultSetAsync can follow.
				/// </summary>
				public static async Task<T> ReadSingleAsync<T>( this SqlDataReader rdr, Func<SqlDataReader, T> reader, CancellationToken cancellationToken )
				{
						if( rdr   == null ) throw new ArgumentNullException( nameof( rdr ) );
						if( reader == null ) throw new ArgumentNullException( nameof( reader ) );

						// Ensure row exists:
						Boolean exists = await rdr.ReadAsync( cancellationToken ).ConfigureAwait( false ); 
						if( !exists ) throw new InvalidOperationException( "Couldn't read first row from DataReader." );

						T w = reader( rdr );

						// Ensure no more rows exist:
						exists = await rdr.ReadAsync( cancellationToken ).ConfigureAwait( false );
						if( exists ) throw new InvalidOperationException( "Encountered second row after expected first (single) row." );

						return w;
				}

				/// <summary>
				/// Reads only the remaining rows of the current result set and does not advance to
				/// the next set.
				/// </summary>
				public static async Task<List<T>> ReadListAsync<T>( this SqlDataReader rdr, Func<SqlDataReader, T> reader, CancellationToken cancellationToken )
				{
						if( rdr    == null ) throw new ArgumentNullException( nameof( rdr ) );
						if( reader == null ) throw new ArgumentNullException( nameof( reader ) );

						List<T> list = new List<T>();
						while( await rdr.ReadAsync( cancellationToken ).ConfigureAwait( false ) )
						{
								list.Add( reader( rdr ) );
						}

						return list;
				}

				/// <summary>
				/// Moves to the next result set and throws InvalidOperationException if the batch
				/// has none. Any unread rows of the current set are skipped by NextResultAsync.
				/// </summary>
				public static async Task RequireNextResultSetAsync( this SqlDataReader rdr, CancellationToken cancellationToken )
				{
						if( rdr == null ) throw new ArgumentNullException( nameof( rdr ) );

						Boolean gotNext = await rdr.NextResultAsync( cancellationToken ).ConfigureAwait( false );
						if( !gotNext ) throw new InvalidOperationException( "Couldn't read next result-set from DataReader." );
				}

				/// <summary>
				/// Checks that no result set remains after the current one. If one does, the reader
				/// has already moved onto it when the exception is thrown.
				/// </summary>
				public static async Task RequireEndOfResultSetsAsync( this SqlDataReader rdr, CancellationToken cancellationToken )
				{
						if( rdr == null ) throw new ArgumentNullException( nameof( rdr ) );

						// Ensure no more result-sets exist:
						Boolean gotNext = await rdr.NextResultAsync( cancellationToken ).ConfigureAwait( false );
						if( gotNext ) throw new InvalidOperationException( "Expected to reach end of result-sets, but was able to read a subsequent resultset." );
				}

				/// <summary>
				/// A null Boolean? reaches the general overload as a null object and is sent as
				/// DBNull. The same holds for the other nullable overloads and for a null String.
				/// </summary>
				public static SqlParameter AddInParameter( this SqlCommand cmd, String parameterName, Boolean? nullableBit )
				{
						return cmd.AddInParameter( parameterName, SqlDbType.Bit, nullableBit );
				}

				public static SqlParameter AddInParameter( this SqlCommand cmd, String parameterName, Decimal? nullableMoney )
				{
						return cmd.AddInParameter( parameterName, SqlDbType.Money, nullableMoney );
				}

				public static SqlParameter AddInParameter( this SqlCommand cmd, String parameterName, Double? nullableFloat )
				{
						return cmd.AddInParameter( parameterName, SqlDbType.Float, nullableFloat );
				}

				/// <summary>
				/// Guid, Int32 and Int64 are non-nullable, so these overloads never produce DBNull.
				/// </summary>
				public static SqlParameter AddInParameter( this SqlCommand cmd, String parameterName, Guid guidValue )
				{
						return cmd.AddInParameter( parameterName, SqlDbType.UniqueIdentifier, guidValue );
				}

				public static SqlParameter AddInParameter( this SqlCommand cmd, String parameterName, Int32 intValue )
				{
						return cmd.AddInParameter( parameterName, SqlDbType.Int, intValue );
				}

				public static SqlParameter AddInParameter( this SqlCommand cmd, String parameterName, Int64 bigintValue )
				{
						return cmd.AddInParameter( parameterName, SqlDbType.BigInt, bigintValue );
				}

				public static SqlParameter AddInParameter( this SqlCommand cmd, String parameterName, String nvarcharValue )
				{
						return cmd.AddInParameter( parameterName, SqlDbType.NVarChar, nvarcharValue );
				}

				/// <summary>
				/// Creates the parameter from the command, sets its name, type and value, and adds
				/// it to the command's Parameters. A null value becomes DBNull.Value, because
				/// SqlClient needs DBNull.Value rather than null to send SQL NULL.
				/// </summary>
				public static SqlParameter AddInParameter( this SqlCommand cmd, String parameterName, SqlDbType dbType, Object? value )
				{
						if( cmd == null ) throw new ArgumentNullException( nameof( cmd ) );
						if( parameterName == null ) throw new ArgumentNullException( nameof( parameterName ) );

						SqlParameter parameter = cmd.CreateParameter();
						parameter.ParameterName = parameterName;
						parameter.SqlDbType = dbType;
						parameter.Value = value ?? (Object)DBNull.Value;

						// Parameters.Add returns the parameter it was given, so callers can still
						// set size or direction on it.
						return cmd.Parameters.Add( parameter );
				}
		}
}
