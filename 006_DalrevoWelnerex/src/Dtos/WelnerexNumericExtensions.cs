/*
 * Converts between integer cents and decimal dollars; the nullable overloads pass null through
 * unchanged and send any value to the plain overloads.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Dalrevo.Welnerex.Dtos
{
    public static class WelnerexNumericExtensions
    {
        [return: NotNullIfNotNull("cents")]
        public static decimal? FromIntegerCentsToDecimalDollars(this int? nullableCents)
        {
            if (nullableCents.HasValue)
            {
                return FromIntegerCentsToDecimalDollars(nullableCents.Value);
            }
            return default;
        }

        /// <summary>
        /// The division is exact; for example, 1234 gives 12.34M and -5 gives -0.05M.
        /// </summary>
        public static decimal FromIntegerCentsToDecimalDollars(this int cents)
        {
            var asDecimalCents = (decimal)cents;
            var asDecimalDollars = asDecimalCents / 100M;
            return asDecimalDollars;
        }

        [return: NotNullIfNotNull(nameof(nullableDollars))]
        public static int? FromDecimalDollarsToIntegerCents(this decimal? nullableDollars)
        {
            if (nullableDollars.HasValue)
            {
                return FromDecimalDollarsToIntegerCents(nullableDollars.Value);
            }
            return default;
        }

        /// <summary>
        /// Math.Floor rounds toward negative infinity, so 12.349 becomes 1234.9 and then 1234, and
        /// -0.015 becomes -1.5 and then -2. A product beyond the Int32 range makes the cast throw
        /// OverflowException.
        /// </summary>
        public static int FromDecimalDollarsToIntegerCents(this decimal dollars)
        {
            decimal decCents = dollars * 100M;
            int asIntCents = (int)Math.Floor(decCents);
            return asIntCents;
        }
    }
}
