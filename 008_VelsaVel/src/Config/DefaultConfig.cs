/*
 * Supplies the built-in value for each configuration setting as a static, read-only property
 * initialised once when the class is first used. The values are plain, non-nullable types, so they
 * can act as the last fallback when no other source provides a setting. Several string entries are
 * null or empty, so falling back to them does not always yield usable text, and callers reading
 * those must handle that.
 */
using System;

namespace VelsaVel.Config
    {
    /// <summary>
    /// These values cannot be changed at run time; changing a default means editing this class.
    /// </summary>
    public static class DefaultConfig
        {
        public static bool AllNameComponents { get; } = false;
        public static bool AutoRefreshEnabled { get; } = true;
        /// <summary>
        /// Counted in seconds, since EffectiveConfig converts it with TimeSpan.FromSeconds, so the
        /// default refresh comes once a minute.
        /// </summary>
        public static int AutoRefreshInterval { get; } = 60;
        public static bool CheckForUpdates { get; } = true;
        /// <summary>
        /// There is no default connection string, so code that falls back here must handle a
        /// missing value.
        /// </summary>
        public static string ConnectionString { get; } = null;
        public static string DefaultStatus { get; } = null;
        public static string EmailDIBodyTemplate { get; } = string.Empty;
        public static string EmailDISubjectTemplate { get; } = string.Empty;
        public static string EmailROBodyTemplate { get; } = string.Empty;
        public static string EmailROSubjectTemplate { get; } = string.Empty;
        public static bool LastNameFirst { get; } = true;
        public static OpErrPolicy OpErrorPolicy { get; } = OpErrPolicy.LogOnly;
        public static int PhoneColumnWidth { get; } = 230;
        public static PhoneLinkMode PhoneLinkMode { get; } = PhoneLinkMode.DalrevoTexting;
        public static bool QuickListEnabled { get; } = false;
        public static string QuickListStatuses { get; } = null;
        public static string DalrevoCompanyKey { get; } = null;
        /// <summary>
        /// The Uri objects are created in the static initializer. An invalid literal here would
        /// throw when the class is first touched, and that would make every access to DefaultConfig
        /// fail.
        /// </summary>
        public static Uri ServiceBaseUri { get; } = new Uri("https://service.example/");
        public static string ShopId { get; } = string.Empty;
        public static bool ShowActionsColumn { get; } = true;
        public static bool ShowDateAppointmentColumn { get; } = false;
        public static bool ShowDateArrivedColumn { get; } = false;
        public static bool ShowDateCreatedColumn { get; } = false;
        public static bool ShowDateDueColumn { get; } = false;
        public static bool ShowDateFinishedColumn { get; } = false;
        public static bool ShowDatePaidColumn { get; } = false;
        public static bool ShowDatePromisedColumn { get; } = false;
        public static bool ShowEstimateColumn { get; } = false;
        public static bool ShowInvoiceColumn { get; } = false;
        public static bool ShowPhoneColumn { get; } = true;
        public static bool ShowPhoneNumbers { get; } = false;
        public static bool ShowPrimaryKeyColumn { get; } = false;
        public static bool ShowSettingsButton { get; } = true;
        public static bool ShowStatusColumn { get; } = false;
        public static Uri SignalRBaseUri { get; } = new Uri("https://service.example/");
        /// <summary>
        /// NoData is the target system used when none is configured.
        /// </summary>
        public static TargetSystem TargetSystem { get; } = VelsaVel.TargetSystem.NoData;
        public static string ThemeAccent { get; } = "Cyan";
        public static string ThemeBase { get; } = "Light";
        public static bool TitleCaseCustomers { get; } = true;
        public static bool TitleCaseVehicles { get; } = true;
        public static bool TrafficLogEnabled { get; } = false;
        public static bool UseAncSignalRClient { get; } = false;
        public static bool WebHookOnlyMode { get; } = false;
        public static bool EnableApiMetrics { get; } = false;
        }
    }
