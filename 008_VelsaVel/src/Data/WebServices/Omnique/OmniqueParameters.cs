/*
 * Builds and reads the connection string that configures an OmniqueClient. CreateConnectionString
 * writes the settings as ampersand-joined name=value pairs with URI-escaped values, keyed by
 * Names. TryParse splits such a string into a dictionary through WebServiceUtility, and
 * ValidateOmniqueParameters checks each key in turn and then constructs the client. Parse is the
 * throwing form of TryParse. A connection string without hostName targets ProductionUri.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Sfcd.Utility;

using static VelsaVel.Data.WebServices.Omnique.OmniqueParameters.HostNames;

namespace VelsaVel.Data.WebServices.Omnique
{
    public static class OmniqueParameters
    {
        public static string CreateConnectionString(string hostName, string userName, string password,
            int companyId, int shopNumber)
        {
            var nvps = new List<(string Name, string Value)>();

            if (hostName.IsSet())
            {
                // If they use a URL, they're getting it wrong but we're being nice...

                hostName = hostName.TrimPrefix("https://", StringComparison.OrdinalIgnoreCase);
                hostName = hostName.TrimPrefix("http://", StringComparison.OrdinalIgnoreCase);

                // Everything from the first slash onward is cut, dropping any path, so only the
                // host part remains.
                var slashIndex = hostName.IndexOfOrd('/');
                if (slashIndex > -1)
                {
                    hostName = hostName.Substring(0, slashIndex);
                }

                // Any other character, such as the ':' of a port, an '@' or whitespace, discards
                // the host entirely; the key is then omitted and the parser falls back to
                // production.
                if (hostName.Any(c => !char.IsLetterOrDigit(c) && c != '.' && c != '-'))
                {
                    // "What the hell is this?!"
                    hostName = null;
                }
            }

            if (hostName is not null && hostName.IsSet())
            {
                nvps.Add((Names.HostName, hostName.ToString()));
            }

            // Uri.EscapeDataString throws on null, so userName and password must be non-null;
            // escaping keeps an '&' or '=' inside them from splitting a pair.
            nvps.Add((Names.UserName, userName));
            nvps.Add((Names.Password, password));
            nvps.Add((Names.CompanyId, companyId.FmtInv()));
            nvps.Add((Names.ShopNumber, shopNumber.FmtInv()));

            var connectionString = nvps
                .Select(t => $"{t.Name}={Uri.EscapeDataString(t.Value)}")
                .StringJoin("&");

            return connectionString;
        }

        /// <summary>
        /// These keys are shared by the writer, the validator and WebServiceParameters, so renaming
        /// one changes the format that stored connection strings must match.
        /// </summary>
        public static class Names
        {
            public static string HostName =>       "hostName";
            public static string UserName =>       "userName";
            public static string Password =>       "password";
            public static string CompanyId =>      "companyId";
            public static string ShopNumber =>     "shopNumber";
        }

        /// <summary>
        /// Production and Staging feed ProductionUri and StagingUri below.
        /// </summary>
        public static class HostNames
        {
            public static string Production => "api.omnique.com";
            public static string Staging =>    "staging-api.omnique.com";

            /// <summary>
            /// This isn't actually used; it's just here for reference purposes.
            /// </summary>
            public static string WebApp =>     "app.omnique.com";
        }

        /// <summary>
        /// Throwing wrapper that passes no metrics and turns TryParse's error message into an
        /// ArgumentException naming connectionString.
        /// </summary>
        public static OmniqueClient Parse(IHttpClientFactory hcf, string connectionString)
        {
            if (TryParse(hcf, connectionString, out var client, out var errorMessage))
            {
                return client;
            }

            throw new ArgumentException(errorMessage, nameof(connectionString));
        }

        public static bool TryParse(
            IHttpClientFactory hcf,
            string connectionString,
            [NotNullWhen(true)] out OmniqueClient? client,
            [NotNullWhen(false)] out string? errorMessage,
            WebServiceApiMetrics? apiMetrics = null,
            WebServiceApiMetrics? aggregateMetrics = null)
        {
            // A null factory throws, while bad connection-string content is reported through the
            // false result.
            if (hcf == null)
            {
                throw new ArgumentNullException(nameof(hcf));
            }

            if (string.IsNullOrWhiteSpace(connectionString))
            {
                client = null;
                errorMessage = "The connection-string is not set.";
                return false;
            }

            // Only content that WebServiceUtility can split into a dictionary reaches validation;
            // anything else gets the generic parse error below.
            if (WebServiceUtility.TryParseQueryStringToDictionary(connectionString, out var csDict))
            {
                return ValidateOmniqueParameters(hcf, csDict, out client, out errorMessage, apiMetrics, aggregateMetrics);
            }

            client = null;
            errorMessage = "The connection-string is set, but could not be parsed.";
            return false;
        }

        private static bool ValidateOmniqueParameters(
            IHttpClientFactory hcf,
            IReadOnlyDictionary<string, string> csDict,
            [NotNullWhen(true)] out OmniqueClient? client,
            [NotNullWhen(false)] out string? errorMessage,
            WebServiceApiMetrics? apiMetrics = null,
            WebServiceApiMetrics? aggregateMetrics = null)
        {
            Uri baseAddress = ProductionUri;

            // Optional: HostName
            var hostName = csDict.GetValueOrNull(Names.HostName);
            if (hostName.IsSet())
            {
                if (Uri.TryCreate(hostName, UriKind.Absolute, out var url))
                {
                    baseAddress = url;
                }
                else
                if (Uri.TryCreate("https://" + hostName, UriKind.Absolute, out var hostUrl))
                {
                    baseAddress = hostUrl;
                }
                else
                {
                    errorMessage = "Invalid 'baseAddress' parameter: Could not parse value as an absolute URI.";
                    client = null;
                    return false;
                }
            }

            // Mandatory: UserName
            var userName = csDict.GetValueOrNull(Names.UserName);
            // The checks run in a fixed order and stop at the first failure, so a string with
            // several problems reports only the earliest one.
            if (!userName.IsSet())
            {
                errorMessage = $"Empty or missing '{Names.UserName}' parameter.";
                client = null;
                return false;
            }

            if (userName.ContainsOrd(':'))
            {
                errorMessage = "UserNames cannot contain colons.";
                client = null;
                return false;
            }

            // Mandatory: Password
            var password = csDict.GetValueOrNull(Names.Password);
            if (!password.IsSet())
            {
                errorMessage = $"Empty or missing '{Names.Password}' parameter.";
                client = null;
                return false;
            }

            // Mandatory: CompanyId
            var companyIdString = csDict.GetValueOrNull(Names.CompanyId);
            if (!companyIdString.IsSet())
            {
                errorMessage = $"Missing '{Names.CompanyId}' parameter.";
                client = null;
                return false;
            }

            // Invariant culture with NumberStyles.Integer allows surrounding whitespace and a
            // leading sign, so " 42" parses to 42, while "4.2" or "1,000" fails.
            if (!int.TryParse(companyIdString, NumberStyles.Integer, CultureInfo.InvariantCulture, out var companyId))
            {
                errorMessage = $"Invalid '{Names.CompanyId}' parameter value: \"{companyIdString}\".";
                client = null;
                return false;
            }

            // Mandatory: ShopNumber
            var shopNumberString = csDict.GetValueOrNull(Names.ShopNumber);
            if (!shopNumberString.IsSet())
            {
                errorMessage = $"Missing '{Names.ShopNumber}' parameter.";
                client = null;
                return false;
            }

            if (!int.TryParse(shopNumberString, NumberStyles.Integer, CultureInfo.InvariantCulture, out var shopNumber))
            {
                errorMessage = "Invalid or missing 'shopNumber' parameter.";
                client = null;
                return false;
            }

            // Done.
            errorMessage = null;
            // The optional metrics objects are passed straight through to the client and may be
            // null.
            client = new OmniqueClient(hcf, baseAddress, userName, password, companyId, shopNumber, apiMetrics, aggregateMetrics);
            return true;
        }

        /// <summary>
        /// The trailing slash matters when resolving a Uri: a relative path combined with these
        /// bases is appended after the host instead of replacing a last segment.
        /// </summary>
        public static Uri StagingUri { get; } = new Uri($"https://{Staging}/");
        public static Uri ProductionUri { get; } = new Uri($"https://{Production}/");

        /// <summary>
        /// The required flags match ValidateOmniqueParameters, where only hostName may be omitted,
        /// and the two int entries are the values parsed with int.TryParse.
        /// </summary>
        public static IReadOnlyList<(string Name, bool Required, Type Type)> WebServiceParameters { get; } = [
            (Names.HostName,        false, typeof(string)),
            (Names.UserName,        true,  typeof(string)),
            (Names.Password,        true,  typeof(string)),
            (Names.CompanyId,       true,  typeof(int)),
            (Names.ShopNumber,      true,  typeof(int)),
        ];
    }
}
