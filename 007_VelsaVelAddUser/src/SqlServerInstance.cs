/*
 * Represents a SQL Server data source parsed from a connection string's Data Source value, with a
 * normalized instance name and a flag for whether the host is local.
 * TryParseConnectionStringDataSource is the only way to create one. It passes the text to
 * SqlServerNetworkUtility.TryParseDataSource and, if parsing succeeds, the private constructor
 * stores the parsed parts. Instances are immutable. GetConnectionString builds a master-database
 * connection string from the original text, and IsEquivalent compares two parsed instances,
 * treating local hosts, default ports and default instances as matching each other.
 */
#nullable disable
using Sfcd.Utility;
using System;
using System.Net;
using Microsoft.Data.SqlClient;

namespace VelsaVel.AddUser
{
    /// <summary>
    /// 表示 SQL Server 实例。
    /// </summary>
    public sealed class SqlServerInstance
    {
        /// <summary>
        /// 表示默认实例名称。
        /// </summary>
        public const string DefaultInstanceName = "MSSQLSERVER";

        /// <summary>
        /// 表示 LocalDB 名称。
        /// </summary>
        /// <remarks>成功使用该名称连接后将连接至 master 数据库，而非 LocalDB 数据库。</remarks>
        public const string LocalDbName = "(LocalDb)";

        /// <summary>
        /// 表示本机服务器名称。
        /// </summary>
        public const string LocalhostName = "(local)";

        /// <summary>
        /// 表示默认端口。
        /// </summary>
        public const ushort DefaultPort = 1433;

        /// <summary>
        /// 尝试解析连接字符串中的数据源属性 "<see cref="SqlConnectionStringBuilder.DataSource"/>"。
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="dataSource"></param>
        /// <returns></returns>
        public static SqlServerInstance TryParseConnectionStringDataSource(string comment, string dataSource)
        {
            // Null or empty text returns null without calling the parser, so callers must check
            // the result for null.
            if (string.IsNullOrEmpty(dataSource))
            {
                return null;
            }

            // On a failed parse the out values are discarded and null is returned.
            if (SqlServerNetworkUtility.TryParseDataSource(dataSource,
                out var protocol, out var host, out var port, out var instanceName))
            {
                return new SqlServerInstance(comment, dataSource, protocol, host, port, instanceName);
            }

            return null;
        }

        private SqlServerInstance(string comment,
            string dataSource, string protocol, string host, ushort? port, string instanceName)
        {
            // Blank names and "MSSQLSERVER" in any case are both stored as null, so the default
            // instance has a single form; for example, "srv\MSSQLSERVER" and "srv" get the same
            // InstanceName.
            if (string.IsNullOrWhiteSpace(instanceName))
            {
                instanceName = null;
            }
            else if (DefaultInstanceName.EqualsIns(instanceName))
            {
                instanceName = null;
            }

            // After this line Comment is never null; a missing comment becomes an empty string.
            this.Comment = comment ?? string.Empty;
            this.DataSourceName = dataSource;
            this.Protocol = protocol;
            // If the parser reports success but gives a null host, construction throws, so the
            // TryParse method can throw ArgumentNullException.
            this.ServerName = host ?? throw new ArgumentNullException(nameof(host));
            this.Port = port;
            this.InstanceName = instanceName;
            // IsLocalhost is worked out once here from the raw host, and IsEquivalent depends on
            // it to match different spellings of the local machine.
            this.IsLocalhost = SqlServerNetworkUtility.IsLocalhost(host);
        }

        /// <summary>
        /// 获取服务器注释。
        /// </summary>
        public string Comment { get; }
        /// <summary>
        /// 获取数据源名称。
        /// </summary>
        public string DataSourceName { get; }
        /// <summary>
        /// 获取协议。
        /// </summary>
        public string Protocol { get; }
        /// <summary>
        /// 获取服务器名称。
        /// </summary>
        public string ServerName { get; }
        /// <summary>
        /// 获取端口号，若无则返回 null。
        /// </summary>
        public ushort? Port { get; }
        /// <summary>
        /// 获取实例名称，若为默认实例则返回 null。
        /// </summary>
        public string InstanceName { get; }
        /// <summary>
        /// 获取值，指示当前实例是否为本机。
        /// </summary>
        public bool IsLocalhost { get; }
        /// <summary>
        /// 获取值，指示当前实例是否为 LocalDB。
        /// </summary>
        /// <remarks>
        /// <para>成功使用该名称连接后将连接至 master 数据库，而非 LocalDB 数据库。</para>
        /// </remarks>
        public bool IsLocalDb => LocalDbName.EqualsIns(this.ServerName);
        /// <summary>
        /// 获取值，指示当前实例是否为默认实例。
        /// </summary>
        public bool IsDefaultInstance => this.InstanceName == null;
        /// <summary>
        /// 获取值，指示当前端口是否为默认端口。
        /// </summary>
        public bool IsDefaultPort => this.Port.HasValue ? this.Port.Value == DefaultPort : true;

        /// <summary>
        /// 返回当前实例的表示文本。
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(this.Comment))
            {
                // For example, Comment "prod" with data source "srv,1500" gives "[prod] srv,1500".
                return "[{0}] {1}".FmtInv(this.Comment, this.DataSourceName);
            }

            return this.DataSourceName;
        }

        /// <inheritdoc cref="GetConnectionString(string, NetworkCredential, bool)"/>
        public SqlConnectionStringBuilder GetConnectionString(NetworkCredential credential, bool trustCert)
        {
            // Uses the original data source text, not the parsed parts, so any protocol prefix and
            // spelling stay as the user entered them.
            return GetConnectionString(this.DataSourceName, credential, trustCert);
        }

        /// <summary>
        /// 使用特定参数生成连接到当前实例的连接字符串。
        /// </summary>
        /// <param name="dataSource">数据源，支持 <em>(LocalDb)</em>、<em>(local)</em>、<em>server,port</em>、<em>server\instance</em> 等各种形式</param>
        /// <param name="credential">凭据，若为空则使用Windows身份验证，否则使用SQL Server身份验证</param>
        /// <param name="trustCert">值，指示是否信任服务器证书</param>
        public static SqlConnectionStringBuilder GetConnectionString(
            string dataSource, NetworkCredential credential, bool trustCert)
        {
            if (string.IsNullOrWhiteSpace(dataSource))
            {
                // An empty or whitespace data source falls back to "(local)".
                dataSource = LocalhostName;
            }

            // ConnectTimeout is in seconds, so an unreachable server fails after about three
            // seconds; the initial catalog is always master.
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = dataSource,
                InitialCatalog = "master",
                Encrypt = SqlConnectionEncryptOption.Optional, // 必须设置加密选项，使用明文连接
                ConnectTimeout = 3,
                TrustServerCertificate = trustCert,
            };

            // A null credential selects Windows authentication; otherwise SQL Server
            // authentication uses the credential's user name and password.
            if (credential == null)
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.IntegratedSecurity = false;
                builder.UserID = credential.UserName;
                builder.Password = credential.Password;
            }

            return builder;
        }

        /// <summary>
        /// 判断是否等同于指定实例。
        /// </summary>
        public bool IsEquivalent(SqlServerInstance other)
        {
            if (other == null)
            {
                throw new ArgumentNullException(nameof(other));
            }

            var sameServer = (this.IsLocalhost && other.IsLocalhost)
                || StringComparer.OrdinalIgnoreCase.Equals(this.ServerName, other.ServerName);
            // A null port counts as the default 1433, so "srv" matches "srv,1433" but not
            // "srv,1500".
            var sameport = (this.IsDefaultPort && other.IsDefaultPort) || (this.Port == other.Port);
            // Named instances are compared ignoring case, so "SQLEXPRESS" matches "sqlexpress",
            // but a named instance never matches the default one.
            var sameInstance = (this.InstanceName == null && other.InstanceName == null) ||
                StringComparer.OrdinalIgnoreCase.Equals(this.InstanceName, other.InstanceName);

            // All three checks must pass; Protocol and Comment play no part.
            return sameServer && sameport && sameInstance;
        }
    }
}
