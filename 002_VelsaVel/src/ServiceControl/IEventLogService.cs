/*
 * Declares the async event-log query that EventLogService2 implements. It takes predicates, a time
 * window and a cancellation token, and returns a read-only EventViewerItem list.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Services.WindowsEventLog;

namespace VelsaVel.ServiceControl
{
	public interface IEventLogService
	{
		/// <summary>
		/// Gets events for all items in predicates.
		/// </summary>
		Task<IReadOnlyList<EventViewerItem>> GetEventsAsync(IReadOnlyCollection<EventLogPredicate> predicates, DateTime from, DateTime toExcl, CancellationToken cancellationToken);
	}
}
