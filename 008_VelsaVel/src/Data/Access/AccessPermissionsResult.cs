/*
 * Immutable result that pairs a status with an optional message and exception; the shorter
 * constructors chain to the three-argument one, passing null for whatever they omit.
 */
using System;

namespace VelsaVel.Data.Access {
    public class AccessPermissionsResult {
        public AccessPermissionsResult(AccessPermissionsResultStatus status) : this(status, null, null) { }

        public AccessPermissionsResult(AccessPermissionsResultStatus status, string message) : this(status, message, null) { }

        public AccessPermissionsResult(AccessPermissionsResultStatus status, Exception ex) : this(status, null, ex) { }

        public AccessPermissionsResult(AccessPermissionsResultStatus status, string message, Exception ex) {
            Status = status;
            Message = message;
            Exception = ex;
        }

        public AccessPermissionsResultStatus Status { get; }

        public string Message { get; }

        public Exception Exception { get; }

        /// <summary>
        /// Created once during type initialization, so every read returns the same shared instance,
        /// with Message and Exception left null.
        /// </summary>
        public static AccessPermissionsResult InvalidConnectionString { get; } = new AccessPermissionsResult(AccessPermissionsResultStatus.InvalidConnectionString);
    }
}
