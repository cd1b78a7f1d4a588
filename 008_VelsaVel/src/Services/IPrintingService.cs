using System.Threading.Tasks;


namespace VelsaVel.Services
{
	/// <summary>
	/// Represents the printing capabilities of the 'simple' repair order writer.
	/// </summary>
	public interface IPrintingService
	{
		/// <summary>
		/// Asynchronously prints the specified HTML.
		/// </summary>
		/// <param name="htmlContent">An HTML string.</param>
		/// <returns>An awaitable task that represents the asynchronous operation.</returns>
		Task PrintHtmlAsync( string htmlContent );
	}
}
