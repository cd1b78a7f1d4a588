// Stand-in for Sfcd.Utility's TimeSpan extensions: only the members this project's files call.
using System.Globalization;

namespace Sfcd.Utility
{
	public static class TimeSpanExtensions
	{
		/// <summary>
		/// Short English wording of a span in the invariant culture: "45s", "3m", "2h 5m", "4d 1h"; with
		/// <paramref name="largestUnitOnly"/> only the largest unit ("2h"). <see cref="Tense.Past"/> adds " ago".
		/// </summary>
		public static String ToEnglishMicroInvariant( this TimeSpan value, Boolean largestUnitOnly, Tense tense )
		{
			TimeSpan span = value.Duration();
			(Int32 Amount, String Unit)[] parts =
			{
				( (Int32)span.TotalDays, "d" ),
				( span.Hours, "h" ),
				( span.Minutes, "m" ),
				( span.Seconds, "s" ),
			};

			Int32 first = Array.FindIndex( parts, p => p.Amount != 0 );
			String text;
			if( first < 0 )
			{
				text = "0s";
			}
			else
			{
				Int32 count = largestUnitOnly || first == parts.Length - 1 || parts[first + 1].Amount == 0 ? 1 : 2;
				text = String.Join( " ", parts.Skip( first ).Take( count ).Select( p => p.Amount.ToString( CultureInfo.InvariantCulture ) + p.Unit ) );
			}

			return tense == Tense.Past ? text + " ago" : text;
		}
	}
}
