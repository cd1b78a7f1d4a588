using System.Globalization;

using Elevate.ElevateDB.Data;

namespace VelsaVel.ElevateDb;

/// <summary>Reads of a column that may be given in either of two columns (e.g. a header's copy and the joined row's).</summary>
public static class EDbDataReaderExtensions
{
    /// <summary>The text of the first of the columns that holds any; null when none does.</summary>
    public static string? GetFirstString(this EDBDataReader rdr, params int[] ordinals)
    {
        foreach (int ordinal in ordinals)
        {
            if (!rdr.IsDBNull(ordinal))
            {
                string text = Convert.ToString(rdr.GetValue(ordinal), CultureInfo.InvariantCulture)!;
                if (!string.IsNullOrWhiteSpace(text)) return text.Trim();
            }
        }

        return null;
    }

    /// <summary>The number in the first of the columns whose text is one; null when none is.</summary>
    public static int? GetFirstStringAsInt32(this EDBDataReader rdr, params int[] ordinals)
    {
        foreach (int ordinal in ordinals)
        {
            string? text = rdr.GetFirstString(ordinal);
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value)) return value;
        }

        return null;
    }
}
