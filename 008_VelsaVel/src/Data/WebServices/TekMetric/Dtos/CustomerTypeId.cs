/*
 * TekMetric customer kinds with fixed numeric ids: person 1, business 2.
 */
namespace VelsaVel.Data.WebServices.TekMetric.Dtos;

public enum CustomerTypeId
{
  Person = 1,
  Business = 2,
}
