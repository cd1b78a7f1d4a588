/*
 * Wraps ODBC command execution so callers get typed readers and rows mapped through a delegate.
 * ExecuteOdbcReaderAsync runs the command and casts the reader to OdbcDataReader. ReadSingleAsync
 * and ReadListAsync both go through it and dispose the reader when they finish. The two differ
 * only in how many rows they accept.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Odbc;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data;

//Provides extension methods to simplify odbc usage.
public static class OdbcExtensions
{
    public static async Task<OdbcDataReader> ExecuteOdbcReaderAsync(
        this OdbcCommand cmd,
        CancellationToken cancellationToken)
    {
        if (cmd == null)
        {
            throw new ArgumentNullException(nameof(cmd));
        }

        // The async call returns the reader typed as DbDataReader, which is why the cast below is
        // needed.
        DbDataReader reader = await cmd
            .ExecuteReaderAsync(cancellationToken)
            .ConfigureAwait(false);

        try
        {
            return (OdbcDataReader)reader;
        }
        catch
        {
            // If the cast fails, the reader is disposed before the exception is rethrown. On
            // success the caller owns the returned reader and must dispose it.
            reader.Dispose();
            throw;
        }
    }

    /// <typeparam name="T">Type of row item</typeparam>
    /// <param name="reader">takes OdbcDataReader and provides a T</param>
    public static async Task<T> ReadSingleAsync<T>(
        this OdbcCommand cmd,
        Func<OdbcDataReader, T> reader,
        CancellationToken cancellationToken
    )
    {
        if (cmd == null)
        {
            throw new ArgumentNullException(nameof(cmd));
        }

        if (reader == null)
        {
            throw new ArgumentNullException(nameof(reader));
        }

        using OdbcDataReader rdr = await ExecuteOdbcReaderAsync(cmd, cancellationToken)
            .ConfigureAwait(false);

        // A result set with no rows throws here, before the mapper is ever called.
        if (await rdr
                .ReadAsync(cancellationToken)
                .ConfigureAwait(false) == false
           )
        {
            throw new InvalidOperationException("Couldn't read first row from DataReader.");
        }

        // The mapper runs on the first row before the second-row check. Any side effects it has
        // have already happened when that check throws.
        T result = reader(rdr);

        if (await rdr
                .ReadAsync(cancellationToken)
                .ConfigureAwait(false)
           )
        {
            throw new InvalidOperationException("Encountered second row after expected first (single) row.");
        }

        return result;
    }

    public static async Task<List<T>> ReadListAsync<T>(
        this OdbcCommand cmd,
        Func<OdbcDataReader, T> reader,
        CancellationToken cancellationToken
    )
    {
        if (cmd == null)
        {
            throw new ArgumentNullException(nameof(cmd));
        }

        if (reader == null)
        {
            throw new ArgumentNullException(nameof(reader));
        }

        List<T> list = [];

        using OdbcDataReader rdr = await ExecuteOdbcReaderAsync(cmd, cancellationToken)
            .ConfigureAwait(false);

        while (
            await rdr
                .ReadAsync(cancellationToken)
                .ConfigureAwait(false)
        )
        {
            // An empty result set yields an empty list rather than an exception.
            list.Add(reader(rdr));
        }

        return list;
    }
}
