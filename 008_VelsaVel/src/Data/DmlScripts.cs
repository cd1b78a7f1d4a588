/*
 * Reads a named SQL text, first from a file of that name beside this assembly and otherwise from
 * the assembly's embedded manifest resource. RequireResourceString does the lookup and hands the
 * embedded read to RequireManifestResourceStream, so a loose file of that name, when present, is
 * used in place of the built-in copy.
 */
#nullable enable

using System;
using System.IO;
using System.Reflection;
using System.Security;
using System.Text;

using Meldanor.Utility;

namespace VelsaVel.Data
{
    static class DmlScripts
    {
        static readonly Assembly _velsaVelDataAssembly = typeof(DmlScripts).Assembly;

        public static String RequireResourceString( String resourceName )
        {
            // The override lookup is skipped when the assembly has no location or the name starts
            // with a dot or holds a slash or backslash, so a name like ".." or "sub/x.sql" goes
            // straight to the embedded resource.
            if( _velsaVelDataAssembly.Location.IsSet() && !resourceName.StartsWithOrd('.') && !resourceName.ContainsOrd('/') && !resourceName.ContainsOrd('\\') )
            {
                Boolean overridingFileExists = false;
                try
                {
                    FileInfo assemblyFile = new FileInfo( _velsaVelDataAssembly.Location );
                    FileInfo overridingFileInfo = assemblyFile.Directory.CombinePathToFile( resourceName );
                    if( overridingFileInfo.Exists )
                    {
                        // Set before the read so the catch below can tell a failed read of an
                        // existing file from a failed existence check.
                        overridingFileExists = true;
                        return File.ReadAllText( overridingFileInfo.FullName );
                    }
                }
                catch( Exception ex ) when( ex is ArgumentException or SecurityException or UnauthorizedAccessException or IOException or NotSupportedException )
                {
                    if( overridingFileExists )
                    {
                        throw new SqlOverrideException( $"Could not load an extant runtime SQL override file: {ex.Message}", ex ).SetData( nameof(resourceName), resourceName );
                    }
                    else
                    {
                        throw new SqlOverrideException( $"Could not check for runtime SQL override files: {ex.Message}", ex ).SetData( nameof(resourceName), resourceName );
                    }
                }
            }

            using( Stream s = RequireManifestResourceStream( resourceName ) )
            using( StreamReader rdr = new StreamReader( s, Encoding.UTF8, detectEncodingFromByteOrderMarks: false ) )
            {
                String content = rdr.ReadToEnd();
                // Only the embedded copy is checked for blank content; an override file is
                // returned as read.
                if( String.IsNullOrWhiteSpace( content ) ) throw new InvalidOperationException( $"Manifest Resource Stream \"{resourceName}\" is an empty string." );

                return content;
            }
        }

        static Stream RequireManifestResourceStream( String resourceName )
        {
            return _velsaVelDataAssembly.GetManifestResourceStream( resourceName ) ?? throw new InvalidOperationException( $"Could not find Manifest Resource Stream named \"{resourceName}\"." );
        }
    }
}
