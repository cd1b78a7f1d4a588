// Stand-in for Meldanor.Utility's PathUtility (the Meldanor.Utility library is not served by any registry):
// only the members this project's files call.
using System.IO;

namespace Meldanor.Utility
{
	public static class PathUtility
	{
		/// <summary>
		/// Returns <paramref name="fileName"/> when no file has that name, else the first free name of the form
		/// "name (2).ext", "name (3).ext", ... in the same folder.
		/// </summary>
		public static String GetUnusedFileName( String fileName )
		{
			String candidate = fileName;
			for( Int32 n = 2; File.Exists( candidate ); n++ )
			{
				candidate = Path.Combine( Path.GetDirectoryName( fileName ) ?? "", Path.GetFileNameWithoutExtension( fileName ) + " (" + n + ")" + Path.GetExtension( fileName ) );
			}
			return candidate;
		}
	
		/// <summary>
		/// True when <paramref name="path"/> is a well-formed, rooted path that names a file or folder (it need not
		/// exist): not blank, no characters a path can't hold, and a last segment.
		/// </summary>
		public static Boolean FilePathIsLikelyValid( String? path )
		{
			if( String.IsNullOrWhiteSpace( path ) || path!.IndexOfAny( Path.GetInvalidPathChars() ) >= 0 ) return false;
			try
			{
				return Path.IsPathRooted( path ) && Path.GetFileName( Path.GetFullPath( path ) ).Length > 0;
			}
			catch( Exception ex ) when( ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException || ex is System.Security.SecurityException )
			{
				return false;
			}
		}
	}
}
