/*
 * Reads an XML error reply into an error code and an optional description. TryDeserialize returns
 * false instead of throwing when the text is not well-formed XML or has no error element.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace VelsaVel.Data.WebServices.TekMetric.Dtos
{
  /// <summary>
  /// The XML form of a 401 reply, with "error" and "error_description" elements under its root.
  /// </summary>
  public class InvalidTokenExceptionResponse
  {
    public InvalidTokenExceptionResponse(string error, string? errorDescription)
    {
      Error = error;
      ErrorDescription = errorDescription;
    }

    public string Error { get; }

    public string? ErrorDescription { get; }

    public static bool TryDeserialize(string body, [NotNullWhen(true)] out InvalidTokenExceptionResponse? dto)
    {
      dto = null;
      try
      {
        var root = XDocument.Parse(body).Root;
        // Only the root's direct children are searched, by local name, so a namespace on them does
        // not matter, and the first match wins.
        var error = root?.Elements().FirstOrDefault(e => e.Name.LocalName == "error")?.Value;
        if (error == null) return false;
        dto = new InvalidTokenExceptionResponse(error, root!.Elements().FirstOrDefault(e => e.Name.LocalName == "error_description")?.Value);
        return true;
      }
      catch (XmlException)
      {
        return false;
      }
    }
  }
}
