/*
 * Holds one event log entry in a form ready for display, with a one-line preview of its message
 * and an age string relative to now.
 */
using System;
using System.Diagnostics;
using Sfcd.Utility;

namespace VelsaVel.ServiceControl
{
    public class EventViewerItem
    {
        private static String GetMessagePreview( String message )
        {
            // Trims the message, cuts one of 300 or more characters to 299 plus an ellipsis, then
            // deletes CR and LF. Because line breaks are removed after the cut, a 500-character
            // message that contains breaks ends up shorter than 300 characters.
            message = message.Trim();
            if( message.Length >= 300 ) message = message.Substring( 0, 299 ) + "…";
            message = message.Replace( "\r\r", "" ).Replace( "\r", "" ).Replace( "\n", "" );

            return message;
        }

        public EventViewerItem( String category, Int64 eventInstanceId, EventLogEntryType severity, String source, String message, DateTime dateTime, String logName )
        {
            this.Category = category ?? throw new ArgumentNullException( nameof( category ) );
            this.EventId = eventInstanceId;
            // Values outside the defined EventLogEntryType members are stored as Information.
            this.Severity = Enum.IsDefined( typeof( EventLogEntryType ), severity ) ? severity : EventLogEntryType.Information;
            this.Source = source ?? throw new ArgumentNullException( nameof( source ) );
            this.Message = message ?? throw new ArgumentNullException( nameof( message ) );
            this.DateTime = dateTime;
            // logName is the only text argument allowed to be null.
            this.LogName = logName;

            this.MessagePreview = GetMessagePreview( message );
        }

        public String Category { get; }

        /// <summary>
        /// EventID_Qualifiers: EventID is just the non-qualified ID.
        /// https://devblogs.microsoft.com/oldnewthing/20181206-00/?p=100415
        /// </summary>
        public Int64 EventId { get; }
        public EventLogEntryType Severity { get; }
        public String Source { get; }
        public String Message { get; }
        public DateTime DateTime { get; }
        public String LogName { get; }
        public String MessagePreview { get; }

        /// <summary>
        /// Recomputed against the current clock on every read, so the text changes over time.
        /// </summary>
        public String DateTimeAgo => (DateTime.Now - this.DateTime).ToEnglishMicroInvariant( true, Tense.Past );

        public Boolean IsError   => this.Severity == EventLogEntryType.Error;
        public Boolean IsWarning => this.Severity == EventLogEntryType.Warning;
    }
}
