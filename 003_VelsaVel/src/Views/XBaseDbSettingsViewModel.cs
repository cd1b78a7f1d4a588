/*
 * Edits an XBase connection string through three properties: the table folder and two flags.
 * Loading parses the saved query string into a dictionary and reads the keys directory, useAsync
 * and useCdx. Validation rebuilds the string through XBaseConnectionParameters and accepts it only
 * if the folder is set and exists at that moment.
 */
using System.IO;

using Sfcd.Utility;

using VelsaVel.Data;
using VelsaVel.Data.XBase;
using VelsaVel.Services;

namespace VelsaVel.Views
{
    /// <summary>
    /// Settings of an XBase (dBase/FoxPro .dbf) database: the folder of its tables and the reader's
    /// two options.
    /// </summary>
    public class XBaseDbSettingsViewModel : DbSettingsViewModel
    {
        public XBaseDbSettingsViewModel(IFlatSettingsViewModel parent, DataSession session)
            : base(parent, session)
        {
        }

        private string dataDirectoryPathValue = string.Empty;
        public string DataDirectoryPath
        {
            get => this.dataDirectoryPathValue;
            set => SetNonNullTrimmedStringParameter(nameof(DataDirectoryPath), ref this.dataDirectoryPathValue, value);
        }

        private bool useAsyncValue;
        public bool UseAsync
        {
            get => this.useAsyncValue;
            set => SetParameter(nameof(UseAsync), ref this.useAsyncValue, value);
        }

        private bool useCdxValue;
        public bool UseCdx
        {
            get => this.useCdxValue;
            set => SetParameter(nameof(UseCdx), ref this.useCdxValue, value);
        }

        /// <summary>The same keys that <see cref="XBaseConnectionParameters.Parse"/> reads; the folder need not exist yet.</summary>
        protected override void BestEffortPopulateFromConnectionStringImpl(TargetSystem targetSystem, string possiblyInvalidConnectionString)
        {
            if (targetSystem.GetDatabaseType() != DatabaseType.XBase)
            {
                throw new ArgumentOutOfRangeException(nameof(targetSystem), targetSystem, "TargetSystem must be an XBase-based CRM.");
            }

            // An unparsable string throws here, whereas the web-service panel leaves its rows
            // empty instead.
            if (!WebServiceUtility.TryParseQueryStringToDictionary(possiblyInvalidConnectionString, out Dictionary<string, string> values))
            {
                throw new FormatException("The XBase connection string holds no settings.");
            }
            // A missing key falls back to a default, so a string holding only "directory" loads
            // with both flags off.
            DataDirectoryPath = values.TryGetValue("directory", out string directory) ? directory : string.Empty;
            // Only a value that "true".EqualsIns accepts turns a flag on; a missing key leaves it
            // false.
            UseAsync = values.TryGetValue("useAsync", out string useAsync) && "true".EqualsIns(useAsync);
            UseCdx = values.TryGetValue("useCdx", out string useCdx) && "true".EqualsIns(useCdx);
        }

        protected override void ResetAllParameters()
        {
            DataDirectoryPath = string.Empty;
            UseAsync = false;
            UseCdx = false;
        }

        protected override OneOf<CurrentParametersAreValid, CurrentParametersAreInvalid> ValidateCurrentParameters()
        {
            // Built before the folder check, so an invalid result still carries the current
            // settings.
            string connectionString = XBaseConnectionParameters.CreateConnectionString(DataDirectoryPath, UseAsync, UseCdx);
            // The folder is checked when validation runs; a folder created later passes only on
            // the next validation.
            if (!DataDirectoryPath.IsSet() || !Directory.Exists(DataDirectoryPath))
            {
                return new CurrentParametersAreInvalid(connectionString, "The folder of the database tables is missing or does not exist.");
            }
            return new CurrentParametersAreValid(connectionString);
        }
    }
}
