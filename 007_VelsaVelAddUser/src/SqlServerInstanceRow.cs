using System;
using System.Data;
using Sfcd.Utility;

namespace VelsaVel.AddUser
{
    /// <summary>
    /// Contains details about a single server instance of SQL Server.
    /// <para>
    /// Note: This class is immutable and safe to use across threads.
    /// </para>
    /// </summary>
    public sealed class SqlServerInstanceRow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SqlServerInstanceRow"/> class.
        /// </summary>
        /// <param name="row">
        /// The <see cref="DataTable.Rows"/> element with SQL Server instance details.
        /// </param>
        public SqlServerInstanceRow(DataRow row)
        {
            if (row == null)
            {
                throw new ArgumentNullException(nameof(row));
            }

            // A null ServerName cell makes this cast throw. Only the other three columns are
            // checked for DBNull.
            string serverName = (string)row["ServerName"];
            string? instanceName = row.IsNull("InstanceName") ? null : (string)row["InstanceName"];
            // Clustered only when the column holds exactly "Yes" (case-sensitive). Null or any
            // other text means false.
            bool isClustered = !row.IsNull("IsClustered") && (string)row["IsClustered"] == "Yes";
            string version = row.IsNull("Version") ? "" : (string)row["Version"];
            // An empty server name becomes "(local)", which IsLocalhost recognises, so ServerName
            // is never empty.
            if (string.IsNullOrEmpty(serverName))
            {
                serverName = "(local)";
            }
            ServerName = serverName;
            InstanceName = instanceName;
            IsClustered = isClustered;
            Version = version;
        }

        /// <summary>
        /// Gets the computer name or network address of the host where SQL Server is installed.
        /// <para>
        /// Note: This is never null or empty. An empty value is normalized as <c>(local)</c>.
        /// </para>
        /// </summary>
        public string ServerName
        {
            get;
        }

        /// <summary>
        /// Gets the instance name of SQL Server.
        /// <para>
        /// Note: This is null for the default instance.
        /// </para>
        /// </summary>
        public string? InstanceName
        {
            get;
        }

        /// <summary>
        /// Gets a value indicating whether this SQL Server installation is a clustered installation.
        /// </summary>
        public bool IsClustered
        {
            get;
        }

        /// <summary>
        /// Gets the version number of SQL Server running on <see cref="ServerName"/>.
        /// </summary>
        public string Version
        {
            get;
        }

        /// <summary>
        /// Converts this instance to a <see cref="SqlServerInstance"/> object.
        /// </summary>
        /// <param name="comment">
        /// The comment to set in the resulting object. 
        /// </param>
        /// <returns>
        /// A new <see cref="SqlServerInstance"/> object, or <c>null</c> if conversion of this instance was not possible.
        /// </returns>
        /// <remarks>
        /// <para>
        /// Possible reasons for returning <c>null</c>:
        /// </para>
        /// <list type="bullet">
        /// <item><description> The value of <see cref="InstanceName"/> or <see cref="ServerName"/> is invalid.</description></item>
        /// </list>
        /// </remarks>
        public SqlServerInstance? TryConvertToSqlServerInstance(string? comment)
        {
            // For example, "HOST" and "SQLEXPRESS" give "HOST\SQLEXPRESS". Without an instance
            // name, the bare server name addresses the default instance.
            string dataSource = InstanceName.IsSet()
                ? $@"{ServerName}\{InstanceName}"
                : ServerName;

            return SqlServerInstance.TryParseConnectionStringDataSource(comment, dataSource);
        }
    }
}
