// Stands in for Meldanor.Utility's char-array extension.
namespace Meldanor.Utility
{
    public static class CharArrayExtensions
    {
        public static string CharsToString(this char[] chars) => new string(chars ?? throw new ArgumentNullException(nameof(chars)));
    }
}
