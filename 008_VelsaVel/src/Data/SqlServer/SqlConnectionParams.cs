using Microsoft.Data.SqlClient;
using Sfcd.Utility;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;

namespace VelsaVel.Data.SqlServer
{
    /// <summary>
    /// Immutable parameters for connecting to an SQL Server (database server).
    /// </summary>
    public sealed class SqlConnectionParams
    {
        /// <summary>
        /// Parses the specified SQL Server connection-string.
        /// </summary>
        /// <param name="cs">The connection-string.</param>
        /// <returns>A new instance of <see cref="SqlConnectionParams"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="cs"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException"><paramref name="cs"/> is invalid: one or more parameters is missing or has an invalid value.</exception>
        public static SqlConnectionParams Parse(string cs)
        {
            // Null is rejected up front so callers get ArgumentNullException rather than the
            // generic ArgumentException thrown below for every other failure.
            if (cs == null) { throw new ArgumentNullException(nameof(cs)); }
            // Parsing succeeds only when data source, initial catalog and some form of
            // authentication are all present; a syntactically valid string missing any of them
            // still fails here.
            if (TryCreateFromConnectionString(cs, out SqlConnectionParams? valid))
            {
                return valid;
            }
            throw new ArgumentException("The specified SQL Server Connection String is invalid: the 'Data Source', 'Initial Catalog' parameters must be set; and either 'Integrated Security=true' or 'User ID' must be specified.", nameof(cs));
        }


        /// <summary>
        /// Returns null instead of throwing for blank or unparsable input; use the out-parameter
        /// overload to tell the two apart from a successful parse.
        /// </summary>
        public static SqlConnectionStringBuilder? TryParseConnectionString(string cs)
        {
            return TryParseConnectionString(cs, out SqlConnectionStringBuilder? csb) ? csb : null;
        }

        public static bool TryParseConnectionString([NotNullWhen(true)] string? cs, [NotNullWhen(true)] out SqlConnectionStringBuilder? csb)
        {
            // Blank input is rejected before parsing because the builder accepts an empty string
            // and would yield an empty, seemingly valid builder.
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

        public static bool TryCreateFromConnectionString([NotNullWhen(true)] string? cs, [NotNullWhen(true)] out SqlConnectionParams? valid)
        {
            // Two stages: syntax is checked by the builder, then the required settings are checked
            // on the parsed result.
            if (TryParseConnectionString(cs, out var csb))
            {
                return TryCreateFromConnectionStringBuilder(csb, out valid);
            }
            else
            {
                valid = null;
                return false;
            }
        }

        public static bool TryCreateFromConnectionStringBuilder([NotNullWhen(true)] SqlConnectionStringBuilder? csb, [NotNullWhen(true)] out SqlConnectionParams? valid)
        {

            // A null builder falls through to the shared failure path rather than throwing.
            if (csb != null)
            {
                var dataSource     = csb.DataSource;
                var initialCatalog = csb.InitialCatalog;
                // Null when neither Integrated Security is true nor a User ID is set, which makes
                // the string unusable for sign-in here.
                var authParams     = csb.GetAuthParams();

                if (dataSource.IsSet() && initialCatalog.IsSet() && authParams.HasValue)
                {
                    // The whole builder is passed as extra parameters; the constructor strips the
                    // keys it sets itself, so they are not duplicated.
                    valid = new SqlConnectionParams(
                        dataSource    : dataSource,
                        initialCatalog: initialCatalog,
                        auth          : authParams.Value,
                        additionalParameters: csb
                    );
                    return true;
                }
            }

            valid = null;
            return false;
        }

        /// <summary>
        /// Gets the value of the "Data Source" volatile setting.
        /// </summary>
        public string DataSource { get; }
        
        /// <summary>
        /// Gets the value of the "Initial Catalog" (Database name) volatile setting.
        /// </summary>
        public string InitialCatalog { get; }

        /// <summary>
        /// Gets an <see cref="OneOf{UseWindowsAuth, ValueTuple}"/>, that has these possible values:
        /// <list type="bullet">
        ///     <item>
        ///         <term><see cref="UseWindowsAuth"/></term>
        ///         <description>"Integrated Security" is <see langword="true"/>.</description>
        ///     </item>
        ///     <item>
        ///         <term><c>(string UserID, string Password)</c></term>
        ///         <description>"Integrated Security" is <see langword="false"/>.</description>
        ///     </item>
        /// </list>
        /// </summary>
        public OneOf<UseWindowsAuth, (string UserID, string Password)> Auth { get; }

        /// <summary>
        /// Gets a read-only dictionary of the additional named parameter values in this instance.
        /// </summary>
        public IReadOnlyDictionary<string, object?> AdditionalParameters { get; } = ImmutableDictionary2.Empty<string, object?>();

        /// <summary>
        /// Gets the connection-timeout, if a value is specified.
        /// </summary>
        public TimeSpan? ConnectTimeout { get; }

        /// <summary>
        /// Gets the formatted connection-string.
        /// </summary>
        public string ConnectionString { get; }

        /// <summary>
        /// Returns the formatted connection-string.
        /// </summary>
        /// <returns>The value of <see cref="ConnectionString"/>.</returns>
        public override string ToString()
        {
            return this.ConnectionString;
        }

        /// <summary>
        /// Creates a new <see cref="SqlConnectionStringBuilder"/> from <see cref="ConnectionString"/>.
        /// </summary>
        public SqlConnectionStringBuilder ToSqlConnectionStringBuilder()
        {
            return new SqlConnectionStringBuilder(this.ConnectionString);
        }
        

        /// <summary>
        /// Creates a new <see cref="SqlConnectionParams"/> with <see cref="Auth"/> set to <see cref="UseWindowsAuth"/> (Windows Integrated Security).
        /// </summary>
        /// <param name="dataSource">The name of the SQL Server database host. Not <see langword="null"/> or empty. Value is used in the connection-string's "Data Source" setting.</param>
        /// <param name="initialCatalog">The default database name. Not <see langword="null"/> or empty. Value is used in the connection-string's "Initial Catalog" setting.</param>
        /// <param name="additionalParameters">Optional, additional connection-string parameters to use. <see langword="null"/> is synonymous with an empty <see cref="SqlConnectionStringBuilder"/>.</param>
        /// <param name="connectTimeout">Optional connection-timeout. Use "<c>timeout=0</c>" to set it as unlimited.</param>
        /// <exception cref="ArgumentNullException">Thrown when at least one of the <c>dataSource</c>, <c>initialCatalog</c> parameters is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">Thrown when at least one of the <c>dataSource</c>, <c>initialCatalog</c> parameters is invalid; then its <see cref="Exception.InnerException"/> is the equivalent exception-type.</exception>
        public SqlConnectionParams(string dataSource, string initialCatalog, UseWindowsAuth useWindowsAuth, TimeSpan? connectTimeout = null, SqlConnectionStringBuilder? additionalParameters = null) : this(
            dataSource    : dataSource,
            initialCatalog: initialCatalog,
            auth          : (OneOf<UseWindowsAuth, (string UserID, string Password)>)useWindowsAuth,
            connectTimeout: connectTimeout,
            additionalParameters: additionalParameters
        )
        {
            if (ArgEx.IsInvalid(dataSource, nameof(dataSource), out ArgumentException? exc)) throw exc;
            if (ArgEx.IsInvalid(initialCatalog, nameof(initialCatalog), out exc)) throw exc;
        }

        /// <summary>
        /// Creates a new <see cref="SqlConnectionParams"/> with <see cref="Auth"/> set to a User ID and Password (SQL Server authentication).
        /// </summary>
        /// <param name="dataSource">The name of the SQL Server database host. Not <see langword="null"/> or empty. Value is used in the connection-string's "Data Source" setting.</param>
        /// <param name="initialCatalog">The default database name. Not <see langword="null"/> or empty. Value is used in the connection-string's "Initial Catalog" setting.</param>
        /// <param name="loginUserId">The SQL Server username. Not <see langword="null"/> or empty. Value is used in the connection-string's "User ID" setting.</param>
        /// <param name="password">The SQL Server password. Not <see langword="null"/>. Value is used in the connection-string's "Password" setting.</param>
        /// <param name="additionalParameters">Optional, additional connection-string parameters to use. <see langword="null"/> is synonymous with an empty <see cref="SqlConnectionStringBuilder"/>.</param>
        /// <param name="connectTimeout">Optional connection-timeout. Use "<c>timeout=0</c>" to set it as unlimited.</param>
        /// <exception cref="ArgumentNullException">Thrown when at least one of the string parameters is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">Thrown when at least one of the string parameters is invalid; then its <see cref="Exception.InnerException"/> is the equivalent exception-type.</exception>
        public SqlConnectionParams(string dataSource, string initialCatalog, string loginUserId, string password, TimeSpan? connectTimeout = null, SqlConnectionStringBuilder? additionalParameters = null) : this(
            dataSource    : dataSource,
            initialCatalog: initialCatalog,
            auth          : (OneOf<UseWindowsAuth, (string UserID, string Password)>)(loginUserId, password),
            connectTimeout: connectTimeout,
            additionalParameters: additionalParameters
        )
        {
            if (ArgEx.IsInvalid(dataSource    , nameof(dataSource), out ArgumentException? exc)) throw exc;
            if (ArgEx.IsInvalid(initialCatalog, nameof(initialCatalog), out exc)) throw exc;
            if (ArgEx.IsInvalid(loginUserId   , nameof(loginUserId), out exc)) throw exc;
            if (ArgEx.IsInvalid(password      , nameof(password), out exc)) throw exc;
        }

        /// <summary>
        /// Creates a new <see cref="SqlConnectionParams"/>.
        /// </summary>
        /// <param name="dataSource">The name of the SQL Server database host. Not <see langword="null"/> or empty. Value is used in the connection-string's "Data Source" setting.</param>
        /// <param name="initialCatalog">The default database name. Not <see langword="null"/> or empty. Value is used in the connection-string's "Initial Catalog" setting.</param>
        /// <param name="auth">The Integrated Security or User ID/Password authentication mode to use.</param>
        /// <param name="additionalParameters">Optional, additional connection-string parameters to use. <see langword="null"/> is synonymous with an empty <see cref="SqlConnectionStringBuilder"/>.</param>
        /// <exception cref="ArgumentNullException">Thrown when at least one of the <c>dataSource</c>, <c>initialCatalog</c> parameters is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">Thrown when at least one of the <c>dataSource</c>, <c>initialCatalog</c> parameters is invalid; then its <see cref="Exception.InnerException"/> is the equivalent exception-type.</exception>
        public SqlConnectionParams(string dataSource, string initialCatalog, OneOf<UseWindowsAuth, (string UserID, string Password)> auth, TimeSpan? connectTimeout = null, SqlConnectionStringBuilder? additionalParameters = null)
        {
            // The connect timeout is not read from the builder in this path, so a timeout in the
            // parsed string survives only as an additional parameter.
            if (ArgEx.IsInvalid(dataSource, nameof(dataSource), out ArgumentException? argExc)) throw argExc;
            if (ArgEx.IsInvalid(initialCatalog, nameof(initialCatalog), out argExc)) throw argExc;
            
            // Zero is allowed and passes through to the builder; only negative spans are rejected.
            if (connectTimeout != null && connectTimeout.Value.TotalSeconds < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(connectTimeout), "Value cannot be negative.");
            }
            
            this.DataSource     = dataSource;
            this.InitialCatalog = initialCatalog;
            this.Auth           = auth;
            this.ConnectTimeout = connectTimeout;

            // Exclude any already-defined parameters:

            if (additionalParameters != null && additionalParameters.Count > 0)
            {
                // Copies the builder into a dictionary so later changes to the caller's builder do
                // not alter AdditionalParameters.
                var dict = additionalParameters.ToDictionary2();
                // These keys are always set from the explicit arguments below, so they are dropped
                // from the extras to keep one source of truth.
                dict.Remove("Data Source");
                dict.Remove("Initial Catalog");
                dict.Remove("Integrated Security");
                dict.Remove("User ID");
                dict.Remove("Password");
                this.AdditionalParameters = dict;
            }
            else
            {
                // An empty builder is treated as no builder, so the format step starts from a
                // fresh instance.
                additionalParameters = null;
            }

            // Format:

            try
            {
                // The caller's builder is rebuilt from its string rather than modified, leaving
                // the argument unchanged.
                SqlConnectionStringBuilder csb = additionalParameters?.ToString() is {} s
                    ? new SqlConnectionStringBuilder(s)
                    : new SqlConnectionStringBuilder();
                
                csb.DataSource     = dataSource;
                csb.InitialCatalog = initialCatalog;
                // Must run after any additional parameters are loaded, so that Windows auth
                // removes a User ID or Password carried in from the extras.
                csb.SetAuth(auth);
                // Seconds are rounded to the nearest whole number, e.g. 2.6 s becomes 3 and 0.4 s
                // becomes 0, which the builder treats as no limit.
                if (this.ConnectTimeout != null) csb.ConnectTimeout = (int)Math.Round(this.ConnectTimeout.Value.TotalSeconds);

                this.ConnectionString = csb.ConnectionString;
            }
            catch (Exception exc) when (exc is ArgumentException or FormatException or KeyNotFoundException)
            {
                // Builder failures, such as a rejected value in the additional parameters, are
                // wrapped so the constructor only ever surfaces ArgumentException for bad input.
                throw new ArgumentException(message: "At least one parameter is invalid.", innerException: exc);
            }
        }
    }
}
