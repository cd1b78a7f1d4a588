/*
 * Settings screen state for a repair-order client: connection URIs, feature flags, the shop, the
 * default status filter and the quick-list status choices, all read from and written to the
 * EffectiveConfig's Actual values. A private status field drives a state machine. SetStatus checks
 * each move against a fixed table, then sets the enabled flags and the per-section messages the
 * view binds to. The load chain starts at
 * SetStatus_SavedDatabaseSettingsLoaded_to_ShopsLoaded_to_StatusValuesLoaded_Async, goes through
 * RefreshShopsAsync and then RefreshStatusValuesAsync, and fills the Shops, DefaultStatusValues
 * and QuickListStatusValues collections. User edits go through SetIsChanged, which only ever
 * raises IsChanged, so derived types learn of unsaved edits through OnIsChangedChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Config;
using VelsaVel.Data.NoDb;
using VelsaVel.Model;
using VelsaVel.Services;
using Sfcd.Utility;
using ExhaustiveMatching;
using CommunityToolkit.Mvvm.Input;


namespace VelsaVel.Views;


/// <summary>
/// Base view model for the settings screen. Every load step reports through SetStatus, and that
/// status decides which controls are enabled and which messages show. Derived types must move the
/// status from New to Constructed (directly or through Loading) before any other transition,
/// because SetStatus rejects every other move out of New and Loading.
/// </summary>
public abstract class BaseSettingsViewModel : MasterBusyViewModel {

    /// <summary>
    /// Both arguments are required; the properties read Config and Session without null checks. The
    /// commands are built here, so they exist before any binding reads them.
    /// </summary>
    protected BaseSettingsViewModel(EffectiveConfig effectiveConfig, DataSession session)
    {
        if (effectiveConfig == null)
        {
            throw new ArgumentNullException(nameof(effectiveConfig));
        }
        if (session == null)
        {
            throw new ArgumentNullException(nameof(session));
        }

        Config = effectiveConfig;
        Session = session;

        // RelayCommand takes a synchronous action, so the async refresh runs as an async lambda.
        // The command does not observe its task, but RefreshStatusValuesAsync catches its own
        // exceptions.
        RefreshStatusValuesCommand = new RelayCommand(async () => await RefreshStatusValuesAsync().ContinueOnCapturedContext());
        RefreshShopsCommand = new RelayCommand(async () => await RefreshShopsAsync().ContinueOnCapturedContext());
        // The can-execute delegate reads QuickListTestEnabled. The view only re-queries it because
        // that property's setter calls NotifyCanExecuteChanged.
        QuickListTestCommand = new RelayCommand(QuickListTest, () => QuickListTestEnabled);
    }


    #region Common Settings
    /// <summary>
    /// Message for the default status section. SetStatus overwrites it on most transitions, and
    /// RefreshStatusValuesAsync sets it before moving to StatusValuesLoadError so SetStatus can
    /// copy it to QuickListTestMessage.
    /// </summary>
    private string? defaultStatusValuesError;
    public string? DefaultStatusValuesError {
        get => defaultStatusValuesError;
        set
        {
            _ = Set(ref defaultStatusValuesError, value);
        }
    }

    /// <summary>
    /// Filled only by SetDefaultStatusValues, which clears it first, so it holds only the list from
    /// the latest successful load.
    /// </summary>
    public ObservableCollection<RepairOrderStatus> DefaultStatusValues { get; } = new();
    private bool selectedDefaultStatusValueEnabled;
    /// <summary>
    /// When the enabled flag flips, the view is also told to re-read SelectedDefaultStatusValue,
    /// whose getter returns null unless status is StatusValuesLoaded.
    /// </summary>
    public bool SelectedDefaultStatusValueEnabled {
        get => selectedDefaultStatusValueEnabled;
        set {
            if (Set(ref selectedDefaultStatusValueEnabled, value))
            {
                RaisePropertyChanged(nameof(SelectedDefaultStatusValue));
            }
        }
    }

    /// <summary>
    /// True when the data source exposes a shops repository. When it is false, shop loading is
    /// skipped and the shop picker is pinned to the no-shop entry.
    /// </summary>
    public bool ShopsSupported => Session.DataSource.Shops != null;
    private string? shopsError_fieldValue;
    public string? ShopsError {
        get => shopsError_fieldValue;
        set {
            _ = Set(ref shopsError_fieldValue, value);
        }
    }
    public ObservableCollection<Shop> Shops { get; } = new();
    private bool selectedShopEnabled_fieldValue;
    public bool SelectedShopEnabled {
        get => selectedShopEnabled_fieldValue;
        set {
            if (Set(ref selectedShopEnabled_fieldValue, value))
            {
                RaisePropertyChanged(nameof(SelectedShop));
            }
        }
    }

    private string? quickListTestMessage;
    /// <summary>
    /// Reads the effective value from Config but writes Config.Actual. IsChanged is raised only
    /// when the new value differs from the Actual value, and PropertyChanged fires on every set.
    /// </summary>
    public bool QuickListEnabled {
        get => Config.QuickListEnabled;
        set {
            var currentValue = this.Config.Actual.QuickListEnabled;
            _ = SetIsChanged(currentValue != value);
            this.Config.Actual.QuickListEnabled = value;
            RaisePropertyChanged();
        }
    }
    /// <summary>
    /// Reading the key also refreshes QuickListTestEnabled, so the test command is enabled once the
    /// view has bound the key and it is not blank.
    /// </summary>
    public string QuickListDalrevoCompanyKey {
        get
        {
            QuickListTestEnabled = !string.IsNullOrWhiteSpace(Config.DalrevoCompanyKey);
            return Config.DalrevoCompanyKey!;
        }
        set
        {
            // Null becomes empty and whitespace is trimmed before comparing. Typing "  ABC " when
            // "ABC" is stored counts as no change, and nothing is written.
            var effectiveValue = (value ?? string.Empty).Trim();
            var modified = effectiveValue != Config.Actual.DalrevoCompanyKey;
            if (SetIsChanged(modified))
            {
                this.Config.Actual.DalrevoCompanyKey = effectiveValue;
                RaisePropertyChanged();
                QuickListTestEnabled = !string.IsNullOrWhiteSpace(Config.DalrevoCompanyKey);
            }
        }
    }
    /// <summary>
    /// Each item's PropertyChanged is wired to QuickListItemPropertyChanged, so checking or
    /// unchecking a box rewrites Config.Actual.QuickListStatuses right away.
    /// </summary>
    public ObservableCollection<CheckBoxListItem<RepairOrderStatus>> QuickListStatusValues { get; } = new();
    public string? QuickListTestMessage {
        get => quickListTestMessage;
        set => Set(ref quickListTestMessage, value);
    }
    private bool quickListStatusValuesEnabled;
    public bool QuickListStatusValuesEnabled {
        get => quickListStatusValuesEnabled;
        set => Set(ref quickListStatusValuesEnabled, value);
    }

    public RelayCommand RefreshStatusValuesCommand { get; }
    public RelayCommand RefreshShopsCommand { get; }
    public RelayCommand QuickListTestCommand { get; }
    private bool quickListTestEnabled;
    /// <summary>
    /// Setting this to the same value does nothing. A real change tells QuickListTestCommand to
    /// re-evaluate whether it can run.
    /// </summary>
    public bool QuickListTestEnabled {
        get => quickListTestEnabled;
        set
        {
            if (Set(ref quickListTestEnabled, value))
            {
                QuickListTestCommand.NotifyCanExecuteChanged();
            }
        }
    }
    /// <summary>
    /// Runs when QuickListTestCommand executes; the command only runs while QuickListTestEnabled is
    /// true.
    /// </summary>
    protected abstract void QuickListTest();

    /// <summary>
    /// A null config value reads as false. The setter writes only when the boolean actually
    /// changes. The two flags below follow the same pattern.
    /// </summary>
    public bool UseAspNetCoreSignalRClientValue {
        get => Config.Actual.UseAncSignalRClient.GetValueOrDefault();
        set {
            var oldValue = UseAspNetCoreSignalRClientValue;
            if (value != oldValue)
            {

                this.Config.Actual.UseAncSignalRClient = value;
                RaisePropertyChanged();
            }
        }
    }
    public bool TrafficLogEnabled {
        get => Config.Actual.TrafficLogEnabled.GetValueOrDefault();
        set
        {
            var oldValue = TrafficLogEnabled;
            if (value != oldValue)
            {
                Config.Actual.TrafficLogEnabled = value;
                RaisePropertyChanged();
            }
        }
    }
    public bool WebHookOnlyMode {
        get => Config.Actual.WebHookOnlyMode.GetValueOrDefault();
        set
        {
            var oldValue = WebHookOnlyMode;
            if (value != oldValue)
            {
                Config.Actual.WebHookOnlyMode = value;
                RaisePropertyChanged();
            }
        }
    }

    private string uriErrorMessageText_fieldValue = string.Empty;
    public string UriErrorMessage {
        get => uriErrorMessageText_fieldValue;
        set => Set(ref uriErrorMessageText_fieldValue, value);
    }
    /// <summary>
    /// Blank input clears the stored URI. Valid absolute input replaces it. Invalid input leaves
    /// the stored value as it was and only sets UriErrorMessage, which is shared with
    /// SignalRBaseUri, so a valid entry in either field clears a message set by the other.
    /// </summary>
    public string ServiceBaseUri {
        get => Config.Actual.ServiceBaseUri?.ToString() ?? string.Empty;
        set {
            if (string.IsNullOrWhiteSpace(value))
            {
                Config.Actual.ServiceBaseUri = null;
                RaisePropertyChanged();
                UriErrorMessage = string.Empty;
            }
            else
            {
                // Unlike SignalRBaseUri, no scheme is added here, so "host.local" without a scheme
                // is not an absolute URI and gets the error message.
                if (Uri.TryCreate(value, UriKind.Absolute, out var validUri))
                {
                    Config.Actual.ServiceBaseUri = validUri;
                    RaisePropertyChanged();
                    UriErrorMessage = string.Empty;
                }
                else
                {
                    // FmtInv fills {0} with the raw text the user typed, not the trimmed text.
                    UriErrorMessage = @"""{0}"" is not a valid URI for the Service Base URI.".FmtInv(value);
                }
            }
        }
    }
    public string? SignalRBaseUri {
        get => Config.Actual.SignalRBaseUri?.ToString() ?? string.Empty;
        set {
            if (string.IsNullOrWhiteSpace(value))
            {
                Config.Actual.SignalRBaseUri = null;
                RaisePropertyChanged();
                UriErrorMessage = string.Empty;
            }
            else
            {
                if (TryCoerceUri(value, out var validUri))
                {
                    Config.Actual.SignalRBaseUri = validUri;
                    RaisePropertyChanged();
                    UriErrorMessage = string.Empty;
                }
                else
                {
                    UriErrorMessage = @"""{0}"" is not a valid URI for the SignalR Base URI.".FmtInv(value);
                }
            }
        }
    }

    private static bool TryCoerceUri(string text, [NotNullWhen(true)] out Uri? uri)
    {
        text = text?.Trim() ?? string.Empty;
        // Any colon, including one that only separates a port, counts as already having a scheme,
        // so such text is passed to Uri.TryCreate unchanged.
        if (!text.ContainsOrd(':'))
        {
            text = "https://" + text;
        }
        if (Uri.TryCreate(text, UriKind.Absolute, out var localUri))
        {
            uri = localUri;
            return true;
        }
        else
        {
            uri = null;
            return false;
        }
    }

    public EffectiveConfig Config { get; }
    public DataSession Session { get; }

    /// <summary>
    /// Raised through SetIsChanged by user edits. The public setter is the only way the flag can go
    /// back to false.
    /// </summary>
    private bool isChanged;
    public bool IsChanged {
        get => isChanged;
        set
        {
            if (Set(ref isChanged, value))
            {
                OnIsChangedChanged();
            }
        }
    }
    /// <summary>
    /// Called only when the IsChanged value really changes, in either direction.
    /// </summary>
    protected abstract void OnIsChangedChanged();

    /// <summary>
    /// Sets the <see cref="IsChanged"/> flag to <paramref name="databasePropertyValueWasChanged"/> and
    /// updates the status value of <see cref="DefaultStatusValuesError"/>, <see cref="ShopsError"/>,
    /// and <see cref="QuickListTestMessage"/>
    /// </summary>
    /// <param name="databasePropertyValueWasChanged">Whether or not the value changed.</param>
    /// <remarks>This should only be used by a derived type if it observes an explicit change
    /// to a database-controlled property, e.g. a database connection string.</remarks>
    public bool SetDatabaseIsChanged(bool databasePropertyValueWasChanged)
    {
        // In New, Loading, Constructed and while shops or status values are loading, a database
        // edit is not recorded and the method returns false. In the settled statuses it is
        // recorded and moves the status to DatabaseSettingsMutated.
        switch (status)
        {
        case SettingsViewModelStatus.New:
        case SettingsViewModelStatus.Loading:
        case SettingsViewModelStatus.Constructed:
            return false;
        case SettingsViewModelStatus.ShopsLoading:
        case SettingsViewModelStatus.StatusValuesLoading:
            return false;
        case SettingsViewModelStatus.SavedDatabaseSettingsLoaded: // happens on app startup
        case SettingsViewModelStatus.ShopsLoaded:
        case SettingsViewModelStatus.ShopMustBeSet:
        case SettingsViewModelStatus.ShopsLoadError:
        case SettingsViewModelStatus.StatusValuesLoaded:
        case SettingsViewModelStatus.StatusValuesLoadError:
        case SettingsViewModelStatus.DatabaseSettingsMutated:
            // SetIsChanged returns its argument, so changed is true exactly when the caller
            // reported a change, even if IsChanged was already true.
            var changed = SetIsChanged(databasePropertyValueWasChanged);
            if (changed)
            {
                SetStatus(SettingsViewModelStatus.DatabaseSettingsMutated);
            }
            return changed;
        default:
            throw ExhaustiveMatch.Failed(status);
        }
    }
    /// <summary>
    /// Sets the <see cref="IsChanged"/> flag to <paramref name="propertyValueWasChanged"/> if
    /// <paramref name="propertyValueWasChanged"/> is <c>true</c>.
    /// </summary>
    /// <param name="propertyValueWasChanged">Whether or not the property value was changed.</param>
    /// <returns><paramref name="propertyValueWasChanged"/></returns>
    /// <remarks>This method is not intended for external use.  Use the public methods of this class to
    /// properly configure individual property behaviors while maintaining the integrity of the
    /// <see cref="SettingsViewModelStatus"/>.</remarks>
    public bool SetIsChanged(bool propertyValueWasChanged) {
        // Only a false-to-true move is made here. Passing false never clears an existing change,
        // so one real edit followed by edits that change nothing still leaves IsChanged true.
        if (!IsChanged && propertyValueWasChanged)
        {
            // do not tell this object that it has not changed if it has.
            IsChanged = propertyValueWasChanged;
        }
        return propertyValueWasChanged;
    }
    #endregion

    #region RefreshStatusValuesAsync

    /// <summary>
    /// Virtual so derived types can supply the list. With NoDataSource it returns an empty list at
    /// once, which RefreshStatusValuesAsync reports as unavailable rather than as an exception.
    /// </summary>
    protected virtual Task<IReadOnlyList<RepairOrderStatus>> LoadStatusValuesAsync()
    {
        if (Session.DataSource is NoDataSource)
        {
            return Task.FromResult<IReadOnlyList<RepairOrderStatus>>(Array.Empty<RepairOrderStatus>());
        }

        // Task.Run starts the repository call off the calling thread; the returned task completes
        // when the inner fetch completes.
        return Task.Run<IReadOnlyList<RepairOrderStatus>>(() => Session.DataSource.RepairOrders.GetStatusValuesAsync(CancellationToken.None));
    }
    protected async Task RefreshStatusValuesAsync()
    {
        // Each increment is paired with the DecrementBusyDepth in finally, so the busy indicator
        // is released on success, on error and on the shop-required path.
        IncrementBusyDepth("Loading RO Status Values...");
        try
        {
            SetStatus(SettingsViewModelStatus.StatusValuesLoading);

            var roStatusList = await LoadStatusValuesAsync().ContinueOnCapturedContext();
            // An empty list is turned into a user message instead of reaching NonEmptyCollection
            // and SetQuickListStatusValues, which both need at least one item.
            if (roStatusList.Count == 0)
            {
                DefaultStatusValuesError = "RO Status information is unavailable.";
                SetStatus(SettingsViewModelStatus.StatusValuesLoadError);
            }
            else
            {
                SetDefaultStatusValues(new NonEmptyCollection<RepairOrderStatus>(roStatusList));
                SetQuickListStatusValues(roStatusList);
                DefaultStatusValuesError = null;
                SetStatus(SettingsViewModelStatus.StatusValuesLoaded);
            }
        }
        catch (ShopRequiredUserReadableException)
        {
            // This exception means the data source needs a shop first. It moves to ShopMustBeSet,
            // whose messages ask the user to pick one, and DefaultStatusValuesError is left for
            // SetStatus to replace.
            SetStatus(SettingsViewModelStatus.ShopMustBeSet);
        }
        catch (Exception ex)
        {
            // The message is stored before SetStatus because the StatusValuesLoadError branch
            // copies DefaultStatusValuesError into QuickListTestMessage.
            DefaultStatusValuesError = ex.Message;
            SetStatus(SettingsViewModelStatus.StatusValuesLoadError);
        }
        finally
        {
            DecrementBusyDepth();
        }
    }

    /// <summary>
    /// Loads status values only after shops loaded without an exception, because status values can
    /// depend on the selected shop.
    /// </summary>
    protected async Task RefreshShopsAsync()
    {
        var success = await RefreshShops_LoadShops_Async().ContinueOnCapturedContext();
        if (success)
        {
            await SetStatus_StatusValuesLoading_to_StatusValuesLoaded_Async().ContinueOnCapturedContext();
        }
    }
    /// <summary>
    /// Returns true when the shop list was applied and false when an exception was caught. The
    /// caught message is shown through ShopsError and ShopsLoadError.
    /// </summary>
    private async Task<bool> RefreshShops_LoadShops_Async()
    {
        IncrementBusyDepth("Loading shops list...");
        try
        {
            SetStatus(SettingsViewModelStatus.ShopsLoading);

            // Stays null when shops are unsupported. SetShops checks ShopsSupported before it
            // looks at the list, so null is not treated as an error in that case.
            IReadOnlyList<Shop>? shops = null;
            if (ShopsSupported)
            {
                shops = await Task.Run(() => Session.DataSource.Shops.GetShopsAsync(CancellationToken.None)).ContinueOnCapturedContext();
            }

            // SetShops may itself move the status to ShopsLoadError when the list is null or
            // empty, before the ShopsLoaded move that follows.
            SetShops(shops);
            SetStatus(SettingsViewModelStatus.ShopsLoaded);
            return true;
        }
        catch (Exception ex)
        {
            ShopsError = ex.Message;
            SetStatus(SettingsViewModelStatus.ShopsLoadError);
            return false;
        }
        finally
        {
            DecrementBusyDepth();
        }
    }
    /// <summary>
    /// Every instance starts in New, and the only way out is through Constructed or Loading.
    /// </summary>
    private SettingsViewModelStatus status = SettingsViewModelStatus.New;
    /// <summary>
    /// Works in two steps. First it checks the move from the current status against the table below
    /// and throws InvalidOperationException naming the target on a move not listed. Then it stores
    /// the new status and sets the enabled flags and messages for it.
    /// </summary>
    public void SetStatus(SettingsViewModelStatus newStatus)
    {

        // Self-moves are allowed only where listed: ShopMustBeSet, ShopsLoadError,
        // StatusValuesLoadError and DatabaseSettingsMutated. Constructed to Constructed returns at
        // once without resetting the messages.
        switch (status)
        {
        case SettingsViewModelStatus.New:
            if (newStatus is not (SettingsViewModelStatus.Constructed or SettingsViewModelStatus.Loading))
                throw new InvalidOperationException("Cannot transition from New to " + newStatus);
            break;
        case SettingsViewModelStatus.Loading:
            if (newStatus is not SettingsViewModelStatus.Constructed)
                throw new InvalidOperationException("Cannot transition from Loading to " + newStatus);
            break;
        case SettingsViewModelStatus.Constructed:
            switch (newStatus)
            {
            case SettingsViewModelStatus.Constructed: return; // same status, do nothing.
            case SettingsViewModelStatus.SavedDatabaseSettingsLoaded: break;
            default: throw new InvalidOperationException("Cannot transition from Constructed to " + newStatus);
            }
            break;
        case SettingsViewModelStatus.SavedDatabaseSettingsLoaded:
            switch (newStatus)
            {
            case SettingsViewModelStatus.ShopsLoading:
            case SettingsViewModelStatus.ShopsLoaded:
            case SettingsViewModelStatus.ShopsLoadError:
            case SettingsViewModelStatus.Constructed:
                break;
            default:
                throw new InvalidOperationException("Cannot transition from SavedDatabaseSettingsLoaded to " + newStatus);
            }
            break;
        case SettingsViewModelStatus.ShopsLoading:
            switch (newStatus)
            {
            case SettingsViewModelStatus.ShopsLoaded:
            case SettingsViewModelStatus.ShopsLoadError:
                break;
            default:
                throw new InvalidOperationException("Cannot transition from ShopsLoading to " + newStatus);
            }
            break;
        case SettingsViewModelStatus.ShopsLoaded:
            switch (newStatus)
            {
            case SettingsViewModelStatus.ShopsLoading:
            case SettingsViewModelStatus.ShopMustBeSet:
            case SettingsViewModelStatus.ShopsLoadError:
            case SettingsViewModelStatus.StatusValuesLoading:
            case SettingsViewModelStatus.Constructed:
                break;
            default:
                throw new InvalidOperationException("Cannot transition from ShopsLoaded to " + newStatus);
            }
            break;
        case SettingsViewModelStatus.ShopMustBeSet:
            switch (newStatus)
            {
            case SettingsViewModelStatus.Constructed:
            case SettingsViewModelStatus.ShopsLoading:
            case SettingsViewModelStatus.ShopsLoaded:
            case SettingsViewModelStatus.ShopMustBeSet:
            case SettingsViewModelStatus.ShopsLoadError:
            case SettingsViewModelStatus.StatusValuesLoading:
                break;
            default:
                throw new InvalidOperationException("Cannot transition from ShopMustBeSet to " + newStatus);
            }
            break;
        case SettingsViewModelStatus.ShopsLoadError:
            switch (newStatus)
            {
            case SettingsViewModelStatus.ShopsLoading:
            case SettingsViewModelStatus.ShopMustBeSet:
            case SettingsViewModelStatus.ShopsLoadError:
            case SettingsViewModelStatus.Constructed:
            case SettingsViewModelStatus.DatabaseSettingsMutated:
                break;
            default:
                throw new InvalidOperationException("Cannot transition from ShopsLoadError to " + newStatus);
            }
            break;
        case SettingsViewModelStatus.StatusValuesLoading:
            switch (newStatus)
            {
            case SettingsViewModelStatus.ShopsLoading:
            case SettingsViewModelStatus.ShopMustBeSet:
            case SettingsViewModelStatus.StatusValuesLoaded:
            case SettingsViewModelStatus.StatusValuesLoadError:
            case SettingsViewModelStatus.Constructed:
                break;
            default:
                throw new InvalidOperationException("Cannot transition from StatusValuesLoading to " + newStatus);
            }
            break;
        case SettingsViewModelStatus.StatusValuesLoaded:
            switch (newStatus)
            {
            case SettingsViewModelStatus.ShopsLoading:
            case SettingsViewModelStatus.StatusValuesLoading:
            case SettingsViewModelStatus.DatabaseSettingsMutated:
            case SettingsViewModelStatus.Constructed:
                break;
            default:
                throw new InvalidOperationException("Cannot transition from StatusValuesLoaded to " + newStatus);
            }
            break;
        case SettingsViewModelStatus.StatusValuesLoadError:
            switch (newStatus)
            {
            case SettingsViewModelStatus.ShopMustBeSet:
            case SettingsViewModelStatus.ShopsLoadError:
            case SettingsViewModelStatus.StatusValuesLoadError:
            case SettingsViewModelStatus.DatabaseSettingsMutated:
            case SettingsViewModelStatus.Constructed:
                break;
            default:
                throw new InvalidOperationException("Cannot transition from StatusValuesLoadError to " + newStatus);
            }
            break;
        case SettingsViewModelStatus.DatabaseSettingsMutated:
            switch(newStatus)
            {
            case SettingsViewModelStatus.ShopMustBeSet:
            case SettingsViewModelStatus.ShopsLoadError:
            case SettingsViewModelStatus.StatusValuesLoadError:
            case SettingsViewModelStatus.DatabaseSettingsMutated:
            case SettingsViewModelStatus.Constructed:
                break;
            default: throw new InvalidOperationException("Cannot transition from DatabaseSettingsMutated to " + newStatus);
            }
            break;
        default:
            throw ExhaustiveMatch.Failed(status);
        }

        // The status is stored before the flags are set because the enabled-flag setters raise
        // PropertyChanged for SelectedDefaultStatusValue and SelectedShop, whose getters read
        // status.
        status = newStatus;
        // Loading has no branch of its own, so it reaches default and leaves every flag and
        // message as it was.
        switch (status)
        {
        case SettingsViewModelStatus.New:
            throw new InvalidOperationException("This should never happen.");
        case SettingsViewModelStatus.Constructed:
            SelectedDefaultStatusValueEnabled = false;
            DefaultStatusValuesError = "Not loaded";
            SelectedShopEnabled = false;
            ShopsError = "Not loaded";
            QuickListStatusValuesEnabled = false;
            QuickListTestMessage = "Not loaded";
            break;
        case SettingsViewModelStatus.SavedDatabaseSettingsLoaded:
            SelectedDefaultStatusValueEnabled = false;
            DefaultStatusValuesError = "Loading...";
            SelectedShopEnabled = false;
            ShopsError = "Loading...";
            QuickListStatusValuesEnabled = false;
            QuickListTestMessage = "Loading...";
            break;
        case SettingsViewModelStatus.ShopsLoading:
            SelectedDefaultStatusValueEnabled = false;
            DefaultStatusValuesError = "Loading...";
            SelectedShopEnabled = false;
            ShopsError = "Loading...";
            QuickListStatusValuesEnabled = false;
            QuickListTestMessage = "Loading...";
            break;
        case SettingsViewModelStatus.ShopsLoaded:
            SelectedDefaultStatusValueEnabled = false;
            DefaultStatusValuesError = "Loading...";
            SelectedShopEnabled = true;
            ShopsError = null;
            QuickListStatusValuesEnabled = false;
            QuickListTestMessage = "Loading...";
            break;
        case SettingsViewModelStatus.ShopMustBeSet:
            SelectedDefaultStatusValueEnabled = false;
            DefaultStatusValuesError = "Please select a Shop to continue.";
            SelectedShopEnabled = true;
            ShopsError = "Please select a Shop to continue.";
            QuickListStatusValuesEnabled = false;
            QuickListTestMessage = "Please select a Shop to continue.";
            break;
        // The messages are left alone so that a ShopsError or DefaultStatusValuesError set by the
        // caller just before this move stays visible.
        case SettingsViewModelStatus.ShopsLoadError:
            SelectedDefaultStatusValueEnabled = false;
            SelectedShopEnabled = false;
            QuickListStatusValuesEnabled = false;
            break;
        case SettingsViewModelStatus.StatusValuesLoading:
            SelectedDefaultStatusValueEnabled = false;
            DefaultStatusValuesError = "Loading...";
            QuickListStatusValuesEnabled = false;
            QuickListTestMessage = "Loading...";
            break;
        case SettingsViewModelStatus.StatusValuesLoaded:
            SelectedDefaultStatusValueEnabled = true;
            DefaultStatusValuesError = null;
            SelectedShopEnabled = true;
            ShopsError = null;
            QuickListStatusValuesEnabled = true;
            QuickListTestMessage = null;
            break;
        // DefaultStatusValuesError is not reset here. It must already hold the failure text,
        // because QuickListTestMessage is copied from it.
        case SettingsViewModelStatus.StatusValuesLoadError:
            SelectedDefaultStatusValueEnabled = false;
            SelectedShopEnabled = true;
            ShopsError = null;
            QuickListStatusValuesEnabled = true;
            QuickListTestMessage = DefaultStatusValuesError;
            break;
        case SettingsViewModelStatus.DatabaseSettingsMutated:
            SelectedDefaultStatusValueEnabled = false;
            DefaultStatusValuesError = Resources.Settings_DefaultStatusFilter_SelectedTargetSystemNotApplied;
            SelectedShopEnabled = false;
            ShopsError = Resources.Settings_DefaultStatusFilter_SelectedTargetSystemNotApplied;
            QuickListStatusValuesEnabled = false;
            QuickListTestMessage = Resources.Settings_DefaultStatusFilter_SelectedTargetSystemNotApplied;
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// Entry point for the full load after saved settings are read. Only Constructed allows the
    /// move to SavedDatabaseSettingsLoaded, so this throws from any other status.
    /// </summary>
    public async Task SetStatus_SavedDatabaseSettingsLoaded_to_ShopsLoaded_to_StatusValuesLoaded_Async()
    {
        SetStatus(SettingsViewModelStatus.SavedDatabaseSettingsLoaded);
        await RefreshShopsAsync().ContinueOnCapturedContext();
    }
    protected async Task SetStatus_StatusValuesLoading_to_StatusValuesLoaded_Async() {
        await RefreshStatusValuesAsync().ContinueOnCapturedContext();
        // RefreshStatusValuesAsync ends in StatusValuesLoaded, StatusValuesLoadError or
        // ShopMustBeSet. The status move and notifications below run only if the status is
        // ShopsLoaded at this point.
        if (status is not SettingsViewModelStatus.ShopsLoaded) {
            return;
        }

        SetStatus(SettingsViewModelStatus.StatusValuesLoaded);

        RaisePropertyChanged(nameof(SelectedDefaultStatusValue));
        RaisePropertyChanged(nameof(SelectedShop));
        RaisePropertyChanged(nameof(QuickListStatusValues));
    }
    #endregion

    #region SetDefaultStatusValues/SetShops
    /// <summary>
    /// Replaces the list, then picks the entry whose ConfigIdentifier matches Config.DefaultStatus
    /// ignoring case; with several matches the last one wins. For example, a saved "open" selects
    /// the "Open" status.
    /// </summary>
    protected void SetDefaultStatusValues(NonEmptyCollection<RepairOrderStatus> statusValues)
    {
        DefaultStatusValues.Clear();
        RepairOrderStatus? effectiveDefault = null;
        foreach (var statusValue in statusValues)
        {
            if (string.Equals(statusValue.ConfigIdentifier, Config.DefaultStatus, StringComparison.OrdinalIgnoreCase))
            {
                effectiveDefault = statusValue;
            }
            DefaultStatusValues.Add(statusValue);
        }
        // Single throws InvalidOperationException unless exactly one entry is the data-source
        // default, so a list with no match needs exactly one such entry.
        effectiveDefault ??= DefaultStatusValues.Single(s => s.IsDataSourceDefault);
        SelectedDefaultStatusValue = effectiveDefault;
    }
    /// <summary>
    /// Both null and empty input throw ArgumentNullException. It rebuilds the check-box list,
    /// keeping the saved selection from config.
    /// </summary>
    protected void SetQuickListStatusValues(IReadOnlyList<RepairOrderStatus> statusValues)
    {
        if (statusValues == null || statusValues.Count == 0)
        {
            throw new ArgumentNullException(nameof(statusValues));
        }

        // The saved quick-list selection. When it is empty, the configured default status is
        // checked instead.
        var selectedIdsSet = Config.GetAllQuickListStatuses();

        // Handlers are removed from the old items before Clear so that the discarded items no
        // longer write to config.
        foreach (var item in QuickListStatusValues)
        {
            item.PropertyChanged -= QuickListItemPropertyChanged;
        }
        QuickListStatusValues.Clear();
        foreach (var statusValue in statusValues)
        {
            var isSelected = false;
            if (selectedIdsSet.Contains(statusValue.ConfigIdentifier))
            {
                isSelected = true;
            }
            else if (selectedIdsSet.Count == 0)
            {
                // Reached only when nothing is saved. It matches the default status ignoring case,
                // like SetDefaultStatusValues.
                if (string.Equals(statusValue.ConfigIdentifier, Config.DefaultStatus, StringComparison.OrdinalIgnoreCase))
                {
                    isSelected = true;
                }
            }
            var newItem = new CheckBoxListItem<RepairOrderStatus>(statusValue, isSelected);
            newItem.PropertyChanged += QuickListItemPropertyChanged;
            QuickListStatusValues.Add(newItem);
        }

        // make sure at least one option is checked.
        if (QuickListStatusValues.Count(cbi => cbi.IsSelected) == 0)
        {
            // At least one box stays checked. When none matched, the single data-source default is
            // checked; Single throws if there is not exactly one. The handler is already attached,
            // so this can write the config string.
            QuickListStatusValues.Single(cbi => cbi.Item.IsDataSourceDefault).IsSelected = true;
        }
    }
    /// <summary>
    /// Only IsSelected changes are written back; other property changes on an item are ignored.
    /// </summary>
    private void QuickListItemPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if(e.PropertyName == nameof(CheckBoxListItem<RepairOrderStatus>.IsSelected))
        {
            QuickListSelectedStatusesUpdateConfiguration();
        }
    }
    /// <summary>
    /// Turns the checked items into one config string and writes it only when it differs from the
    /// stored value.
    /// </summary>
    private void QuickListSelectedStatusesUpdateConfiguration()
    {
        // Distinct and OrderBy make the string independent of check order. For example, checking
        // "Open", then "Closed", gives "Closed;Open", the same as the reverse order.
        var configStatusValue = QuickListStatusValues.Where(cbi => cbi.IsSelected).Select(cbi => cbi.Item.ConfigIdentifier).Distinct().OrderBy(ci => ci).StringJoin(";");
        // The comparison result goes to SetIsChanged, so an identical string leaves IsChanged and
        // the config untouched.
        if(SetIsChanged(Config.Actual.QuickListStatuses != configStatusValue))
        {
            Config.Actual.QuickListStatuses = configStatusValue;
        }
    }

    /// <summary>
    /// Placeholder for no selected shop, with an empty identifier. It is shared by all instances
    /// and is always the first entry in Shops.
    /// </summary>
    private static readonly Shop
        _noShop = new(DalrevoIdentifier.Empty, Resources.Settings_Shops_NoShop, null);
    /// <summary>
    /// Rebuilds Shops with the placeholder first and selects the configured shop, falling back to
    /// the placeholder.
    /// </summary>
    protected void SetShops(IReadOnlyList<Shop>? shops)
    {
        Shops.Clear();
        Shops.Add(_noShop);

        // Without shop support, the picker shows only the placeholder, disabled, and no error.
        if (!ShopsSupported)
        {
            SelectedShop = _noShop;
            SelectedShopEnabled = false;
            ShopsError = null;
            return;
        }

        // Shops are supported but none came back, so this is reported as a load error and the list
        // keeps only the placeholder.
        if (shops == null || shops.Count == 0)
        {
            ShopsError = Resources.Settings_Shops_ErrorNoShops;
            SetStatus(SettingsViewModelStatus.ShopsLoadError);
            return;
        }

        Shop? selectedShop = null;
        // Matching uses DalrevoIdentifier.Compare on parsed identifiers, not string equality of
        // the config text.
        var selectedShopId = DalrevoIdentifier.FromText(this.Config.ShopId);
        foreach (var shop in shops)
        {
            Shops.Add(shop);
            if (DalrevoIdentifier.Compare(shop.ShopId, selectedShopId) == 0)
            {
                selectedShop = shop;
            }
        }
        // A configured shop that is not in the returned list falls back to the placeholder.
        SelectedShop = selectedShop ?? _noShop;
    }
    #endregion
    #region SelectedDefaultStatusValue/SelectedShop
    /// <summary>
    /// Derived from config on every read, not cached. It returns null unless status is
    /// StatusValuesLoaded.
    /// </summary>
    public RepairOrderStatus? SelectedDefaultStatusValue {
        get {
            if (status == SettingsViewModelStatus.StatusValuesLoaded) {
                if (DefaultStatusValues.Count == 0) {
                    throw new InvalidOperationException("DefaultStatusValues is empty.");
                }
                // Matches Config.DefaultStatus exactly. If nothing matches, it falls back to the
                // single data-source default, and Single throws if there is not exactly one.
                RepairOrderStatus dsvItem = DefaultStatusValues.SingleOrDefault(dsv => dsv.ConfigIdentifier == Config.DefaultStatus);
                if (dsvItem == null) {
                    dsvItem = DefaultStatusValues.Single(dsv => dsv.IsDataSourceDefault);
                }
                return dsvItem;
            } else {
                return null;
            }
        }
        // Outside StatusValuesLoaded, assignments are ignored silently. Inside it, null throws,
        // and config is written only when the identifier differs.
        set {
            if (status == SettingsViewModelStatus.StatusValuesLoaded) {
                if (value == null) {
                    throw new ArgumentNullException(nameof(value));
                }
                if (SetIsChanged(Config.Actual.DefaultStatus != value.ConfigIdentifier)) {
                    Config.Actual.DefaultStatus = value.ConfigIdentifier;
                    RaisePropertyChanged();
                }
            }
        }
    }
    /// <summary>
    /// Returns null outside the four statuses in which a shop list is present. Inside them it
    /// resolves Config.Actual.ShopId against Shops and falls back to the placeholder.
    /// </summary>
    public Shop? SelectedShop {
        get {
            switch(status)
            {
            case SettingsViewModelStatus.ShopsLoaded:
            case SettingsViewModelStatus.ShopMustBeSet:
            case SettingsViewModelStatus.StatusValuesLoaded:
            case SettingsViewModelStatus.StatusValuesLoadError:
                if (!ShopsSupported)
                {
                    return _noShop;
                }
                // An empty identifier and an identifier that matches no entry both resolve to the
                // placeholder.
                var shopId = DalrevoIdentifier.FromText(Config.Actual.ShopId);
                if (shopId.IsEmpty)
                {
                    return _noShop;
                }
                var shop = Shops.SingleOrDefault(s => DalrevoIdentifier.Compare(s.ShopId, shopId) == 0);
                if (shop != null)
                {
                    return shop;
                }

                return _noShop;
            default:
                return null;
            }
        }
        // Acts only in the same four statuses and only with shop support. The value must be an
        // item of Shops, so the view cannot select a shop that is not listed.
        set {
            switch (status)
            {
            case SettingsViewModelStatus.ShopsLoaded:
            case SettingsViewModelStatus.ShopMustBeSet:
            case SettingsViewModelStatus.StatusValuesLoaded:
            case SettingsViewModelStatus.StatusValuesLoadError:
                if (!ShopsSupported)
                {
                    return;
                }
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }
                // Contains uses the Shop type's equality, so a separately built Shop counts as
                // present only if it is equal to a listed instance.
                if (Shops.Contains(value) == false)
                {
                    throw new ArgumentException("Value is not present in Shops.");
                }

                var shopIdString = value.ShopId.ToString();
                if (shopIdString == null)
                {
                    throw new InvalidOperationException("ShopId.ToString() returned null.");
                }

                if (SetIsChanged(Config.Actual.ShopId != shopIdString))
                {
                    Config.Actual.ShopId = shopIdString;
                    RaisePropertyChanged();
                    // The data source switches to the new shop before the status values reload.
                    // The reload is started but not awaited, so the setter returns while it runs,
                    // and RefreshStatusValuesAsync catches its own load errors.
                    Session.DataSource.Shops.CurrentShopId = value.ShopId;

                    // update status values
                    // don't wait for this task to complete
                    _ = SetStatus_StatusValuesLoading_to_StatusValuesLoaded_Async();
                }
                break;

            default:
                break;
            }
        }
    }
    #endregion
}
