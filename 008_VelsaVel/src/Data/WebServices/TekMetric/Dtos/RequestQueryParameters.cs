using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace VelsaVel.Data.WebServices.TekMetric.Dtos
{
  /// <summary>
  /// Base class for parameter objects that are sent as query string parameters.
  /// </summary>
  public abstract class RequestQueryParameters
  {
    /// <summary>
    /// Enumerates the populated parameters as name-value pairs; a name may repeat.
    /// </summary>
    protected abstract IEnumerable<KeyValuePair<string, string>> Enumerate(bool convertTimeZones);

    /// <summary>
    /// The query string with its leading question mark, or an empty string when no parameter is
    /// set. With <paramref name="convertTimeZones"/> dates are sent in UTC, otherwise with their
    /// own offset.
    /// </summary>
    public string ToQueryString(bool convertTimeZones)
    {
      var sb = new StringBuilder();
      foreach (var pair in Enumerate(convertTimeZones))
      {
        sb.Append(sb.Length == 0 ? '?' : '&')
          .Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value));
      }
      return sb.ToString();
    }

    protected static string FormatDate(DateTimeOffset value, bool convertTimeZones)
    {
      return convertTimeZones
        ? value.UtcDateTime.ToString("yyyy-MM-dd'T'HH':'mm':'ss'Z'", CultureInfo.InvariantCulture)
        : value.ToString("yyyy-MM-dd'T'HH':'mm':'sszzz", CultureInfo.InvariantCulture);
    }
  }
}
