/*
 * Supplies two web service addresses: one for pushing and one for pending updates.
 */
using System;


namespace VelsaVel.Services
{
	public interface IDalrevoWebServiceConfiguration
	{
		Uri PushToUri { get; }
		Uri PendingUpdatesUri { get; }
	}
}
