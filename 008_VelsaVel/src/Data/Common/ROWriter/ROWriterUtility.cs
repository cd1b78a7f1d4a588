/*
 * Gives display text for each ROWriter table choice and helpers for cleaning name fields.
 * GetBusinessName pulls a business name out of a field that may begin with the customer's own
 * "Last, First" name.
 */
using System;
using System.Text.RegularExpressions;

using VelsaVel.Model;

namespace VelsaVel.Data.Common.ROWriter
{
	internal static class StatusUtility
	{
		public const string StatusRO = "RO";
		public const string StatusERO = "ERO";
		public const string StatusHRO = "HRO";
		private static readonly char[] _trimTableName = new[] { '[', ']' };


		public static string GetDescription(this ROWriterTable value)
		{
			switch (value) {
				default:
					throw Meldanor.Utility.EnumArgumentException.New(value, nameof(value));

				case ROWriterTable.RO_and_ERO:
					return "All";

				case ROWriterTable.RO:
					return "Repair Orders";

				case ROWriterTable.ERO:
					return "Estimates";

				case ROWriterTable.HRO:
					return "Historical";
			}
		}
	}

	internal static class ROWriterUtility
	{
		private static readonly char[] _bNameTrimChars = new[] { ' ', ',', '\t', '\r', '\n' };
		/// <summary>
		/// Matches runs of two or more whitespace characters; single spaces are not matched.
		/// </summary>
		private static readonly Regex _consecutiveWhitespace = new Regex(@"\s\s+", RegexOptions.Compiled | RegexOptions.CultureInvariant);


		internal const string OperationNameAll = "All";
		internal const string OperationNameChecklist = "Checklist";


		/// <summary>
		/// Ensures a non-null string, trimming whitespace and commas.
		/// </summary>
		public static string ROClean(string name)
		{
			return name?.Trim(_bNameTrimChars) ?? string.Empty;
		}


		public static string GetBusinessName(string firstName, string lastName, string bName)
		{
			// An empty business name returns early; a null bName, firstName or lastName would
			// throw on the member access below.
			if (bName.Length == 0) return string.Empty;

			// remove consecutive spaces
			firstName = _consecutiveWhitespace.Replace(firstName, "");
			lastName = _consecutiveWhitespace.Replace(lastName, "");
			bName = _consecutiveWhitespace.Replace(bName, "");

			// For example, first "Ann" and last "Lee" give "Lee, Ann". A bName of "Lee, Ann, Lee
			// Motors" returns "Lee Motors" after the leading commas and spaces are trimmed.
			// Exactly "Lee, Ann" returns empty.
			var n = lastName + ", " + firstName;

			if (bName.StartsWith(n, StringComparison.OrdinalIgnoreCase)) {
				if (n.Length == bName.Length)
					return string.Empty;

				return bName.Substring(n.Length).Trim(_bNameTrimChars);
			}

			string lastNameComma = lastName + ", ";

			// Otherwise only a leading "Last, " is removed, so "Lee, Motors" becomes "Motors".
			if (bName.StartsWith(lastNameComma, StringComparison.OrdinalIgnoreCase)) {
				bName = bName.Substring(lastNameComma.Length);
			}

			// A remainder found anywhere in the first name is treated as the person's name, not a
			// business. For example, "Ann" with first name "Ann Marie" returns empty, and so does
			// an empty remainder.
			if (firstName.IndexOf(bName, StringComparison.OrdinalIgnoreCase) > -1) {
				return string.Empty;
			}

			return bName;
		}
	}
}
