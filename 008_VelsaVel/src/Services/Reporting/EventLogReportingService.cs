/*
 * Writes log entries to the Windows event log, and also provides a rate limiter that decides
 * whether OK or error notices should be written. EventLogRateLimiter keeps the times of the last
 * seen and last logged OK and error events. Each ShouldLog call decides from those times before
 * recording the new event, so its answer reflects the history up to, but not including, that call.
 * EventLogReportingService picks a log and source in Create or CreateFallback, using TestEventLog
 * and GetLogNameFromSourceName to find where a source is already registered, and then writes
 * entries through one EventLog. Labelled copies made by WithLabel share that EventLog and differ
 * only in the prefix placed before each entry.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Mime;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Sfcd.Utility;

namespace VelsaVel.Services.Reporting
{
    public class EventLogRateLimiter
    {
        // idea: adds rate-limiting of the "just started" or "resuming work" message so it's not spammed every 5 seconds.
        // rule: log none, or just one, one error message every X minutes.
        // rule: log up to one if no message has been logged for over 45 minutes (to signal to the admin that the connector has been alive the whole day).

        // so only errors or every 45 minutes.

        private DateTime lastLoggedOK    = DateTime.MinValue;
        /// <summary>
        /// All four times start at MinValue. Because the &gt;= comparisons favour OK on a tie,
        /// before any call both the last seen and the last logged event count as OK.
        /// </summary>
        private DateTime lastLoggedError = DateTime.MinValue;
        private DateTime lastSeenOK      = DateTime.MinValue;
        private DateTime lastSeenError   = DateTime.MinValue;

        /// <summary>
        /// An OK notice is repeated only after more than 45 minutes with nothing logged. A repeated
        /// error is logged only once at least 15 minutes have passed since the last logged error.
        /// </summary>
        private static readonly TimeSpan _maxTimeBetweenLoggedEvents = TimeSpan.FromMinutes( 45 );
        private static readonly TimeSpan _minTimeBetweenLoggedErrors = TimeSpan.FromMinutes( 15 );

        /// <summary>
        /// These count suppressed notices; each ShouldLog call that returns false adds one.
        /// </summary>
        private int countSkippedOKSinceLastLogged    = 0;
        private int countSkippedErrorSinceLastLogged = 0;

        private (Boolean isOK,DateTime when) GetLastSeenEvent()
        {
            if( this.lastSeenOK >= this.lastSeenError )
            {
                return (true, this.lastSeenOK);
            }
            else
            {
                return (false, this.lastSeenError);
            }
        }

        private (Boolean isOK,DateTime when) GetLastLoggedEvent()
        {
            if( this.lastLoggedOK >= this.lastLoggedError )
            {
                return (true, this.lastLoggedOK);
            }
            else
            {
                return (false, this.lastLoggedError);
            }
        }

        /// <summary>
        /// The decision is made first and the last-seen OK time is updated afterwards, so the inner
        /// check sees the previous event. On the first call ever, both events read as OK at
        /// MinValue, far more than 45 minutes ago, so the call logs. A second OK 5 seconds later is
        /// skipped. An OK right after an error is logged, because the last seen event was an error.
        /// </summary>
        public Boolean ShouldLogOK()
        {
            DateTime now = DateTime.UtcNow;
            Boolean result = this.ShouldLogOKInner();

            lastSeenOK = now; // Always update last-seen.

            if( result )
            {
                this.lastLoggedOK = now;
                return result;
            }
            else
            {
                this.countSkippedOKSinceLastLogged++;
                return result;
            }
        }

        private Boolean ShouldLogOKInner()
        {
            (Boolean lastSeenEventIsOK, _) = this.GetLastSeenEvent();
            (Boolean lastLoggedEventIsOK, DateTime lastLoggedAtUtc) lastLoggedEvent = this.GetLastLoggedEvent();

            if( lastSeenEventIsOK && lastLoggedEvent.lastLoggedEventIsOK ) // If the last-seen was OK and the last-logged was OK, then check to see if 45 minutes have elapsed:
            {
                // we log an OK message if no event (of any level) has been logged in the last 45 minutes
                if( DateTime.UtcNow - lastLoggedEvent.lastLoggedAtUtc > EventLogRateLimiter._maxTimeBetweenLoggedEvents )
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // An error in either the last-seen or the last-logged slot means this OK marks a
                // change of state, so it is always logged.
                return true;
            }
        }

        /// <summary>
        /// As in ShouldLogOK, the decision is made before the last-seen error time is updated.
        /// </summary>
        public Boolean ShouldLogError()
        {
            DateTime now = DateTime.UtcNow;
            Boolean result = this.ShouldLogErrorInner();

            this.lastSeenError = now;

            if( result )
            {
                this.lastLoggedError = now;
                return result;
            }
            else
            {
                this.countSkippedErrorSinceLastLogged++;
                return result;
            }
        }

        /// <summary>
        /// Suppose errors arrive every 5 seconds after a run of OKs. The first is logged because
        /// the last seen event was OK. Later ones are skipped until 15 minutes have passed since
        /// the last logged error; then one more is logged and the 15-minute wait starts again.
        /// </summary>
        private Boolean ShouldLogErrorInner()
        {
            (Boolean lastSeenEventIsOK, _)                          = this.GetLastSeenEvent();
            (Boolean lastLoggedEventIsOK, DateTime lastLoggedAtUtc) = this.GetLastLoggedEvent();

            if( lastSeenEventIsOK || lastLoggedEventIsOK ) // If last-seen or last-logged were OK, then always log an Error.
            {
                return true;
            }
            else // Otherwise apply rate limit:
            {
                // Are we within some duration-based throttling?
                if( DateTime.UtcNow - lastLoggedAtUtc < EventLogRateLimiter._minTimeBetweenLoggedErrors )
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
    }

    /// <seealso href="https://docs.microsoft.com/en-us/dotnet/framework/data/adonet/event-log-permissions" />
    public sealed class EventLogReportingService : IReportingService, IDisposable
    {
        private const String LOG_NAME_APPLICATION = "Application";
        /// <summary>
        /// Create uses this custom log for every source except the legacy case.
        /// </summary>
        private const String LOG_NAME_VELSAVEL = "DALREVO Connector";

        public static String VelsaVelEventLogName { get { return LOG_NAME_VELSAVEL; } }

        /// <summary>
        /// This source name may already be registered under the Application log.
        /// </summary>
        private const String _LegacyServiceName = "VelsaVelService";

        private readonly EventLog  log;
        private readonly String?   entryPrefix;

        /// <summary>
        /// A null, empty or whitespace name is rejected with ArgumentNullException.
        /// </summary>
        public static EventLogReportingService Create(String serviceName)
        {
            if( String.IsNullOrWhiteSpace( serviceName ) ) throw new ArgumentNullException(nameof(serviceName));

            // The legacy source keeps writing to Application only if it is already registered
            // there. If the lookup is denied, it returns null, and the source goes to the custom
            // log like any other name.
            if(serviceName == _LegacyServiceName && EventLogReportingService.GetLogNameFromSourceName( serviceName ) == LOG_NAME_APPLICATION)
            {
                return new EventLogReportingService( new EventLog( LOG_NAME_APPLICATION, ".", serviceName), null );
            }

            return new EventLogReportingService( new EventLog( EventLogReportingService.VelsaVelEventLogName, ".", serviceName ), entryPrefix: null );
        }

        /// <summary>
        /// Tries two sources on the Application log in turn: first the bootstrap source name from
        /// ServiceValues, then a source literally named "Application". It takes the first one that
        /// TestEventLog reports as registered with Application, or as registered correctly.
        /// </summary>
        public static EventLogReportingService CreateFallback()
        {
            EventLogTestResult appAppResult = TestEventLog( LOG_NAME_APPLICATION, ServiceValues.BootstrapEventSourceName );

            switch( appAppResult )
            {
            case EventLogTestResult.SourceIsRegisteredWithApplicationLog:
            case EventLogTestResult.SourceIsRegisteredCorrectly:
                return new EventLogReportingService( new EventLog( LOG_NAME_APPLICATION, ".", ServiceValues.BootstrapEventSourceName ), entryPrefix: null );
            case EventLogTestResult.SpecifiedLogDoesNotExist:
            case EventLogTestResult.SourceDoesNotExistButCouldNotCheckAllLogs:
            case EventLogTestResult.SourceDoesNotExist:
            case EventLogTestResult.SourceIsRegisteredButNotWithSpecifiedLog:

                // The bootstrap source cannot be used, so the source named "Application" is tried
                // next.
                EventLogTestResult appAppAppResult = TestEventLog( LOG_NAME_APPLICATION, LOG_NAME_APPLICATION );
                switch( appAppAppResult )
                {
                case EventLogTestResult.SourceIsRegisteredWithApplicationLog:
                case EventLogTestResult.SourceIsRegisteredCorrectly:
                    return new EventLogReportingService( new EventLog( LOG_NAME_APPLICATION, ".", LOG_NAME_APPLICATION ), entryPrefix: null );
                case EventLogTestResult.SpecifiedLogDoesNotExist:
                case EventLogTestResult.SourceDoesNotExistButCouldNotCheckAllLogs:
                case EventLogTestResult.SourceDoesNotExist:
                case EventLogTestResult.SourceIsRegisteredButNotWithSpecifiedLog:
                    // When neither source works, the exception message carries the second test
                    // result.
                    throw new InvalidOperationException("The Application event log and 'Application' event source could not be used. Test result: " + appAppAppResult.ToString());
                default: throw ExhaustiveMatching.ExhaustiveMatch.Failed(appAppAppResult);
                }

            // Any enum value not listed above throws through ExhaustiveMatch.Failed rather than
            // falling through silently.
            default: throw ExhaustiveMatching.ExhaustiveMatch.Failed(appAppResult);
            }
        }

        /// <summary>
        /// Checks in order: first whether the log exists, then which log the source currently
        /// belongs to, where an empty or whitespace answer means the source is not registered. A
        /// source already in Application reports SourceIsRegisteredWithApplicationLog even when
        /// another log was asked for. For example, a source in "DALREVO Connector" tested against
        /// Application reports SourceIsRegisteredButNotWithSpecifiedLog.
        /// </summary>
        public static EventLogTestResult TestEventLog(String logName, String sourceName)
        {
            if(!EventLog.Exists(logName)) return EventLogTestResult.SpecifiedLogDoesNotExist;
            try
            {
                String existingLogNameForSource = EventLog.LogNameFromSourceName( source: sourceName, machineName: "." );
                if(String.IsNullOrWhiteSpace(existingLogNameForSource)) return EventLogTestResult.SourceDoesNotExist;

                if(existingLogNameForSource == LOG_NAME_APPLICATION) return EventLogTestResult.SourceIsRegisteredWithApplicationLog;
                if(existingLogNameForSource != logName) return EventLogTestResult.SourceIsRegisteredButNotWithSpecifiedLog;

                return EventLogTestResult.SourceIsRegisteredCorrectly;
            }
            catch(System.Security.SecurityException)
            {
                // The lookup searches the sources of every log, so a SecurityException from a log
                // that can't be read is reported as not found and not fully checked.
                return EventLogTestResult.SourceDoesNotExistButCouldNotCheckAllLogs;
            }
        }

        /// <summary>
        /// This is the same lookup as in TestEventLog, but it returns null instead of a result code
        /// when access is denied.
        /// </summary>
        public static String? GetLogNameFromSourceName(String source)
        {
            try
            {
                return EventLog.LogNameFromSourceName( source, machineName: "." );
            }
            catch(System.Security.SecurityException)
            {
                return null;
            }
        }

        private EventLogReportingService(EventLog log, String? entryPrefix)
        {
            this.log         = log ?? throw new ArgumentNullException(nameof(log));
            this.entryPrefix = entryPrefix;
        }

        /// <summary>
        /// Both names are read from the wrapped EventLog.
        /// </summary>
        public String EventLogName    { get { return this.log.Log; } }
        public String EventSourceName { get { return this.log.Source; } }

        public void LogEvent(String message)
        {
            this.WriteEntryImpl( message, EventLogEntryType.Information );
        }

        public void LogNonfatal(String message)
        {
            this.WriteEntryImpl( message, EventLogEntryType.Warning );
        }

        /// <summary>
        /// The exception text goes into the same entry after a blank line, so both parts count
        /// toward the size limit in WriteEntryImpl.
        /// </summary>
        public void LogNonfatal(String message, Exception exception)
        {
            if( exception != null )
            {
                String exceptionLogText = exception.WriteTo();

                String combinedMessage = StringJoiner.JoinPresent( "\r\n\r\n", message, exceptionLogText );

                this.WriteEntryImpl( combinedMessage, EventLogEntryType.Warning );
            }
            else
            {
                this.WriteEntryImpl( message, EventLogEntryType.Warning );
            }
        }

        public void LogFatal(String message)
        {
            this.WriteEntryImpl( message, EventLogEntryType.Error );
        }

        public void LogFatal(String message, Exception? exception)
        {
            if( exception != null )
            {
                String exceptionLogText = exception.WriteTo();

                String combinedMessage = StringJoiner.JoinPresent( "\r\n\r\n", message, exceptionLogText );

                this.WriteEntryImpl( combinedMessage, EventLogEntryType.Error );
            }
            else
            {
                this.WriteEntryImpl( message, EventLogEntryType.Error );
            }
        }

        /// <summary>
        /// This disposes the shared EventLog, which also affects any labelled copies made from this
        /// instance and the instance it came from.
        /// </summary>
        public void Dispose()
        {
            this.log.Dispose();
        }

        /// <summary>
        /// Each scope gets its own new StringBuilder, with this service as parent.
        /// </summary>
        public IScopedProgress<String> CreateProgressLogger(String name)
        {
            StringBuilder sb = new StringBuilder();
            return new StringBuilderScopedProgress( parent: this, sb: sb, name: name );
        }

        private void WriteEntryImpl(
            String            message,
            EventLogEntryType type )
        {
            // A null message is replaced with placeholder text, so the prefix and the length check
            // never see null.
            if( message == null ) message = "(null message string)";

            if( this.entryPrefix != null )
            {
                // The prefix is added before the length check, so it counts toward the limit.
                message = this.entryPrefix + message;
            }

            // Windows' Application Event Log has an undocumented limit on the size of an entry. This limit is actually 32766 chars. If we try to log a larger message then we get a System.ArgumentException "Event Log data cannot exceed 32766 characters in length."
            if( message.Length > 32766 )
            {
                // Take a 50,000-character message as an example. It is saved whole to a new temp
                // file, and the entry holds the note reporting 50,000 chars, the file path, and
                // the first 10,000 chars, well under the limit. The Substring cannot run past the
                // end, because this branch needs more than 32,766 chars.
                String tempFile = Path.GetTempFileName();
                File.WriteAllText( tempFile, message, Encoding2.Utf8NoBom );

                const String TRUNCATION_NOTE = "(Original message text length ({0:N0} chars) exceeds system limit of 32,766 chars and has been written to a file on-disk at \"{1}\". The first 10,000 chars (truncated) is repeated below):\r\n{2}";
                String subMessage = message.Substring( startIndex: 0, length: 10000 );
                String newMessage = TRUNCATION_NOTE.FmtInv( message.Length, tempFile, subMessage );

                log.WriteEntry( newMessage, type );
            }
            else
            {
                log.WriteEntry( message, type );
            }
        }

        /// <summary>
        /// The label is not validated here. Prefixes accumulate outer first through JoinPresent
        /// with a space, and the new service shares this one's EventLog.
        /// </summary>
        public IReportingService WithLabel(String label)
        {
            String entryPrefix = "[" + label + "] ";

            String newEntryPrefix = StringJoiner.JoinPresent( ' ', this.entryPrefix, entryPrefix );

            return new EventLogReportingService( log: this.log, entryPrefix: newEntryPrefix );
        }
    }
}
