/*
 * Represents the outcome of a connection test. Success is one shared instance with no messages. A
 * failure carries one message, which is also the only entry of ErrorMessages, and an optional
 * exception.
 */
using System;
using System.Collections.Generic;

namespace VelsaVel.Data
{
    /// <summary>Outcome of testing a data source's connection: success, or the messages and exception of the failure.</summary>
    public sealed class DatabaseTestResult
    {
        public static DatabaseTestResult Success { get; } = new DatabaseTestResult();

        /// <summary>
        /// Private, so Success is the only success value, and every public constructor yields a
        /// failure with IsSuccess false.
        /// </summary>
        private DatabaseTestResult()
        {
            IsSuccess = true;
            ErrorMessages = Array.Empty<string>();
        }

        public DatabaseTestResult(string message, Exception? exception = null)
        {
            Message = message ?? throw new ArgumentNullException(nameof(message));
            Exception = exception;
            ErrorMessages = new[] { message };
        }

        /// <summary>
        /// Takes the exception's message. A null exception throws before the other constructor
        /// runs.
        /// </summary>
        public DatabaseTestResult(Exception exception)
            : this(exception?.Message ?? throw new ArgumentNullException(nameof(exception)), exception)
        {
        }

        public bool IsSuccess { get; }

        public string? Message { get; }

        public IReadOnlyList<string> ErrorMessages { get; }

        public Exception? Exception { get; }
    }
}
