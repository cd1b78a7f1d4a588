// Stand-in for Sfcd.Utility's exception extensions (the Sfcd.Utility library is not served by any registry):
// only the members this project's files call.
using System.Collections;
using System.Text;

namespace Sfcd.Utility
{
	public static class ExceptionExtensions
	{
		/// <summary>Stores <paramref name="value"/> in <see cref="Exception.Data"/> and returns the exception, so it can be thrown in one expression.</summary>
		public static TException SetData<TException>( this TException exception, Object key, Object? value )
			where TException : Exception
		{
			exception.Data[key] = value;
			return exception;
		}

		/// <summary>Appends the text <see cref="WriteTo(Exception)"/> gives.</summary>
		public static void WriteTo( this Exception exception, StringBuilder sb ) => sb.Append( exception.WriteTo() );

		/// <summary>Type, message, <see cref="Exception.Data"/> entries and stack trace of the exception and each inner exception.</summary>
		public static String WriteTo( this Exception exception )
		{
			StringBuilder sb = new StringBuilder();
			for( Exception? ex = exception; ex != null; ex = ex.InnerException )
			{
				if( ex != exception ) sb.AppendLine( "---> Inner exception:" );
				sb.Append( ex.GetType().FullName ).Append( ": " ).AppendLine( ex.Message );
				foreach( DictionaryEntry entry in ex.Data )
				{
					sb.Append( "Data[" ).Append( entry.Key ).Append( "] = " ).Append( entry.Value ).AppendLine();
				}
				if( ex.StackTrace != null ) sb.AppendLine( ex.StackTrace );
			}
			return sb.ToString();
		}

		/// <summary>Writes the exception's full text (<see cref="Exception.ToString"/>, which covers inner exceptions) and its <see cref="Exception.Data"/> entries.</summary>
		public static void WriteTo( this Exception exception, System.IO.TextWriter writer )
		{
			writer.WriteLine( exception.ToString() );
			foreach( DictionaryEntry entry in exception.Data )
			{
				writer.WriteLine( "Data[{0}] = {1}", entry.Key, entry.Value );
			}
		}
	}
}
