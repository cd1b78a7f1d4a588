/*
 * Shows and sets up a SQL Server LOGIN, its database USER and that USER's role memberships for one
 * database picked from a list. The constructor wires the controls' events, and InitPopulate must
 * then be called once to store the connected instance that every later query shares and to fill
 * the database list. Picking a database or pressing Refresh runs read-only checks into the status
 * list, while Apply runs ensure steps in a fixed order: SQL authentication, LOGIN, LOGIN enabled,
 * USER, mapping, executor role, then role memberships. Each long action disables the form under a
 * wait cursor and restores both in a finally block.
 */
using Meldanor.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace VelsaVel.AddUser.Forms
{
    public partial class SqlServerLoginUserForm : Form
    {
        /// <summary>
        /// Set once by InitPopulate; the query methods dereference it with the null-forgiving
        /// operator, so InitPopulate must run before any handler can fire.
        /// </summary>
        private ConnectedSqlServerInstance? inst;

        public SqlServerLoginUserForm()
        {
            InitializeComponent();

            // Hook up some events.
            this.refreshBtn.Click += RefreshBtn_Click;
            // Setting SelectedIndex inside InitPopulate raises this event, so the first status
            // check runs as soon as the list is filled.
            this.databaseName.SelectedIndexChanged += DatabaseName_SelectedIndexChanged;
            this.generatePassword.Click += GeneratePassword_Click;
            this.applyBtn.Click += ApplyBtn_Click;
            this.maxxTraxxRepair.Click += MaxxTraxxRepair_Click;
        }

        /// <summary>
        /// Throws on a null argument or on a second call, because the instance field may only be
        /// assigned once. An empty list disables the whole form and leaves no selection, so no
        /// handler can reach a query.
        /// </summary>
        internal void InitPopulate(ConnectedSqlServerInstance inst, IReadOnlyList<SqlServerDatabase> dbNames)
        {
            if (inst is null) { throw new ArgumentNullException(nameof(inst)); }
            if (dbNames is null) { throw new ArgumentNullException(nameof(dbNames)); }

            if (this.inst is not null) { throw new InvalidOperationException("this.inst is already set"); }
            this.inst = inst;

            // Populate info controls.
            this.serverTxt.Text = inst.ConnectionString;
            // The version text is split on tabs into separate lines for the multiline, read-only
            // box.
            this.versionTxt.Text = inst.InstanceVersion.Replace("\t", "\r\n");

            // Populate DB Names.
            foreach (SqlServerDatabase dbName in dbNames)
            {
                // The items stay SqlServerDatabase objects, which is why the handlers can
                // pattern-match SelectedItem back to that type and read its Name.
                _ = this.databaseName.Items.Add(dbName);
            }

            if (dbNames.Count == 0)
            {
                // If no DBs. return.
                this.Enabled = false;
                return;
            }

            // Only reached when at least one database exists, so index 0 is always valid here.
            this.databaseName.SelectedIndex = 0;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Fills the password box once the form loads; GeneratePassword_Click replaces it with
            // a new value on demand.
            this.loginPasswordTxt.Text = PasswordUtility.GetRandomPassword();
        }

        private void RefreshBtn_Click(object sender, EventArgs e)
        {
            // The type pattern also rejects a null selection, in which case nothing happens.
            if (this.databaseName.SelectedItem is SqlServerDatabase selectedDbName)
            {
                this.PopulateStatusDetails(selectedDbName);

                return;
            }
        }

        private void DatabaseName_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.databaseName.SelectedItem is SqlServerDatabase selectedDbName)
            {
                this.PopulateStatusDetails(selectedDbName);

                return;
            }
        }

        private void GeneratePassword_Click(object sender, EventArgs e)
        {
            this.loginPasswordTxt.Text = PasswordUtility.GetRandomPassword();
        }

        private void ApplyBtn_Click(object sender, EventArgs e)
        {
            this.Apply();
        }

        private void MaxxTraxxRepair_Click(object? sender, EventArgs e)
        {
            if (this.databaseName.SelectedItem is SqlServerDatabase selectedDbName)
            {
                this.RepairMaxxTraxxStatus(selectedDbName);

                return;
            }
        }

        /// <summary>
        /// The finally block restores the saved cursor and re-enables the form even when a query
        /// throws. The LOGIN and USER names are read from the text boxes at call time, so the
        /// checks follow whatever is currently typed.
        /// </summary>
        private void PopulateStatusDetails(SqlServerDatabase selectedDbName)
        {
            Cursor cursor = this.Cursor;
            this.Enabled = false;
            this.Cursor = Cursors.WaitCursor;
            try
            {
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
            // Old rows are cleared first; each row below comes from a separate query against the
            // shared instance.
            this.statusDetails.Items.Clear();

            bool sqlAuthIsEnabled = this.inst!.IsSqlServerAuthenticationEnabled();
            this.AddStatusDetailsItem("SQL Auth enabled", "", sqlAuthIsEnabled);

            bool loginExists = this.inst.ServerLoginExists(serverLoginName);
            this.AddStatusDetailsItem("LOGIN exists", "", loginExists);

            // This check can return null; the nullable value is passed straight through to the
            // row's OK column.
            bool? loginIsEnabled = this.inst.ServerLoginIsEnabled(serverLoginName);
            this.AddStatusDetailsItem("LOGIN is enabled", "", loginIsEnabled);

            bool userExistsInDb = this.inst.DbUserExists(dbName, dbUserName);
            this.AddStatusDetailsItem("USER exists in DB", "", userExistsInDb);

            bool loginIsMappedToUser = this.inst.DbUserExists(dbName, dbUserName);
            this.AddStatusDetailsItem("LOGIN-USER mapping exists", "", loginIsMappedToUser);

            // Check the special dalrevo_executor role, then check the items related to that.
            bool dalrevoExecRoleExists = this.inst.DbRoleExists(dbName, "dalrevo_executor");
            this.AddStatusDetailsItem("ROLE dalrevo_executor exists", "", dalrevoExecRoleExists);
            // The GRANT is only queried when the role exists. The next line folds both results
            // into a plain bool, so a missing role gives false (not OK) rather than an unknown
            // value.
            bool? dalrevoExecHasExecRight = dalrevoExecRoleExists
                ? this.inst.RoleIsGrantedExecute(dbName, "dalrevo_executor")
                : null;
            this.AddStatusDetailsItem("dalrevo_executor has EXEC GRANT", "", dalrevoExecRoleExists && (dalrevoExecHasExecRight ?? false));

            // Check if user is in the 3 roles.
            bool? userIsInDatareader = this.inst.DbUserIsInRole(dbName, dbUserName, "db_datareader");
            this.AddStatusDetailsItem("USER in db_datareader", "", userIsInDatareader);
            bool? userIsInDatawriter = this.inst.DbUserIsInRole(dbName, dbUserName, "db_datawriter");
            this.AddStatusDetailsItem("USER in db_datawriter", "", userIsInDatawriter);
            bool? userIsInDalrevoExecutor = this.inst.DbUserIsInRole(dbName, dbUserName, "dalrevo_executor");
            this.AddStatusDetailsItem("USER in dalrevo_executor", "", userIsInDalrevoExecutor);
        }

        /// <summary>
        /// The three cells follow the header order Item, OK, Status; ok goes through Boolean2.Match
        /// with a blank, a check mark and a cross to pick the OK text.
        /// </summary>
        private void AddStatusDetailsItem(string item, string status, bool? ok)
        {
            ListViewItem newItem = new ListViewItem(
                new[]
                {
                    item,
                    Boolean2.Match(ok, "", "✔️", "❌"),
                    status
                });
            this.statusDetails.Items.Add(newItem);
            foreach (ColumnHeader col in this.statusDetails.Columns)
            {
                // A width of -2 makes each ListView column size itself to fit its header and
                // contents after every new row.
                col.Width = -2;
            }
            // Lets the disabled form repaint between slow queries so rows appear one at a time.
            Application.DoEvents();
        }

        /// <summary>
        /// Uses the same disable, wait-cursor and finally-restore pattern as PopulateStatusDetails.
        /// </summary>
        private void Apply()
        {
            Cursor cursor = this.Cursor;
            this.Enabled = false;
            this.Cursor = Cursors.WaitCursor;
            try
            {
                string serverLoginName = this.loginNameTxt.Text;
                // The database name is taken from the combo box's displayed text here, not from
                // the selected item's Name.
                string dbName = this.databaseName.Text;
                string dbUserName = this.userNameTxt.Text;
                string password = this.loginPasswordTxt.Text;

                this.ApplyInner(serverLoginName, password, dbName, dbUserName);
            }
            finally
            {
                this.Cursor = cursor;
                this.Enabled = true;
            }
        }

        private void ApplyInner(string serverLoginName, string password, string dbName, string dbUserName)
        {
            this.statusDetails.Items.Clear();

            // First check if SQL Auth is enabled. If not, enable it and exit.
            // Then check/create/ensure the LOGIN.
            // Then check/create/ensure the DB USER.
            // Then check/create/ensure the SQL ROLES.

            bool sqlAuthIsEnabled = this.inst!.IsSqlServerAuthenticationEnabled();
            // When SQL authentication is off, the server is switched to mixed mode and the user is
            // told to restart the service, then Application.Exit is requested.
            if (!sqlAuthIsEnabled)
            {
                this.inst.SetSqlAuthenticationMode(SqlServerAuthMode.MixedMode);
                _ = MessageBox.Show(this,
                    $"SQL Server Mixed-mode authentication configuration set to Enabled." +
                    $"\r\n\r\nPlease restart the SQL Server service on this computer and re-run the DALREVO Add User program." +
                    $"\r\n\r\nThis application will now exit.",
                    "VelsaVel", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Application.Exit();
            }
            this.AddStatusDetailsItem("SQL Auth enabled", "", sqlAuthIsEnabled);

            bool loginExists = this.inst.ServerLoginExists(serverLoginName);
            if (!loginExists)
            {
                // A new LOGIN is created with the typed password and the database name; an
                // existing LOGIN instead has its password set to the typed value.
                this.inst.CreateServerLogin(serverLoginName, password, dbName);
                this.AddStatusDetailsItem("LOGIN exists", "LOGIN created", true);
            }
            else
            {
                this.inst.SetServerLoginPassword(serverLoginName, password);
                this.AddStatusDetailsItem("LOGIN exists", "LOGIN already exists. Password was reset successfully.", loginExists);
            }

            bool? loginIsEnabled = this.inst.ServerLoginIsEnabled(serverLoginName);
            // Null means the LOGIN was not found even after the create-or-reset step; the method
            // stops, skipping the USER, mapping and role steps.
            if (!loginIsEnabled.HasValue)
            {
                this.AddStatusDetailsItem("LOGIN is enabled", "LOGIN not found", false);
                return;
            }
            else if (!loginIsEnabled.Value)
            {
                this.inst.SetServerLoginEnabled(serverLoginName);
                this.AddStatusDetailsItem("LOGIN is enabled", "LOGIN re-enabled", true);
            }
            else
            {
                this.AddStatusDetailsItem("LOGIN is enabled", "LOGIN was already enabled", loginIsEnabled);
            }

            IReadOnlyList<LoginUserMapping> mappedLogins = this.inst.GetDbUserMappedLogin(dbName, serverLoginName, dbUserName);
            // SingleOrDefault throws if more than one returned row is for this USER, so the USER
            // counts as existing only when exactly one row matches.
            bool dbUserExists = mappedLogins.SingleOrDefault(r => r.IsForUser(dbUserName)) is not null;
            if (!dbUserExists)
            {
                this.inst.CreateDbUser(dbName, serverLoginName, dbUserName);
                this.AddStatusDetailsItem("USER exists in DB", "USER created with LOGIN mapping", true);
            }
            else
            {
                this.AddStatusDetailsItem("USER exists in DB", "USER already exists", dbUserExists);
            }

            // At this point we know there will be a matching DB USER entry.
            IReadOnlyList<LoginUserMapping> mappedLogins2 = this.inst.GetDbUserMappedLogin(dbName, serverLoginName, dbUserName);
            // Re-queried after the possible creation above; Single throws if there is no row or
            // more than one row for the USER.
            LoginUserMapping mapping = mappedLogins2.Single(r => r.IsForUser(dbUserName));

            // Check if user is mapped to login.
            if (mapping.IsForLogin(serverLoginName))
            {
                // Three cases follow: already mapped to this LOGIN needs nothing; mapped to
                // another LOGIN is remapped; mapped to no LOGIN is remapped only when this LOGIN
                // is not already tied to another USER.
                this.AddStatusDetailsItem("LOGIN-USER mapping exists", "Mapping already exists", true);
            }
            else if (mapping.ServerLoginName is not null)
            {
                // Mapping to a different login.
                this.AddStatusDetailsItem("LOGIN-USER mapping exists", $"User mapped to a different login: \"{mapping.ServerLoginName}\".", false);
                // Looks for a row already tied to this LOGIN; SingleOrDefault throws if several
                // rows are.
                LoginUserMapping? existingLoginMapping = mappedLogins2.SingleOrDefault(r => r.IsForLogin(serverLoginName));

                if (existingLoginMapping is null)
                {
                    // Login is not mapped to anything, so map it.
                    this.inst.SetDbUserLoginMapping(dbName, dbUserName, serverLoginName);
                }
                else
                {
                    // User/login already exist together, so just replace the login mapping.
                    this.inst.SetDbUserLoginMapping(dbName, dbUserName, serverLoginName);
                }
            }
            else if (mapping.ServerLoginName is null)
            {
                // User exists without a login.
                if (mappedLogins2.SingleOrDefault(r => r.IsForLogin(serverLoginName)) is null)
                {
                    // This LOGIN is not mapped to anything. Can fix it.
                    this.AddStatusDetailsItem("LOGIN-USER mapping exists", "USER is not mapped to a LOGIN.", false);

                    // Done only after the check above found no row for this LOGIN; otherwise the
                    // row notes that manual intervention is needed.
                    this.inst.SetDbUserLoginMapping(dbName, dbUserName, serverLoginName);
                }
                else
                {
                    // This LOGIN is already mapped to a different user. Not able to fix.
                    this.AddStatusDetailsItem("LOGIN-USER mapping exists", "USER is not mapped to a LOGIN. LOGIN is mapped to another USER. This requires manual intervention.", false);
                }
            }

            // First create or ensure the special role that allows a user to execute the stored procedures
            // in the database.
            bool dalrevoExecRoleExists = this.inst.DbRoleExists(dbName, "dalrevo_executor");
            // EnsureDalrevoExecutorRoleIsDefined is called in both branches; the existence check
            // only chooses the status text.
            if (!dalrevoExecRoleExists)
            {
                this.inst.EnsureDalrevoExecutorRoleIsDefined(dbName);
                this.AddStatusDetailsItem("ROLE dalrevo_executor exists", "ROLE created", true);
            }
            else
            {
                this.inst.EnsureDalrevoExecutorRoleIsDefined(dbName);
                this.AddStatusDetailsItem("ROLE dalrevo_executor exists", "Role exists", dalrevoExecRoleExists);
            }

            // Now add user to the 3 specified roles.
            foreach (string roleName in new[] { "db_datareader", "db_datawriter", "dalrevo_executor" })
            {
                // Lets the form repaint between the membership queries for each role.
                Application.DoEvents();

                bool? inRole = this.inst.DbUserIsInRole(dbName, dbUserName, roleName);
                // Null membership is reported as not OK and the loop moves on to the next role;
                // false adds the USER, true only reports.
                if (!inRole.HasValue)
                {
                    this.AddStatusDetailsItem($"USER in {roleName}", $"Could not get USER/ROLE membership.", false);
                }
                else if (inRole.Value)
                {
                    this.AddStatusDetailsItem($"USER in {roleName}", $"USER {dbUserName} is already in ROLE {roleName}.", true);
                }
                else
                {
                    this.inst.AddDbUserToRole(dbName, dbUserName, roleName);
                    this.AddStatusDetailsItem($"USER in {roleName}", $"Added USER {dbUserName} to ROLE {roleName}.", true);
                }
            }
        }

        /// <summary>
        /// Uses the same disable, wait-cursor and finally-restore pattern as the other long
        /// actions.
        /// </summary>
        private void RepairMaxxTraxxStatus(SqlServerDatabase selectedDbName)
        {
            Cursor cursor = this.Cursor;
            this.Enabled = false;
            this.Cursor = Cursors.WaitCursor;
            try
            {
                // Relies on InitPopulate having set the instance; the two counts from the result
                // are then shown in one message box.
                RepairMaxxTraxxResult result = MaxxTraxxUtility.RepairMaxxTraxxStatusValues(this.inst!, selectedDbName.Name);
                _ = MessageBox.Show(this, $"{result.BadStatus} bad Status values corrected." +
                    $"\r\n{result.BadSchedule} bad Schedules corrected.", "VelsaVel", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                this.Cursor = cursor;
                this.Enabled = true;
            }
        }
    }
}
