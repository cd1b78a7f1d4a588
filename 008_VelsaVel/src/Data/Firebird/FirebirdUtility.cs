/*
 * Builds a Firebird client connection string from five caller values plus a fixed set of dialect,
 * charset, pooling and packet-size settings.
 */
using System;
using System.Globalization;

namespace VelsaVel.Data.Firebird
{
    public static class FirebirdUtility
    {
        /// <summary>
        /// Each portion of the Firebird connection-string is optional.
        /// </summary>
        [CLSCompliant( false )] // Unsigned types aren't CLS-compliant.
        public static String CreateFirebirdConnectionString( String dataSource, UInt16 port, String databaseFileName, String user, String password )
        {
            // String.Format writes a null argument as empty text, so an omitted portion appears
            // as, for example, "User=;".
            String s = String.Format( CultureInfo.InvariantCulture, "User={0};Password={1};Database={2};DataSource={3};Port={4};Dialect=3;Charset=NONE;Role=;Connection lifetime=15;Pooling=true;MinPoolSize=0;MaxPoolSize=50;Packet Size=8192;ServerType=0;", user, password, databaseFileName, dataSource, port );
            return s;
        }
    }
}
