/*
 * Turns a query-string style connection string into a base URI, client id and client secret for
 * the TekMetric client. TryParseConfiguration gathers every missing or invalid parameter before
 * failing, so one message names them all. Only then does it call the constructor, which checks the
 * same values again and throws on unset ones.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Meldanor.Utility;

namespace VelsaVel.Data.WebServices.TekMetric
{
	public class TekMetricClientConfiguration
	{
		public static bool TryParseConfiguration(string connectionString, [NotNullWhen(true)] out TekMetricClientConfiguration? config, [NotNullWhen(false)] out string errorMessage)
		{
			if (!connectionString.IsSet())
			{
				config = null;
				errorMessage = "Connection string is empty.";
				return false;
			}

			if (WebServiceUtility.TryParseQueryStringToDictionary(connectionString, out var dict))
			{
				// Each value accepts several key spellings, tried left to right, and the first
				// non-null lookup wins; for example, clientId is taken over client_id when both
				// are present.
				string? clientId = dict.GetValueOrNull("clientId") ?? dict.GetValueOrNull("client_id") ?? dict.GetValueOrNull("client-id");
				string? clientSecret = dict.GetValueOrNull("clientSecret") ?? dict.GetValueOrNull("client_secret") ?? dict.GetValueOrNull("client-secret") ?? dict.GetValueOrNull("secret");
				string? endpointString = dict.GetValueOrNull("endpoint");

				List<string> missing = new List<string>();

				if (!clientId.IsSet())
					missing.Add("clientId");
				if (!clientSecret.IsSet())
					missing.Add("clientSecret");
				// An endpoint problem goes into the same list as the missing values, carrying the
				// reason text from TekMetricUris in parentheses after the word endpoint.
				if (!TekMetricUris.TryGetBaseUriFromEndpointParameterValue(endpointString, true, out var baseUri, out string? endpointError))
					missing.Add($"endpoint ({endpointError})");

				// Any entry in the list fails the whole parse, so a string with no id and a bad
				// endpoint reports both at once.
				if (missing.Count > 0)
				{
					config = null;
					errorMessage = $"The following connection-string parameters' values are missing or invalid: {missing.StringJoin(", ", " and ", null, null, "\"", "\"")}.";
					return false;
				}

				if (clientId is null) throw new InvalidOperationException("The clientId value is null. This should never happen.");
				if (clientSecret is null) throw new InvalidOperationException("The clientSecret value is null. This should never happen.");
				if (baseUri is null) throw new InvalidOperationException("The baseUri value is null. This should never happen.");
				config = new TekMetricClientConfiguration(baseUri, clientId, clientSecret);
				errorMessage = null;
				return true;
			}

			config = null;
			errorMessage = "Connection string could not be parsed.";
			return false;
		}

		public TekMetricClientConfiguration(Uri baseUri, string clientId, string clientSecret)
		{
			BaseUri = baseUri ?? throw new ArgumentNullException(nameof(baseUri));
			// An id or secret that is not set throws ArgumentNullException even when the string
			// itself is non-null, so callers that build the configuration directly get the same
			// rule as the parser.
			if (!clientId.IsSet()) throw new ArgumentNullException(nameof(clientId));
			ClientId = clientId;
			if (!clientSecret.IsSet()) throw new ArgumentNullException(nameof(clientSecret));
			ClientSecret = clientSecret;
		}

		public Uri BaseUri { get; }
		public string ClientId { get; }
		public string ClientSecret { get; }
	}
}
