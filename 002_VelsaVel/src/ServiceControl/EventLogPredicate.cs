/*
 * Decides which entries of one named Windows event log are of interest and tests single entries
 * against that rule. An optional source set is checked first. An optional substring list is then
 * searched, ignoring case, in the entry message and in the entry's binary data decoded as UTF-8. A
 * filter left out accepts everything. KnownPredicates holds the fixed set of logs and filters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace VelsaVel.ServiceControl
{
    public class EventLogPredicate
    {
        public EventLogPredicate( string eventLogName, ICollection<string> sources, IReadOnlyList<string> substrings )
        {
            if( String.IsNullOrWhiteSpace( eventLogName ) ) throw new ArgumentNullException( nameof( eventLogName ) );

            HashSet<String> sourcesHashSet = null;
            // Null or empty source and substring collections are stored as null, which Match
            // treats as no filter. Sources compare ignoring case.
            if( sources != null && sources.Count > 0 ) sourcesHashSet = new HashSet<String>( sources, StringComparer.OrdinalIgnoreCase );

            String[] substringsArray = null;
            if( substrings != null && substrings.Count > 0 ) substringsArray = substrings.ToArray();

            this.EventLogName = eventLogName;
            this.Sources = sourcesHashSet;
            this.Substrings = substringsArray;
        }

        public String EventLogName { get; }

        internal HashSet<String> Sources { get; }

        public IReadOnlyList<String> Substrings { get; }

        public Boolean Match( EventLogEntry entry )
        {
            if( entry == null ) throw new ArgumentNullException( nameof( entry ) );

            // The source filter runs before any text search, so an entry from an unlisted source
            // fails even when its message matches.
            if( this.Sources != null && !this.Sources.Contains( entry.Source ) ) return false;

            if( this.Substrings != null )
            {
                foreach( String s in this.Substrings )
                {
                    if( entry.Message.IndexOf( s, StringComparison.OrdinalIgnoreCase ) > -1 ) return true;
                }

                // Reached only when no substring occurs in the message. Data that cannot be
                // decoded is caught below and counts as no match.
                Byte[] buffer = entry.Data;
                if( buffer.Length != 0 )
                {
                    try
                    {
                        String str = Encoding.UTF8.GetString( buffer );
                        foreach( String s in this.Substrings )
                        {
                            if( str.IndexOf( s, StringComparison.OrdinalIgnoreCase ) > -1 ) return true;
                        }
                    }
                    catch( DecoderFallbackException ) { }
                    catch( ArgumentException ) { }
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// The first two predicates keep only entries that mention one of the listed names; the
        /// third accepts every entry of its log.
        /// </summary>
        public static IReadOnlyList<EventLogPredicate> KnownPredicates { get; } = new EventLogPredicate[]
        {
            new EventLogPredicate(
                eventLogName: "Application",
                sources: null,
                substrings: new[] { "DALREVO Connector", "VelsaVel", "CydeVex", "VelsaVel" }
            ),
            new EventLogPredicate(
                eventLogName: "System",
                sources: null,
                substrings: new[] { "DALREVO Connector", "VelsaVel", "CydeVex", "VelsaVel" }
            ),
            new EventLogPredicate(
                eventLogName: "DALREVO Connector",
                sources: null,
                substrings: null
            )
        };
    }
}
