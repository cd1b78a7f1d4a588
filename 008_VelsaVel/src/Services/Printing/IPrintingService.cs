/*
 * Prints a string of HTML content asynchronously.
 */
using System.Threading.Tasks;

namespace VelsaVel.Services.Printing;

public interface IPrintingService
{
  Task PrintHtmlAsync(string htmlContent);
}
