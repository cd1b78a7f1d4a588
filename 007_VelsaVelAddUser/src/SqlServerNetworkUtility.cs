using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security;
using System.Text.RegularExpressions;
using Sfcd.Utility;

namespace VelsaVel.AddUser
{
    /// <summary>
    /// Misc utility methods and constants dealing with SQL Server network communication protocols and related concepts.
    /// </summary>
    public static class SqlServerNetworkUtility
    {
        /// <summary>
        /// Pattern groups: an optional "tcp:" or "lpc:" prefix, a host that holds none of ; , \ = "
        /// ', an optional ",digits" port, and an optional "\name" instance. For example,
        /// "tcp:db01,1433\SALES" gives protocol "tcp:" (colon kept), host "db01", port 1433 and
        /// instance "SALES".
        /// </summary>
        private static readonly Regex _dataSourceRegex = new(
            @"^\s*(?<protocol>(?:tcp:)|(?:lpc:))?(?<host>[^;,\\=""']+)(?<port>,\d+)?(?<instance>\\.+)?$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Built once at type initialisation, so network or DNS changes made later are not picked
        /// up.
        /// </summary>
        private static readonly HashSet<string> _localhosts = BuildLocalhostServerNames();

        /// <summary>
        /// Parses the contents of the <c>Data Source</c> property of a connection string.
        /// </summary>
        /// <param name="dataSource">
        /// The value to parse.
        /// </param>
        /// <param name="protocol">
        /// When this method returns, contains any parsed protocol value found in the specified value,
        /// or <c>null</c> if the value did not match the correct format or did not contain a parsable host value.
        /// </param>
        /// <param name="host">
        /// When this method returns, contains any parsed host value found in the specified value,
        /// or <c>null</c> if the value did not match the correct format or did not contain a parsable host value.
        /// </param>
        /// <param name="port">
        /// When this method returns, contains any parsed port value found in the specified value,
        /// or <c>null</c> if the value did not match the correct format or did not contain a parsable port value.
        /// </param>
        /// <param name="instance">
        /// When this method returns, contains any parsed instance name value found in the specified value,
        /// or <c>null</c> if the value did not match the correct format or did not contain a parsable instance name value.
        /// </param>
        /// <returns>
        /// <para>
        /// <c>true</c> if the specified value successfully matched the correct format and contained a parsable host value;
        /// otherwise, <c>false</c>.
        /// </para>
        /// <para>
        /// Note: The value <c>true</c> does not indicate whether the protocol, port, or instance name were successfully parsed.
        /// </para>
        /// </returns>
        public static bool TryParseDataSource([NotNullWhen(true)] string? dataSource, out string? protocol, out string? host, out ushort? port, out string? instance)
        {
            if (dataSource.IsSet())
            {
                Match match = _dataSourceRegex.Match(dataSource);
                if (match.Success)
                {
                    protocol = GetValidValueOrNull(match.Groups["protocol"]);
                    host = GetValidValueOrNull(match.Groups["host"]);
                    // The regex already demands digits, but a port of 0 or one above 65535 still
                    // becomes null here while the method returns true.
                    port = GetValidValueOrNull(match.Groups["port"], ParsePort);
                    instance = GetValidValueOrNull(match.Groups["instance"], ParseInstanceName);
                    return true;
                }
            }
            protocol = null;
            host = null;
            port = null;
            instance = null;
            return false;
        }

        private static string? GetValidValueOrNull(Group group)
        {
            return GetValidValueOrNull(group, v => v);
        }

        private static T? GetValidValueOrNull<T>(Group group, Func<string, T?> validator)
        {
            // Each captured part is trimmed before validation, so trailing blanks before a comma
            // or backslash never reach the caller.
            return group.Success && group.Value is string v && v.IsSet()
                ? validator(v.Trim())
                : default;
        }

        private static ushort? ParsePort(string? v)
        {
            if (string.IsNullOrEmpty(v))
            {
                return null;
            }

            if (v.StartsWith(','))
            {
                v = v.Substring(1);
            }

            if (string.IsNullOrEmpty(v))
            {
                return null;
            }

            return ushort.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out ushort res) && res > 0 ? res : null;
        }

        private static string? ParseInstanceName(string? v)
        {
            if (v is null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(v))
            {
                return null;
            }

            if (v.StartsWith('\\'))
            {
                v = v.Substring(1);
            }

            if (string.IsNullOrEmpty(v))
            {
                return null;
            }

            // Instance names are kept only if they are 1 to 16 characters long, start with a
            // letter, do not start or end with '_', are not "DEFAULT" in any case, and hold no
            // whitespace or ' - : ; , @ \. Otherwise the name becomes null while the host still
            // parses.
            if (v.StartsWith('_') || v.EndsWith('_'))
            {
                return null;
            }

            if ("DEFAULT".EqualsIns(v))
            {
                return null;
            }

            if (v.Length > 16)
            {
                return null;
            }

            if (!char.IsLetter(v, 0))
            {
                return null;
            }

            if (v.Any(IsBadInstanceNameChar))
            {
                return null;
            }

            return v;
        }

        private static bool IsBadInstanceNameChar(char c)
        {
            if (char.IsWhiteSpace(c))
            {
                return true;
            }

            return c switch
            {
                '\'' or '-' or ':' or ';' or ',' or '@' or '\\' => true,
                _ => false,
            };
        }

        /// <summary>
        /// Gets a value indicating whether the specified <paramref name="host"/> value is a recognized localhost name.
        /// </summary>
        public static bool IsLocalhost(string? host)
        {
            // The lookup ignores case. A null host returns false.
            return _localhosts.Contains(host);
        }

        private static HashSet<string> BuildLocalhostServerNames()
        {
            HashSet<string> localhosts = new(StringComparer.OrdinalIgnoreCase)
            {
                "localhost",
                "(local)",
                ".",
                "127.0.0.1",
                "::1",
            };

            // TryGetAllLocalHostNames is a lazy iterator, so its DNS calls run inside this
            // foreach. A failure partway keeps the stock names and any names already added.
            try
            {
                foreach (string hostString in TryGetAllLocalHostNames(getStockNames: false))
                {
                    localhosts.Add(hostString);
                }
            }
            catch (Exception ex) when (ex is Win32Exception or IOException or SecurityException)
            {
                // Ignore failures when getting alternate localhost names
            }

            return localhosts;
        }

        private static IEnumerable<string> TryGetAllLocalHostNames(bool getStockNames)
        {
            if (getStockNames)
            {
                yield return "localhost";
                yield return "(local)";
                yield return ".";
            }

            yield return Environment.MachineName;

            string singleLabelDnsHostName;
            try
            {
                singleLabelDnsHostName = Dns.GetHostName();
            }
            catch (SocketException)
            {
                // If the host name cannot be read, the machine name is the only extra name
                // produced.
                yield break;
            }

            yield return singleLabelDnsHostName;

            IPGlobalProperties? ipGlobalProperties;
            try
            {
                ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            }
            catch (NetworkInformationException)
            {
                ipGlobalProperties = null;
            }
            catch (SocketException)
            {
                ipGlobalProperties = null;
            }

            if (ipGlobalProperties is not null && ipGlobalProperties.DomainName.IsSet())
            {
                // For example, domain "ad.local" and host "pc1" give "pc1.ad.local".
                string fullyQualifiedDnsHostName = ipGlobalProperties.DomainName + "." + singleLabelDnsHostName;
                yield return fullyQualifiedDnsHostName;
            }

            IPHostEntry? localhostHostEntry;
            try
            {
                localhostHostEntry = Dns.GetHostEntry("localhost");
            }
            catch (SocketException)
            {
                localhostHostEntry = null;
            }

            if (localhostHostEntry is not null)
            {
                if (localhostHostEntry.HostName.IsSet())
                {
                    yield return localhostHostEntry.HostName;
                }
            }

            IPAddress[]? localhostAddresses;
            try
            {
                localhostAddresses = Dns.GetHostAddresses("localhost");
            }
            catch (SocketException)
            {
                localhostAddresses = null;
            }

            if (localhostAddresses is not null)
            {
                foreach (IPAddress address in localhostAddresses)
                {
                    yield return address.ToString();
                }
            }

            IPAddress[]? hostAddresses;
            try
            {
                hostAddresses = Dns.GetHostAddresses(singleLabelDnsHostName);
            }
            catch (SocketException)
            {
                hostAddresses = null;
            }

            if (hostAddresses is not null)
            {
                foreach (IPAddress address in hostAddresses)
                {
                    yield return address.ToString();
                }
            }
        }
    }
}
