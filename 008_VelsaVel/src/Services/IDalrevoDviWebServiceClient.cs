using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Model;


namespace VelsaVel.Services
{
	/// <summary>
	/// Represents the functionality provided by the RO writer D.V.I. web service.
	/// </summary>
	public interface IDalrevoDviWebServiceClient
	{
		/// <summary>
		/// Asynchronously pushes the specified repair orders to the DALREVO.IS web service.
		/// </summary>
		/// <param name="dalrevoCompanyKey">The <see cref="DisplayConfig.DalrevoCompanyKey"/> to use for this operation.</param>
		/// <param name="statusFilterText">A value that is sent to the server to be stored in the database, which can later be used to filter RO data.</param>
		/// <param name="repairOrders">The repair orders to post.</param>
		/// <param name="isService"><see langword="true"/> if 'service' repair orders are being posted - <see langword="false"/> for 'sales'.</param>
		/// <param name="cancellationToken">An optional <see cref="CancellationToken"/> to observe while waiting for the task to complete.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		Task PushRepairOrdersAsync( string dalrevoCompanyKey, string statusFilterText, IReadOnlyList<RepairOrder> repairOrders, bool isService, CancellationToken cancellationToken = default );


		/// <summary>
		/// Asynchronously requests a list of available updates from the DALREVO.IS web service.
		/// </summary>
		/// <param name="dalrevoCompanyKey">The <see cref="DisplayConfig.DalrevoCompanyKey"/> to use for this operation.</param>
		/// <param name="cancellationToken">An optional <see cref="CancellationToken"/> to observe while waiting for the task to complete.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		Task<IReadOnlyList<RepairOrderLinks>> GetPendingROUpdatesAsync( string dalrevoCompanyKey, CancellationToken cancellationToken = default );
	}
}
