/*
 * Backs the repair-order grid. It loads the status list, chooses a selected status, then loads
 * that status's repair orders from the data session, using the cache first or a fresh fetch. Each
 * order is wrapped in a RepairOrderViewModel and shown through a filtered, sorted default
 * collection view. Status values must be loaded before orders, because loading orders does nothing
 * while no status is selected. When the quick list is enabled, the auto-refresh tick also pushes
 * the loaded orders, plus those of other configured statuses, to the web service client. On
 * closing, a visible phone column's width is clamped and saved to the config file.
 */
using CommunityToolkit.Mvvm.Input;
using VelsaVel.Services;
using VelsaVel.Services.ErrorLogging;
using VelsaVel.Services.RepairOrderTracking;
using VelsaVel.Services.DalrevoWebServices;
using Sfcd.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using VelsaVel.Model;
using System.Runtime.CompilerServices;
using VelsaVel.Config;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;

namespace VelsaVel.Views
{
    public class RepairOrdersViewModel : ClientBusyViewModel, IDalrevoAreaViewModel
    {
#region Fields

        private readonly MainViewModel mainViewModel;
        private readonly DataSession session;
        private readonly ICreatedLogService createdLogService;
        private readonly IErrorLoggerService errorLogger;
        private readonly IErrorDisplayService errorDisplay;
        private readonly IDalrevoDviWebServiceClient dalrevoWebService;
        private readonly EffectiveConfig effectiveConfig;
        /// <summary>
        /// Whitespace-separated words from Filter. An empty array makes the view filter accept
        /// every row.
        /// </summary>
        private string[] filterTerms = { };

#endregion

#region Columns

        public GridColumnViewModel  PrimaryKeyColumn        { get; } = new GridColumnViewModel();
        public GridColumnViewModel  RepairOrderNumberColumn { get; } = new GridColumnViewModel();
        public GridColumnViewModel  InvoiceNumberColumn     { get; } = new GridColumnViewModel();
        public GridColumnViewModel  EstimateNumberColumn    { get; } = new GridColumnViewModel();
        public GridColumnViewModel  StatusColumn            { get; } = new GridColumnViewModel();
        public GridColumnViewModel  PhoneColumn             { get; } = new GridColumnViewModel();
        public GridColumnViewModel  ActionsColumn           { get; } = new GridColumnViewModel();
        public GridColumnViewModel  DateCreatedColumn       { get; } = new GridColumnViewModel();
        public GridColumnViewModel  DateDueColumn           { get; } = new GridColumnViewModel();
        public GridColumnViewModel  DateAppointmentColumn   { get; } = new GridColumnViewModel();
        public GridColumnViewModel  DateArrivedColumn       { get; } = new GridColumnViewModel();
        public GridColumnViewModel  DateFinishedColumn      { get; } = new GridColumnViewModel();
        public GridColumnViewModel  DatePaidColumn          { get; } = new GridColumnViewModel();
        public GridColumnViewModel  DatePromisedColumn      { get; } = new GridColumnViewModel();

#endregion

#region Constructor

        /// <summary>
        /// Every dependency is required, and a null one throws ArgumentNullException.
        /// GetDefaultView returns the shared default view of RepairOrders, so the filter and
        /// sorting set here apply to controls bound to that collection through its default view.
        /// </summary>
        public RepairOrdersViewModel(MainViewModel mainViewModel, DataSession session, ICreatedLogService createdLogService, IErrorLoggerService errorLogger, IErrorDisplayService errorDisplay, IDalrevoDviWebServiceClient dalrevoWebService, EffectiveConfig effectiveConfig) : base(mainViewModel)
        {
            this.mainViewModel = mainViewModel ?? throw new ArgumentNullException(nameof(mainViewModel));
            this.session = session ?? throw new ArgumentNullException(nameof(session));
            this.createdLogService = createdLogService ?? throw new ArgumentNullException(nameof(createdLogService));
            this.errorLogger = errorLogger ?? throw new ArgumentNullException(nameof(errorLogger));
            this.errorDisplay = errorDisplay ?? throw new ArgumentNullException(nameof(errorDisplay));
            this.dalrevoWebService = dalrevoWebService ?? throw new ArgumentNullException(nameof(dalrevoWebService));
            this.effectiveConfig = effectiveConfig ?? throw new ArgumentNullException(nameof(effectiveConfig));

            StatusValues = new ObservableCollection<RepairOrderStatus>();
            RepairOrders = new ObservableCollection<RepairOrderViewModel>();
            RepairOrdersCollectionView = CollectionViewSource.GetDefaultView(RepairOrders);
            RepairOrdersCollectionView.Filter = RepairOrdersCollectionViewFilter;

            RefreshDataCommand = CreateBusyCommand(RefreshData);
            SelectedStatusValueChangedCommand = CreateBusyCommand(SelectedStatusValueChanged);

            // Initial visibility comes straight from config. DisplayRepairOrders later resets the
            // key, number and status columns and re-applies the config-hidden ones.
            PrimaryKeyColumn    .IsVisible  = effectiveConfig.ShowPrimaryKeyColumn;
            InvoiceNumberColumn .IsVisible  = effectiveConfig.ShowInvoiceColumn;
            EstimateNumberColumn.IsVisible  = effectiveConfig.ShowEstimateColumn;
            StatusColumn        .IsVisible  = effectiveConfig.ShowStatusColumn;
            PhoneColumn         .IsVisible  = effectiveConfig.ShowPhoneColumn;
            PhoneColumn         .Width      = (double)effectiveConfig.PhoneColumnWidth;
            ActionsColumn       .IsVisible  = effectiveConfig.ShowActionsColumn;
            DateCreatedColumn   .IsVisible  = effectiveConfig.ShowDateCreatedColumn;
            DateDueColumn       .IsVisible  = effectiveConfig.ShowDateDueColumn;
            DateAppointmentColumn.IsVisible = effectiveConfig.ShowDateAppointmentColumn;
            DateArrivedColumn   .IsVisible  = effectiveConfig.ShowDateArrivedColumn;
            DateFinishedColumn  .IsVisible  = effectiveConfig.ShowDateFinishedColumn;
            DatePaidColumn      .IsVisible  = effectiveConfig.ShowDatePaidColumn;
            DatePromisedColumn  .IsVisible  = effectiveConfig.ShowDatePromisedColumn;
        }

#endregion

#region View Model Methods

        /// <summary>
        /// Called by the collection view for each row on every Refresh. Items are cast directly, so
        /// the view must only hold RepairOrderViewModel instances.
        /// </summary>
        private bool RepairOrdersCollectionViewFilter(object item)
        {
            if (filterTerms.Length == 0)
                return true;
            var rovm = (RepairOrderViewModel)item;
            return rovm.ContainsText(filterTerms);
        }

        /// <summary>
        /// Re-applies the current config to every existing row without reloading data.
        /// </summary>
        public void RefreshItemViewModels()
        {
            foreach (var rovm in RepairOrders)
                rovm.Refresh(effectiveConfig);
        }

        /// <summary>
        /// Empties both collections, but SelectedStatusValue keeps its old value because its setter
        /// ignores null.
        /// </summary>
        public void ClearState()
        {
            StatusValues.Clear();
            RepairOrders.Clear();
        }
        
        /// <summary>
        /// Order matters: loading the statuses sets SelectedStatusValue, which
        /// LoadRepairOrdersAsync needs, and then orders load cache-first.
        /// </summary>
        public async Task RefreshAsync()
        {
            await LoadStatusValuesAsync()   .ContinueOnCapturedContext();
            await LoadRepairOrdersAsync(true).ContinueOnCapturedContext();
        }

        public void ActiveAreaChanged()
        {
            RaisePropertyChanged(nameof(RepairOrdersToolBarVisible));
        }

        /// <summary>
        /// Always fetches fresh data. A load failure propagates to the caller, while quick-list
        /// push failures are logged and shown here.
        /// </summary>
        public async Task AutoRefreshTimerTickAsync()
        {
            await LoadRepairOrdersAsync(false).ContinueOnCapturedContext();
            if (effectiveConfig.QuickListEnabled)
            {
                // With throwOnError false, a missing company key, status or data makes the push
                // return -1 quietly. Only exceptions from the data source or web service reach the
                // catch.
                try { await PushRepairOrdersAsyncInner(false).ContinueOnCapturedContext(); }
                catch (Exception ex)
                {
                    var sed = errorLogger.SaveException(false, Resources.QuickList_Failed, ex);
                    await errorDisplay.ShowErrorMessageAsync(sed).ContinueOnCapturedContext();
                }
            }
        }

        /// <summary>
        /// The selected status is captured once, so a selection change during the await cannot mix
        /// two statuses in one load.
        /// </summary>
        private async Task LoadRepairOrdersAsync(bool useCacheFirst)
        {
            var selectedStatus = SelectedStatusValue;
            if (selectedStatus is null)
                return;

            IReadOnlyList<RepairOrder> repairOrders = null;
            // A null cache result counts as a miss and falls through to the fetch below.
            if (useCacheFirst)
                repairOrders = session.DataSource.RepairOrders.GetCachedRepairOrders(selectedStatus);

            if (repairOrders == null)
            {
                // The fetch runs on the thread pool and resumes on the captured context, so
                // DisplayRepairOrders updates the ObservableCollection on the calling thread.
                repairOrders = await Task.Run(
                    () => session.DataSource.RepairOrders.GetRepairOrdersAsync(selectedStatus))
                    .ContinueOnCapturedContext();
            }
            DisplayRepairOrders(repairOrders);
        }

        private void DisplayRepairOrders(IReadOnlyList<RepairOrder> repairOrders)
        {
            if (SelectedStatusValue is null)
                return;

            // These columns are reset before CreateRepairOrderViewModels feeds each row's value to
            // Consider. The phone, actions and date columns are not reset.
            PrimaryKeyColumn    .Reset();
            RepairOrderNumberColumn.Reset();
            InvoiceNumberColumn .Reset();
            EstimateNumberColumn.Reset();
            StatusColumn        .Reset();

            // The key is captured before the list is replaced, because the new list holds new view
            // model instances and reselection must go by key.
            var selectedPrimaryKey = SelectedRowViewModel?.PrimaryKey;
            var repairOrderViewModels = CreateRepairOrderViewModels(repairOrders);

            RepairOrders.Clear();
            RepairOrders.AddRange(repairOrderViewModels);

            // Runs after Consider, so a column that config hides stays hidden whatever the loaded
            // values were.
            if (!effectiveConfig.ShowPrimaryKeyColumn) PrimaryKeyColumn.IsVisible = false;
            if (!effectiveConfig.ShowInvoiceColumn) InvoiceNumberColumn.IsVisible = false;
            if (!effectiveConfig.ShowEstimateColumn) EstimateNumberColumn.IsVisible = false;
            if (!effectiveConfig.ShowStatusColumn) StatusColumn.IsVisible = false;

            // The MaxDate descending sort is only added when the view has no sort, so a sort the
            // user chose survives reloads.
            if (RepairOrdersCollectionView.SortDescriptions.Count == 0)
                RepairOrdersCollectionView.SortDescriptions.Add(new SortDescription(nameof(RepairOrderViewModel.MaxDate), ListSortDirection.Descending));
            RepairOrdersCollectionView.Refresh();

            // If the previously selected order is no longer loaded, FirstOrDefault yields null and
            // the selection is cleared.
            if (selectedPrimaryKey != null)
            {
                SelectedRowViewModel = RepairOrders
                    .FirstOrDefault(ro => DalrevoIdentifier.Compare(selectedPrimaryKey, ro.PrimaryKey) == 0);
            }
        }


        /// <summary>
        /// Builds one view model per order and updates the column trackers as it goes. The result
        /// comes back sorted newest MaxDate first: comparing y to x reverses the order, so rows
        /// with MaxDate 5 March and 2 March come out as 5 March, then 2 March.
        /// </summary>
        private List<RepairOrderViewModel> CreateRepairOrderViewModels(IReadOnlyList<RepairOrder> repairOrders)
        {
            var repairOrderViewModels = new List<RepairOrderViewModel>();
            foreach (var repairOrder in repairOrders)
            {
                var viewModel = new RepairOrderViewModel(
                    repairOrder,
                    createdLogService,
                    errorLogger,
                    errorDisplay,
                    effectiveConfig);

                PrimaryKeyColumn    .Consider(repairOrder.PrimaryKey);
                RepairOrderNumberColumn.Consider(repairOrder.RepairOrderNumber);
                InvoiceNumberColumn .Consider(repairOrder.InvoiceNumber);
                EstimateNumberColumn.Consider(repairOrder.EstimateNumber);
                StatusColumn        .Consider(repairOrder.Status);

                viewModel.Refresh(effectiveConfig);
                repairOrderViewModels.Add(viewModel);
            }

            repairOrderViewModels.Sort((x, y) => y.MaxDate.CompareTo(x.MaxDate));
            return repairOrderViewModels;
        }

        /// <summary>
        /// A fetch failure clears both collections and rethrows. The data source must mark exactly
        /// one status as default, so zero or two defaults throw before StatusValues is touched.
        /// </summary>
        public async Task<IReadOnlyList<RepairOrderStatus>> LoadStatusValuesAsync()
        {
            IReadOnlyList<RepairOrderStatus> statusValues;
            try
            {
                statusValues = await Task.Run(() => session.DataSource.RepairOrders.GetStatusValuesAsync()).ContinueOnCapturedContext();
            }
            catch { ClearState(); throw; }

            int dflt = statusValues.Count(ros => ros.IsDataSourceDefault);
            if (dflt != 1)
                throw new InvalidOperationException("Exactly 1 RepairOrderStatus value must be marked as DataSourceDefault.");

            bool foundConfigDefault = false;
            StatusValues.Clear();
            foreach (var statusValue in statusValues)
            {
                // The configured default is matched case-insensitively on ConfigIdentifier. If
                // several match, the last one assigned stays selected.
                if (string.Equals(statusValue.ConfigIdentifier, effectiveConfig.DefaultStatus, StringComparison.OrdinalIgnoreCase))
                {
                    SelectedStatusValue = statusValue;
                    foundConfigDefault = true;
                }

                StatusValues.Add(statusValue);
            }
            // Without a config match, the selection falls back to the single data-source default
            // checked above.
            if (!foundConfigDefault && StatusValues.Count > 0)
                SelectedStatusValue = StatusValues.Single(ros => ros.IsDataSourceDefault);

            return statusValues;
        }

#endregion

#region Push Repair Orders

        /// <summary>
        /// Diagnostic entry point: throwOnError true turns each precondition failure into a
        /// UserReadableException instead of -1.
        /// </summary>
        public Task<int> TestPushRepairOrdersAsync()
            => PushRepairOrdersAsyncInner(true);

        /// <summary>
        /// Busy depth is raised before the background push and lowered in finally, so the busy
        /// state ends even when the push throws.
        /// </summary>
        private async Task<int> PushRepairOrdersAsyncInner(bool throwOnError)
        {
            mainViewModel.IncrementBusyDepth("Pushing Repair Orders...");
            try { return await Task.Run(() => PushRepairOrdersAsyncInner2(throwOnError)).ContinueOnCapturedContext(); }
            finally { mainViewModel.DecrementBusyDepth(); }
        }

        /// <summary>
        /// Returns -1 when a precondition fails and throwOnError is false. Otherwise it returns the
        /// number of orders pushed. For example, 12 loaded orders plus two other configured
        /// statuses returning 5 and 0 orders gives 17.
        /// </summary>
        private async Task<int> PushRepairOrdersAsyncInner2(bool throwOnError)
        {
            var companyKey = effectiveConfig.DalrevoCompanyKey;
            if (string.IsNullOrWhiteSpace(companyKey))
            {
                if (throwOnError) throw new UserReadableException(Resources.QuickList_NoDalrevoCompanyKey);
                return -1;
            }

            var statuses = effectiveConfig.GetAllQuickListStatuses();
            var selectedStatus = SelectedStatusValue;
            if (statuses.Count == 0 || selectedStatus is null)
            {
                if (throwOnError) throw new UserReadableException(Resources.QuickList_NoStatusDescription);
                return -1;
            }

            int totalPushed = 0;

            // Pushes every loaded row, including rows the text filter hides, since the filter only
            // acts on the view.
            var repairOrders = RepairOrders.Select(rovm => rovm.Model).ToList();
            if (repairOrders.Count == 0)
            {
                if (throwOnError) throw new UserReadableException(Resources.QuickList_NoDataLoaded);
                return -1;
            }
            await dalrevoWebService.PushRepairOrdersAsync(
                companyKey,
                selectedStatus.Description,
                repairOrders,
                false,
                selectedStatus.ListGroupKey,
                CancellationToken.None).ConfigureAwait(false);
            totalPushed += repairOrders.Count;

            // Snapshot of the statuses so the loop does not enumerate the live collection during
            // the awaits.
            var statusValues = StatusValues.ToList();
            foreach (var statusValue in statusValues)
            {
                // The selected status is skipped because its orders were already pushed above.
                // Other statuses are pushed only if their ConfigIdentifier is among the configured
                // quick-list statuses.
                if (!ReferenceEquals(statusValue, SelectedStatusValue) && statuses.Contains(statusValue.ConfigIdentifier))
                {
                    // Fetched fresh, not from the cache. A null result ends the whole push with
                    // -1, even though earlier statuses were already sent.
                    var statusRepairOrders = await session.DataSource.RepairOrders.GetRepairOrdersAsync(statusValue, CancellationToken.None).ConfigureAwait(false);
                    if (statusRepairOrders == null)
                    {
                        if (throwOnError) throw new UserReadableException(Resources.QuickList_NoDataLoaded);
                        return -1;
                    }
                    await dalrevoWebService.PushRepairOrdersAsync(
                        companyKey,
                        statusValue.Description,
                        statusRepairOrders,
                        false,
                        statusValue.ListGroupKey,
                        CancellationToken.None).ConfigureAwait(false);
                    totalPushed += statusRepairOrders.Count;
                }
            }
            return totalPushed;
        }

#endregion

#region Interface Members

        /// <summary>
        /// Saves the phone column width only while the column is visible. The width is clamped to
        /// 50..500, so 30 is stored as 50 and 720 as 500. The config is reloaded from the file
        /// before saving, so only PhoneColumnWidth changes on top of what is on disk.
        /// </summary>
        public void Closing()
        {
            if (PhoneColumn.IsVisible)
            {
                var width = Convert.ToInt32(PhoneColumn.Width.DesiredValue);
                width = Math.Min(Math.Max(50, width), 500);
                ActualConfig config = ActualConfig.LoadFromExe(ActualConfig.EntryAssemblyFileName, true);
                config.PhoneColumnWidth = width;
                config.Save();
            }
        }

#endregion

#region Commands

        public RelayCommand RefreshDataCommand { get; }

        public RelayCommand SelectedStatusValueChangedCommand { get; }

        public RelayCommand OpenDalrevoCommand { get => mainViewModel.OpenDalrevoCommand; }

        /// <summary>
        /// Forwarded from the main view model. ActiveAreaChanged raises its change notification
        /// when the active area switches.
        /// </summary>
        public Visibility RepairOrdersToolBarVisible { get => mainViewModel.RepairOrdersToolBarVisible; }

        /// <summary>
        /// Skips the refresh if already busy. Exceptions are caught here because an async void
        /// method has no caller to observe them.
        /// </summary>
        private async void RefreshData()
        {
            if (IsBusy)
                return;
            mainViewModel.IncrementBusyDepth("Loading Repair Orders...");
            try
            {
                await LoadRepairOrdersAsync(false).ContinueOnCapturedContext();
            }
            catch (Exception ex)
            {
                var sed = errorLogger.SaveException(true, Resources.MainWindow_Error_RefreshData, ex);
                await errorDisplay.ShowErrorMessageAsync(sed).ContinueOnCapturedContext();
            }
            finally
            {
                mainViewModel.DecrementBusyDepth();
            }
        }

#endregion

#region Properties

        public RepairOrderStatus SelectedStatusValue
        {
            get => selectedStatusValue_fieldValue;
            // Ignores null and the same instance, so once a status is chosen the selection can
            // change but never return to null.
            set { if (!ReferenceEquals(selectedStatusValue_fieldValue, value) && !(value is null)) Set(ref selectedStatusValue_fieldValue, value); }
        }
        private RepairOrderStatus selectedStatusValue_fieldValue;

        /// <summary>
        /// Loads cache-first, so switching between statuses can show cached orders without a fetch.
        /// </summary>
        private async void SelectedStatusValueChanged()
        {
            await LoadRepairOrdersAsync(true).ContinueOnCapturedContext();
        }

        public string Filter
        {
            get => filter_fieldValue;
            set
            {
                Set(ref filter_fieldValue, value);
                // A null separator splits on whitespace, so "brake  pad" gives ["brake", "pad"],
                // and null or blank text gives an empty array that shows all rows. Refresh re-runs
                // the view filter at once.
                filterTerms = (value ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                RepairOrdersCollectionView.Refresh();
            }
        }
        private string filter_fieldValue;

        public bool ShowPhoneNumbers => effectiveConfig.ShowPhoneNumbers;

        /// <summary>
        /// Links are enabled for every PhoneLinkMode except NoLinks.
        /// </summary>
        public bool PhoneLinksEnabled => effectiveConfig.PhoneLinkMode != PhoneLinkMode.NoLinks;

        /// <summary>
        /// These two properties read config directly and raise no notifications themselves, so call
        /// this after the phone settings change.
        /// </summary>
        public void RefreshPhoneProperties()
        {
            RaisePropertyChanged(nameof(ShowPhoneNumbers));
            RaisePropertyChanged(nameof(PhoneLinksEnabled));
        }

        public ICollectionView RepairOrdersCollectionView { get; }

        public ObservableCollection<RepairOrderViewModel> RepairOrders { get; }

        public ObservableCollection<RepairOrderStatus> StatusValues { get; }

        public RepairOrderViewModel SelectedRowViewModel
        {
            get => selectedRowViewModel_fieldValue;
            set { Set(ref selectedRowViewModel_fieldValue, value); }
        }
        private RepairOrderViewModel selectedRowViewModel_fieldValue;

#endregion
    }
}
