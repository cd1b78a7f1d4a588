/*
 * Loads event-log entries for a chosen date range through IEventLogService, sorts them into
 * EventItems and shows them through a filtered default CollectionView. RefreshEventsAsync allows
 * one load at a time by owning a CancellationTokenSource that the Cancel command can trigger.
 * During a load it drives the busy indicator, the count text and which commands are available. The
 * filter text is split into terms, and an event stays visible only when its message contains every
 * term, ignoring case. The inclusive end date becomes the following midnight for both the query
 * and the day count.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using CommunityToolkit.Mvvm.Input;
using VelsaVel.Views;
using Sfcd.Utility;

namespace VelsaVel.ServiceControl
{
    public class StatusAreaViewModel : MasterBusyViewModel
    {
        private static readonly object _lock = new object();
        private CancellationTokenSource currentCtsOrNull;
        private readonly IEventLogService eventLogService;

        private EventViewerItem selectedEventItem;
        private string eventCount;
        private DateTime dateRangeFrom;
        private DateTime dateRangeToIncl;
        private string eventsFilter;
        private bool refreshEventsEnabled;
        private bool cancelEnabled;

        private IReadOnlyList<string> filterWords = Array.Empty<string>();

        public ObservableCollection2<EventViewerItem> EventItems { get; } = new ObservableCollection2<EventViewerItem>();

        public ObservableCollection2<string> ConfigurationNames { get; } = new ObservableCollection2<string>();

        public StatusAreaViewModel(IEventLogService eventLogService)
            : this(default(Private))
        {
            // The default range is today minus two days through today inclusive, which is three
            // days. The fields are set directly, so no change notifications fire here.
            this.eventLogService = eventLogService ?? throw new ArgumentNullException(nameof(eventLogService));

            var today = DateTime.Today;
            this.dateRangeFrom = today.AddDays(-2);
            this.dateRangeToIncl = today;

            // The filter is attached once; later changes to the filter text only call
            // EventsView.Refresh.
            this.EventsView = (CollectionView)CollectionViewSource.GetDefaultView(EventItems);
            this.EventsView.Filter = EventsViewFilter;
        }

        public CollectionView EventsView { get; }

        private bool EventsViewFilter(object o)
        {
            if (string.IsNullOrWhiteSpace(this.EventsFilter) || filterWords is null || filterWords.Count == 0)
            {
                return true;
            }

            // Events with a null message are hidden while any term is active, because the lifted
            // comparison of null with -1 yields false.
            return o is EventViewerItem e && filterWords.All(word => e.Message?.IndexOf(word, StringComparison.OrdinalIgnoreCase) > -1);
        }

        public async Task RefreshEventsAsync()
        {
            try
            {
                // A second call while a load is in flight throws InvalidOperationException; the
                // lock also orders this with Cancel.
                lock (_lock)
                {
                    if (this.currentCtsOrNull != null)
                    {
                        throw new InvalidOperationException($"`this.{nameof(currentCtsOrNull)} != null` when {nameof(RefreshEventsAsync)} entered.");
                    }

                    this.currentCtsOrNull = new CancellationTokenSource();
                }

                // The source is disposed when the load ends, and the finally block then clears the
                // field so the next refresh can start.
                using (this.currentCtsOrNull)
                {
                    await RefreshEventsInnerAsync(this.currentCtsOrNull.Token).ConfigureAwait(true);
                }
            }
            finally
            {
                lock (_lock)
                {
                    this.currentCtsOrNull = null;
                }
            }
        }

        private async Task RefreshEventsInnerAsync(CancellationToken cancellationToken)
        {
            var sw = Stopwatch.StartNew();
            try
            {
                IncrementBusyDepth("Reloading Event Log entries...");

                this.EventCount = "Loading...";
                this.CancelEnabled = true;
                this.RefreshEventsEnabled = false;

                // Queries up to DateRangeToExcl, so the whole last selected day is included; the
                // token lets Cancel abort the query.
                var events = await this.eventLogService.GetEventsAsync(EventLogPredicate.KnownPredicates, this.DateRangeFrom, this.DateRangeToExcl, cancellationToken).ConfigureAwait(true);

                var ordered = events
                    .OrderByDescending(e => e.DateTime) // Newest to Oldest [Attempt to stabilise order, and present consistent results.]
                    .ThenBy(e => e.EventId); // Smallest to largest [Attempt to stabilise order, and present consistent results.]

                this.EventItems.Reset(ordered);

                this.EventCount = GetEventCount();
            }
            catch
            {
                // Any failure, cancellation included, shows Error as the count and is rethrown.
                this.EventCount = "Error";
                throw;
            }
            finally
            {
                // Pairs with IncrementBusyDepth and restores the command states that were switched
                // at the start.
                DecrementBusyDepth();
                this.CancelEnabled = false;
                this.RefreshEventsEnabled = true;
            }

            sw.Stop();
        }

        private string GetEventCount()
        {
            var count = this.EventItems.Count;

            // Example: 1 gives 1 event and 0 gives 0 events; larger counts use N0 digit grouping
            // for the current culture.
            if (count == 1)
            {
                return "1 event";
            }

            return "{0:N0} events".Fmt(count);
        }

        private string GetDayCount()
        {
            // Uses the exclusive end, so a same-day range gives 1 day. Ceiling counts partly
            // covered days: a From of 12:00 on the end date gives 0.5, then 1 day. A From after
            // the end date gives 0 or less and the invalid text.
            var difference = (DateRangeToExcl - DateRangeFrom).TotalDays;
            var cDays = (int)Math.Ceiling(difference);

            if (cDays < 1)
            {
                return "Date range is invalid";
            }
            else if (cDays == 1)
            {
                return "1 day";
            }

            return "{0:N0} days".Fmt(cDays);
        }

        private bool GetDateRangeIsValid()
        {
            // Compares full values, time of day included, against the inclusive end.
            return this.DateRangeFrom <= this.DateRangeToIncl;
        }

        /// <summary>
        /// Drops any time of day and moves to the following midnight; for example, an end at 15:30
        /// becomes 00:00 the next day.
        /// </summary>
        private DateTime DateRangeToExcl => this.DateRangeToIncl.Date.AddDays(1);

        public EventViewerItem SelectedEventItem { get => selectedEventItem; set { if (SetValue(ref selectedEventItem, value)) RaisePropertyChanged(nameof(EventDetailsVisibility)); } }

        public string EventCount { get => eventCount; set => SetValue(ref eventCount, value); }

        /// <summary>
        /// DayCount and DateRangeIsValid are computed, so both date setters raise their change
        /// events explicitly.
        /// </summary>
        public DateTime DateRangeFrom { get => dateRangeFrom; set { if (SetValue(ref dateRangeFrom, value)) { RaisePropertyChanged(nameof(DayCount)); RaisePropertyChanged(nameof(DateRangeIsValid)); } } }
        public DateTime DateRangeToIncl { get => dateRangeToIncl; set { if (SetValue(ref dateRangeToIncl, value)) { RaisePropertyChanged(nameof(DayCount)); RaisePropertyChanged(nameof(DateRangeIsValid)); } } }

        /// <summary>
        /// The old value is captured before SetValue overwrites the field.
        /// </summary>
        public string EventsFilter { get => eventsFilter; set { var oldValue = this.eventsFilter; if (SetValue(ref eventsFilter, value)) EventsFilterChanged(oldValue, value); } }

        private void EventsFilterChanged(string oldValue, string newValue)
        {
            // Whitespace-only text clears the terms, and the filter then lets every event through.
            if (string.IsNullOrWhiteSpace(newValue))
            {
                this.filterWords = Array.Empty<string>();
            }
            else
            {
                this.filterWords = newValue.SplitTerms();
            }

            // Reapplies EventsViewFilter to every item.
            this.EventsView.Refresh();
        }

        public Visibility EventDetailsVisibility => this.SelectedEventItem is null ? Visibility.Collapsed : Visibility.Visible;

        public string DayCount => GetDayCount();

        public bool DateRangeIsValid => GetDateRangeIsValid();

        public bool RefreshEventsEnabled { get => refreshEventsEnabled; set { if (SetValue(ref refreshEventsEnabled, value)) { RefreshEventsCommand.NotifyCanExecuteChanged(); } } }
        public RelayCommand RefreshEventsCommand { get; }

        /// <summary>
        /// async void wrapper for the command, so exceptions from the load surface on the
        /// synchronization context rather than to a caller.
        /// </summary>
        private async void RefreshEvents()
        {
            await RefreshEventsAsync().ConfigureAwait(true);
        }

        public bool CancelEnabled { get => cancelEnabled; set { if (SetValue(ref cancelEnabled, value)) { CancelCommand.NotifyCanExecuteChanged(); } } }
        public RelayCommand CancelCommand { get; }

        private void Cancel()
        {
            // Only signals the token of the load in flight; with no load running it does nothing.
            lock (_lock)
            {
                var cts = this.currentCtsOrNull;
                if (cts != null)
                {
                    cts.Cancel();
                }
            }
        }

        /// <summary>
        /// Commands are created before the public constructor body, because the *Enabled setters
        /// call NotifyCanExecuteChanged on them.
        /// </summary>
        private StatusAreaViewModel(Private privateCtor)
        {
            RefreshEventsCommand = new RelayCommand(RefreshEvents, () => RefreshEventsEnabled);
            CancelCommand = new RelayCommand(Cancel, () => CancelEnabled);
        }
    }
}
