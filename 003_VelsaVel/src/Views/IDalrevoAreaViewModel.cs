namespace VelsaVel.Views
{
    /// <summary>
    /// One area (tab) of the main window, driven by <see cref="MainViewModel"/>: loading, auto
    /// refresh, tab changes, a data source change, and closing.
    /// </summary>
    public interface IDalrevoAreaViewModel
    {
        Task RefreshAsync();

        Task AutoRefreshTimerTickAsync();

        void ActiveAreaChanged();

        void ClearState();

        void Closing();
    }
}
