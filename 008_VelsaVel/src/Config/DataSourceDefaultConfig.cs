/*
 * Holds one data source's set of configuration values, fixed at construction and read-only
 * afterwards. The main constructor requires the target system and takes every other setting as an
 * optional argument. A setting left out stays null (or false for the discovery flag), so callers
 * can tell "not supplied" apart from an explicit value. The second constructor copies every
 * display and service setting from an existing instance but takes the discovery flag and
 * connection string from its own arguments. It does not pass the web-service parameter list
 * through, so the copy gets an empty one.
 */
using System;
using System.Collections.Generic;

namespace VelsaVel.Config
    {
    /// <summary>
    /// Every property is get-only and set only in the constructors, so changing a value means
    /// building a new instance, for example through the copying constructor.
    /// </summary>
    public class DataSourceDefaultConfig
        {
        /// <summary>
        /// The copying constructor forwards values to this one by position. Adding or reordering a
        /// parameter here must be matched there. Because many neighbouring parameters share the
        /// type bool?, a mismatch would still compile and would put values into the wrong
        /// properties.
        /// </summary>
        public DataSourceDefaultConfig(TargetSystem targetSystem,
            bool discoveryWasSuccessful = false,
            bool? allNameComponents = null, bool? autoRefreshEnabled = null, int? autoRefreshInterval = null,
            string defaultStatus = null,
            bool? lastNameFirst = null, OpErrPolicy? opErrorPolicy = null,
            int? phoneColumnWidth = null, PhoneLinkMode? phoneLinkMode = null,
            string quickListStatuses = null,
            Uri serviceBaseUri = null, string shopId = null,
            bool? showActionsColumn = null, bool? showDateAppointmentColumn = null, bool? showDateArrivedColumn = null,
            bool? showDateCreatedColumn = null, bool? showDateDueColumn = null, bool? showDateFinishedColumn = null,
            bool? showDatePaidColumn = null, bool? showDatePromisedColumn = null, bool? showEstimateColumn = null,
            bool? showInvoiceColumn = null, bool? showPhoneColumn = null, bool? showPhoneNumbers = null,
            bool? showPrimaryKeyColumn = null, bool? showStatusColumn = null,
            Uri signalRBaseUri = null,
            string themeAccent = null, string themeBase = null,
            bool? titleCaseCustomers = null, bool? titleCaseVehicles = null,
            bool? trafficLogEnabled = null, bool? useAncSignalRClient = null, bool? webHookOnlyMode = null,
            string connectionString = null,
            IReadOnlyList<(string,bool,Type)> webServiceParameters = null)
            {
            // TargetSystem is the only setting without a default, so every instance names its
            // target system.
            TargetSystem = targetSystem;
            // Unlike the other settings this flag is a plain bool, so an omitted argument reads as
            // false rather than as "not supplied".
            DiscoveryWasSuccessful = discoveryWasSuccessful;
            ConnectionString = connectionString;
            // Null is replaced by an empty array here, so WebServiceParameters is never null and
            // readers can enumerate it without a check.
            WebServiceParameters = webServiceParameters ?? Array.Empty<(string,bool,Type)>();

            // The remaining assignments copy each argument unchanged; a null argument stays null
            // and is not replaced by any default value.
            AllNameComponents = allNameComponents;
            AutoRefreshEnabled = autoRefreshEnabled;
            AutoRefreshInterval = autoRefreshInterval;
            DefaultStatus = defaultStatus;
            LastNameFirst = lastNameFirst;
            OpErrorPolicy = opErrorPolicy;
            PhoneColumnWidth = phoneColumnWidth;
            PhoneLinkMode = phoneLinkMode;
            QuickListStatuses = quickListStatuses;
            ServiceBaseUri = serviceBaseUri;
            ShopId = shopId;
            ShowActionsColumn = showActionsColumn;
            ShowDateAppointmentColumn = showDateAppointmentColumn;
            ShowDateArrivedColumn = showDateArrivedColumn;
            ShowDateCreatedColumn = showDateCreatedColumn;
            ShowDateDueColumn = showDateDueColumn;
            ShowDateFinishedColumn = showDateFinishedColumn;
            ShowDatePaidColumn = showDatePaidColumn;
            ShowDatePromisedColumn = showDatePromisedColumn;
            ShowEstimateColumn = showEstimateColumn;
            ShowInvoiceColumn = showInvoiceColumn;
            ShowPhoneColumn = showPhoneColumn;
            ShowPhoneNumbers = showPhoneNumbers;
            ShowPrimaryKeyColumn = showPrimaryKeyColumn;
            ShowStatusColumn = showStatusColumn;
            SignalRBaseUri = signalRBaseUri;
            ThemeAccent = themeAccent;
            ThemeBase = themeBase;
            TitleCaseCustomers = titleCaseCustomers;
            TitleCaseVehicles = titleCaseVehicles;
            TrafficLogEnabled = trafficLogEnabled;
            UseAncSignalRClient = useAncSignalRClient;
            WebHookOnlyMode = webHookOnlyMode;
            }

        // This constructor is for populating from an existing instance.
        public DataSourceDefaultConfig(DataSourceDefaultConfig prototype, bool discoveryWasSuccessful, string connectionString)
            : this(
                prototype.TargetSystem,
                discoveryWasSuccessful,
                prototype.AllNameComponents,
                prototype.AutoRefreshEnabled,
                prototype.AutoRefreshInterval,
                prototype.DefaultStatus,
                prototype.LastNameFirst,
                prototype.OpErrorPolicy,
                prototype.PhoneColumnWidth,
                prototype.PhoneLinkMode,
                prototype.QuickListStatuses,
                prototype.ServiceBaseUri,
                prototype.ShopId,
                prototype.ShowActionsColumn,
                prototype.ShowDateAppointmentColumn,
                prototype.ShowDateArrivedColumn,
                prototype.ShowDateCreatedColumn,
                prototype.ShowDateDueColumn,
                prototype.ShowDateFinishedColumn,
                prototype.ShowDatePaidColumn,
                prototype.ShowDatePromisedColumn,
                prototype.ShowEstimateColumn,
                prototype.ShowInvoiceColumn,
                prototype.ShowPhoneColumn,
                prototype.ShowPhoneNumbers,
                prototype.ShowPrimaryKeyColumn,
                prototype.ShowStatusColumn,
                prototype.SignalRBaseUri,
                prototype.ThemeAccent,
                prototype.ThemeBase,
                prototype.TitleCaseCustomers,
                prototype.TitleCaseVehicles,
                prototype.TrafficLogEnabled,
                prototype.UseAncSignalRClient,
                prototype.WebHookOnlyMode,
                connectionString)
            {
            }

        /// <summary>
        /// In these nullable settings, null means this source gave no value for the setting.
        /// </summary>
        public bool? AllNameComponents { get; }
        public bool? AutoRefreshEnabled { get; }
        public int? AutoRefreshInterval { get; }
        public bool DiscoveryWasSuccessful { get; }
        public string DefaultStatus { get; }
        public bool? LastNameFirst { get; }
        public OpErrPolicy? OpErrorPolicy { get; }
        public int? PhoneColumnWidth { get; }
        public PhoneLinkMode? PhoneLinkMode { get; }
        public string QuickListStatuses { get; }
        public Uri ServiceBaseUri { get; }
        public string ShopId { get; }
        public bool? ShowActionsColumn { get; }
        public bool? ShowDateAppointmentColumn { get; }
        public bool? ShowDateArrivedColumn { get; }
        public bool? ShowDateCreatedColumn { get; }
        public bool? ShowDateDueColumn { get; }
        public bool? ShowDateFinishedColumn { get; }
        public bool? ShowDatePaidColumn { get; }
        public bool? ShowDatePromisedColumn { get; }
        public bool? ShowEstimateColumn { get; }
        public bool? ShowInvoiceColumn { get; }
        public bool? ShowPhoneColumn { get; }
        public bool? ShowPhoneNumbers { get; }
        public bool? ShowPrimaryKeyColumn { get; }
        public bool? ShowStatusColumn { get; }
        public Uri SignalRBaseUri { get; }
        public TargetSystem TargetSystem { get; }
        public string ThemeAccent { get; }
        public string ThemeBase { get; }
        public bool? TitleCaseCustomers { get; }
        public bool? TitleCaseVehicles { get; }
        public bool? TrafficLogEnabled { get; }
        public bool? UseAncSignalRClient { get; }
        public bool? WebHookOnlyMode { get; }
        public bool? EnableApiMetrics { get; }

        /// <summary>
        /// Each entry is a tuple of parameter name, whether it is optional, and its type. The
        /// constructor's unnamed tuple converts to these element names because tuple element names
        /// exist only at compile time.
        /// </summary>
        public IReadOnlyList<(string name, bool isOptional, Type type)> WebServiceParameters { get; }
        /// <summary>
        /// Null when the instance was built without a connection string.
        /// </summary>
        public string? ConnectionString { get; }
        }
    }
