/*
 * Captures the parts of an Advantage connection string that other code reads. The constructor
 * copies the raw string and takes the data source, server type, passwords and user id from an
 * already-parsed AdsConnectionStringBuilder, turning its server-type text into AdsServerTypes
 * flags.
 */
using System;
using System.Globalization;
using System.Linq;
using Advantage.Data.Provider;

namespace VelsaVel.Data.Advantage
{
    [Obsolete("This class is not currently used.")]
    public class AdsConnectionOptions
    {
        internal AdsConnectionOptions( String connectionString, AdsConnectionStringBuilder b )
        {
            this.ConnectionString = connectionString;
            this.DataSource = b.DataSource;
            this.ServerTypes = ParseAdsServerType( b.ServerType );
            this.DataDictionaryPassword = b.DDPassword;
            this.EncryptionPassword = b.EncryptionPassword;
            this.UserId = b.UserId;
            this.UserPassword = b.Password;
        }

        public String ConnectionString { get; }

        public ConnectionType ConnectionType { get; }

        public String DataSource { get; }
        public AdsServerTypes ServerTypes { get; }

        public String? DataDictionaryPassword { get; }
        public String? EncryptionPassword { get; }
        public String? UserId { get; }
        public String? UserPassword { get; }

        /// <summary>
        /// Accepts either a number, which is cast straight to the flags value with no range check
        /// (so "3" gives (AdsServerTypes)3), or names joined by '|'. Null or blank input yields
        /// None.
        /// </summary>
        private static AdsServerTypes ParseAdsServerType( String? serverType )
        {
            if( String.IsNullOrWhiteSpace( serverType ) )
            {
                return AdsServerTypes.None;
            }

            if( Int32.TryParse( serverType, NumberStyles.Integer, CultureInfo.InvariantCulture, out Int32 ordinal ) )
            {
                return (AdsServerTypes)ordinal;
            }

            // Names are trimmed and compared case-insensitively, and unknown ones are skipped. So
            // "remote | ais" gives Remote|Internet, "FOO" gives None, and a repeated name changes
            // nothing because the flags are ORed.
            String[] serverTypeValues = serverType.Split('|').Select(s => s.Trim()).Where(s => !String.IsNullOrWhiteSpace(s)).ToArray();

            AdsServerTypes bag = AdsServerTypes.None;

            foreach( String sv in serverTypeValues )
            {
                if( String.Equals( "REMOTE", sv, StringComparison.OrdinalIgnoreCase ) )
                {
                    bag |= AdsServerTypes.Remote;
                }

                if( String.Equals( "LOCAL", sv, StringComparison.OrdinalIgnoreCase ) )
                {
                    bag |= AdsServerTypes.Local;
                }

                if( String.Equals( "AIS", sv, StringComparison.OrdinalIgnoreCase ) )
                {
                    bag |= AdsServerTypes.Internet;
                }
            }

            return bag;
        }
    }
}
