/*
 * Declares one awaitable operation taking a message, an exception and a report file name.
 */
using System;
using System.Threading.Tasks;

namespace VelsaVel.Services
{
    public interface IExceptionHandlerService
    {
        /// <summary>
        /// Returns a task for the caller to await; each implementation decides the handling.
        /// </summary>
        Task HandleExceptionAsync(string message, Exception exception, string reportFileName);
    }
}
