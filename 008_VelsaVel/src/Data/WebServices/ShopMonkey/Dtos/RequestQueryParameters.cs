using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Sfcd.Utility;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
	/// <summary>
	/// Base class for all parameter objects that are passed to APIs as query string parameters.
	/// </summary>
	public abstract class RequestQueryParameters {
		/// <summary>
		/// Enumerate all populated properties as key-value pairs of query string parameters.
		/// </summary>
		public abstract IEnumerable<KeyValuePair<string, string>> Enumerate();

		/// <summary>
		/// Convert the query string parameters to an actual query string.
		/// </summary>
		/// <param name="questionMarkPrefix"><c>true</c> to prepend a question mark.</param>
		public virtual string ToQueryString(bool questionMarkPrefix = true) {
			// Produces an empty string when Enumerate yields nothing, with no question mark even
			// if one was requested.
			var sb = new StringBuilder();
			bool first = true;
			foreach (var pair in this.Enumerate()) {
				var name = Uri.EscapeDataString(pair.Key);
				// Both key and value are percent-escaped, so JSON values such as orderBy objects
				// reach the server intact. A null value throws here.
				var value = Uri.EscapeDataString(pair.Value);
				if (first) {
					if (questionMarkPrefix) sb.Append('?');
					first = false;
				} else {
					sb.Append('&');
				}

				sb.Append(name).Append('=').Append(value);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Builds a flat JSON object by hand. Values are not JSON-escaped, so a value containing a
		/// quote produces invalid JSON.
		/// </summary>
		public virtual string ToJsonRequestBody() {
			var pairs = this.Enumerate().ToList();

			var sb = new StringBuilder();
			sb.Append('{');
			var i = 0;
			foreach (var pair in pairs) {
				var key = '\"' + pair.Key + '\"';

				// remove quotes from any pre-primed JSON object strings
				var value = pair.Value.StartsWith('{') ? pair.Value : ('\"' + pair.Value + '\"');

				i += 1;
				sb.Append(key).Append(':').Append(value);
				// The comma goes between pairs only: with three pairs, commas follow the first and
				// second.
				if (i < pairs.Count) sb.Append(',');
			}

			sb.Append('}');

			return sb.ToString();
		}

		/// <summary>
		/// Yields one pair per element under the same name, for repeated query keys. Argument
		/// checks run lazily on first enumeration because this is an iterator.
		/// </summary>
		protected static IEnumerable<KeyValuePair<string, string>> EmitValues<T>(string name, IReadOnlyCollection<T> values, Func<T, string> toString) {
			if (name == null) throw new ArgumentNullException(nameof(name));
			if (values == null) throw new ArgumentNullException(nameof(values));
			if (toString == null) throw new ArgumentNullException(nameof(toString));

			foreach (var value in values) {
				yield return new KeyValuePair<string, string>(name, toString(value));
			}
		}
	}
}
