/*
 * An error response whose current bearer token is declared non-null by NotNull.
 */
using System.Diagnostics.CodeAnalysis;

namespace VelsaVel.Data.WebServices.TekMetric;

public interface ITekMetricInvalidAccessTokenResponse : ITekMetricErrorResponse
{
  [NotNull]
  string? CurrentBearerToken { get; }
}
