using System;

namespace VelsaVel.Service
{
    /// <summary>
    /// Decides whether a success or error event goes to the event log. Not synchronized; callers
    /// share one instance at their own risk.
    /// </summary>
    public class EventLogRateLimiter
    {
        private static readonly TimeSpan _maxTimeBetweenLoggedEvents = TimeSpan.FromMinutes(45);
        private static readonly TimeSpan _minTimeBetweenLoggedErrors = TimeSpan.FromMinutes(15);

        private DateTime lastLoggedOK = DateTime.MinValue;
        private DateTime lastLoggedError = DateTime.MinValue;

        private int countSkippedOKSinceLastLogged = 0;
        private int countSkippedErrorSinceLastLogged = 0;

        /// <summary>
        /// Seen times move on every call, logged times only when the event is actually written.
        /// </summary>
        private DateTime lastSeenOK = DateTime.MinValue;
        private DateTime lastSeenError = DateTime.MinValue;

        private (bool IsOK, DateTime LastTime) GetLastSeenEvent()
        {
            // On a tie, including both at MinValue before any event, OK counts as the most recent.
            if (lastSeenOK >= lastSeenError)
            {
                return (true, lastSeenOK);
            }
            else
            {
                return (false, lastSeenError);
            }
        }

        private (bool IsOK, DateTime LastTime) GetLastLoggedEvent()
        {
            if (lastLoggedOK >= lastLoggedError)
            {
                return (true, lastLoggedOK);
            }
            else
            {
                return (false, lastLoggedError);
            }
        }

        public bool ShouldLogOK()
        {
            DateTime now = DateTime.UtcNow;
            // Decide before updating lastSeenOK, or the inner check would always see this call as
            // the last event.
            bool result = ShouldLogOKInner();
            lastSeenOK = now;
            if (result)
            {
                lastLoggedOK = now;
            }
            else
            {
                // Only ever incremented here; nothing in this class reads or resets it.
                countSkippedOKSinceLastLogged += 1;
            }
            return result;
        }

        /// <summary>
        /// Example: with OKs logged at 10:00, a steady stream of OKs is next logged at the first
        /// call after 10:45.
        /// </summary>
        private bool ShouldLogOKInner()
        {
            (bool lastSeenWasOK, DateTime lastSeenTime) = GetLastSeenEvent();
            (bool wasLastLoggedOK, DateTime lastLoggedTime) = GetLastLoggedEvent();

            // The simple but surprising result is that the first OK after an
            // error (or at the beginning of the log) will always be logged,
            // but only the first OK after more than 45 minutes since the last
            // logged event afterwards.

            if (lastSeenWasOK && wasLastLoggedOK)
            {
                // Normal case: Only log OK events if more than 45 minutes has
                // passed since our last logged OK event.
                if (DateTime.UtcNow - lastLoggedTime > _maxTimeBetweenLoggedEvents)
                {
                    return true;
                }
                return false;
            }
            else
            {
                // If our connector is encountering lots of errors, and then
                // there is a single OK event, we will always log that single
                // OK event.
                return true;
            }
        }

        public bool ShouldLogError()
        {
            DateTime now = DateTime.UtcNow;
            bool result = ShouldLogErrorInner();
            // Update after the decision so the inner check compares against the previous event,
            // not this one.
            lastSeenError = now;
            if (result)
            {
                lastLoggedError = now;
            }
            else
            {
                countSkippedErrorSinceLastLogged += 1;
            }
            return result;
        }

        /// <summary>
        /// The 15-minute gap is measured from the last seen error, not the last logged one, so
        /// errors every 10 minutes stay suppressed indefinitely after the first.
        /// </summary>
        private bool ShouldLogErrorInner()
        {
            (bool lastSeenWasOK, DateTime lastSeenTime) = GetLastSeenEvent();
            (bool wasLastLoggedOK, DateTime lastLoggedTime) = GetLastLoggedEvent();

            // The simple but surprising result is that the first error after
            // an OK (or at the beginning of the log) will always be logged,
            // but only the first error after more than 15 minutes since the
            // last error afterwards.

            if (lastSeenWasOK || wasLastLoggedOK)
            {
                return true;
            }
            else
            {
                // Example: error logged at 10:00, another at 10:10 is skipped, and then 10:26 is
                // logged because 16 minutes passed since 10:10.
                if (DateTime.UtcNow - lastSeenTime < _minTimeBetweenLoggedErrors)
                {
                    return false;
                }
                return true;
            }
        }
    }
}
