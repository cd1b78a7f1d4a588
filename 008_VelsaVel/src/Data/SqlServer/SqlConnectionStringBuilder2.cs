using Microsoft.Data.SqlClient;
using VelsaVel.Data.SqlServer;
using Sfcd.Utility;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;

namespace VelsaVel.Data.SqlServer
{
    public static class SqlConnectionStringBuilder2
    {
        /// <summary>
        /// Attempts to parse the specified string into a new <see cref="SqlConnectionStringBuilder"/> instance.
        /// </summary>
        /// <param name="cs">The string to parse. Null, empty and white-space-only strings are not accepted.</param>
        /// <returns>An instance of <see cref="SqlConnectionStringBuilder"/> on success, otherwise <see langword="null"/> if <paramref name="cs"/> was null, empty, or white-space only, or if <see cref="SqlConnectionStringBuilder(string?)"/> threw an exception while parsing.</returns>
        public static SqlConnectionStringBuilder? TryParseConnectionString(string cs)
        {
            return TryParseConnectionString(cs, out SqlConnectionStringBuilder? csb) ? csb : null;
        }

        /// <summary>
        /// Attempts to parse the specified connection-string into a new <see cref="SqlConnectionStringBuilder"/> instance.
        /// </summary>
        /// <param name="cs">The connection-string to parse.</param>
        /// <param name="csb">
        /// When this method returns <see langword="true"/>, then <paramref name="csb"/> contains a parsed instance of <see cref="SqlConnectionStringBuilder"/>.
        /// When this method returns <see langword="false"/>, then <paramref name="csb"/> is <see langword="null"/>.
        /// </param>
        /// <returns>
        /// Returns <see langword="true"/> when the parameter value can be converted to a <see cref="SqlConnectionStringBuilder"/>, otherwise <see langword="false"/>.
        /// </returns>
        public static bool TryParseConnectionString([NotNullWhen(true)] string? cs, [NotNullWhen(true)] out SqlConnectionStringBuilder? csb)
        {
            if (string.IsNullOrWhiteSpace(cs))
            {
                csb = null;
                return false;
            }

            try
            {
                csb = new SqlConnectionStringBuilder(cs);
                return true;
            }
            catch (Exception exc) when (exc is ArgumentException or FormatException or KeyNotFoundException)
            {
                csb = null;
                return false;
            }
        }

        /// <summary>
        /// As of version 3.0.1, Microsoft.Data.SqlClient no longer respects the 'Encrypt' string.
        /// This static method transforms the specified SQL Server connection string according to the behaviour of both Microsoft.Data.SqlClient and the now-obsolete System.Data.SqlClient.SqlClientConnection classes.
        /// <list type='number'>
        ///   <item><term><c>Encrypt</c> absent</term><listheader>Microsoft.Data.SqlClient will set <c>Encrypt=True</c>; System.Data.SqlClient will set <c>Encrypt=False</c>.</listheader></item>
        ///   <item><term><c>Encrypt=true</c>, <c>Trusted_Connection</c> absent</term><listheader>Microsoft.Data.SqlClient will set <c>Trusted_Connection=False</c>, forcing attempts to use <c>UserName</c> and <c>Password</c>; System.Data.SqlClient will set <c>Trusted_Connection=True</c>, forcing attempts to use Windows integrated authentication.</listheader></item>
        ///   <item><term><c>Encrypt=false</c></term><listheader>Microsoft.Data.SqlClient obeys explicit <c>Encrypt=false</c> value; System.Data.SqlClient appends <c>Encrypt=false</c> already.</listheader></item>
        /// </list>
        /// No changes are made to <c>cs</c> if <c>Encrypt=true</c> and <c>Trusted_Connection</c> is specified explicitly.
        /// 
        /// </summary>
        /// <param name="cs">A connection-string.</param>
        /// <returns>The updated connection-string.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="cs"/> is <see langword="null"/>.</exception>
        public static string WorkaroundMicrosoftDataSqlClientEncrypted(string cs)
        {
            if (cs == null) { throw new ArgumentNullException(nameof(cs)); }


            // The match is a case-insensitive word search on the raw text, so a value or another
            // key containing the word also counts as present.
            if (cs.ContainsWordIns("Encrypt"))
            {
                // Appended text may follow an existing trailing semicolon; the empty segment is
                // accepted by the connection-string parser.
                if (!cs.ContainsWordIns("Trusted_Connection")) { cs += ";Trusted_Connection=True;"; }
            }
            else
            {
                // An explicit Encrypt=False makes the result the same whichever client library
                // reads it.
                cs += ";Encrypt=False;";
            }

            return cs;
        }

        /// <summary>
        /// Validates the specified connection-string is basically valid.
        /// </summary>
        /// <param name="connectionString">The connection-string to parse.</param>
        /// <param name="errorDetails">A <see langword="string"/> detailing the error(s) found, or a <see langword="null"/> reference if the validation succeeded without incident.</param>
        /// <returns>
        /// Returns <see langword="true"/> when the parameter value can be converted to a <see cref="SqlConnectionStringBuilder"/>, otherwise <see langword="false"/>.
        /// This method may still return <see langword="true"/> with <paramref name="errorDetails"/> set if an instance of <see cref="SqlConnectionStringBuilder"/> was created despite non-fatal errors.
        /// </returns>
        public static bool ValidateConnectionString(string connectionString, [NotNullWhen(false)] out string? errorDetails)
        {
            if (String.IsNullOrWhiteSpace(connectionString))
            {
                errorDetails = "Connection-string is null or empty.";
                return false;
            }

            SqlConnectionStringBuilder csb;
            try
            {
                csb = new SqlConnectionStringBuilder(connectionString);
            }
            catch (Exception exc) when (exc is KeyNotFoundException or ArgumentException or FormatException)
            {
                errorDetails = "Error: " + exc.Message;
                return false;
            }

            var errors = new List<string>();

            if (!csb.DataSource.IsSet()) errors.Add("The \"Data Source\" (Server name) parameter is absent.");
            if (!csb.InitialCatalog.IsSet()) errors.Add("The \"Initial Catalog\" (Database name) parameter is absent.");

            // A login name and password are required only when Windows authentication is off.
            if (!csb.IntegratedSecurity)
            {
                if (!csb.UserID.IsSet()) errors.Add("The \"User ID\" (Login name) parameter is absent.");
                if (!csb.Password.IsSet()) errors.Add("The \"Password\" parameter is absent.");
            }

            // Missing settings are reported in errorDetails, yet the method still returns true
            // because the string parsed; callers must check errorDetails as well as the result.
            if (errors.Count == 0)
            {
                errorDetails = null;
                return true;
            }
            else
            {
                // Each missing setting is listed on its own line.
                errorDetails = errors.StringJoin("\r\n");
                return true;
            }
        }

        internal static string PatchConnectionString(
            string connectionString,
            string? dataSource = null,
            string? databaseName = null,
            bool? integratedSecurity = null,
            string? loginName = null,
            string? loginPassword = null,
            TimeSpan? connectTimeout = null
        )
        {
            // Unlike the Try methods, a malformed connection string throws here.
            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(connectionString);

            // A null argument leaves that setting as it is; an empty string overwrites it.
            if (dataSource != null) { csb.DataSource = dataSource; }
            if (databaseName != null) { csb.InitialCatalog = databaseName; }
            if (integratedSecurity != null) { csb.IntegratedSecurity = integratedSecurity.Value; }
            if (loginName != null) { csb.UserID = loginName; }
            if (loginPassword != null) { csb.Password = loginPassword; }
            // Rounds to whole seconds like the constructor of SqlConnectionParams, e.g. 1.5 s
            // becomes 2.
            if (connectTimeout != null) csb.ConnectTimeout = (int)Math.Round(connectTimeout.Value.TotalSeconds);

            return csb.ToString();
        }
    }
}
