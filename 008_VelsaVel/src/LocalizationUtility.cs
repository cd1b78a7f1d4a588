/*
 * Builds localized word lists from resource fragments and supplies title-case overrides that
 * upper-case words without vowels. Both override classes are singletons reached through Instance,
 * and they share GetVowelCount for the same rule.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Meldanor.Utility.CaseExceptions;

namespace VelsaVel
{
	public static class LocalizationUtility
	{
		/// <summary>
		/// Holds each item back one step so the final one can be joined with the last separator.
		/// For a, b, c it writes Start and a, then the item separator and b, then the last
		/// separator, c and End. An empty sequence yields an empty string.
		/// </summary>
		public static string CommaList(IEnumerable<string> items)
		{
			if(items == null) {
				throw new ArgumentNullException(nameof(items));
			}
			var sb = new StringBuilder();
			string? last = null;
			bool first = true;
			foreach(string item in items) {
				if(first) {
					sb.Append(DataResources.Grammar_List_Start);
					sb.AppendFormat(CultureInfo.CurrentCulture, DataResources.Grammar_List_Item, item);
					first = false;
				}
				else {
					if(last != null) {
						sb.Append(DataResources.Grammar_List_ItemSeparator);
						sb.AppendFormat(CultureInfo.CurrentCulture, DataResources.Grammar_List_Item, last);
					}
					last = item;
				}
			}
			if(last != null) {
				sb.Append(DataResources.Grammar_List_LastSeparator);
				sb.AppendFormat(CultureInfo.CurrentCulture, DataResources.Grammar_List_Item, last);
				sb.Append(DataResources.Grammar_List_End);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Counts A, E, I, O, U and Y after upper-casing each character in the given culture, so
		/// Model gives 2 and TL gives 0; null or whitespace also gives 0.
		/// </summary>
		public static int GetVowelCount(string word, CultureInfo culture)
		{
			if(String.IsNullOrWhiteSpace(word)) {
				return 0;
			}
			int count = 0;
			foreach(char c in word) {
				switch(Char.ToUpper(c, culture)) {
					case 'A':
					case 'E':
					case 'I':
					case 'O':
					case 'U':
					case 'Y':
						count++;
						break;
				}
			}
			return count;
		}
	}
}

namespace VelsaVel
{
	/// <summary>
	/// Title case exceptions for data retrieved from supplier DALREVO Connect databases on the front end
	/// </summary>
	public class VehicleMakeModelTitleCaseExceptions
		: ITitleCaseExceptions
	{
		private VehicleMakeModelTitleCaseExceptions()
		{
		}
		/// <summary>
		/// Vowel-less words come back fully upper-cased and every other word gives null; a null
		/// culture falls back to the current culture.
		/// </summary>
		public string? GetTitleCase(string word, CultureInfo culture, bool isFirstWordAfterStop, bool isFirstWordAfterLastComma)
		{
			if(word == null) {
				throw new ArgumentNullException(nameof(word));
			}
			if(culture == null) {
				culture = CultureInfo.CurrentCulture;
			}
			if(LocalizationUtility.GetVowelCount(word, culture) == 0) {
				// Models like TL/TT
				return word.ToUpper(culture);
			}
			return null;
		}

		public static VehicleMakeModelTitleCaseExceptions Instance { get; } = new VehicleMakeModelTitleCaseExceptions();
	}
}

namespace VelsaVel
{
	/// <summary>
	/// Title case exceptions for data retrieved from supplier DALREVO Connect databases
	/// </summary>
	public class CompanyNameTitleCaseExceptions
		: ITitleCaseExceptions
	{
		private CompanyNameTitleCaseExceptions()
		{
		}

		/// <summary>
		/// Same vowel rule as the vehicle make/model exceptions, applied to company names.
		/// </summary>
		public string? GetTitleCase(string word, CultureInfo culture, bool isFirstWordAfterStop, bool isFirstWordAfterLastComma)
		{
			if(word == null) {
				throw new ArgumentNullException(nameof(word));
			}
			if(culture == null) {
				culture = CultureInfo.CurrentCulture;
			}
			if(LocalizationUtility.GetVowelCount(word, culture) == 0) {
				// e.g. BMW
				return word.ToUpper(culture);
			}
			return null;
		}

		public static CompanyNameTitleCaseExceptions Instance { get; } = new CompanyNameTitleCaseExceptions();

	}
}
