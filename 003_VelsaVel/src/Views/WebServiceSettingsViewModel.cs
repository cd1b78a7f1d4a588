/*
 * Edits a web-service connection string as a list of key/value rows. Loading first rebuilds the
 * declared rows from the target system's default configuration. It then fills the rows whose keys
 * match and appends each unknown key as an optional row. An edit to any row's Value revalidates:
 * the query string is rebuilt from all rows, and it is marked invalid while a required row is
 * blank.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

using VelsaVel.Data;
using VelsaVel.Services;

namespace VelsaVel.Views
{
    /// <summary>
    /// Settings of a web-service target system, whose connection string is a query string
    /// ("hostName=...&amp;userName=..."): one row per parameter the source declares, plus any other
    /// key the saved connection string holds.
    /// </summary>
    public class WebServiceSettingsViewModel : DbSettingsViewModel
    {
        public WebServiceSettingsViewModel(IFlatSettingsViewModel parent, DataSession session)
            : base(parent, session)
        {
        }

        public ObservableCollection<WebServiceParameter> Parameters { get; } = new();

        protected override void BestEffortPopulateFromConnectionStringImpl(TargetSystem targetSystem, string possiblyInvalidConnectionString)
        {
            // Rejects any target system whose database type is not a web service, before any row
            // is touched.
            if (targetSystem.GetDatabaseType() != DatabaseType.WebService)
            {
                throw new ArgumentOutOfRangeException(nameof(targetSystem), targetSystem, "TargetSystem must be a web-service CRM.");
            }

            // Starts from the declared rows. A saved string that lacks a required key still shows
            // that key as an empty required row, so validation fails.
            ResetAllParameters(targetSystem);
            // A string that does not parse leaves the declared rows empty and raises no exception.
            if (WebServiceUtility.TryParseQueryString(possiblyInvalidConnectionString, out List<KeyValuePair<string, string>> values))
            {
                foreach (var value in values)
                {
                    // Keys match case-insensitively: a saved "HostName" fills a declared
                    // "hostName" row, and the row keeps its declared key.
                    WebServiceParameter? parameter = Parameters.FirstOrDefault(p => string.Equals(p.Key, value.Key, StringComparison.OrdinalIgnoreCase));
                    if (parameter is null)
                    {
                        // An unknown key becomes an optional row, so it survives when the string
                        // is rebuilt.
                        parameter = AddParameter(value.Key, isRequired: false);
                    }
                    parameter.Value = value.Value;
                }
            }
            // Rows added for unknown keys get their handler here. Rows already watched keep one
            // handler, because WatchParameters removes before it adds.
            WatchParameters();
        }

        /// <summary>One empty row per parameter that the target system's default configuration declares.</summary>
        protected override void ResetAllParameters(TargetSystem targetSystem)
        {
            // Detaches and removes the old rows first, so no discarded row keeps this view model
            // subscribed.
            ResetAllParameters();
            foreach (var (name, required, _) in DataSourceFactory.GetDefaultConfig(targetSystem).WebServiceParameters)
            {
                AddParameter(name, required);
            }
            WatchParameters();
        }

        protected override void ResetAllParameters()
        {
            foreach (var parameter in Parameters)
            {
                parameter.PropertyChanged -= Parameter_PropertyChanged;
            }
            Parameters.Clear();
        }

        private WebServiceParameter AddParameter(string key, bool isRequired)
        {
            // Only the label gets the required marker; the key stays unchanged and is what the
            // connection string uses.
            var parameter = new WebServiceParameter(key, isRequired ? key + " " + Resources.Settings_WebService_Required : key) { IsRequired = isRequired };
            Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>Rows are watched once filled, so filling them raises no revalidation of its own.</summary>
        private void WatchParameters()
        {
            foreach (var parameter in Parameters)
            {
                // Removing before adding means repeated calls never double the handler, so one
                // edit revalidates once.
                parameter.PropertyChanged -= Parameter_PropertyChanged;
                parameter.PropertyChanged += Parameter_PropertyChanged;
            }
        }

        /// <summary>An edited value revalidates the whole set, as the typed parameters of the other panels do.</summary>
        private void Parameter_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(WebServiceParameter.Value))
            {
                ValidateCurrentParametersAndUpdateStateAndMessages();
            }
        }

        protected override OneOf<CurrentParametersAreValid, CurrentParametersAreInvalid> ValidateCurrentParameters()
        {
            // The string is built before the check, so an invalid result still carries the current
            // values of all rows.
            string connectionString = WebServiceUtility.CreateQueryString(Parameters.Select(p => new KeyValuePair<string, string>(p.Key, p.Value)));
            // A value of only whitespace counts as missing; optional rows may stay empty.
            if (Parameters.Any(p => p.IsRequired && string.IsNullOrWhiteSpace(p.Value)))
            {
                return new CurrentParametersAreInvalid(connectionString, Resources.Settings_WebService_MissingRequiredParameters);
            }
            return new CurrentParametersAreValid(connectionString);
        }
    }
}
