/*
 * Edits an ElevateDB connection string: the config path, the encryption password, and the login
 * name and password. The whole saved string is kept in a DbConnectionStringBuilder, and
 * CreateConnectionString copies it and rewrites only these four keys, so any other key survives an
 * edit. Validation always builds that string first, then requires a config path that looks valid
 * and a non-blank encryption password; the login may stay blank.
 */
using System.Data.Common;

using Meldanor.Utility;

using VelsaVel.Services;

namespace VelsaVel.Views
{
    /// <summary>
    /// Settings of an ElevateDB database: the configuration folder, its encryption password and
    /// the login. Other keys of a saved connection string (TYPE, DATABASE, ...) are kept as they are.
    /// </summary>
    public class ElevateDbSettingsViewModel : DbSettingsViewModel
    {
        /// <summary>
        /// The keys as written in the connection string; DbConnectionStringBuilder matches keys
        /// without regard to case.
        /// </summary>
        private const string ConfigPathKey = "CONFIGPATH";
        private const string EncryptionPasswordKey = "ENCRYPTIONPASSWORD";
        private const string UserNameKey = "UID";
        private const string PasswordKey = "PWD";

        /// <summary>
        /// Holds the last populated string; it is replaced but never edited, so
        /// CreateConnectionString always works on a copy.
        /// </summary>
        private DbConnectionStringBuilder builder = new();

        public ElevateDbSettingsViewModel(IFlatSettingsViewModel parent, DataSession session)
            : base(parent, session)
        {
        }

        private string configFilePathValue = string.Empty;
        public string ConfigFilePath
        {
            get => this.configFilePathValue;
            set => SetNonNullTrimmedStringParameter(nameof(ConfigFilePath), ref this.configFilePathValue, value);
        }

        private string encryptionPasswordValue = string.Empty;
        public string EncryptionPassword
        {
            get => this.encryptionPasswordValue;
            set => SetNonNullTrimmedStringParameter(nameof(EncryptionPassword), ref this.encryptionPasswordValue, value);
        }

        private string loginUserNameValue = string.Empty;
        public string LoginUserName
        {
            get => this.loginUserNameValue;
            set => SetNonNullTrimmedStringParameter(nameof(LoginUserName), ref this.loginUserNameValue, value);
        }

        private string loginPasswordValue = string.Empty;
        public string LoginPassword
        {
            get => this.loginPasswordValue;
            set => SetNonNullTrimmedStringParameter(nameof(LoginPassword), ref this.loginPasswordValue, value);
        }

        protected override void BestEffortPopulateFromConnectionStringImpl(TargetSystem targetSystem, string possiblyInvalidConnectionString)
        {
            if (targetSystem.GetDatabaseType() != DatabaseType.ElevateDb)
            {
                throw new ArgumentOutOfRangeException(nameof(targetSystem), targetSystem, "TargetSystem must be an ElevateDB-based CRM.");
            }

            // Replaced rather than cleared, so keys from an earlier string do not carry over.
            this.builder = new DbConnectionStringBuilder { ConnectionString = possiblyInvalidConnectionString };
            ConfigFilePath = Get(ConfigPathKey);
            EncryptionPassword = Get(EncryptionPasswordKey);
            LoginUserName = Get(UserNameKey);
            LoginPassword = Get(PasswordKey);
        }

        /// <summary>
        /// A missing key and a null value both read as empty.
        /// </summary>
        private string Get(string key)
            => this.builder.TryGetValue(key, out object? value) ? Convert.ToString(value) ?? string.Empty : string.Empty;

        protected override void ResetAllParameters()
        {
            // This also drops the other keys kept from a saved string, so the next string holds
            // only the four edited ones.
            this.builder = new DbConnectionStringBuilder();
            ConfigFilePath = string.Empty;
            EncryptionPassword = string.Empty;
            LoginUserName = string.Empty;
            LoginPassword = string.Empty;
        }

        protected override OneOf<CurrentParametersAreValid, CurrentParametersAreInvalid> ValidateCurrentParameters()
        {
            // Built before the checks so that an invalid result still carries the current string.
            string connectionString = CreateConnectionString();
            if (!PathUtility.FilePathIsLikelyValid(ConfigFilePath))
            {
                return new CurrentParametersAreInvalid(connectionString, Resources.Settings_ElevateDb_ValidateFailure_ConfigurationFileName);
            }
            if (!EncryptionPassword.IsSet())
            {
                return new CurrentParametersAreInvalid(connectionString, Resources.Settings_ElevateDb_ValidateFailure_EncryptionPassword);
            }
            return new CurrentParametersAreValid(connectionString);
        }

        /// <summary>Blank settings are left out, so the engine's own configuration supplies them.</summary>
        private string CreateConnectionString()
        {
            // Example: from "TYPE=LOCAL;UID=old" with ConfigFilePath C:\db and every other setting
            // blank, the result keeps TYPE, drops UID and adds CONFIGPATH=C:\db.
            var csb = new DbConnectionStringBuilder { ConnectionString = this.builder.ConnectionString };
            Put(csb, ConfigPathKey, ConfigFilePath);
            Put(csb, EncryptionPasswordKey, EncryptionPassword);
            Put(csb, UserNameKey, LoginUserName);
            Put(csb, PasswordKey, LoginPassword);
            return csb.ConnectionString;

            static void Put(DbConnectionStringBuilder csb, string key, string value)
            {
                if (value.IsSet()) csb[key] = value;
                else csb.Remove(key);
            }
        }
    }
}
