/*
 * Resolves a configured endpoint value to the TekMetric base URI. A blank value maps to production
 * or fails depending on the flag; otherwise the value is tested as production, then as sandbox,
 * then as any absolute URI, and anything else fails with a message listing the accepted forms.
 * Production and sandbox matches return the shared static Uri instances.
 */
using Meldanor.Utility;
using System;
using System.Diagnostics.CodeAnalysis;

namespace VelsaVel.Data.WebServices.TekMetric
{
  public static class TekMetricUris
  {
    private const string SANDBOX_SHORTHAND = "sandbox";
    private const string PRODUCTION_SHORTHAND = "production";
    private const string SANDBOX_HOST = "sandbox.tekmetric.com";
    private const string PRODUCTION_HOST = "shop.tekmetric.com";

    public static Uri SandboxServiceUri { get; } = new Uri("https://sandbox.tekmetric.com");
    public static Uri ProductionServiceUri { get; } = new Uri("https://shop.tekmetric.com");

    /// <summary>
    /// This could be an absolute valid URI / include http:// or some value that explicitly equates to the
    /// <see cref="SandboxServiceUri"/> or <see cref="ProductionServiceUri"/>, else assume based on flag.
    /// </summary>
    public static bool TryGetBaseUriFromEndpointParameterValue(string? endpointParameterValue,
      bool assumeProductionWhenEmpty, [NotNullWhen(true)] out Uri? baseUri,
      [NotNullWhen(false)] out string? errorMessage)
    {
      // Whitespace-only input counts as empty, so "   " behaves like null.
      if (string.IsNullOrWhiteSpace(endpointParameterValue))
      {
        if (assumeProductionWhenEmpty)
        {
          baseUri = ProductionServiceUri;
          errorMessage = null;
          return true;
        }
        else
        {
          baseUri = null;
          errorMessage = "Endpoint parameter value is null/empty/whitespace.";
          return false;
        }
      }
      else if (IsExplicitlyProduction(endpointParameterValue))
      {
        // Production is tested before sandbox; an absolute URI whose host matches neither passes
        // both tests and reaches the generic URI case.
        baseUri = ProductionServiceUri;
        errorMessage = null;
        return true;
      }
      else if (IsExplicitlySandbox(endpointParameterValue))
      {
        baseUri = SandboxServiceUri;
        errorMessage = null;
        return true;
      }
      else if (Uri.TryCreate(endpointParameterValue, UriKind.Absolute, out var uri))
      {
        // Any other absolute URI is accepted as given, scheme, port and path included.
        baseUri = uri;
        errorMessage = null;
        return true;
      }
      else
      {
        baseUri = null;
        errorMessage = $"Endpoint parameter value is invalid \"{endpointParameterValue}\". Expected one of: " +
          $"\"{SANDBOX_SHORTHAND}\", \"{PRODUCTION_SHORTHAND}\", \"{SANDBOX_HOST}\" (sandbox), " +
          $"\"{PRODUCTION_HOST}\" (production); or any valid absolute URI.".FmtInv();
        return false;
      }
    }

    /// <summary> Absolute: Host (parse) equals <see cref="PRODUCTION_HOST"/>; or is exactly equal to:
    /// <see cref="PRODUCTION_SHORTHAND"/> -or- "shop". </summary>
    private static bool IsExplicitlyProduction(string? endpoint)
    {
      if (string.IsNullOrWhiteSpace(endpoint))
        return false;
      else if (Uri.TryCreate(endpoint, UriKind.Absolute, out var dtoUri))
        return PRODUCTION_HOST.EqualsOrdinalCI(dtoUri.Host);
      else if (PRODUCTION_SHORTHAND.EqualsOrdinalCI(endpoint) || "shop".EqualsOrdinalCI(endpoint))
        return true;
      else
        return false;
    }

    /// <summary> Absolute: Host (parse) equals <see cref="SANDBOX_HOST"/>; or is exactly equal to:
    /// <see cref="SANDBOX_SHORTHAND"/> -or- <see cref="SANDBOX_HOST"/>. </summary>
    private static bool IsExplicitlySandbox([NotNullWhen(true)] string? endpoint)
    {
      // A bare host name has no scheme and fails absolute parsing, so "sandbox.tekmetric.com" is
      // caught by the shorthand comparison below.
      if (string.IsNullOrWhiteSpace(endpoint))
        return false;
      else if (Uri.TryCreate(endpoint, UriKind.Absolute, out var dtoUri))
        return SANDBOX_HOST.EqualsOrdinalCI(dtoUri.Host);
      else
        return SANDBOX_SHORTHAND.EqualsOrdinalCI(endpoint) || SANDBOX_HOST.EqualsOrdinalCI(endpoint);
    }
  }
}
