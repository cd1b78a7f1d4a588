/*
 * A TekMetric not-found error that exposes a possibly null parsed body and an equivalent
 * exception.
 */
using VelsaVel.Data.WebServices.TekMetric.Dtos;
using System.Net.Http;

namespace VelsaVel.Data.WebServices.TekMetric;

public interface ITekMetricNotFoundResponse : ITekMetricErrorResponse
{
  NotFoundResponse? NotFoundResponse { get; }

  UserReadableException AsException { get; }
}
