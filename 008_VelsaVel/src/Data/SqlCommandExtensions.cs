/*
 * Runs a SqlCommand, or consumes an already open SqlDataReader, and turns rows into objects
 * through a caller-supplied mapping delegate that is invoked while the reader sits on each row.
 * The single-row variants insist on exactly one row and throw InvalidOperationException for zero
 * rows or for a second row. The list variants collect every row in order and return an empty list
 * when there are none.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data
{
    /// <summary>
    /// Allows a SqlClient command or DataReader to read single objects or lists of objects of any type.
    /// </summary>

    public static class SqlCommandExtensions
    {
        /// <summary>
        /// Owns the reader it opens and disposes it on return or throw; the second ReadAsync exists
        /// only to prove that no extra row follows.
        /// </summary>
        public static async Task<T> ReadSingleAsync<T>(
            this SqlCommand cmd,
            Func<SqlDataReader, T> reader,
            CancellationToken cancellationToken)
        {
            using (var rdr = await cmd.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false)) {
                if (!await rdr.ReadAsync(cancellationToken).ConfigureAwait(false)) {
                    throw new InvalidOperationException("Couldn't read first row from DataReader.");
                }
                var result = reader.Invoke(rdr);
                if (await rdr.ReadAsync(cancellationToken).ConfigureAwait(false)) {
                    throw new InvalidOperationException("Encountered second row after expected first (single) row.");
                }
                return result;
            }
        }

        /// <summary>
        /// Disposes the reader after the loop; zero rows yield an empty list, not null.
        /// </summary>
        public static async Task<List<T>> ReadListAsync<T>(
            this SqlCommand cmd,
            Func<SqlDataReader, T> reader,
            CancellationToken cancellationToken)
        {
            var list = new List<T>();
            using (var rdr = await cmd.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false)) {
                while (await rdr.ReadAsync(cancellationToken).ConfigureAwait(false)) {
                    list.Add(reader.Invoke(rdr));
                }
            }
            return list;
        }

        // DataReader
        public static async Task<T> ReadSingleAsync<T>(
            this SqlDataReader rdr,
            Func<SqlDataReader, T> reader,
            CancellationToken cancellationToken)
        {
                // Leaves the caller's reader open and advanced: on success it has already been
                // moved past the single row, and disposal stays with the caller.
                if (!await rdr.ReadAsync(cancellationToken).ConfigureAwait(false)) {
                    throw new InvalidOperationException("Couldn't read first row from DataReader.");
                }
                var result = reader.Invoke(rdr);
                if (await rdr.ReadAsync(cancellationToken).ConfigureAwait(false)) {
                    throw new InvalidOperationException("Encountered second row after expected first (single) row.");
                }
                return result;
        }

        /// <summary>
        /// Reads only the remaining rows of the current result set, from wherever the reader
        /// stands, and leaves the reader open.
        /// </summary>
        public static async Task<List<T>> ReadListAsync<T>(
            this SqlDataReader rdr,
            Func<SqlDataReader, T> reader,
            CancellationToken cancellationToken)
        {
            var list = new List<T>();
            while (await rdr.ReadAsync(cancellationToken).ConfigureAwait(false)) {
                list.Add(reader.Invoke(rdr));
            }
            return list;
        }
    }
}
