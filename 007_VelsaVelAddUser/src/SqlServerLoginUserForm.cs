/*
 * Checks and sets up a SQL Server login, a database user mapped to it, and that user's role
 * memberships in a chosen database, showing each check as a row in the status list. A caller must
 * call InitPopulate once with a connected instance and the database list. After that, choosing a
 * database (including the automatic first choice) or pressing Refresh reruns the read-only checks.
 * Apply creates or repairs each item in a fixed order, and the repair button runs a separate
 * status-value repair on the selected database. Each long action disables the form behind a wait
 * cursor and restores both in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Sfcd.Utility;

namespace VelsaVel.AddUser
{
    public partial class SqlServerLoginUserForm : Form
    {
        /// <summary>
        /// Null until InitPopulate sets it, and InitPopulate refuses to set it twice. Every status,
        /// apply and repair step queries or changes the server through this instance.
        /// </summary>
        private ConnectedSqlServerInstance inst;

        /// <summary>
        /// Handlers are wired here rather than in the designer file. Because of that, the
        /// SelectedIndex assignment in InitPopulate already raises
        /// DatabaseName_SelectedIndexChanged.
        /// </summary>
        public SqlServerLoginUserForm()
        {
            InitializeComponent();

            this.refreshBtn.Click += this.RefreshBtn_Click;

            this.databaseName.SelectedIndexChanged += this.DatabaseName_SelectedIndexChanged;

            this.generatePassword.Click += this.GeneratePassword_Click;

            this.applyBtn.Click += this.ApplyBtn_Click;

            this.maxxTraxxRepair.Click += this.MaxxTraxxRepair_Click;
        }

        #region Methods

        /// <summary>
        /// Fills the read-only server and version boxes and the database list, then selects the
        /// first database. That selection fires SelectedIndexChanged, so the status list is filled
        /// at once. A second call throws, which keeps one instance per form.
        /// </summary>
        internal void InitPopulate(ConnectedSqlServerInstance inst, IReadOnlyList<SqlServerDatabase> dbNames)
        {
            if (inst == null) { throw new ArgumentNullException(nameof(inst)); }
            if (dbNames == null) { throw new ArgumentNullException(nameof(dbNames)); }

            if (this.inst != null) { throw new InvalidOperationException("this.inst is already set"); }

            this.inst = inst;

            this.serverTxt.Text = inst.ConnectionString;
            // Tabs in the version text become line breaks for the multiline box, so "A\tB" shows
            // as two lines, "A" and "B".
            this.versionTxt.Text = inst.InstanceVersion.Replace("\t", "\r\n").Trim();

            foreach (var dbName in dbNames)
            {
                this.databaseName.Items.Add(dbName);
            }

            // With no databases there is nothing to select or check, so the whole form is disabled
            // and the status list stays empty.
            if (dbNames.Count == 0)
            {
                this.Enabled = false;
                return;
            }

            this.databaseName.SelectedIndex = 0;
        }

        #endregion // Methods

        #region Events

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // A fresh random password is ready before the form is first shown. Apply sends
            // whatever is in this box.
            this.loginPasswordTxt.Text = PasswordUtility.GetRandomPassword();
        }

        #endregion // Events

        #region Private methods

        /// <summary>
        /// Reruns the checks for the current database, for example after the login or user name
        /// boxes were edited. It does nothing when no database is selected.
        /// </summary>
        private void RefreshBtn_Click(object sender, EventArgs e)
        {
            var selectedDbName = this.databaseName.SelectedItem as SqlServerDatabase;
            if (selectedDbName == null) { return; }

            this.PopulateStatusDetails(selectedDbName);
        }

        private void DatabaseName_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedDbName = this.databaseName.SelectedItem as SqlServerDatabase;
            if (selectedDbName == null) { return; }

            this.PopulateStatusDetails(selectedDbName);
        }

        private void GeneratePassword_Click(object sender, EventArgs e)
        {
            this.loginPasswordTxt.Text = PasswordUtility.GetRandomPassword();
        }

        private void ApplyBtn_Click(object sender, EventArgs e)
        {
            this.Apply();
        }

        private void MaxxTraxxRepair_Click(object sender, EventArgs e)
        {
            // The SelectedItem cast yields null when nothing is selected, and the click is then
            // ignored.
            var selectedDbName = this.databaseName.SelectedItem as SqlServerDatabase;
            if (selectedDbName == null) { return; }

            this.RepairMaxxTraxxStatus(selectedDbName);
        }

        /// <summary>
        /// Disables the form during the checks so no further clicks start another run while
        /// AddStatusDetailsItem pumps messages. The finally block restores the previous cursor and
        /// re-enables the form even if a query throws.
        /// </summary>
        private void PopulateStatusDetails(SqlServerDatabase selectedDbName)
        {
            var cursor = this.Cursor;

            this.Enabled = false;
            this.Cursor = Cursors.WaitCursor;

            try
            {
                // The database is passed by its Name property, and the login and user names come
                // from the text boxes as currently typed.
                this.PopulateStatusDetailsInner(this.loginNameTxt.Text, selectedDbName.Name, this.userNameTxt.Text);
            }
            finally
            {
                this.Cursor = cursor;
                this.Enabled = true;
            }
        }

        private void PopulateStatusDetailsInner(string serverLoginName, string dbName, string dbUserName)
        {
            // Each run starts from an empty list, so rows from a previous database or run never
            // mix with the new ones.
            this.statusDetails.Items.Clear();

            {
                var sqlAuthEnabled = this.inst.IsSqlServerAuthenticationEnabled();
                AddStatusDetailsItem("SQL Auth enabled", "", sqlAuthEnabled);
            }

            {
                var serverLoginExists = this.inst.ServerLoginExists(serverLoginName);
                AddStatusDetailsItem("LOGIN exists", "", serverLoginExists);
            }

            {
                var serverLoginEnabled = this.inst.ServerLoginIsEnabled(serverLoginName);
                AddStatusDetailsItem("LOGIN is enabled", "", serverLoginEnabled);
            }

            {
                var dbUserExists = this.inst.DbUserExists(dbName, dbUserName);
                AddStatusDetailsItem("USER exists in DB", "", dbUserExists);
            }

            {
                var loginUserMappingExists = this.inst.DbUserExists(dbName, dbUserName);
                AddStatusDetailsItem("LOGIN-USER mapping exists", "", loginUserMappingExists);
            }

            bool roleExists;
            bool? roleIsGrantedExecute;

            {
                roleExists = this.inst.DbRoleExists(dbName, "dalrevo_executor");
                AddStatusDetailsItem("ROLE dalrevo_executor exists", "", roleExists);
            }

            {
                bool? roleIsGrantedExecuteSource;

                // Asking about the EXECUTE grant only makes sense when the role exists. Otherwise
                // the value stays null.
                if (!roleExists)
                {
                    roleIsGrantedExecuteSource = null;
                }
                else
                {
                    roleIsGrantedExecuteSource = this.inst.RoleIsGrantedExecute(dbName, "dalrevo_executor");
                }

                roleIsGrantedExecute = roleIsGrantedExecuteSource;
                // A missing role or a null grant result both show as false in this row.
                AddStatusDetailsItem("dalrevo_executor has EXEC GRANT", "", roleExists && (roleIsGrantedExecute ?? false));
            }

            {
                var userInDbDataReader = this.inst.DbUserIsInRole(dbName, dbUserName, "db_datareader");
                AddStatusDetailsItem("USER in db_datareader", "", userInDbDataReader);
            }

            {
                var userInDbDataWriter = this.inst.DbUserIsInRole(dbName, dbUserName, "db_datawriter");
                AddStatusDetailsItem("USER in db_datawriter", "", userInDbDataWriter);
            }

            {
                var userInDalrevoExecutor = this.inst.DbUserIsInRole(dbName, dbUserName, "dalrevo_executor");
                AddStatusDetailsItem("USER in dalrevo_executor", "", userInDalrevoExecutor);
            }
        }

        /// <summary>
        /// Adds one row with columns in the order Item, OK, Status. The OK cell is chosen by
        /// ok.Match from three strings: empty, a check mark and a cross.
        /// </summary>
        private void AddStatusDetailsItem(string item, string status, bool? ok)
        {
            var row =
                new ListViewItem(new[]
                {
                    item, /* Item */
                    ok.Match("", "✔️", "❌"), /* OK */
                    status, /* Status */
                });
            this.statusDetails.Items.Add(row);

            // A width of -2 makes the ListView autosize each column to its header. This is redone
            // after every added row.
            foreach (var column in this.statusDetails.Columns)
            {
                ((ColumnHeader)column).Width = -2;
            }

            // Pumps pending window messages so each row is drawn before the next, possibly slow,
            // server call starts.
            Application.DoEvents();
        }

        /// <summary>
        /// Reads all four inputs before any server call, then runs ApplyInner with the same
        /// disable, wait-cursor and restore pattern as PopulateStatusDetails.
        /// </summary>
        private void Apply()
        {
            var cursor = this.Cursor;

            this.Enabled = false;
            this.Cursor = Cursors.WaitCursor;

            try
            {
                var serverLoginName = this.loginNameTxt.Text;
                // The database is taken from the combo box text here, not from the selected item's
                // Name as in the status checks.
                var dbName = this.databaseName.Text;
                var dbUserName = this.userNameTxt.Text;
                var password = this.loginPasswordTxt.Text;

                this.ApplyInner(serverLoginName, password, dbName, dbUserName);
            }
            finally
            {
                this.Cursor = cursor;
                this.Enabled = true;
            }
        }

        /// <summary>
        /// Works through the steps in dependency order: server authentication mode, login, login
        /// enabled, database user, user-to-login mapping, the dalrevo_executor role, and finally
        /// role memberships. Each step adds one status row.
        /// </summary>
        private void ApplyInner(string serverLoginName, string password, string dbName, string dbUserName)
        {
            this.statusDetails.Items.Clear();

            {
                var sqlAuthEnabled = this.inst.IsSqlServerAuthenticationEnabled();
                // Switching to mixed-mode authentication only takes effect after the service
                // restarts, so the user is told to restart and run the program again.
                if (!sqlAuthEnabled)
                {
                    this.inst.SetSqlAuthenticationMode(SqlServerAuthMode.MixedMode);
                    MessageBox.Show(this, @"SQL Server Mixed-mode authentication configuration set to Enabled.

Please restart the SQL Server service on this computer and re-run the DALREVO Add User program.

This application will now exit.", "DALREVO Connector", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    
                    Application.Exit();
                }

                AddStatusDetailsItem("SQL Auth enabled", "", sqlAuthEnabled);
            }

            {
                var serverLoginExists = this.inst.ServerLoginExists(serverLoginName);
                // A missing login is created with the form's password. An existing login instead
                // gets its password reset to that value, so the box always holds the login's
                // current password after this step.
                if (!serverLoginExists)
                {
                    this.inst.CreateServerLogin(serverLoginName, password, dbName);
                    AddStatusDetailsItem("LOGIN exists", "LOGIN created", true);
                }
                else
                {
                    {
                        this.inst.SetServerLoginPassword(serverLoginName, password);
                        AddStatusDetailsItem("LOGIN exists", "LOGIN already exists. Password was reset successfully.", serverLoginExists);
                    }
                }
            }

            {
                var serverLoginEnabled = this.inst.ServerLoginIsEnabled(serverLoginName);
                // Null means the login could not be found even after the step above. The method
                // then stops, skipping the user and role steps, because they need the login.
                if (serverLoginEnabled == null)
                {
                    AddStatusDetailsItem("LOGIN is enabled", "LOGIN not found", false);
                    return;
                }
                else if (serverLoginEnabled == false)
                {
                    this.inst.SetServerLoginEnabled(serverLoginName);
                    AddStatusDetailsItem("LOGIN is enabled", "LOGIN re-enabled", true);
                }
                else
                {
                    AddStatusDetailsItem("LOGIN is enabled", "LOGIN was already enabled", serverLoginEnabled);
                }
            }

            IReadOnlyList<LoginUserMapping> userMappedLogins;
            {
                // Looks up the mapping row for this user name. SingleOrDefault throws if more than
                // one row matches the user.
                var dbUserExists = this.inst.GetDbUserMappedLogin(dbName, serverLoginName, dbUserName).SingleOrDefault(r => r.IsForUser(dbUserName)) != null;
                if (!dbUserExists)
                {
                    this.inst.CreateDbUser(dbName, serverLoginName, dbUserName);
                    AddStatusDetailsItem("USER exists in DB", "USER created with LOGIN mapping", true);
                }
                else
                {
                    AddStatusDetailsItem("USER exists in DB", "USER already exists", dbUserExists);
                }

                // The mappings are read again after a possible CreateDbUser, so the Single call
                // below finds the newly created user.
                userMappedLogins = this.inst.GetDbUserMappedLogin(dbName, serverLoginName, dbUserName);
            }

            {
                // Single throws unless exactly one mapping is for this user.
                var loginUserMapping = userMappedLogins.Single(r => r.IsForUser(dbUserName));
                if (loginUserMapping.IsForLogin(serverLoginName))
                {
                    AddStatusDetailsItem("LOGIN-USER mapping exists", "Mapping already exists", true);
                }
                else if (loginUserMapping.ServerLoginName != null)
                {
                    // The user belongs to another login. The row reports false, and the user is
                    // then remapped to the requested login.
                    AddStatusDetailsItem("LOGIN-USER mapping exists", "User mapped to a different login: \"{0}\".".Fmt(loginUserMapping.ServerLoginName), false);

                    if (userMappedLogins.SingleOrDefault(r => r.IsForLogin(serverLoginName)) == null)
                    {
                        this.inst.SetDbUserLoginMapping(dbName, dbUserName, serverLoginName);
                    }
                    else
                    {
                        this.inst.SetDbUserLoginMapping(dbName, dbUserName, serverLoginName);
                    }
                }
                else if (loginUserMapping.ServerLoginName == null)
                {
                    // DB user is not mapped to a SQL login.
                    //
                    if (userMappedLogins.SingleOrDefault(r => r.IsForLogin(serverLoginName)) == null)
                    {
                        AddStatusDetailsItem("LOGIN-USER mapping exists", "USER is not mapped to a LOGIN.", false);

                        // For server user, to be mapped to a matching DB user.
                        this.inst.SetDbUserLoginMapping(dbName, dbUserName, serverLoginName);
                    }
                    else
                    {
                        // The login already belongs to some other user, so no remapping is tried
                        // here. Only a row is added.
                        AddStatusDetailsItem("LOGIN-USER mapping exists", "USER is not mapped to a LOGIN. LOGIN is mapped to another USER. This requires manual intervention.", false);
                    }
                }
            }

            bool roleExists;

            {
                // EnsureDalrevoExecutorRoleIsDefined runs in both branches. The existence check
                // only decides which status text is shown.
                roleExists = this.inst.DbRoleExists(dbName, "dalrevo_executor");
                if (!roleExists)
                {
                    this.inst.EnsureDalrevoExecutorRoleIsDefined(dbName);
                    AddStatusDetailsItem("ROLE dalrevo_executor exists", "ROLE created", true);
                }
                else
                {
                    this.inst.EnsureDalrevoExecutorRoleIsDefined(dbName);
                    AddStatusDetailsItem("ROLE dalrevo_executor exists", "Role exists", roleExists);
                }
            }

            {
                // dalrevo_executor comes last, and only after the step above has made sure the
                // role exists.
                var neededRoles = new[]
                {
                    "db_datareader",
                    "db_datawriter",
                    "dalrevo_executor",
                };

                // For each role, a null membership result is reported as unknown, true is reported
                // as already present, and false leads to AddDbUserToRole. That addition is then
                // shown as successful without querying the server again.
                foreach (var neededRole in neededRoles)
                {
                    Application.DoEvents();

                    var roleMembershipExists = this.inst.DbUserIsInRole(dbName, dbUserName, neededRole);
                    if (!roleMembershipExists.HasValue)
                    {
                        AddStatusDetailsItem("USER in {0}".Fmt(neededRole), "Could not get USER/ROLE membership.", false);
                    }
                    else if (roleMembershipExists.Value)
                    {
                        AddStatusDetailsItem("USER in {0}".Fmt(neededRole), "USER {0} is already in ROLE {1}.".Fmt(dbUserName, neededRole), true);
                    }
                    else
                    {
                        this.inst.AddDbUserToRole(dbName, dbUserName, neededRole);
                        AddStatusDetailsItem("USER in {0}".Fmt(neededRole), "Added USER {0} to ROLE {1}.".Fmt(dbUserName, neededRole), true);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the repair on the selected database and reports the two counts from its result in a
        /// message box. The form stays disabled and shows the wait cursor until the repair returns
        /// or throws.
        /// </summary>
        private void RepairMaxxTraxxStatus(SqlServerDatabase selectedDbName)
        {
            var cursor = this.Cursor;

            this.Enabled = false;
            this.Cursor = Cursors.WaitCursor;

            try
            {
                var maxxTraxxResult = MaxxTraxxUtility.RepairMaxxTraxxStatusValues(this.inst, selectedDbName.Name);

                MessageBox.Show(this, "{0} bad Status values corrected.\r\n{1} bad Schedules corrected.".Fmt(maxxTraxxResult.BadStatus, maxxTraxxResult.BadSchedule), "DALREVO Connector", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                this.Cursor = cursor;
                this.Enabled = true;
            }
        }

        #endregion // Private methods
    }
}
