/*
 * Edits the settings of an Access database connection and turns them into a connection string.
 * Populating parses the saved string with OleDbConnectionStringBuilder, keeps its provider in a
 * field and copies the data source and password into the trimmed properties; resetting clears all
 * three. Validation needs only a file path that looks valid, then builds the string from the kept
 * provider, that file and the password.
 */
using System.Data.OleDb;
using System.IO;

using Meldanor.Utility;

using VelsaVel.Data.Access;
using VelsaVel.Services;

namespace VelsaVel.Views
{
    /// <summary>
    /// Settings of a Microsoft Access database: its file and optional password. The OLE DB provider
    /// read from a saved connection string is kept; otherwise one is chosen from the file.
    /// </summary>
    public class AccessDbSettingsViewModel : DbSettingsViewModel
    {
        /// <summary>
        /// The OLE DB key under which an Access database password is stored in the connection
        /// string.
        /// </summary>
        private const string PasswordKey = "Jet OLEDB:Database Password";

        /// <summary>
        /// Null until a saved string is read and again after a reset; it goes to
        /// AccessUtility.CreateConnectionString as it stands.
        /// </summary>
        private string? provider;

        public AccessDbSettingsViewModel(IFlatSettingsViewModel parent, DataSession session)
            : base(parent, session)
        {
        }

        private string databaseFilePathValue = string.Empty;
        public string DatabaseFilePath
        {
            get => this.databaseFilePathValue;
            set => SetNonNullTrimmedStringParameter(nameof(DatabaseFilePath), ref this.databaseFilePathValue, value);
        }

        private string passwordValue = string.Empty;
        public string Password
        {
            get => this.passwordValue;
            set => SetNonNullTrimmedStringParameter(nameof(Password), ref this.passwordValue, value);
        }

        /// <summary>The database file, or null while the path can't name one.</summary>
        public FileInfo? TryGetAccessDatabaseFilePath()
            => PathUtility.FilePathIsLikelyValid(DatabaseFilePath) ? new FileInfo(DatabaseFilePath) : null;

        public void SetAccessDatabaseFilePath(FileInfo accessDatabaseFile)
        {
            if (accessDatabaseFile is null) throw new ArgumentNullException(nameof(accessDatabaseFile));
            DatabaseFilePath = accessDatabaseFile.FullName;
        }

        protected override void BestEffortPopulateFromConnectionStringImpl(TargetSystem targetSystem, string possiblyInvalidConnectionString)
        {
            if (targetSystem.GetDatabaseType() != DatabaseType.Access)
            {
                throw new ArgumentOutOfRangeException(nameof(targetSystem), targetSystem, "TargetSystem must be a Microsoft Access-based CRM.");
            }

            // OleDbConnectionStringBuilder throws ArgumentException when the string's syntax is
            // malformed.
            var csb = new OleDbConnectionStringBuilder(possiblyInvalidConnectionString);
            this.provider = csb.Provider;
            DatabaseFilePath = csb.DataSource;
            // A missing password key and a null value both give an empty password.
            Password = csb.TryGetValue(PasswordKey, out object? password) ? Convert.ToString(password) ?? string.Empty : string.Empty;
        }

        protected override void ResetAllParameters()
        {
            this.provider = null;
            DatabaseFilePath = string.Empty;
            Password = string.Empty;
        }

        protected override OneOf<CurrentParametersAreValid, CurrentParametersAreInvalid> ValidateCurrentParameters()
        {
            FileInfo? file = TryGetAccessDatabaseFilePath();
            if (file is null)
            {
                // No connection string can be built without a file, so the invalid result carries
                // an empty one.
                return new CurrentParametersAreInvalid(string.Empty, Resources.Settings_Access_ValidateFailureFileName);
            }
            return new CurrentParametersAreValid(AccessUtility.CreateConnectionString(this.provider, file, Password));
        }
    }
}
