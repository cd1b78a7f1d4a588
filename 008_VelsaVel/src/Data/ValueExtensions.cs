/*
 * Converts raw values read from shop-system data sources into the shapes the model uses. It covers
 * old dates that count as absent, dictionary lookups that fall back to a default, null or empty
 * list, vehicle years, odometer readings parsed from text with unit suffixes, de-duplicated phone
 * lists and DalrevoIdentifier values. Each method stands alone, but several overloads chain into
 * one another. For example, text odometer parsing ends in the decimal overload, which does the
 * range check and the rounding.
 */
using VelsaVel.Model;
using Sfcd.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace VelsaVel.Data
{


	internal static class ValueExtensions
	{
		/// <summary>
		/// Dates before 1980 count as absent, so 1979-12-31 becomes null while 1980-01-01 is kept.
		/// A null input stays null.
		/// </summary>
		public static DateTime? IgnoreOldValues(this DateTime? dt)
		{
			return dt.HasValue
				? (dt.Value.Year >= 1980)
				? new DateTime?(dt.Value)
				: null
				: default;
		}

		/// <summary>
		/// Enables converting a <seealso cref="double"/> into a nullable <see cref="decimal"/>.
		/// </summary>
		public static decimal? ToDecimal(this double? dbl) =>
			dbl.HasValue
			? new decimal(dbl.Value)
			: (decimal?)null;

		/// <summary>
		/// A null key and a missing key both give default(TValue), such as 0 for int, so a stored
		/// default value looks the same as a miss.
		/// </summary>
		public static TValue TryGetValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dict, TKey? nullableKey)
			where TKey : struct
			where TValue : struct
        {
			return
				nullableKey.HasValue
					&& dict.TryGetValue(nullableKey.Value, out TValue slc)
				? slc
				: default;
		}

		public static TValue TryGetValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dict, TKey key)
			where TValue : struct
		{
			return
				dict.TryGetValue(key, out TValue v)
					? v
					: default;
		}

		/// <summary>
		/// A missing key gives null, and so does a key whose stored value is null.
		/// </summary>
		public static TValue? TryGetValueOrNull<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dict, TKey key)
			where TValue : class
		{
			return
				dict.TryGetValue(key, out TValue v)
					? v
					: default;
		}

		/// <summary>The name most callers use for <see cref="TryGetValueOrNull{TKey, TValue}"/>.</summary>
		public static TValue? GetValueOrNull<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dict, TKey key)
			where TValue : class
			=> dict.TryGetValueOrNull(key);

		/// <summary>
		/// A null key returns null at once, without touching the dictionary.
		/// </summary>
		public static TValue? GetValueOrNull<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dict, TKey? nullableKey)
			where TKey : struct
			where TValue : class
		{
			return nullableKey.HasValue ? dict.GetValueOrNull(nullableKey.Value) : null;
		}

		/// <summary>
		/// A missing key gives the shared empty array instead of null, so callers can enumerate the
		/// result without checking.
		/// </summary>
		public static IReadOnlyList<TItem> TryGetValueOrEmpty<TKey, TItem>(this IReadOnlyDictionary<TKey, IReadOnlyList<TItem>> dict, TKey key)
		{
			return
				dict.TryGetValue(key, out IReadOnlyList<TItem> list)
					? list
					: Array.Empty<TItem>();
		}

		/// <summary>
		/// On a hit this returns the stored List itself, typed only as read-only.
		/// </summary>
		public static IReadOnlyList<TItem> TryGetValueOrEmpty<TKey, TItem>(this IReadOnlyDictionary<TKey, List<TItem>> dict, TKey key)
		{
			return
				dict.TryGetValue(key, out List<TItem> list)
					? list
					: Array.Empty<TItem>();
		}

		public static int? ToVehicleModelYear(this short? num) => RepairOrder.GetVehicleYear((int?)num);

		public static int? ToVehicleModelYear(this string? text) => RepairOrder.GetVehicleYear(text);

		/// <summary>
		/// Suffixes are tried in order: two-letter km or mi, then kilometers or kilometres, then
		/// miles, then a bare m. For example, "123,456 MI" gives unit "MI" and 123456 under a
		/// culture that uses comma grouping. A zero or unparseable reading returns null and sets
		/// unit to null.
		/// </summary>
		public static decimal? ToVehicleOdometerDec(this string? text, out string unit)
		{
			if (text.IsSet())
			{
				if (text.EndsWith("km", StringComparison.OrdinalIgnoreCase) || text.EndsWith("mi", StringComparison.OrdinalIgnoreCase))
				{
					// The unit keeps the casing it had in the input, so "KM" stays "KM".
					unit = text.Right(2);
					text = text.Left(text.Length - 2).Trim();
				}
				else if (text.EndsWith("kilometers", StringComparison.OrdinalIgnoreCase) || text.EndsWith("kilometres", StringComparison.OrdinalIgnoreCase))
				{
					// Both spellings are ten characters long, so one length strips either.
					text = text.Left(text.Length - "kilometers".Length).Trim();
					unit = "km";
				}
				else if (text.EndsWith("miles", StringComparison.OrdinalIgnoreCase))
				{
					text = text.Left(text.Length - "miles".Length).Trim();
					unit = "mi";
				}
				else if (text.EndsWith('m'))
				{
					// EndsWith(char) is case-sensitive, so only a lowercase trailing m is read as
					// miles.
					text = text.Left(text.Length - 1).Trim();
					unit = "mi";
				}
				else
				{
					unit = null;
				}

				// NumberStyles.Any with the current culture accepts group separators, currency
				// symbols and parentheses. A reading of zero is treated as absent.
				if (decimal.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out decimal dec) && dec != 0)
				{
					return dec;
				}
			}

			// This is also reached when parsing fails after a suffix set the unit, so the unit is
			// reset to null here.
			unit = null;
			return null;
		}

		/// <summary>
		/// The suffixes are stripped as in ToVehicleOdometerDec, but no unit is reported and a bare
		/// m is not handled. Zero and negative values are rejected by the decimal overload.
		/// </summary>
		public static int? ToVehicleOdometer(this string? text)
		{
			if (text.IsSet())
			{
				if (text.EndsWith("km", StringComparison.OrdinalIgnoreCase) || text.EndsWith("mi", StringComparison.OrdinalIgnoreCase))
				{
					text = text.Left(text.Length - 2).Trim();
				}
				else if (text.EndsWith("kilometers", StringComparison.OrdinalIgnoreCase) || text.EndsWith("kilometres", StringComparison.OrdinalIgnoreCase))
				{
					text = text.Left(text.Length - "kilometers".Length).Trim();
				}
				else if (text.EndsWith("miles", StringComparison.OrdinalIgnoreCase))
				{
					text = text.Left(text.Length - "miles".Length).Trim();
				}

				if (decimal.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out decimal dec))
				{
					return ToVehicleOdometer(dec);
				}
			}
			return null;
		}

		public static int? ToVehicleOdometer(this decimal? nullableDecimal) =>
			nullableDecimal.HasValue
			? ToVehicleOdometer(nullableDecimal.Value)
			: null;

		/// <summary>
		/// Only values from 1 up to, but not including, int.MaxValue are kept. Rounding is
		/// half-to-even, so 12.5 becomes 12, 13.5 becomes 14, and 0.9 becomes null.
		/// </summary>
		public static int? ToVehicleOdometer(this decimal decimalValue)
		{
			if (decimalValue >= 1 && decimalValue < int.MaxValue)
			{
				int roundedValue = (int)Math.Round(decimalValue, 0, MidpointRounding.ToEven);
				return roundedValue;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// A null sequence gives an empty list. Null entries are dropped, duplicates are removed
		/// using PhoneNumber's equality, and the result is sorted by Kind and then by Number.
		/// </summary>
		public static IReadOnlyList<PhoneNumber> GetPresentCustomerPhones(this IEnumerable<PhoneNumber>? phones)
		{
			if (phones == null)
				return Array.Empty<PhoneNumber>();
			return
				phones
				.Where(p => p != null)
				.Select(p => p)
				.Distinct()
				.OrderBy(p => p.Kind)
				.ThenBy(p => p.Number)
				.ToList();
		}

		public static DalrevoIdentifier ToDalrevoIdentifier(this int integer, bool allowZero = false)
		{
			return DalrevoIdentifier.FromNumber(integer, allowZero);
		}

		public static DalrevoIdentifier ToDalrevoIdentifier(this int? nullableInt32, bool allowZero = false)
		{
			return DalrevoIdentifier.FromNumber(nullableInt32, allowZero);
		}

		public static DalrevoIdentifier ToTextDalrevoIdentifier(this string? text, bool allowZero = false)
		{
			return DalrevoIdentifier.FromText(text, allowZero);
		}

		/// <summary>
		/// Unlike ToTextDalrevoIdentifier, which calls FromText, this goes through
		/// ParseNumericOrText.
		/// </summary>
		public static DalrevoIdentifier ToNumericDalrevoIdentifier(this string? text, bool allowZero = false)
		{
			return DalrevoIdentifier.ParseNumericOrText(text, allowZero);
		}

		public static DalrevoIdentifier ToDalrevoIdentifier(this Guid guid)
		{
			return DalrevoIdentifier.FromGuid(guid);
		}

		public static DalrevoIdentifier ToDalrevoIdentifier(this Guid? nullableGuid)
		{
			return DalrevoIdentifier.FromGuid(nullableGuid);
		}
	}
}
