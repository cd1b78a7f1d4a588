using VelsaVel.ServiceControl;

namespace VelsaVel.Services.EventLog2
{
	public sealed partial class EventLogService2 : IEventLogService
	{
	}
}
