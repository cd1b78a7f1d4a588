/*
 * Extension methods for SqlConnectionStringBuilder that copy a builder and convert its
 * authentication keywords to and from a OneOf of UseWindowsAuth or a user ID and password pair.
 * GetAuthParams reads that choice and SetAuth writes it, so a value read from one builder can be
 * applied to another, and SetUsefulParams changes only the options given a non-null value. Every
 * method throws ArgumentNullException for a null builder.
 */
using Microsoft.Data.SqlClient;
using Sfcd.Utility;
using System;

namespace VelsaVel.Data.SqlServer
{
    public static class SqlConnectionStringBuilderExtensions
    {
        public static SqlConnectionStringBuilder Clone(this SqlConnectionStringBuilder csb)
        {
            if (csb == null) { throw new ArgumentNullException(nameof(csb)); }
            // The copy is parsed from the connection string, so later edits to either builder do
            // not reach the other.
            return csb.Count == 0 ? new SqlConnectionStringBuilder() : new SqlConnectionStringBuilder(csb.ConnectionString);
        }

        public static OneOf<UseWindowsAuth, (string UserID, string Password)>? GetAuthParams(this SqlConnectionStringBuilder csb)
        {
            if (csb == null) { throw new ArgumentNullException(nameof(csb)); }

            // Integrated Security takes precedence over any User ID, and with neither set the
            // result is null, which SqlConnectionParams treats as an invalid connection string.
            if (csb.IntegratedSecurity)
            {
                return (OneOf<UseWindowsAuth, (string UserID, string Password)>)default(UseWindowsAuth);
            }
            else if (csb.UserID.IsSet())
            {
                return (OneOf<UseWindowsAuth, (string UserID, string Password)>)(csb.UserID, csb.Password!);
            }
            else
            {
                return null;
            }
        }

        public static void SetAuth(this SqlConnectionStringBuilder csb, OneOf<UseWindowsAuth, (string UserID, string Password)> auth)
        {
            if (csb == null) { throw new ArgumentNullException(nameof(csb)); }

            if (auth.TryPickT0(out _, out var loginAuth))
            {
                csb.IntegratedSecurity = true;
                // Removing the login keys keeps a builder switched to Windows auth from carrying a
                // stale user name or password.
                csb.Remove("User ID");
                csb.Remove("Password");
            }
            else
            {
                csb.IntegratedSecurity = false;
                csb.UserID   = loginAuth.UserID;
                csb.Password = loginAuth.Password;
            }
        }

        public static void SetUsefulParams(
            this SqlConnectionStringBuilder csb,
            string? applicationName = null,
            ApplicationIntent? applicationIntent = null,
            TimeSpan? connectTimeout = null,
            int? connectRetryCount = null,
            bool? multipleActiveResultSets = null
        )
        {
            if (csb == null) { throw new ArgumentNullException(nameof(csb)); }

            if (applicationName != null) { csb.ApplicationName = applicationName; }
            if (applicationIntent != null) { csb.ApplicationIntent = applicationIntent.Value; }
            // The cast truncates, so 2.9 seconds becomes 2, unlike the rounding used in
            // SqlConnectionParams.
            if (connectTimeout != null) { csb.ConnectTimeout = (Int32)connectTimeout.Value.TotalSeconds; }
            if (connectRetryCount != null) { csb.ConnectRetryCount = connectRetryCount.Value; }
            if (multipleActiveResultSets != null) { csb.MultipleActiveResultSets = multipleActiveResultSets.Value; }
        }
    }
}
