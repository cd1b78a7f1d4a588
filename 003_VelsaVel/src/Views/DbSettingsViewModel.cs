/*
 * Edits database connection settings for a chosen target system and tracks whether they are
 * invalid, valid, failed a test or verified. DbSettingsViewModel keeps that state, a status
 * message and a read-only connection string, while each subclass parses a saved string, resets and
 * validates its own fields. Setters go through SetParameter, which revalidates after each change
 * except while PopulateFromConnectionString suppresses it; populate then notifies all properties
 * and validates once. The test command revalidates and asks the session's data service to test the
 * string under a cancellable token. The SQL Server subclass adds server discovery and a server
 * test that lists databases.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Data.SqlClient;
using VelsaVel.Data;
using VelsaVel.Data.SqlServer;
using VelsaVel.Services;
using Sfcd.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace VelsaVel.Views
{
    public abstract class DbSettingsViewModel : ClientBusyViewModel
    {
        /// <summary>
        /// Receives the exception of a failed database test, when the test result carries one.
        /// </summary>
        private readonly Services.ErrorLogging.IErrorLoggerService errorLogger;
        /// <summary>
        /// Its DataService runs the actual database test in TestDatabaseAsync.
        /// </summary>
        private readonly Services.DataSession session;

        /// <summary>
        /// Result of a passing validation. The constructor rejects a null connection string, so
        /// callers can use the value directly.
        /// </summary>
        protected readonly struct CurrentParametersAreValid
        {
            public readonly string validConnectionString;

            public CurrentParametersAreValid(string validConnectionString)
            {
                this.validConnectionString = validConnectionString ?? throw new ArgumentNullException(nameof(validConnectionString));
            }
        }

        /// <summary>
        /// Result of a failing validation. It carries a connection string built as far as the
        /// fields allow, plus the message to show; the constructor rejects null for either.
        /// </summary>
        protected readonly struct CurrentParametersAreInvalid
        {
            public readonly string bestEffortConnectionString;
            public readonly string errorMessage;

            public CurrentParametersAreInvalid(string bestEffortConnectionString, string errorMessage)
            {
                this.bestEffortConnectionString = bestEffortConnectionString ?? throw new ArgumentNullException(nameof(bestEffortConnectionString));
                this.errorMessage = errorMessage ?? throw new ArgumentNullException(nameof(errorMessage));
            }
        }

        /// <summary>
        /// Busy state is the settings view model's; tests run through <paramref name="session"/>.
        /// </summary>
        protected DbSettingsViewModel(IFlatSettingsViewModel parent, DataSession session)
            : base((parent ?? throw new ArgumentNullException(nameof(parent))).AsBusyViewModel)
        {
            // The error logger is taken from the parent once. The test command's CanExecute reads
            // DatabaseSettingsState, and the cancel command's CanExecute reads the current token
            // source.
            this.SettingsViewModel = parent;
            this.session = session ?? throw new ArgumentNullException(nameof(session));
            this.errorLogger = parent.ErrorLogger;
            this.TestDatabaseCommand = new RelayCommand(BeginTestDatabase, CanTestDatabase);
            this.CancelTestCommand = new RelayCommand(CancelTest, CanCancelTest);
        }

        /// <summary>
        /// Implementations read their fields from the string. An ArgumentException (including
        /// ArgumentOutOfRangeException), KeyNotFoundException, FormatException or IOException
        /// thrown here is caught by PopulateFromConnectionString, which then resets the parameters.
        /// </summary>
        protected abstract void BestEffortPopulateFromConnectionStringImpl(TargetSystem targetSystem, string possiblyInvalidConnectionString);

        /// <summary>
        /// Called when a saved string could not be parsed. The subclasses here write backing fields
        /// directly, so a reset raises no notifications and triggers no validation.
        /// </summary>
        protected abstract void ResetAllParameters();

        /// <summary>
        /// Called after every notified parameter change, at the end of populate and at the start of
        /// each test. The SQL Server version also switches its server-test command on or off.
        /// </summary>
        protected abstract OneOf<CurrentParametersAreValid, CurrentParametersAreInvalid> ValidateCurrentParameters();

        protected IFlatSettingsViewModel SettingsViewModel { get; }

        private DbSettingsState databaseSettingsState;

        public DbSettingsState DatabaseSettingsState
        {
            get => this.databaseSettingsState;
            private set
            {
                // Everything below runs only when the value actually changed. The three flags
                // derive from the state, and the test command's CanExecute reads it.
                if (Set(nameof(DatabaseSettingsState), ref this.databaseSettingsState, value, false))
                {
                    // this is all DatabaseSettingsState--dependent stuff, so this is all appropriate.
                    RaisePropertyChanged(nameof(DatabaseSettingsAreInvalid));
                    RaisePropertyChanged(nameof(DatabaseSettingsAreValid));
                    RaisePropertyChanged(nameof(DatabaseSettingsAreVerified));
                    this.TestDatabaseCommand.NotifyCanExecuteChanged();
                }
            }
        }

        public bool DatabaseSettingsAreInvalid => DatabaseSettingsState == DbSettingsState.Invalid;

        /// <summary>
        /// TestFailed counts as valid, because that state is reached only after validation passed
        /// and a test then failed or was canceled.
        /// </summary>
        public bool DatabaseSettingsAreValid =>
            DatabaseSettingsState == DbSettingsState.Valid
            || DatabaseSettingsState == DbSettingsState.TestFailed;

        public bool DatabaseSettingsAreVerified => DatabaseSettingsState == DbSettingsState.Verified;


        private string? testDatabaseMessageValue;

        public string TestDatabaseMessage
        {
            // A null backing value reads as an empty string, so bindings never see null.
            get => this.testDatabaseMessageValue ?? string.Empty;
            private set =>
                Set(nameof(TestDatabaseMessage), ref this.testDatabaseMessageValue, value, false);
        }

        private string? readOnlyConnectionStringValue;

        public string ReadOnlyConnectionString
        {
            get => this.readOnlyConnectionStringValue ?? string.Empty;
            private set => Set(nameof(ReadOnlyConnectionString), ref this.readOnlyConnectionStringValue, value, false);
        }

        /// <summary>
        /// True only for the duration of PopulateFromConnectionString. SetParameter then stores
        /// values without notifying or revalidating.
        /// </summary>
        private bool suppressNPCDuringPopulate;
        /// <summary>
        /// Loads a saved connection string into the fields. A blank string clears
        /// ReadOnlyConnectionString and runs the target-aware reset; an unparsable one is still
        /// shown as is, while the fields fall back to defaults. Afterwards, RaisePropertyChanged
        /// with an empty name tells WPF bindings that every property changed, and a single
        /// validation decides the state and message.
        /// </summary>
        public void PopulateFromConnectionString(TargetSystem targetSystem, string possiblyInvalidConnectionString)
        {
            this.suppressNPCDuringPopulate = true;
            try
            {
                if (possiblyInvalidConnectionString.IsSet())
                {
                    this.ReadOnlyConnectionString = possiblyInvalidConnectionString;
                    // attempt to parse the connection string.
                    try
                    {
                        // A target system of the wrong database type makes subclasses throw
                        // ArgumentOutOfRangeException, which is an ArgumentException, so it also
                        // ends in the reset below.
                        BestEffortPopulateFromConnectionStringImpl(targetSystem, possiblyInvalidConnectionString);
                    }
                    catch (Exception ex) when (ex is ArgumentException or KeyNotFoundException or FormatException or IOException)
                    {
                        // reset all the parameters so they get their default values.
                        ResetAllParameters();
                    }
                }
                else
                {
                    // provided a null connection string, so reset everything.
                    this.ReadOnlyConnectionString = string.Empty;
                    // This branch uses the virtual overload that takes the target system, while
                    // the catch above uses the parameterless reset.
                    ResetAllParameters(targetSystem);
                }
            }
            finally
            {
                // reset suppression to normal
                this.suppressNPCDuringPopulate = false;
            }
            // explicitly raise NPC for all properties
            RaisePropertyChanged(string.Empty);
            // manually go through the paces we've been suppressing all this time...
            ValidateCurrentParametersAndUpdateStateAndMessages();
        }

        /// <summary>
        /// The base version ignores the target system and defers to the parameterless reset; none
        /// of the subclasses shown override it.
        /// </summary>
        protected virtual void ResetAllParameters(TargetSystem targetSystem)
        {
            ResetAllParameters();
        }

        /// <summary>
        /// Example: field null and newValue "  db1 " → field becomes "", new value "db1", and the
        /// change is stored and revalidated. With newValue "   " against field "", both compare
        /// equal, so it returns false and nothing is notified.
        /// </summary>
        protected bool SetNonNullTrimmedStringParameter(string propertyName, [NotNull] ref string? field, string? newValue)
        {
            // Normalizing the field first guarantees it is non-null afterwards, which is what the
            // NotNull attribute promises callers.
            field = NormalizeNonNullTrimmedStringValue(field);
            newValue = NormalizeNonNullTrimmedStringValue(newValue);

            return SetParameter(propertyName, ref field, newValue);

            static string NormalizeNonNullTrimmedStringValue(string? value)
            {
                if (value is null || string.IsNullOrWhiteSpace(value))
                {
                    return string.Empty;
                }
                return value.Trim();
            }
        }

        /// <summary>
        /// Returns whether the value changed. Outside populate, a change raises notification and
        /// revalidates, so state, message and connection string follow every edit.
        /// </summary>
        protected bool SetParameter<T>(string propertyName, ref T field, T newValue) where T : IEquatable<T>
        {
            if (!this.suppressNPCDuringPopulate)
            {
                if (Set(propertyName, ref field, newValue, false))
                {
                    ValidateCurrentParametersAndUpdateStateAndMessages();
                    return true;
                }
                return false;
            }
            else
            {
                // unfortunately we don't want to fully suppress NPC in ALL scenarios, so this little method covers that.
                return SuppressedNPCSet(ref field, newValue);
            }
        }

        /// <summary>
        /// A plain equality-checked write with no notification. It is used during populate so that
        /// validation runs only once, at the end.
        /// </summary>
        protected bool SuppressedNPCSet<T>(ref T field, T newValue) where T : IEquatable<T>
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue))
            {
                return false;
            }
            field = newValue;   // set backing store value
            return true;
        }

        /// <summary>
        /// On success it clears the message, sets Valid and flags the settings as changed on the
        /// parent. This overwrites Verified, so any edit after a passing test needs a new test. On
        /// failure it shows the errors and sets Invalid without flagging a change.
        /// </summary>
        protected void ValidateCurrentParametersAndUpdateStateAndMessages()
        {
            OneOf<CurrentParametersAreValid, CurrentParametersAreInvalid> validateCurrentParameters = ValidateCurrentParameters();
            if (validateCurrentParameters.TryPickT0(out CurrentParametersAreValid valid, out CurrentParametersAreInvalid invalid))
            {
                // validity established.
                this.TestDatabaseMessage = "";
                // The DatabaseSettingsState setter also refreshes the test command's CanExecute.
                this.DatabaseSettingsState = DbSettingsState.Valid;
                this.ReadOnlyConnectionString = valid.validConnectionString;

                // notify that the database settings have changed.
                SettingsViewModel.SetDatabaseIsChanged(true);
            }
            else
            {
                // invalid parameters.

                this.TestDatabaseMessage = invalid.errorMessage;

                this.DatabaseSettingsState = DbSettingsState.Invalid;

                this.ReadOnlyConnectionString = invalid.bestEffortConnectionString;
            }
        }

        public RelayCommand TestDatabaseCommand { get; }
        public RelayCommand CancelTestCommand { get; }
        /// <summary>
        /// Guards currentCts, which is shared between a running test and CancelTest.
        /// </summary>
        private readonly object currentCtsLock = new();
        private CancellationTokenSource? currentCts;

        /// <summary>
        /// Declared async void so it fits RelayCommand's Action parameter; the work itself is in
        /// TestDatabaseAsync.
        /// </summary>
        private async void BeginTestDatabase() => await TestDatabaseAsync().ContinueOnCapturedContext();

        /// <summary>
        /// Cancels the test in flight, if any. Under the lock, the source is either still
        /// registered and not yet disposed, or already null, so Cancel never reaches a disposed
        /// source.
        /// </summary>
        private void CancelTest()
        {
            lock (this.currentCtsLock)
            {
                CancellationTokenSource? cts = this.currentCts;
                if (cts is not null)
                {
                    if (!cts.IsCancellationRequested)
                    {
                        cts.Cancel();
                    }
                }
            }
        }

        /// <summary>
        /// Revalidates first, so what gets tested always matches the current fields. On failure it
        /// records Invalid and returns before going busy. On success the state stays unchanged
        /// until the test result arrives.
        /// </summary>
        private async Task TestDatabaseAsync()
        {
            OneOf<CurrentParametersAreValid, CurrentParametersAreInvalid> validateCurrentParameters = ValidateCurrentParameters();
            string connectionString;
            if (validateCurrentParameters.TryPickT0(out CurrentParametersAreValid valid, out CurrentParametersAreInvalid invalid))
            {
                connectionString = valid.validConnectionString;
                this.ReadOnlyConnectionString = valid.validConnectionString;
            }
            else
            {
                this.TestDatabaseMessage = invalid.errorMessage;

                this.DatabaseSettingsState = DbSettingsState.Invalid;

                this.ReadOnlyConnectionString = invalid.bestEffortConnectionString;

                return;
            }

            TargetSystem selectedTargetSystem = SettingsViewModel.SelectedTargetSystem.TargetSystem;
            // The busy scope and the token source both end when this block exits, which happens
            // after the finally below has cleared currentCts.
            using (this.IncrementScopedBusyDepth("Testing database..."))
            using (CancellationTokenSource cts = new())
            {
                lock (this.currentCtsLock)
                {
                    // Publishing the source and notifying the command enables CancelTestCommand
                    // while the test runs.
                    this.currentCts = cts;
                    this.CancelTestCommand.NotifyCanExecuteChanged();
                }
                try
                {
                    Data.DatabaseTestResult tdr =
                        await session.DataService.TestDataSourceAsync(selectedTargetSystem, connectionString, cts.Token)
                        .ContinueOnCapturedContext();
                    if (tdr.IsSuccess)
                    {
                        this.DatabaseSettingsState = DbSettingsState.Verified;

                        // there's no need to reload the target system here; it's not going to be different.

                        this.TestDatabaseMessage = Resources.Settings_TestSuccess.Fmt(SettingsViewModel.SelectedTargetSystem.DisplayName);

                        // notify that the database settings have changed.
                        SettingsViewModel.SetDatabaseIsChanged(true);
                    }
                    else
                    {
                        // Example: the messages "Login failed" and "Timeout" become two lines,
                        // joined by CRLF, inside the failure text.
                        string errorMessage = string.Join("\r\n", tdr.ErrorMessages);

                        this.DatabaseSettingsState = DbSettingsState.TestFailed;
                        this.TestDatabaseMessage = Resources.Settings_TestFailure.Fmt(errorMessage);
                        if (tdr.Exception != null)
                        {
                            // Only results that carry an exception are logged; error messages
                            // alone are just shown.
                            this.errorLogger.SaveException(false, this.TestDatabaseMessage, tdr.Exception, nameof(TestDatabaseAsync));
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation counts as a failed test, which leaves the parameters valid but
                    // not verified.
                    this.TestDatabaseMessage = "Test canceled.";
                    this.DatabaseSettingsState = DbSettingsState.TestFailed;
                }
                finally
                {
                    lock (this.currentCtsLock)
                    {
                        // Cleared before the using disposes the source, so CancelTest cannot
                        // cancel a disposed source.
                        this.currentCts = null;
                        this.CancelTestCommand.NotifyCanExecuteChanged();
                    }
                }

            }
        }

        private Visibility visibilityValue;
        public Visibility Visibility
        {
            get => this.visibilityValue;
            set => Set(nameof(Visibility), ref this.visibilityValue, value, false);
        }

        /// <summary>
        /// Compares enum values: the test is enabled when the state's value is at or above
        /// Invalid's.
        /// </summary>
        private bool CanTestDatabase() => this.DatabaseSettingsState >= DbSettingsState.Invalid;


        /// <summary>
        /// Read without the lock. CancelTestCommand is re-queried whenever currentCts is set or
        /// cleared.
        /// </summary>
        private bool CanCancelTest() => this.currentCts != null;
    }

    /// <summary>
    /// Minimal subclass: it is valid whenever Foobar holds non-whitespace text, which yields
    /// "Foobar=&lt;value&gt;". Populate and reset do nothing.
    /// </summary>
    public class ExampleDbSettingsViewModel : DbSettingsViewModel
    {
        public ExampleDbSettingsViewModel(IFlatSettingsViewModel parent, DataSession session) : base(parent, session)
        {
        }

        private string? foobarValue;

        public string Foobar
        {
            get => this.foobarValue ?? string.Empty;
            // A null from the binding becomes empty before normalizing.
            set => SetNonNullTrimmedStringParameter(nameof(Foobar), ref this.foobarValue, value ?? string.Empty);
        }

        protected override OneOf<CurrentParametersAreValid, CurrentParametersAreInvalid> ValidateCurrentParameters()
        {
            if (!string.IsNullOrWhiteSpace(Foobar))
            {
                return new CurrentParametersAreValid(CreateConnectionString());
            }
            return new CurrentParametersAreInvalid(string.Empty, $"Specify an AdvantageDB data source");
        }

        private string CreateConnectionString() => $"Foobar={this.foobarValue}";


        protected override void BestEffortPopulateFromConnectionStringImpl(TargetSystem target, string possiblyInvalidConnectionString) { }

        protected override void ResetAllParameters() { }
    }

    /// <summary>
    /// Settings for a target system without a database. Validation always passes with an empty
    /// connection string, so after populate the state is Valid and the parent is flagged as
    /// changed.
    /// </summary>
    public class NoneDbSettingsViewModel : DbSettingsViewModel
    {
        public NoneDbSettingsViewModel(IFlatSettingsViewModel parent, DataSession session) : base(parent, session)
        {
        }

        protected override void BestEffortPopulateFromConnectionStringImpl(TargetSystem targetSystem, string possiblyInvalidConnectionString)
        {
            // The ArgumentOutOfRangeException is caught by PopulateFromConnectionString, which
            // then resets.
            if (targetSystem.GetDatabaseType() != DatabaseType.NoDatabase)
            {
                throw new ArgumentOutOfRangeException(nameof(targetSystem), targetSystem, "TargetSystem must not be a database-based CRM");
            }
        }

        protected override void ResetAllParameters() { }

        protected override OneOf<CurrentParametersAreValid, CurrentParametersAreInvalid> ValidateCurrentParameters()
        {
            return new CurrentParametersAreValid(string.Empty);
        }
    }

    /// <summary>
    /// SQL Server settings: server, Windows or login authentication, and database. It also
    /// discovers servers and lists databases through a server test.
    /// </summary>
    public class SqlServerDbSettingsViewModel : DbSettingsViewModel
    {
        private readonly Data.SqlServer.ISqlServerUtilityService sqlServerUtilityService;
        private readonly Data.SqlServer.ISqlServerTester sqlServerTester;

        public SqlServerDbSettingsViewModel(IFlatSettingsViewModel parent, DataSession session, Data.SqlServer.ISqlServerUtilityService sqlSvrUtility, Data.SqlServer.ISqlServerTester sqlSvrTester) : base(parent, session)
        {
            this.sqlServerUtilityService = sqlSvrUtility ?? throw new ArgumentNullException(nameof(sqlSvrUtility));
            this.sqlServerTester = sqlSvrTester ?? throw new ArgumentNullException(nameof(sqlSvrTester));
            // Refresh is allowed only when not busy. The server test follows
            // TestSqlServerCommandCanExecute, which validation sets.
            RefreshServersCommand = new RelayCommand(RefreshDatabaseServers, () => this.IsNotBusy);
            TestSqlServerCommand = new RelayCommand(TestSqlServerConnection, () => this.TestSqlServerCommandCanExecute);
        }

        private bool testSqlServerCommandCanExecuteValue;
        /// <summary>
        /// Set by ValidateCurrentParameters from the server and authentication checks only, so the
        /// server can be tested before a database is chosen.
        /// </summary>
        public bool TestSqlServerCommandCanExecute
        {
            get => this.testSqlServerCommandCanExecuteValue;
            set
            {
                if (value != this.testSqlServerCommandCanExecuteValue)
                {
                    this.testSqlServerCommandCanExecuteValue = value;
                    this.TestSqlServerCommand.NotifyCanExecuteChanged();
                }
            }
        }

        public ObservableCollection<string> SqlServers { get; } = new();

        /// <summary>
        /// Begin hands out a token source for each refresh, and the holster also supplies
        /// RefreshServersCancelCommand.
        /// </summary>
        private readonly CancellationTokenSourceHolster refreshDatabaseServersCancelHolster = new();

        private string? sqlServerValue;
        public string SqlServer
        {
            get => this.sqlServerValue!;
            set => SetNonNullTrimmedStringParameter(nameof(SqlServer), ref this.sqlServerValue, value);
        }


        private bool useWindowsAuthenticationValue;

        public bool UseWindowsAuthentication
        {
            get => this.useWindowsAuthenticationValue;
            set
            {
                // UseSqlAuthentication is derived from this flag, so its notification is raised as
                // well.
                if (SetParameter(nameof(UseWindowsAuthentication), ref this.useWindowsAuthenticationValue, value))
                {
                    RaisePropertyChanged(nameof(UseSqlAuthentication));
                }
            }
        }
        public bool UseSqlAuthentication => !this.useWindowsAuthenticationValue;

        private string? loginNameValue;

        public string LoginName
        {
            get => this.loginNameValue!;
            set => SetNonNullTrimmedStringParameter(nameof(LoginName), ref this.loginNameValue, value);
        }

        private string? loginPasswordValue;

        public string LoginPassword
        {
            get => this.loginPasswordValue!;
            set => SetNonNullTrimmedStringParameter(nameof(LoginPassword), ref this.loginPasswordValue, value);
        }

        public ObservableCollection<string> DatabaseNames { get; } = new();

        private string? databaseNameValue;

        public string DatabaseName
        {
            get => this.databaseNameValue!;
            set => SetNonNullTrimmedStringParameter(nameof(DatabaseName), ref this.databaseNameValue, value);
        }

        /// <summary>
        /// Discovers SQL Server instances and replaces the contents of SqlServers. If no server was
        /// chosen and some were found, the first one goes through the validating setter.
        /// Cancellation and other errors become RefreshServersErrorMessage, and the cancel button
        /// shows only while discovery runs.
        /// </summary>
        public async void RefreshDatabaseServers()
        {
            using (this.IncrementScopedBusyDepth("Discovering local and network SQL Server instances..."))
            using (this.refreshDatabaseServersCancelHolster.Begin(out CancellationTokenSource cts))
            {
                RefreshServersCancelCommandVisible = true;
                this.RefreshServersCancelCommandEnabled = true;
                try
                {
                    IReadOnlyList<string> items =
                        await this.sqlServerUtilityService.AutodiscoverSqlServersAsync(DateTime.UtcNow.Ticks, true, cts.Token)
                        .ContinueOnCapturedContext();
                    // Captured before the list is cleared.
                    string previousSelectedItem = SqlServer;
                    this.SqlServers.Clear();
                    foreach (var item in items)
                    {
                        this.SqlServers.Add(item);
                    }
                    // set explicit value if indicated
                    if (string.IsNullOrWhiteSpace(previousSelectedItem) && this.SqlServers.Count > 0)
                    {
                        // Example: SqlServer "" and discovery returns "A" and "B" → SqlServer
                        // becomes "A" and validation runs.
                        SqlServer = items[0];
                    }
                    // Null clears an earlier error after a successful refresh.
                    this.RefreshServersErrorMessage = null;
                }
                catch (OperationCanceledException)
                {
                    this.RefreshServersErrorMessage = Resources.Settings_SqlServer_RefreshServersCancelled;
                }
                catch (Exception ex)
                {
                    this.RefreshServersErrorMessage = ex.Message;
                }
                finally
                {
                    RefreshServersCancelCommandVisible = false;
                    this.RefreshServersCancelCommandEnabled = false;
                }
            }
        }

        private string? refreshServersErrorMessageValue;

        public string? RefreshServersErrorMessage
        {
            get => this.refreshServersErrorMessageValue;
            private set => Set(nameof(RefreshServersErrorMessage), ref this.refreshServersErrorMessageValue, value, false);
        }

        private string? testServerConnectionMessageValue;

        public string? TestServerConnectionMessage
        {
            get => this.testServerConnectionMessageValue;
            private set => Set(nameof(TestServerConnectionMessage), ref this.testServerConnectionMessageValue, value, false);
        }

        private readonly CancellationTokenSourceHolster testServerCancelHolster = new();

        /// <summary>
        /// Tests a connection to the chosen server and, on success, fills DatabaseNames. Nothing
        /// happens when SqlServer is blank or GetAuth returns null, which means login
        /// authentication with a blank login name.
        /// </summary>
        public async void TestSqlServerConnection()
        {
            string dataSource = SqlServer;
            if (string.IsNullOrWhiteSpace(dataSource))
            {
                return;
            }
            OneOf<Data.SqlServer.UseWindowsAuth, (string userId, string password)>? auth = GetAuth();
            if (!auth.HasValue)
            {
                return;
            }
            OneOf<Data.SqlServer.UseWindowsAuth, (string userId, string password)> actualAuth = auth.Value;

            using (this.IncrementScopedBusyDepth("Testing SQL Server connection..."))
            using (this.testServerCancelHolster.Begin(out CancellationTokenSource cts))
            {
                try
                {
                    Data.SqlServer.SqlServerTestResult testResult;
                    // Login authentication passes the credentials tuple; Windows authentication
                    // passes null credentials.
                    if (actualAuth.TryPickT1(out (string userId, string password) authTest, out _))
                    {
                        testResult = await this.sqlServerTester.TestSqlServerConnectionAsync(dataSource, authTest, cts.Token).ContinueOnCapturedContext();
                    }
                    else
                    {
                        testResult = await this.sqlServerTester.TestSqlServerConnectionAsync(dataSource, null, cts.Token).ContinueOnCapturedContext();
                    }
                    // The earlier DatabaseName is saved before the list is cleared. If it was
                    // blank, the first listed name is chosen instead; for example, "" with names
                    // "Main" and "Test" gives "Main".
                    if (testResult.IsSuccess)
                    {
                        // Before we destroy DatabaseNames, save its value
                        string previousSelectedItem = DatabaseName;
                        // we succeeded in testing out the connection. Populate a list of databases available.
                        this.DatabaseNames.Clear();
                        foreach (string dbName in testResult.DatabaseNames)
                        {
                            this.DatabaseNames.Add(dbName);
                        }
                        // Determine whether or not we should set an explicit value
                        if (string.IsNullOrWhiteSpace(previousSelectedItem) && this.DatabaseNames.Count > 0)
                        {
                            DatabaseName = testResult.DatabaseNames.FirstOrDefault2() ?? string.Empty;
                        }
                        else
                        {
                            // Writing the saved name back keeps the earlier choice, whatever
                            // happened to DatabaseName while the bound list was cleared.
                            DatabaseName = previousSelectedItem;
                        }
                        this.TestServerConnectionMessage = Resources.Settings_SqlServer_TestServerSuccess.Fmt(dataSource);
                    }
                    else
                    {
                        // build and present an error message
                        this.TestServerConnectionMessage = testResult.ErrorMessage ?? string.Empty;
                    }
                }
                catch (Exception ex)
                {
                    // Every exception lands here, cancellation included, and is formatted with the
                    // server name.
                    TestServerConnectionMessage = Resources.Settings_SqlServer_TestServerFailure.Fmt(dataSource, ex.Message);
                }
            }
        }

        public RelayCommand RefreshServersCommand { get; }

        public RelayCommand RefreshServersCancelCommand => this.refreshDatabaseServersCancelHolster.CancelCommand;

        public RelayCommand TestSqlServerCommand { get; }

        private bool refreshServersCancelCommandVisibleValue;
        public bool RefreshServersCancelCommandVisible
        {
            get => this.refreshServersCancelCommandVisibleValue;
            set => Set(nameof(RefreshServersCancelCommandVisible), ref this.refreshServersCancelCommandVisibleValue, value, false);
        }

        private bool refreshServersCancelCommandEnabledValue;
        public bool RefreshServersCancelCommandEnabled
        {
            get => this.refreshServersCancelCommandEnabledValue;
            set => Set(nameof(RefreshServersCancelCommandEnabled), ref this.refreshServersCancelCommandEnabledValue, value, false);
        }

        /// <summary>
        /// Example: Windows authentication, server "srv" and no database → the server test is
        /// enabled, while the result is invalid with one message and a best-effort string naming
        /// srv.
        /// </summary>
        protected override OneOf<CurrentParametersAreValid, CurrentParametersAreInvalid> ValidateCurrentParameters()
        {
            List<string> errors = new();

            // Login authentication needs both a name and a password to pass.
            bool authenticationOK = this.UseWindowsAuthentication || (!string.IsNullOrWhiteSpace(this.LoginName) && !string.IsNullOrWhiteSpace(this.LoginPassword));

            if (!this.SqlServer.IsSet())
            {
                errors.Add("A SQL Server instance must be specified.");
            }
            if (!authenticationOK)
            {
                errors.Add("User/Login authentication details must be specified.");
            }
            // Set before the database check, so a missing database does not block the server test.
            this.TestSqlServerCommandCanExecute = errors.Count == 0;

            if (!this.DatabaseName.IsSet())
            {
                errors.Add("A Database name must be specified.");
            }

            // we don't have any invalid state for which we can't even spit out the connection string;
            // this is why we always make sure its valid here.
            string connectionString = CreateConnectionString();
            // The connection string is built in both outcomes, so even invalid settings show a
            // best-effort string.
            if (errors.Count == 0)
            {
                return new CurrentParametersAreValid(connectionString);
            }
            string errorMessage = errors.StringJoin("\r\n");
            return new CurrentParametersAreInvalid(connectionString, errorMessage);
        }

        /// <summary>
        /// Windows authentication takes priority. Login authentication needs only a login name
        /// here; null means there are no usable credentials.
        /// </summary>
        private OneOf<Data.SqlServer.UseWindowsAuth, (string userId, string password)>? GetAuth()
        {
            if (this.UseWindowsAuthentication)
            {
                return (OneOf<Data.SqlServer.UseWindowsAuth, (string userId, string password)>)new Data.SqlServer.UseWindowsAuth();
            }
            if (this.LoginName.IsSet())
            {
                return (OneOf<Data.SqlServer.UseWindowsAuth, (string userId, string password)>)(this.LoginName, this.LoginPassword);
            }
            return null;
        }

        /// <summary>
        /// Writes backing fields directly, so nothing revalidates in the middle of parsing;
        /// PopulateFromConnectionString notifies and validates afterwards.
        /// </summary>
        protected override void BestEffortPopulateFromConnectionStringImpl(TargetSystem targetSystem, string possiblyInvalidConnectionString)
        {
            if (targetSystem.GetDatabaseType() != DatabaseType.SqlServer)
            {
                throw new ArgumentOutOfRangeException(nameof(targetSystem), targetSystem, "TargetSystem must be a SQL Server-based.");
            }

            // Clears old messages without raising notifications.
            this.refreshServersErrorMessageValue = string.Empty;
            this.testServerConnectionMessageValue = string.Empty;
            if (Data.SqlServer.SqlConnectionStringBuilder2.TryParseConnectionString(possiblyInvalidConnectionString, out SqlConnectionStringBuilder? builder))
            {
                // Keys missing from the string fall back to empty strings.
                this.sqlServerValue = builder.DataSource ?? string.Empty;
                this.useWindowsAuthenticationValue = builder.IntegratedSecurity;
                this.loginNameValue = builder.UserID ?? string.Empty;
                this.loginPasswordValue = builder.Password ?? string.Empty;
                this.databaseNameValue = builder.InitialCatalog ?? string.Empty;
            }
            else
            {
                // A string that cannot be parsed gives the defaults.
                ResetAllParameters();
            }
        }

        /// <summary>
        /// Empty fields with login authentication selected, written without notifications.
        /// </summary>
        protected override void ResetAllParameters()
        {
            this.sqlServerValue = string.Empty;
            this.useWindowsAuthenticationValue = false;
            this.loginNameValue = string.Empty;
            this.loginPasswordValue = string.Empty;
            this.databaseNameValue = string.Empty;
        }

        /// <summary>
        /// Builds a string from the current fields even when they are incomplete, adding
        /// credentials only when GetAuth yields some. If the builder rejects a value with one of
        /// the listed exceptions, the result is an empty string.
        /// </summary>
        private string CreateConnectionString()
        {
            try
            {
                // create resulting connection string
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder
                {
                    DataSource = this.SqlServer,
                    InitialCatalog = this.DatabaseName,
                };

                OneOf<Data.SqlServer.UseWindowsAuth, (string userId, string password)>? auth = GetAuth();
                if (auth.HasValue)
                {
                    builder.SetAuth(auth.Value);
                }
                return builder.ToString();
            }
            catch (Exception ex) when (ex is ArgumentException or KeyNotFoundException or FormatException)
            {
            }
            return string.Empty;
        }
    }
}
