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
	}
}
