// Stand-in for Sfcd.Utility's StringPlaceholderNodesFormatter (the Sfcd.Utility library is not served by any registry):
// only the members this project's files call.
using System.Text;

namespace Sfcd.Utility
{
	/// <summary>Fills a template's placeholder nodes, e.g. "Dear {Name}", from a lookup.</summary>
	public static class StringPlaceholderNodesFormatter
	{
		/// <summary>
		/// Replaces each node <paramref name="open"/>text<paramref name="close"/> with <paramref name="getValue"/>(text). A node
		/// whose value is null stays as written when <paramref name="leaveUnresolved"/> (the default), else it is dropped.
		/// Two <paramref name="open"/> (or <paramref name="close"/>) characters in a row stand for one literal character.
		/// </summary>
		/// <exception cref="FormatException">A node is not closed, or a <paramref name="close"/> stands alone.</exception>
		public static String FormatPlaceholderNodes( String template, Char open, Char close, Func<String, String?> getValue, Boolean leaveUnresolved = true )
		{
			if( template is null ) throw new ArgumentNullException( nameof( template ) );
			if( getValue is null ) throw new ArgumentNullException( nameof( getValue ) );

			var result = new StringBuilder( template.Length );
			for( Int32 i = 0; i < template.Length; i++ )
			{
				Char c = template[i];
				if( c == open && i + 1 < template.Length && template[i + 1] == open || c == close && i + 1 < template.Length && template[i + 1] == close )
				{
					result.Append( c );
					i++;
				}
				else if( c == open )
				{
					Int32 end = template.IndexOf( close, i + 1 );
					if( end < 0 ) throw new FormatException( "The placeholder that starts at position " + i + " is not closed." );
					String node = template.Substring( i + 1, end - i - 1 );
					String? value = getValue( node );
					if( value != null ) result.Append( value );
					else if( leaveUnresolved ) result.Append( template, i, end - i + 1 );
					i = end;
				}
				else if( c == close )
				{
					throw new FormatException( "The '" + close + "' at position " + i + " closes no placeholder." );
				}
				else
				{
					result.Append( c );
				}
			}
			return result.ToString();
		}
	}
}
