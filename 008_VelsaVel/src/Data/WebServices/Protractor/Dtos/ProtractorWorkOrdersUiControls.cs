/*
 * Two choices for Protractor work orders: which query to run, and that query combined with a time
 * window.
 */
namespace VelsaVel.Data.WebServices.Protractor.Dtos
{
	public enum ProtractorStatusMode
	{
		InProgress_ThisYear,
		Scheduled_ThisYear,
		InProgress_ThisMonth,
		Scheduled_ThisMonth,
		InProgress_ThisWeek,
		Scheduled_ThisWeek,
		InProgress_Today,
		Scheduled_Today
	}


	public enum ProtractorWorkOrdersQuery
	{
		InProgress,
		Scheduled
	}
}
