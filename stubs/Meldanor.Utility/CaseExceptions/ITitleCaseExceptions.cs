// Stands in for Meldanor.Utility's ITitleCaseExceptions: per-word overrides of title casing.
using System.Globalization;

namespace Meldanor.Utility.CaseExceptions
{
    public interface ITitleCaseExceptions
    {
        /// <summary>The word's casing, or null to apply the default title casing.</summary>
        string? GetTitleCase(string word, CultureInfo culture, bool isFirstWordAfterStop, bool isFirstWordAfterLastComma);
    }
}
