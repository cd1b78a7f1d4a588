/*
 * Declares one view-model call that sets the configuration-name filter list.
 */
using System.Collections.Generic;

namespace VelsaVel.ServiceControl
{
	public interface IServiceControlMainViewModel
	{
		void SetConfigurationNamesFilterList(IReadOnlyList<string> configNames);
	}
}
