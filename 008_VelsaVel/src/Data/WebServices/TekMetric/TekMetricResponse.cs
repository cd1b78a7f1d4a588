/*
 * Models the outcome of a TekMetric request as a closed set of nested result classes that callers
 * tell apart by type test.
 */
using System;
using VelsaVel.Data.WebServices.TekMetric.Dtos;

namespace VelsaVel.Data.WebServices.TekMetric
{
  public abstract class TekMetricResponse<TExpected> : ITekMetricResponse where TExpected : class
  {
    /// <summary>
    /// The private constructor lets only the nested classes derive, so Success, NotFound and
    /// InvalidAccessToken are the only possible cases.
    /// </summary>
    private TekMetricResponse()
    {
    }

    public sealed class Success : TekMetricResponse<TExpected>, ITekMetricSuccessResponse
    {
      public Success(TExpected response)
      {
        Response = response ?? throw new ArgumentNullException(nameof(response));
      }

      public TExpected Response { get; }
    }

    public sealed class NotFound : TekMetricResponse<TExpected>, ITekMetricNotFoundResponse
    {
      public NotFound(NotFoundResponse notFoundResponse, UserReadableException throwable)
      {
        NotFoundResponse = notFoundResponse ?? throw new ArgumentNullException(nameof(notFoundResponse));
        // NotFound keeps both the parsed body and a ready exception, so list and array helpers can
        // throw it directly.
        AsException = throwable ?? throw new ArgumentNullException(nameof(throwable));
      }

      public NotFoundResponse NotFoundResponse { get; }
      public UserReadableException AsException { get; }
    }

    public sealed class InvalidAccessToken : TekMetricResponse<TExpected>, ITekMetricInvalidAccessTokenResponse
    {
      public InvalidAccessToken(string? currentBearerToken)
      {
        // May be null, as when the failed request carried no Authorization header.
        CurrentBearerToken = currentBearerToken;
      }

      public string? CurrentBearerToken { get; }
    }
  }
}
