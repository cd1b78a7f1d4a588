// Stand-in for Meldanor.Utility's exception extensions (the Meldanor.Utility library is not served by any registry):
// only the members this project's files call.
using System.Globalization;
using System.IO;

namespace Meldanor.Utility
{
	public static class ExceptionExtensions
	{
		/// <summary>
		/// A file name for a saved exception: its type name and the local time, e.g.
		/// "InvalidOperationException 2026-12-14 13.52.39.txt"; with <paramref name="generateNameFromMessageInput"/>
		/// the start of the message follows the type name, with characters a file name can't hold replaced by '_'.
		/// </summary>
		public static String GenerateFileName( this Exception exception, Boolean generateNameFromMessageInput )
		{
			String name = exception.GetType().Name;
			if( generateNameFromMessageInput && !String.IsNullOrEmpty( exception.Message ) )
			{
				String message = exception.Message.Length > 40 ? exception.Message.Substring( 0, 40 ) : exception.Message;
				name += " " + new String( message.Select( c => Path.GetInvalidFileNameChars().Contains( c ) ? '_' : c ).ToArray() );
			}
			return name + " " + DateTime.Now.ToString( "yyyy-MM-dd HH.mm.ss", CultureInfo.InvariantCulture ) + ".txt";
		}

		/// <summary>Writes the exception's full text (<see cref="Exception.ToString"/>, which covers inner exceptions) and its <see cref="Exception.Data"/> entries.</summary>
		public static void WriteTo( this Exception exception, TextWriter writer )
		{
			writer.WriteLine( exception.ToString() );
			foreach( System.Collections.DictionaryEntry entry in exception.Data )
			{
				writer.WriteLine( "Data[{0}] = {1}", entry.Key, entry.Value );
			}
		}

		/// <summary>Appends the exception's full text and its <see cref="Exception.Data"/> entries, formatted with <paramref name="provider"/>.</summary>
		public static void WriteTo( this Exception exception, System.Text.StringBuilder sb, IFormatProvider provider )
		{
			sb.AppendLine( exception.ToString() );
			foreach( System.Collections.DictionaryEntry entry in exception.Data )
			{
				sb.AppendFormat( provider, "Data[{0}] = {1}", entry.Key, entry.Value ).AppendLine();
			}
		}

		/// <summary>The exception's full text: type, message, stack trace and inner exceptions.</summary>
		public static String WriteTo( this Exception exception ) => ( exception ?? throw new ArgumentNullException( nameof( exception ) ) ).ToString();

		/// <summary>Stores <paramref name="value"/> in <see cref="Exception.Data"/> and returns the exception, so calls can be chained.</summary>
		public static TException SetData<TException>( this TException exception, Object key, Object? value )
			where TException : Exception
		{
			exception.Data[key] = value;
			return exception;
		}
	}
}
