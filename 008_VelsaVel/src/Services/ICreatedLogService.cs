using System;
using System.Threading.Tasks;


namespace VelsaVel.Services
{
	/// <summary>
	/// Allows a consumer to determine which repair orders are valid for a given job.
	/// </summary>
	public interface ICreatedLogService
	{
		/// <summary>
		/// Asynchronously loads the array of items to be ignored.
		/// </summary>
		/// <returns>An awaitable task represents the current operation.</returns>
		Task LoadAsync();


		/// <summary>
		/// Asynchronously adds the specified primary key to the collection of entries to be ignored.
		/// </summary>
		/// <param name="primaryKey">The primary key to add.</param>
		/// <returns>An awaitable task that represents the current operation.</returns>
		Task AddAsync( string primaryKey );


		/// <summary>
		/// Determines if the specified primary key has already been added.
		/// </summary>
		/// <param name="primaryKey">The primary key to check.</param>
		/// <returns><see langword="true"/> if the primary key has already been added; <see langword="false"/> if not (also false if the log has not been loaded yet).</returns>
		bool IsCreated( string primaryKey );


		/// <summary>
		/// Asynchronously truncates this service in order to reclaim memory.
		/// </summary>
		/// <param name="truncateRecordsBeforeThis">Records that existed before this timestamp can be removed.</param>
		/// <returns>An awaitable task that represents the current operation.</returns>
		Task<int> TruncateAsync( DateTime truncateRecordsBeforeThis );
	}
}
