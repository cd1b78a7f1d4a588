namespace VelsaVel.Data.WebServices.TekMetric;

/// <summary>
/// Marks every kind of <see cref="TekMetricResponse{TExpected}"/>.
/// </summary>
public interface ITekMetricResponse
{
}

public interface ITekMetricSuccessResponse : ITekMetricResponse
{
}

public interface ITekMetricErrorResponse : ITekMetricResponse
{
}
