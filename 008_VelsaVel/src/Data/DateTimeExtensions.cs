using System;

#nullable enable

namespace VelsaVel.Data
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Null passes through; any other value must have Unspecified kind.
        /// </summary>
        public static DateTime? SpecifyLocalKind( this DateTime? nullableValue )
        {
            if( nullableValue.HasValue )
            {
                return nullableValue.Value.SpecifyLocalKind();
            }

            return null;
        }

        public static DateTime SpecifyLocalKind( this DateTime value )
        {
            // Refuses Utc or Local input so a value already pinned to a zone is never relabelled.
            if( value.Kind != DateTimeKind.Unspecified ) throw new ArgumentException($"Expected argument to have {nameof(DateTimeKind)}.{nameof(DateTimeKind.Unspecified)}, but encountered {value.Kind}.", nameof(value) );
            return DateTime.SpecifyKind( value, DateTimeKind.Local );
        }

        /// <summary>
        /// Midnight, at the value's own offset, of the last <paramref name="firstDayOfWeek"/> on or before the value.
        /// </summary>
        public static DateTimeOffset GetStartOfWeek( this DateTimeOffset value, DayOfWeek firstDayOfWeek = DayOfWeek.Sunday )
        {
            int daysSinceStart = ( 7 + ( value.DayOfWeek - firstDayOfWeek ) ) % 7;
            return new DateTimeOffset( value.Date.AddDays( -daysSinceStart ), value.Offset );
        }

        /// <summary>Midnight of the last <paramref name="firstDayOfWeek"/> on or before the value, of the same kind.</summary>
        public static DateTime GetStartOfWeek( this DateTime value, DayOfWeek firstDayOfWeek = DayOfWeek.Sunday )
            => value.Date.AddDays( -( ( 7 + ( value.DayOfWeek - firstDayOfWeek ) ) % 7 ) );

        public static TimeSpan Abs( this TimeSpan value )
        {
            if( value < TimeSpan.Zero ) return value.Negate();
            return value;
        }
    }
}
