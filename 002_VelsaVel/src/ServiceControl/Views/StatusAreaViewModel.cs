/*
 * Loads Windows Event Log entries for a chosen date range through IEventLogService and shows them
 * newest first in a collection view that a word filter narrows. RefreshEventsCommand leads to
 * RefreshEventsAsync, which creates a CancellationTokenSource under lockObj. CancelCommand cancels
 * that same source under the same lock. During a load the refresh command is disabled and the
 * cancel command enabled, which keeps a single refresh running. Editing EventsFilter splits the
 * text into words and re-filters the view. Changing either date raises DayCount and
 * DateRangeIsValid so the bound summary stays current.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using CommunityToolkit.Mvvm.Input;
using VelsaVel.Services.WindowsEventLog;
using Sfcd.Utility;

namespace VelsaVel.ServiceControl.Views
{
    public sealed partial class StatusAreaViewModel : VelsaVel.Views.MasterBusyViewModel, IDisposable
    {
        /// <summary>
        /// Serialises access to currentCtsOrNull between a running refresh on one side and Cancel
        /// and Dispose on the other.
        /// </summary>
        private readonly object lockObj = new object();

        /// <summary>
        /// Non-null only while a refresh is in progress; RefreshEventsAsync sets it on entry and
        /// clears it in its finally block.
        /// </summary>
        private CancellationTokenSource? currentCtsOrNull; // Guarded by lockObj.

        private readonly IEventLogService eventLogService;

        /// <summary>
        /// Holds every loaded event, unfiltered; it is refilled from the sorted query only after a
        /// load succeeds.
        /// </summary>
        public ObservableCollection2<EventViewerItem> EventItems { get; } = new ObservableCollection2<EventViewerItem>();

        /// <summary>
        /// The UI binds here, so it sees only items that pass EventsViewFilter, while EventItems
        /// keeps the full set.
        /// </summary>
        public CollectionView EventsView { get; }

        /// <summary>
        /// Each word must occur in an event's message for the event to show; the list is kept
        /// non-null so the filter can loop without checks.
        /// </summary>
        private IReadOnlyList<string> filterWords = Array.Empty<string>();

        public ObservableCollection2<string> ConfigurationNames { get; } = new ObservableCollection2<string>();

        /// <summary>
        /// Chains to the private constructor first, so the commands exist before any property
        /// setter that notifies them can run.
        /// </summary>
        public StatusAreaViewModel(IEventLogService eventLogService)
            : this(privateCtor: default)
        {
            this.eventLogService = eventLogService ?? throw new ArgumentNullException(nameof(eventLogService));

            // The default range covers three calendar days. If today is the 10th, From is the 8th
            // at 00:00 and ToIncl is the 10th, so DateRangeToExcl is the 11th and DayCount reads
            // "3 days".
            DateTime today = DateTime.Today;
            this.dateRangeFrom = today.AddDays(-2);
            this.dateRangeToIncl = today;

            this.EventsView = (CollectionView)CollectionViewSource.GetDefaultView(this.EventItems);
            this.EventsView.Filter = this.EventsViewFilter;
        }

        private StatusAreaViewModel(Private privateCtor)
        {
            this.RefreshEventsCommand = new RelayCommand(this.RefreshEvents, () => this.RefreshEventsEnabled);
            this.CancelCommand = new RelayCommand(this.Cancel, () => this.CancelEnabled);
        }

        /// <summary>
        /// Takes the lock so that disposing the source of a refresh still running cannot interleave
        /// with Cancel or with the refresh's own cleanup.
        /// </summary>
        public void Dispose()
        {
            lock (this.lockObj)
            {
                this.currentCtsOrNull?.Dispose();
            }
        }

        /// <summary>
        /// A blank filter shows everything, and any object that is not an EventViewerItem is
        /// hidden. For the filter "disk error", a message "Disk I/O Error" passes, because matching
        /// ignores case, and "disk full" fails.
        /// </summary>
        private bool EventsViewFilter(object o)
        {
            if (string.IsNullOrWhiteSpace(this.EventsFilter) || this.filterWords == null || this.filterWords.Count == 0)
                return true;

            EventViewerItem? eventItem = o as EventViewerItem;
            if (eventItem == null)
                return false;

            foreach (string word in this.filterWords)
            {
                // IndexOf returns -1 when the word is absent, so one missing word is enough to
                // hide the item.
                if (eventItem.FormattedMessage.IndexOf(word, StringComparison.OrdinalIgnoreCase) <= -1)
                    return false;
            }

            return true;
        }

        /// <remarks>
        /// Only one instance this this method should be running at a time.
        /// I.e., ensure that the <c>RefreshEventsCommand</c> is disabled until the previous issued command finishes.
        /// <para>
        /// When a refresh is cancelled, the events will be left as those from the last refresh.
        /// </para>
        /// </remarks>
        public async Task RefreshEventsAsync()
        {
            // The finally block clears the field even when the load throws or is cancelled, so the
            // next refresh does not hit the guard below.
            try
            {
                lock (this.lockObj)
                {
                    // A second concurrent call throws instead of replacing the source, which keeps
                    // Cancel aimed at the single refresh that is running.
                    if (this.currentCtsOrNull != null)
                        throw new InvalidOperationException("`this.currentCtsOrNull != null` when RefreshEventsAsync entered.");

                    this.currentCtsOrNull = new CancellationTokenSource();
                }

                using (this.currentCtsOrNull)
                {
                    await this.RefreshEventsInnerAsync(this.currentCtsOrNull.Token).ContinueOnCapturedContext();
                }
            }
            finally
            {
                lock (this.lockObj)
                {
                    this.currentCtsOrNull = null;
                }
            }
        }

        private async Task RefreshEventsInnerAsync(CancellationToken cancellationToken)
        {
            Stopwatch sw = Stopwatch.StartNew();

            try
            {
                // Paired with DecrementBusyDepth in the finally block, so the busy depth is
                // restored on success, error or cancellation.
                this.IncrementBusyDepth("Reloading Event Log entries...");

                this.EventCount = "Loading...";
                // The setters also call NotifyCanExecuteChanged, so the buttons flip at once:
                // Cancel is usable and Refresh is blocked until the finally block reverses both.
                this.CancelEnabled = true;
                this.RefreshEventsEnabled = false;

                // The query covers the half-open range [DateRangeFrom, DateRangeToExcl). If the
                // service throws, including on cancellation, Reset is never reached, so the
                // previous events stay in place.
                IReadOnlyList<EventViewerItem> eventViewerItems = await this.eventLogService.GetEventsAsync(EventLogPredicate.KnownPredicates,
                                                                                                            this.DateRangeFrom,
                                                                                                            this.DateRangeToExcl,
                                                                                                            cancellationToken)
                                                                            .ContinueOnCapturedContext();

                // Sorted newest first; events with the same timestamp are ordered by ascending
                // EventId.
                IEnumerable<EventViewerItem> query = from e in eventViewerItems
                                                     orderby e.DateTime descending, e.EventId
                                                     select e;

                this.EventItems.Reset(query);
                // Counts every loaded event, not only those the filter currently shows.
                this.EventCount = this.GetEventCount();
            }
            catch
            {
                // Any failure shows "Error" in the count and is then rethrown to the caller.
                this.EventCount = "Error";
                throw;
            }
            finally
            {
                this.DecrementBusyDepth();
                this.CancelEnabled = false;
                this.RefreshEventsEnabled = true;
            }

            sw.Stop();
        }

        private string GetEventCount()
        {
            int count = this.EventItems.Count;
            // Exactly one gives the singular form; otherwise N0 formatting adds group separators,
            // so 1234 gives "1,234 events".
            if (count == 1)
                return "1 event";
            else
                return "{0:N0} events".Fmt(count);
        }

        private string GetDayCount()
        {
            // Partial days round up. From the 8th 00:00 to an exclusive end of the 11th gives 3
            // days, and From the 10th 12:00 gives 0.5, which rounds to 1 day. A From later than
            // the end gives a value below 1, which reads as invalid.
            TimeSpan duration = this.DateRangeToExcl - this.DateRangeFrom;
            int durationInDays = (int)Math.Ceiling(duration.TotalDays);
            if (durationInDays < 1)
                return "Date range is invalid";
            else if (durationInDays == 1)
                return "1 day";
            else
                return "{0:N0} days".Fmt(durationInDays);
        }

        private bool GetDateRangeIsValid()
        {
            // Compares the full DateTime values including the time part, whereas DateRangeToExcl
            // discards the time of ToIncl.
            return this.DateRangeFrom <= this.DateRangeToIncl;
        }

        private string? eventCount = null;

        private EventViewerItem? selectedEventItem;

        public EventViewerItem? SelectedEventItem
        {
            get { return this.selectedEventItem; }
            set
            {
                // The detail pane's visibility depends on the selection, so it is re-raised only
                // when the selection actually changes.
                if (this.Set(nameof(this.SelectedEventItem), ref this.selectedEventItem, value))
                    this.RaisePropertyChanged(nameof(this.EventDetailsVisibility));
            }
        }

        public string? EventCount
        {
            get { return this.eventCount; }
            set { this.Set(nameof(this.EventCount), ref this.eventCount, value); }
        }

        #region Commmands

        public RelayCommand RefreshEventsCommand { get; }

        /// <summary>
        /// The command handler has no catch, so an exception rethrown by RefreshEventsInnerAsync
        /// leaves this async void method.
        /// </summary>
        private async void RefreshEvents()
        {
            await this.RefreshEventsAsync().ContinueOnCapturedContext();
        }

        public RelayCommand CancelCommand { get; }

        /// <summary>
        /// Only signals the token; the refresh sees it through the token given to GetEventsAsync.
        /// If no refresh is running, the field is null and nothing happens.
        /// </summary>
        private void Cancel()
        {
            lock (this.lockObj)
            {
                this.currentCtsOrNull?.Cancel();
            }
        }

        /// <summary>
        /// Starts false, so RefreshEventsCommand cannot execute until this property is set true,
        /// either by a caller or at the end of a refresh.
        /// </summary>
        private bool refreshEventsEnabled;

        public bool RefreshEventsEnabled
        {
            get { return this.refreshEventsEnabled; }
            set
            {
                if (this.Set(nameof(this.RefreshEventsEnabled), ref this.refreshEventsEnabled, value))
                    this.RefreshEventsCommand.NotifyCanExecuteChanged();
            }
        }

        private bool cancelEnabled = false;

        public bool CancelEnabled
        {
            get { return this.cancelEnabled; }
            set
            {
                if (this.Set(nameof(this.CancelEnabled), ref this.cancelEnabled, value))
                    this.CancelCommand.NotifyCanExecuteChanged();
            }
        }

        #endregion

        #region Date range

        private DateTime dateRangeFrom;

        public DateTime DateRangeFrom
        {
            get { return this.dateRangeFrom; }
            set
            {
                if (this.Set(nameof(this.DateRangeFrom), ref this.dateRangeFrom, value))
                {
                    this.RaisePropertyChanged(nameof(this.DayCount));
                    this.RaisePropertyChanged(nameof(this.DateRangeIsValid));
                }
            }
        }

        private DateTime dateRangeToIncl;

        public DateTime DateRangeToIncl
        {
            get { return this.dateRangeToIncl; }
            set
            {
                if (this.Set(nameof(this.DateRangeToIncl), ref this.dateRangeToIncl, value))
                {
                    this.RaisePropertyChanged(nameof(this.DayCount));
                    this.RaisePropertyChanged(nameof(this.DateRangeIsValid));
                }
            }
        }

        /// <summary>
        /// The exclusive upper bound is midnight after the included day; ToIncl of the 10th at
        /// 15:30 gives the 11th at 00:00.
        /// </summary>
        private DateTime DateRangeToExcl
        {
            get { return this.DateRangeToIncl.Date.AddDays(1d); }
        }

        #endregion

        #region Filters

        private string? eventsFilter = null;

        public string? EventsFilter
        {
            get { return this.eventsFilter; }
            set
            {
                // The old value is captured before Set overwrites the field.
                string? oldValue = this.eventsFilter;
                if (this.Set(nameof(this.EventsFilter), ref this.eventsFilter, value))
                    this.EventsFilterChanged(oldValue, value);
            }
        }

        private void EventsFilterChanged(string? oldValue, string? newValue)
        {
            // Empty or whitespace-only text clears the word list, which makes the filter pass
            // every item.
            if (string.IsNullOrWhiteSpace(newValue))
            {
                // Make sure that `this.filterWords != null` if `EventsFilter == null`.

                this.filterWords = Array.Empty<string>();
            }
            else
            {
                this.filterWords = newValue.SplitTerms();
            }

            // Re-runs EventsViewFilter over all items so the new words take effect at once.
            this.EventsView.Refresh();
        }

        #endregion

        #region Properties

        public Visibility EventDetailsVisibility
            => this.SelectedEventItem == null ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Recomputed on every read; the date setters raise its change notification.
        /// </summary>
        public string DayCount => this.GetDayCount();

        public bool DateRangeIsValid => this.GetDateRangeIsValid();

        #endregion
    }
}
