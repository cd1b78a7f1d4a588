/*
 * Merges a loaded ActualConfig with the defaults in DefaultConfig into the values the rest of the
 * program reads. Each setting property reads the matching nullable value from the current
 * ActualConfig on every access and falls back to DefaultConfig when that value is null. Nothing is
 * cached, so replacing Actual changes every result at once. The class also derives a few values: a
 * refresh TimeSpan, the quick-list status set, and fixed portal and texting URLs. It builds the
 * SignalR client configuration required by the web-service interfaces it implements.
 */
using System;
using VelsaVel.Services.Welnerex;
using VelsaVel.Services.DalrevoWebServices;
using VelsaVel.Services.DalrevoWebServices.SignalR;
using Sfcd.Utility;

namespace VelsaVel.Config
    {
    public class EffectiveConfig : IDalrevoWebServiceConfiguration, IWelnerexWebServiceClientConfiguration
        {
        #region Fields and Initialization

        /// <summary>
        /// This is the only state. Every computed property reads through it, and both the
        /// constructor and the Actual setter keep it non-null.
        /// </summary>
        private ActualConfig actual;

        #endregion

        #region Constructors and Factories

        /// <summary>
        /// Throws ArgumentNullException for null so later property reads never dereference a null
        /// ActualConfig.
        /// </summary>
        public EffectiveConfig(ActualConfig actual)
            => this.actual = actual ?? throw new ArgumentNullException(nameof(actual));

        #endregion

        #region Methods
            /// <summary>
            /// Chooses the statuses in three steps. A set QuickListStatuses string wins; otherwise
            /// a set DefaultStatus becomes the only entry; otherwise the result is empty. For
            /// example, "Open;;Waiting; Done" splits into "Open", "Waiting" and " Done". The empty
            /// piece is dropped, but the leading space is kept because Split does not trim.
            /// </summary>
            public HashSet2<string> GetAllQuickListStatuses()
            {
            string? qlsStr = QuickListStatuses;
            string[] qlsArr = qlsStr.IsSet() ?
                qlsStr.Split(QuickListStatusSeparator, StringSplitOptions.RemoveEmptyEntries) :
                (DefaultStatus?.IsSet() == true) ? new string[] { DefaultStatus } :
                Array.Empty<string>();

            // The comparer passed in compares ordinally and ignores case, so it treats "Open" and
            // "OPEN" as equal.
            return new HashSet2<string>(qlsArr, StringComparer.OrdinalIgnoreCase);
            }

        /// <summary>
        /// Semicolon is the only separator; commas or any other characters stay part of a status
        /// name.
        /// </summary>
        private readonly static char[] QuickListStatusSeparator = new char[] { ';' };

        #endregion

        #region Properties

        /// <summary>
        /// Swapping the ActualConfig here takes effect on the next read of any setting, because no
        /// value is copied out of it.
        /// </summary>
        public ActualConfig Actual
            {
            get => actual;
            // Rejecting null keeps the field's non-null invariant.
            set => actual = value ?? throw new ArgumentNullException(nameof(value));
            }
        
        #region Non-standard

        /// <summary>
        /// Example: the default interval of 60 gives a one-minute TimeSpan. No range check is done,
        /// so a negative configured value yields a negative TimeSpan.
        /// </summary>
        public TimeSpan AutoRefreshIntervalAsTimeSpan
            => TimeSpan.FromSeconds(AutoRefreshInterval);
        
        /// <summary>
        /// These URLs are constants and do not depend on either configuration source.
        /// </summary>
        public string DalrevoUrlHome
            => "https://www.portal.example/connector/open-new-inspection";

        /// <summary>
        /// The braced names such as {VehicleMake} are placeholders left in the text; this class
        /// does not fill them.
        /// </summary>
        public string DalrevoUrlCreateInspectionTemplate
            => "https://www.portal.example/connector/open-new-inspection-add-update?" +
                "make={VehicleMake}&" +
                "model={VehicleModel}&" +
                "year={VehicleYear}&" +
                "cust_fname={CustomerFirstName}&" +
                "cust_lname={CustomerLastName}&" +
                "cust_email={CustomerEmail}&" +
                "cust_bname={CustomerBusiness}&" +
                "mileage={VehicleMileage}&" +
                "license={VehiclePlate}&" +
                "vin={VehicleVin}&" +
                "ro={RepairOrderNumber}&" +
                "testkey={PrimaryKey}";

        /// <summary>
        /// As with the inspection template, {CustomerName} and {PhoneNumber} are left unfilled
        /// here.
        /// </summary>
        public string DalrevoUrlTextingTemplate
            => "https://app.texting.example/home?name={CustomerName}&number={PhoneNumber}";     

        public string DalrevoUrlTextingInfo
            => "https://www.texting.example/";
        #endregion
        #region DefaultConfig-derived

        /// <summary>
        /// Each property from here on uses the ActualConfig value if it is non-null and the
        /// DefaultConfig value otherwise. An explicit false or 0 in ActualConfig is therefore kept
        /// rather than replaced. Example: AutoRefreshEnabled set to null yields true, while false
        /// yields false.
        /// </summary>
        public bool AllNameComponents => actual.AllNameComponents ?? DefaultConfig.AllNameComponents;

        public bool AutoRefreshEnabled => actual.AutoRefreshEnabled ?? DefaultConfig.AutoRefreshEnabled;

        public int AutoRefreshInterval => actual.AutoRefreshInterval ?? DefaultConfig.AutoRefreshInterval;

        public bool CheckForUpdates => actual.CheckForUpdates ?? DefaultConfig.CheckForUpdates;

        /// <summary>
        /// Both sources can be null here, since DefaultConfig.ConnectionString is null, so callers
        /// must handle a missing connection string.
        /// </summary>
        public string? ConnectionString => actual.ConnectionString ?? DefaultConfig.ConnectionString;

        /// <summary>
        /// Also null when neither source sets it; GetAllQuickListStatuses then returns an empty set
        /// if no quick-list statuses are set.
        /// </summary>
        public string? DefaultStatus => actual.DefaultStatus ?? DefaultConfig.DefaultStatus;

        public string EmailDIBodyTemplate => actual.EmailDIBodyTemplate ?? DefaultConfig.EmailDIBodyTemplate;

        public string EmailDISubjectTemplate => actual.EmailDISubjectTemplate ?? DefaultConfig.EmailDISubjectTemplate;

        public string EmailROBodyTemplate => actual.EmailROBodyTemplate ?? DefaultConfig.EmailROBodyTemplate;

        public string EmailROSubjectTemplate => actual.EmailROSubjectTemplate ?? DefaultConfig.EmailROSubjectTemplate;

        /// <summary>
        /// This value is not taken from ActualConfig or DefaultConfig; it is true for every
        /// instance.
        /// </summary>
        public bool HttpLogging { get; } = true; // Always enabled

        public bool LastNameFirst => actual.LastNameFirst ?? DefaultConfig.LastNameFirst;

        public OpErrPolicy OpErrorPolicy => actual.OpErrorPolicy ?? DefaultConfig.OpErrorPolicy;

        public int PhoneColumnWidth => actual.PhoneColumnWidth ?? DefaultConfig.PhoneColumnWidth;

        public PhoneLinkMode PhoneLinkMode => actual.PhoneLinkMode ?? DefaultConfig.PhoneLinkMode;

        public bool QuickListEnabled => actual.QuickListEnabled ?? DefaultConfig.QuickListEnabled;

        public string? QuickListStatuses => actual.QuickListStatuses ?? DefaultConfig.QuickListStatuses;

        /// <summary>
        /// Null unless ActualConfig provides a key, because the default is null.
        /// CreateSignalRClientConfiguration depends on this value being present.
        /// </summary>
        public string? DalrevoCompanyKey => actual.DalrevoCompanyKey ?? DefaultConfig.DalrevoCompanyKey;

        public Uri ServiceBaseUri => actual.ServiceBaseUri ?? DefaultConfig.ServiceBaseUri;

        public string ShopId => actual.ShopId ?? DefaultConfig.ShopId;

        public bool ShowActionsColumn => actual.ShowActionsColumn ?? DefaultConfig.ShowActionsColumn;

        public bool ShowDateAppointmentColumn => actual.ShowDateAppointmentColumn ?? DefaultConfig.ShowDateAppointmentColumn;

        public bool ShowDateArrivedColumn => actual.ShowDateArrivedColumn ?? DefaultConfig.ShowDateArrivedColumn;

        public bool ShowDateCreatedColumn => actual.ShowDateCreatedColumn ?? DefaultConfig.ShowDateCreatedColumn;

        public bool ShowDateDueColumn => actual.ShowDateDueColumn ?? DefaultConfig.ShowDateDueColumn;

        public bool ShowDateFinishedColumn => actual.ShowDateFinishedColumn ?? DefaultConfig.ShowDateFinishedColumn;

        public bool ShowDatePaidColumn => actual.ShowDatePaidColumn ?? DefaultConfig.ShowDatePaidColumn;

        public bool ShowDatePromisedColumn => actual.ShowDatePromisedColumn ?? DefaultConfig.ShowDatePromisedColumn;

        public bool ShowEstimateColumn => actual.ShowEstimateColumn ?? DefaultConfig.ShowEstimateColumn;

        public bool ShowInvoiceColumn => actual.ShowInvoiceColumn ?? DefaultConfig.ShowInvoiceColumn;

        public bool ShowPhoneColumn => actual.ShowPhoneColumn ?? DefaultConfig.ShowPhoneColumn;

        public bool ShowPhoneNumbers => actual.ShowPhoneNumbers ?? DefaultConfig.ShowPhoneNumbers;

        public bool ShowPrimaryKeyColumn => actual.ShowPrimaryKeyColumn ?? DefaultConfig.ShowPrimaryKeyColumn;

        public bool ShowSettingsButton => actual.ShowSettingsButton ?? DefaultConfig.ShowSettingsButton;

        public bool ShowStatusColumn => actual.ShowStatusColumn ?? DefaultConfig.ShowStatusColumn;

        public Uri SignalRBaseUri => actual.SignalRBaseUri ?? DefaultConfig.SignalRBaseUri;

        /// <summary>
        /// Falls back to NoData when no target system is configured.
        /// </summary>
        public TargetSystem TargetSystem => actual.TargetSystem ?? DefaultConfig.TargetSystem;

        public string ThemeAccent => actual.ThemeAccent ?? DefaultConfig.ThemeAccent;

        public string ThemeBase => actual.ThemeBase ?? DefaultConfig.ThemeBase;

        public bool TitleCaseCustomers => actual.TitleCaseCustomers ?? DefaultConfig.TitleCaseCustomers;

        public bool TitleCaseVehicles => actual.TitleCaseVehicles ?? DefaultConfig.TitleCaseVehicles;

        public bool TrafficLogEnabled => actual.TrafficLogEnabled ?? DefaultConfig.TrafficLogEnabled;

        public bool UseAncSignalRClient => actual.UseAncSignalRClient ?? DefaultConfig.UseAncSignalRClient;

        public bool WebHookOnlyMode => actual.WebHookOnlyMode ?? DefaultConfig.WebHookOnlyMode;
        public bool EnableApiMetrics => actual.EnableApiMetrics ?? DefaultConfig.EnableApiMetrics;

        #endregion
        #endregion

        #region IDalrevoWebServiceConfiguration, IWelnerexWebServiceClientConfiguration implementations

        /// <summary>
        /// Returns null when ActualConfig has no company key, so callers get no SignalR
        /// configuration in that case. Otherwise the key is paired with the merged SignalRBaseUri
        /// and UseAncSignalRClient values.
        /// </summary>
        public ISignalRClientConfig? CreateSignalRClientConfiguration()
            => actual.DalrevoCompanyKey is not null ? new PocoSignalRClientConfig(SignalRBaseUri, actual.DalrevoCompanyKey, UseAncSignalRClient) : null;

        #endregion
        }
    }
