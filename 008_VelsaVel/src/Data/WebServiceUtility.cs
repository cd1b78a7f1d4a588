/*
 * Parses and builds strings of the form key=value&key=value, used here for connection strings, and
 * classifies and formats exceptions raised by web-service data sources. TryParseQueryString is the
 * base parser, and the dictionary and NameValueCollection forms build on its output.
 * CreateQueryString does the reverse, escaping each key and value.
 * ShouldCatchExceptionFromWebServiceDatasource picks which exception types count as data-source
 * failures. GetTestWebServiceMessageFromException flattens an exception chain into one readable
 * message.
 */
using Newtonsoft.Json;
using Sfcd.Utility;
using Sfcd.Utility.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace VelsaVel.Data
{
	public static class WebServiceUtility
	{
		private static readonly char[] _queryPairSeparators = new char[] { '&' };
		private static readonly char[] _queryValueSeparators = new char[] { '=' };

		/// <summary>
		/// Empty segments are dropped, so "a=1&amp;&amp;b=2" gives two pairs. A pair such as
		/// "k=a=b" splits into three parts and is discarded, as is "=1" or a pair with a blank key
		/// or value. Decoding happens after splitting, so %26 or %3D inside a value survives. If no
		/// pair survives, this returns false with an empty list.
		/// </summary>
		public static bool TryParseQueryString(
			[NotNullWhen(true)] string connectionString,
			[NotNullWhen(true)] out List<KeyValuePair<string, string>> sequence)
		{
			if (!connectionString.IsSet())
			{
				sequence = null;
				return false;
			}

			if (connectionString.Count(c => c == '=') == 0)
			{
				sequence = null;
				return false;
			}

			sequence =
				connectionString
				.Split(_queryPairSeparators, StringSplitOptions.RemoveEmptyEntries)
				.Select(pair => pair.Split(_queryValueSeparators, StringSplitOptions.RemoveEmptyEntries))
				.Where(pair => pair.Length == 2)
				.Where(pair => !string.IsNullOrWhiteSpace(pair[0]) && !string.IsNullOrWhiteSpace(pair[1]))
				.Select(pair => new KeyValuePair<string, string>(Uri.UnescapeDataString(pair[0]), Uri.UnescapeDataString(pair[1])))
				.ToList();

			return sequence.Count > 0;
		}

		public static bool TryParseQueryStringToDictionary(
			[NotNullWhen(true)] string connectionString,
			[NotNullWhen(true)] out Dictionary<string, string> dict)
		{
			return TryParseQueryStringToDictionary(connectionString, out dict, StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Of duplicate keys, the later one wins under keyComparer. With the default comparer,
		/// "a=1&amp;A=2" gives a single entry whose key is "A" and whose value is "2", because the
		/// winning pair's own key is used.
		/// </summary>
		public static bool TryParseQueryStringToDictionary(
			[NotNullWhen(true)] string connectionString,
			[NotNullWhen(true)] out Dictionary<string, string> dict,
			StringComparer keyComparer)
		{
			if (keyComparer == null)
				throw new ArgumentNullException(nameof(keyComparer));

			if (TryParseQueryString(connectionString, out List<KeyValuePair<string, string>> seq))
			{
				dict =
					seq
					// Handle any duplicate item for a given key by 
					// selecting the one that has the highest index.
					.WithIndex()
					.GroupBy(i => i.Item.Key, keyComparer)
					.Select(grp => grp.MaxBy(i => i.Index))
					.Select(i => i.Item)
					// Now we can safely turn it into a dictionary.
					.ToDictionary(p => p.Key, p => p.Value, keyComparer);
				return true;
			}
			dict = null;
			return false;
		}

		/// <summary>
		/// The connection string's name=value pairs, names matched ignoring case; a name that is
		/// not there reads as null, and of repeated names the last wins.
		/// </summary>
		public static NameValueCollection ParseConnectionString(string connectionString)
		{
			var pairs = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
			if (TryParseQueryString(connectionString, out List<KeyValuePair<string, string>> seq))
			{
				foreach (var pair in seq) pairs[pair.Key] = pair.Value;
			}
			return pairs;
		}

		/// <summary>
		/// Each value of a multi-valued key becomes its own pair.
		/// </summary>
		public static string CreateQueryString(NameValueCollection values)
			=> CreateQueryString((values ?? throw new ArgumentNullException(nameof(values))).AllKeys
				.SelectMany(key => values.GetValues(key).Select(value => new KeyValuePair<string, string>(key, value))));

		/// <summary>
		/// Pairs with an empty key or value are skipped, and the trailing '&amp;' is removed. For
		/// example, ("a b","1") followed by ("c","") gives "a%20b=1".
		/// </summary>
		public static string CreateQueryString(IEnumerable<KeyValuePair<string, string>> values)
		{
			if (values == null)
				throw new ArgumentNullException(nameof(values));

			var sb = new StringBuilder();

			foreach (var val in values)
			{
				if (val.Key.IsSet() && val.Value.IsSet())
				{
					sb.Append(Uri.EscapeDataString(val.Key)).Append('=').Append(Uri.EscapeDataString(val.Value)).Append('&');
				}
			}

			if (sb.Length > 0 && sb[sb.Length - 1] == '&')
				sb.Length--;

			return sb.ToString();
		}

		/// <summary>
		/// Each test uses 'is', so subclasses match too, such as TaskCanceledException under
		/// OperationCanceledException. Any other type returns false so that it propagates.
		/// </summary>
		public static bool ShouldCatchExceptionFromWebServiceDatasource(Exception ex)
		{
			if (ex == null)
				throw new ArgumentNullException(nameof(ex));

			if (ex is HttpRequestException)
			{
				return true;
			}

			if (ex is AggregateException)
			{
				return true;
			}

			if (ex is JsonException)
			{
				return true;
			}

			if (ex is UserReadableException)
			{
				return true;
			}

			if (ex is OperationCanceledException)
			{
				return true;
			}

			if (ex is System.Net.WebException)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// An HttpRequestException with no inner exception yields only its own message. An
		/// aggregate with a single inner exception is unwrapped, and one with several gives one
		/// line per inner chain.
		/// </summary>
		public static string GetTestWebServiceMessageFromException(Exception ex)
		{
			if (ex is HttpRequestException hre)
			{
				if (ex.InnerException == null)
				{
					return hre.Message;
				}
				else
				{
					return GetAllInnerExceptions(hre);
				}
			}
			else if (ex is AggregateException ae)
			{
				if (ae.InnerExceptions.Count == 1)
				{
					return GetAllInnerExceptions(ae.InnerExceptions[0]);
				}
				else
				{
					var sb = new StringBuilder();
					foreach (Exception e in ae.InnerExceptions)
					{
						sb.AppendLine(GetAllInnerExceptions(e));
					}
					return sb.ToString();
				}
			}
			else
			{
				return GetAllInnerExceptions(ex);
			}
		}

		/// <summary>
		/// Walks the InnerException chain and joins the messages with ": ", skipping any message
		/// already seen. For example, "Send failed" wrapping "Send failed" wrapping "Timeout" gives
		/// "Send failed: Timeout".
		/// </summary>
		private static string GetAllInnerExceptions(Exception exception)
		{
			var seenMessages = new HashSet<string>();
			var sb = new StringBuilder();
			Exception? ex = exception;
			while (ex != null)
			{
				bool addedMessage = seenMessages.Add(ex.Message);
				if (addedMessage)
				{
					sb.Append(ex.Message);
				}
				ex = ex.InnerException;
				if (ex != null && addedMessage)
				{
					sb.Append(": ");
				}
			}

			return sb.ToString();
		}
	}
}
