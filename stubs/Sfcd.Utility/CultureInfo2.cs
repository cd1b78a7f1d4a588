// Stands in for Sfcd.Utility's CultureInfo2: the invariant culture with ISO 8601 date and time patterns (the same
// culture as Meldanor.Utility's, which this stand-in hands on to).
using System.Globalization;

namespace Sfcd.Utility
{
    public static class CultureInfo2
    {
        public static CultureInfo InvariantCultureWithIso8601 => Meldanor.Utility.CultureInfo2.InvariantCultureWithIso8601;
    }
}
