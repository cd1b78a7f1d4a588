// Stands in for Sfcd.Utility's StringJoiner: joins only the parts that hold text.
namespace Sfcd.Utility
{
    public static class StringJoiner
    {
        /// <summary>Joins the parts that are neither null, empty nor white space.</summary>
        public static String JoinPresent( String separator, params String?[] parts ) => String.Join( separator, parts.Where( p => !String.IsNullOrWhiteSpace( p ) ) );

		public static String JoinPresent( Char separator, params String?[] parts ) => JoinPresent( separator.ToString(), parts );
    }
}
