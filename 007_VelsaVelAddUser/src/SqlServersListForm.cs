/*
 * Lets the user pick or type a SQL Server data source, choose Windows or login/password
 * authentication, connect, and then opens SqlServerLoginUserForm with the connection and its
 * database list. On load the list holds two local presets and the combo holds the
 * integrated-security entry plus logins from configuration; a network scan replaces the list, and
 * selecting an entry copies its data-source name into the server text box. Connect either reuses
 * the selected instance or parses the typed text, builds a connection string and awaits the
 * connection attempt. Every outcome is appended to a timestamped status log. While async work
 * runs, the busy helpers disable the controls it reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Net;
using Sfcd.Utility;
using static System.Globalization.CultureInfo;

namespace VelsaVel.AddUser
{
    /// <summary>Displays a list of SQL Server instances found on the network.</summary>
    public partial class SqlServersListForm : Form
    {
        /// <summary>Constructs a new instance of the form.</summary>
        public SqlServersListForm()
        {
            InitializeComponent();
            errorMessageLbl.Text = "";
            statusProgress.Visible = false;
            // Combo items are KnownLoginItem objects, shown by their ItemText.
            knownLoginsCmb.DisplayMember = nameof( KnownLoginItem.ItemText );
            knownLoginsCmb.SelectedIndexChanged += KnownLoginsCmb_SelectedIndexChanged;
            // Applies the enabled state for the designer's default (checked) box before the
            // handler is wired, so the login fields start disabled.
            IntegratedAuthChk_CheckedChanged( null, EventArgs.Empty );
            // Replaces the designer caption with the same text the integrated entry shows in the
            // combo.
            integratedAuthChk.Text = KnownLoginItem.IntegratedSecurity.ItemText;
            discoverServersBtn.Click += DiscoverServersBtn_Click;
            discoveredServersList.SelectedIndexChanged += DiscoveredServersList_SelectedIndexChanged;
            integratedAuthChk.CheckedChanged += IntegratedAuthChk_CheckedChanged;
            connectBtn.Click += ConnectBtn_Click;
            copyMessagesBtn.Click += CopyMessagesBtn_Click;
        }

        /// <summary>
        /// Copies the whole status log as plain text.
        /// </summary>
        private void CopyMessagesBtn_Click( object sender, EventArgs e ) => Clipboard.SetText( statusTxt.Text, TextDataFormat.Text );

        /// <summary>
        /// Static presets shared by OnLoad and RefreshServerListAsync, so both keep these same two
        /// objects at the top of the list.
        /// </summary>
        private static readonly SqlServerInstance _defaultLocal = SqlServerInstance.TryParseConnectionStringDataSource( "Preset", "(local)" );
        private static readonly SqlServerInstance _defaultLocalSqlExpress = SqlServerInstance.TryParseConnectionStringDataSource( "Preset", "(local)\\SQLEXPRESS" );

        /// <summary>Write a message to the status log.</summary>
        private void ShowStatus( String message )
        {
            StringBuilder builder = new StringBuilder();
            // A CRLF is inserted only when the log already has text that does not end in a
            // newline, so the first entry has no leading blank line.
            if( statusTxt.Text.Length > 0 && !statusTxt.Text.EndsWithOrd( '\n' ) ) builder.Append( "\r\n" );
            // {0:T} is the current culture's long time pattern, giving entries shaped like "[time]
            // message".
            builder.AppendFormat( CurrentCulture, "[{0:T}] {1}", DateTime.Now, message );
            String text = builder.ToString();
            statusTxt.AppendText( text );
        }

        /// <summary>When the form is loaded, populate the servers list with the preset local instances and load the known logins.</summary>
        protected override void OnLoad( EventArgs e )
        {
            // Items are added directly here; a later scan sets DataSource instead, replacing these
            // entries with a new list that re-adds both presets.
            discoveredServersList.Items.Add( _defaultLocal );
            discoveredServersList.Items.Add( _defaultLocalSqlExpress );
            this.LoadAppConfigCredentials();
            base.OnLoad( e );
        }

        #region Controls Event Handling

        /// <summary>
        /// Builds the combo's source with the integrated-security entry first, followed by whatever
        /// FromConfigurationManager returns.
        /// </summary>
        private void LoadAppConfigCredentials()
        {
            // Load the logins from the App.config's <connectionStrings/> section:
            var knownPasswordCreds = new List<KnownLoginItem>() { KnownLoginItem.IntegratedSecurity };
            KnownLoginItem[] knownCredsFromConfig = KnownLoginItem.FromConfigurationManager();
            knownPasswordCreds.AddRange( knownCredsFromConfig );
            IReadOnlyList<KnownLoginItem> ls = knownPasswordCreds;
            // Binding the source typically selects index 0, so the integrated entry starts
            // selected and its SelectedIndexChanged handler syncs the checkbox and fields.
            this.knownLoginsCmb.DataSource = ls;
            this.knownLoginsCmb.Enabled = true;
        }

        /// <summary>
        /// Async void is needed for an event handler; RefreshServerListAsync catches its own
        /// exceptions and reports them in the log.
        /// </summary>
        private async void DiscoverServersBtn_Click( Object sender, EventArgs e ) => await RefreshServerListAsync().ContinueOnCapturedContext();

        private void DiscoveredServersList_SelectedIndexChanged( Object sender, EventArgs e )
        {
            if( discoveredServersList.SelectedItem == null ) return;

            // Handles both string items and SqlServerInstance items; any other type leaves the
            // text box unchanged.
            if( discoveredServersList.SelectedItem is String str ) serverInstanceTxt.Text = str;
            else if( discoveredServersList.SelectedItem is SqlServerInstance inst ) serverInstanceTxt.Text = inst.DataSourceName;
        }

        private void KnownLoginsCmb_SelectedIndexChanged( Object sender, EventArgs e )
        {
            Int32 sel = this.knownLoginsCmb.SelectedIndex;
            // The range check guards against SelectedIndex being -1 while the combo is empty or
            // being rebound.
            if( sel >= 0 && sel < this.knownLoginsCmb.Items.Count )
            {
                var credItem = (KnownLoginItem)this.knownLoginsCmb.Items[sel];
                if( credItem == KnownLoginItem.IntegratedSecurity )
                {
                    // Checking the box raises IntegratedAuthChk_CheckedChanged, which disables the
                    // login fields and reselects this same entry.
                    this.integratedAuthChk.Checked = true;
                    this.loginNameTxt.Text = "";
                    this.loginPasswordTxt.Text = "";
                }
                else
                {
                    // Unchecking re-enables the login fields before they are filled with this
                    // entry's stored user id and password.
                    this.integratedAuthChk.Checked = false;
                    this.loginNameTxt.Text = credItem.LoginUserId;
                    this.loginPasswordTxt.Text = credItem.LoginPassword;
                }
            }
        }

        private void IntegratedAuthChk_CheckedChanged( Object sender, EventArgs e )
        {
            this.loginNameTxt.Enabled = !integratedAuthChk.Checked;
            this.loginPasswordTxt.Enabled = !integratedAuthChk.Checked;
            this.loginNameLbl.Enabled = !integratedAuthChk.Checked;
            this.loginPasswordLbl.Enabled = !integratedAuthChk.Checked;

            // Selecting the integrated entry raises KnownLoginsCmb_SelectedIndexChanged, which
            // clears the name and password. Unchecking the box leaves the combo selection as it
            // is.
            if( integratedAuthChk.Checked ) this.knownLoginsCmb.SelectedItem = KnownLoginItem.IntegratedSecurity;
        }

        #endregion

        #region Long-running Operations

        /// <summary>
        /// Blank input is rejected with a log entry, and no connection attempt is made.
        /// </summary>
        private async void ConnectBtn_Click( Object sender, EventArgs e )
        {
            String serverInstText = serverInstanceTxt.Text;
            if( String.IsNullOrWhiteSpace( serverInstText ) )
            {
                ShowStatus( "Error: No SQL Server specified" );
                return;
            }

            // When the list selection still matches the text (per EqualsIns), the selected object
            // is reused so its Comment carries through. If the user picked "(local)\SQLEXPRESS"
            // and then typed another host, this test fails and the typed text is parsed instead.
            if( discoveredServersList.SelectedItem is SqlServerInstance sel && sel.DataSourceName.EqualsIns(serverInstText) )
            {
                await TryConnectAsync( sel ).ContinueOnCapturedContext();
                return;
            }

            // A null result means the text was not a usable data source, which falls through to
            // the error message below.
            SqlServerInstance parsedInstance = SqlServerInstance.TryParseConnectionStringDataSource( null, serverInstText );
            if( parsedInstance != null)
            {
                await TryConnectAsync( parsedInstance ).ContinueOnCapturedContext();
                return;
            }

            ShowStatus( "Error: Could not parse \"{0}\" as a SQL Server instance name or data-source.".Fmt( serverInstText ) );
        }

        private async Task RefreshServerListAsync( CancellationToken cancellationToken = default )
        {
            // Passing true means busy: it disables the list and scan button and shows the marquee
            // until the finally block passes false.
            SetDiscoveryControlsEnabled( true );
            ShowStatus( "Scanning network for SQL Server instances..." );

            try
            {
                IReadOnlyList<SqlServerInstance> instances = await SqlServerUtility.GetSqlServerInstancesAsync( cancellationToken ).ContinueOnCapturedContext();
                // The capacity reserves two extra slots for the presets, which always come first.
                var uiItems = new List<SqlServerInstance>( instances.Count + 2 );
                uiItems.Add( _defaultLocal );
                uiItems.Add( _defaultLocalSqlExpress );
                uiItems.AddRange( instances );

                discoveredServersList.DataSource = uiItems;

                // The count covers discovered instances only; if three are found, the list shows
                // five entries but the message says 3.
                ShowStatus( "Discovered {0:N0} SQL Server instances.".Fmt( instances.Count ) );
            }
            catch( OperationCanceledException )
            {
                ShowStatus( "Server discovery canceled." );
            }
            catch( Exception ex )
            {
                ShowStatus( "Error when discovering servers: " + ex.Message );
            }
            finally
            {
                SetDiscoveryControlsEnabled( false );
            }
        }

        /// <summary>
        /// The parameter means "busy": true disables the discovery controls, greys the list
        /// background and shows the progress marquee; false reverses all of these.
        /// </summary>
        private void SetDiscoveryControlsEnabled( Boolean isBusy )
        {
            discoveredServersList.Enabled = !isBusy;
            discoveredServersList.BackColor = isBusy ? SystemColors.Control : SystemColors.Window;

            discoverServersBtn.Enabled = !isBusy;

            statusProgress.Visible = isBusy;
        }

        /// <summary>
        /// A null credential selects integrated security; otherwise the typed name and password are
        /// passed to GetConnectionString along with the trust-certificate flag.
        /// </summary>
        private async Task TryConnectAsync( SqlServerInstance inst, CancellationToken cancellationToken = default )
        {
            SetConnectionControlsEnabled( true );
            ShowStatus( "Connecting to {0}...".Fmt( inst.DataSourceName ) );

            try
            {
                NetworkCredential cred = null;
                if( !integratedAuthChk.Checked )
                {
                    cred = new NetworkCredential( loginNameTxt.Text, loginPasswordTxt.Text );
                }

                OneOf<ConnectedSqlServerInstance, String> tryResult = await ConnectedSqlServerInstance.TryConnectAsync( inst.GetConnectionString(cred, trustCertChk.Checked ), inst.Comment, cancellationToken ).ContinueOnCapturedContext();
                // TryPickT0 yields the connected instance on success, or the failure text from the
                // second type parameter.
                if( tryResult.TryPickT0( out ConnectedSqlServerInstance connInst, out String tryFailure ) )
                {
                    ShowStatus( "Connected OK. Now getting database names..." );
                    IReadOnlyList<SqlServerDatabase> dbNames;
                    try
                    {
                        dbNames = connInst.GetDatabaseNames();
                    }
                    catch( Exception ex )
                    {
                        ShowStatus( "Connected successfully, but failed to enumerate databases: " + ex.Message );
                        // Returning here skips the dialog but still runs the outer finally, which
                        // re-enables the controls.
                        return;
                    }

                    using( var sqlSrvUser = new SqlServerLoginUserForm() )
                    {
                        sqlSrvUser.InitPopulate( connInst, dbNames );
                        // The dialog is modal, so the controls stay disabled until it closes. The
                        // using block then disposes it before the finally block runs.
                        sqlSrvUser.ShowDialog( owner: this );
                        return;
                    }
                }
                else
                {
                    ShowStatus( "Error: " + tryFailure );
                    return;
                }
            }
            catch( OperationCanceledException cancelledEx )
            {
                // WriteTo output is trimmed so the log entry does not end in blank lines.
                String details = cancelledEx.WriteTo().Trim();
                ShowStatus( "Connection attempt canceled.\r\n\r\n" + details );
            }
            catch( Exception ex )
            {
                String details = ex.WriteTo().Trim();
                ShowStatus( "Error when connecting to {0}:\r\n{1}".Fmt( inst.DataSourceName, details ) );
            }
            finally
            {
                SetConnectionControlsEnabled( false );
            }
        }

        /// <summary>
        /// Wraps SetDiscoveryControlsEnabled, so a connection attempt also locks the scan button
        /// and list, plus every input Connect reads.
        /// </summary>
        private void SetConnectionControlsEnabled( Boolean isBusy )
        {
            SetDiscoveryControlsEnabled( isBusy );

            serverInstanceLbl.Enabled = !isBusy;
            serverInstanceTxt.Enabled = !isBusy;
            trustCertChk.Enabled = !isBusy;

            knownLoginsLbl.Enabled = !isBusy;
            knownLoginsCmb.Enabled = !isBusy;
            integratedAuthChk.Enabled = !isBusy;
            loginNameTxt.Enabled = !isBusy;
            loginPasswordTxt.Enabled = !isBusy;
            connectBtn.Enabled = !isBusy;
        }

        #endregion

        #region Dispose and InitializeComponent

        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose( Boolean disposing )
        {
            // Disposing the container also releases the tooltip that was created with it.
            if( disposing && components != null ) components.Dispose();
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.discoveredServersList = new System.Windows.Forms.ListBox();
            this.discoveredServersListLbl = new System.Windows.Forms.Label();
            this.layout = new System.Windows.Forms.TableLayoutPanel();
            this.discoverServersBtn = new System.Windows.Forms.Button();
            this.serverInstanceLbl = new System.Windows.Forms.Label();
            this.serverInstanceTxt = new System.Windows.Forms.TextBox();
            this.integratedAuthChk = new System.Windows.Forms.CheckBox();
            this.loginNameLbl = new System.Windows.Forms.Label();
            this.loginPasswordLbl = new System.Windows.Forms.Label();
            this.loginPasswordTxt = new System.Windows.Forms.TextBox();
            this.connectBtn = new System.Windows.Forms.Button();
            this.errorMessageLbl = new System.Windows.Forms.Label();
            this.copyMessagesBtn = new System.Windows.Forms.Button();
            this.statusTxt = new System.Windows.Forms.TextBox();
            this.loginNameTxt = new System.Windows.Forms.TextBox();
            this.knownLoginsLbl = new System.Windows.Forms.Label();
            this.knownLoginsCmb = new System.Windows.Forms.ComboBox();
            this.statusBar = new System.Windows.Forms.StatusStrip();
            this.statusProgress = new System.Windows.Forms.ToolStripProgressBar();
            this.toolTip = new System.Windows.Forms.ToolTip( this.components );
            this.trustCertChk = new System.Windows.Forms.CheckBox();
            this.layout.SuspendLayout();
            this.statusBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // discoveredServersList
            // 
            this.discoveredServersList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.discoveredServersList.FormattingEnabled = true;
            this.discoveredServersList.IntegralHeight = false;
            this.discoveredServersList.Location = new System.Drawing.Point( 122, 2 );
            this.discoveredServersList.Margin = new System.Windows.Forms.Padding( 2 );
            this.discoveredServersList.Name = "discoveredServersList";
            this.discoveredServersList.Size = new System.Drawing.Size( 354, 251 );
            this.discoveredServersList.TabIndex = 0;
            // 
            // discoveredServersListLbl
            // 
            this.discoveredServersListLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.discoveredServersListLbl.AutoSize = true;
            this.discoveredServersListLbl.Location = new System.Drawing.Point( 30, 0 );
            this.discoveredServersListLbl.Margin = new System.Windows.Forms.Padding( 2, 0, 2, 0 );
            this.discoveredServersListLbl.Name = "discoveredServersListLbl";
            this.discoveredServersListLbl.Size = new System.Drawing.Size( 88, 26 );
            this.discoveredServersListLbl.TabIndex = 1;
            this.discoveredServersListLbl.Text = "Discovered SQL Server instances";
            // 
            // layout
            // 
            this.layout.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.layout.ColumnCount = 3;
            this.layout.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Absolute, 120F ) );
            this.layout.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
            this.layout.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Absolute, 90F ) );
            this.layout.Controls.Add( this.discoveredServersListLbl, 0, 0 );
            this.layout.Controls.Add( this.discoveredServersList, 1, 0 );
            this.layout.Controls.Add( this.discoverServersBtn, 2, 0 );
            this.layout.Controls.Add( this.serverInstanceLbl, 0, 2 );
            this.layout.Controls.Add( this.serverInstanceTxt, 1, 2 );
            this.layout.Controls.Add( this.integratedAuthChk, 1, 5 );
            this.layout.Controls.Add( this.loginNameLbl, 0, 6 );
            this.layout.Controls.Add( this.loginPasswordLbl, 0, 7 );
            this.layout.Controls.Add( this.loginPasswordTxt, 1, 7 );
            this.layout.Controls.Add( this.connectBtn, 1, 11 );
            this.layout.Controls.Add( this.errorMessageLbl, 1, 1 );
            this.layout.Controls.Add( this.copyMessagesBtn, 2, 12 );
            this.layout.Controls.Add( this.statusTxt, 1, 12 );
            this.layout.Controls.Add( this.loginNameTxt, 1, 6 );
            this.layout.Controls.Add( this.knownLoginsLbl, 0, 4 );
            this.layout.Controls.Add( this.knownLoginsCmb, 1, 4 );
            this.layout.Controls.Add( this.trustCertChk, 1, 3 );
            this.layout.Location = new System.Drawing.Point( 6, 6 );
            this.layout.Margin = new System.Windows.Forms.Padding( 2 );
            this.layout.Name = "layout";
            this.layout.RowCount = 13;
            this.layout.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 80F ) );
            this.layout.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 10F ) );
            this.layout.RowStyles.Add( new System.Windows.Forms.RowStyle() );
            this.layout.RowStyles.Add( new System.Windows.Forms.RowStyle() );
            this.layout.RowStyles.Add( new System.Windows.Forms.RowStyle() );
            this.layout.RowStyles.Add( new System.Windows.Forms.RowStyle() );
            this.layout.RowStyles.Add( new System.Windows.Forms.RowStyle() );
            this.layout.RowStyles.Add( new System.Windows.Forms.RowStyle() );
            this.layout.RowStyles.Add( new System.Windows.Forms.RowStyle() );
            this.layout.RowStyles.Add( new System.Windows.Forms.RowStyle() );
            this.layout.RowStyles.Add( new System.Windows.Forms.RowStyle() );
            this.layout.RowStyles.Add( new System.Windows.Forms.RowStyle() );
            this.layout.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 20F ) );
            this.layout.Size = new System.Drawing.Size( 568, 503 );
            this.layout.TabIndex = 2;
            // 
            // discoverServersBtn
            // 
            this.discoverServersBtn.Location = new System.Drawing.Point( 480, 2 );
            this.discoverServersBtn.Margin = new System.Windows.Forms.Padding( 2 );
            this.discoverServersBtn.Name = "discoverServersBtn";
            this.discoverServersBtn.Size = new System.Drawing.Size( 86, 23 );
            this.discoverServersBtn.TabIndex = 2;
            this.discoverServersBtn.Text = "Scan network";
            this.discoverServersBtn.UseVisualStyleBackColor = true;
            // 
            // serverInstanceLbl
            // 
            this.serverInstanceLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.serverInstanceLbl.Location = new System.Drawing.Point( 10, 270 );
            this.serverInstanceLbl.Margin = new System.Windows.Forms.Padding( 2, 5, 2, 0 );
            this.serverInstanceLbl.Name = "serverInstanceLbl";
            this.serverInstanceLbl.Size = new System.Drawing.Size( 108, 13 );
            this.serverInstanceLbl.TabIndex = 3;
            this.serverInstanceLbl.Text = "SQL Server\\Instance";
            // 
            // serverInstanceTxt
            // 
            this.serverInstanceTxt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.serverInstanceTxt.Location = new System.Drawing.Point( 122, 267 );
            this.serverInstanceTxt.Margin = new System.Windows.Forms.Padding( 2 );
            this.serverInstanceTxt.Name = "serverInstanceTxt";
            this.serverInstanceTxt.Size = new System.Drawing.Size( 354, 20 );
            this.serverInstanceTxt.TabIndex = 4;
            // 
            // integratedAuthChk
            // 
            this.integratedAuthChk.AutoSize = true;
            this.integratedAuthChk.Checked = true;
            this.integratedAuthChk.CheckState = System.Windows.Forms.CheckState.Checked;
            this.integratedAuthChk.Location = new System.Drawing.Point( 122, 341 );
            this.integratedAuthChk.Margin = new System.Windows.Forms.Padding( 2 );
            this.integratedAuthChk.Name = "integratedAuthChk";
            this.integratedAuthChk.Size = new System.Drawing.Size( 185, 17 );
            this.integratedAuthChk.TabIndex = 6;
            this.integratedAuthChk.Text = "Use Windows Authentication ([0})";
            this.integratedAuthChk.UseVisualStyleBackColor = true;
            // 
            // loginNameLbl
            // 
            this.loginNameLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.loginNameLbl.AutoSize = true;
            this.loginNameLbl.Location = new System.Drawing.Point( 12, 366 );
            this.loginNameLbl.Margin = new System.Windows.Forms.Padding( 3, 6, 3, 3 );
            this.loginNameLbl.Name = "loginNameLbl";
            this.loginNameLbl.Size = new System.Drawing.Size( 105, 13 );
            this.loginNameLbl.TabIndex = 9;
            this.loginNameLbl.Text = "Login name (User Id)";
            this.loginNameLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // loginPasswordLbl
            // 
            this.loginPasswordLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.loginPasswordLbl.AutoSize = true;
            this.loginPasswordLbl.Location = new System.Drawing.Point( 36, 392 );
            this.loginPasswordLbl.Margin = new System.Windows.Forms.Padding( 3, 6, 3, 3 );
            this.loginPasswordLbl.Name = "loginPasswordLbl";
            this.loginPasswordLbl.Size = new System.Drawing.Size( 81, 13 );
            this.loginPasswordLbl.TabIndex = 11;
            this.loginPasswordLbl.Text = "Login password";
            this.loginPasswordLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // loginPasswordTxt
            // 
            this.loginPasswordTxt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.loginPasswordTxt.Location = new System.Drawing.Point( 123, 389 );
            this.loginPasswordTxt.Name = "loginPasswordTxt";
            this.loginPasswordTxt.ReadOnly = true;
            this.loginPasswordTxt.Size = new System.Drawing.Size( 352, 20 );
            this.loginPasswordTxt.TabIndex = 13;
            // 
            // connectBtn
            // 
            this.connectBtn.Location = new System.Drawing.Point( 122, 414 );
            this.connectBtn.Margin = new System.Windows.Forms.Padding( 2 );
            this.connectBtn.Name = "connectBtn";
            this.connectBtn.Size = new System.Drawing.Size( 125, 23 );
            this.connectBtn.TabIndex = 14;
            this.connectBtn.Text = "Connect...";
            this.connectBtn.UseVisualStyleBackColor = true;
            // 
            // errorMessageLbl
            // 
            this.errorMessageLbl.AutoSize = true;
            this.errorMessageLbl.Location = new System.Drawing.Point( 122, 255 );
            this.errorMessageLbl.Margin = new System.Windows.Forms.Padding( 2, 0, 2, 0 );
            this.errorMessageLbl.Name = "errorMessageLbl";
            this.errorMessageLbl.Size = new System.Drawing.Size( 43, 10 );
            this.errorMessageLbl.TabIndex = 15;
            this.errorMessageLbl.Text = "(Status)";
            // 
            // copyMessagesBtn
            // 
            this.copyMessagesBtn.Location = new System.Drawing.Point( 481, 442 );
            this.copyMessagesBtn.Name = "copyMessagesBtn";
            this.copyMessagesBtn.Size = new System.Drawing.Size( 75, 23 );
            this.copyMessagesBtn.TabIndex = 17;
            this.copyMessagesBtn.Text = "Copy";
            this.toolTip.SetToolTip( this.copyMessagesBtn, "Click to copy all output and error messages to the clipboard." );
            this.copyMessagesBtn.UseVisualStyleBackColor = true;
            // 
            // statusTxt
            // 
            this.statusTxt.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.statusTxt.BackColor = System.Drawing.SystemColors.Window;
            this.statusTxt.Location = new System.Drawing.Point( 123, 442 );
            this.statusTxt.Multiline = true;
            this.statusTxt.Name = "statusTxt";
            this.statusTxt.ReadOnly = true;
            this.statusTxt.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.statusTxt.Size = new System.Drawing.Size( 352, 58 );
            this.statusTxt.TabIndex = 18;
            // 
            // loginNameTxt
            // 
            this.loginNameTxt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.loginNameTxt.Location = new System.Drawing.Point( 123, 363 );
            this.loginNameTxt.Name = "loginNameTxt";
            this.loginNameTxt.Size = new System.Drawing.Size( 352, 20 );
            this.loginNameTxt.TabIndex = 19;
            // 
            // knownLoginsLbl
            // 
            this.knownLoginsLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.knownLoginsLbl.AutoSize = true;
            this.knownLoginsLbl.Location = new System.Drawing.Point( 48, 317 );
            this.knownLoginsLbl.Margin = new System.Windows.Forms.Padding( 2, 5, 2, 0 );
            this.knownLoginsLbl.Name = "knownLoginsLbl";
            this.knownLoginsLbl.Size = new System.Drawing.Size( 70, 13 );
            this.knownLoginsLbl.TabIndex = 20;
            this.knownLoginsLbl.Text = "Known logins";
            // 
            // knownLoginsCmb
            // 
            this.knownLoginsCmb.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.knownLoginsCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.knownLoginsCmb.FormattingEnabled = true;
            this.knownLoginsCmb.Location = new System.Drawing.Point( 123, 315 );
            this.knownLoginsCmb.Name = "knownLoginsCmb";
            this.knownLoginsCmb.Size = new System.Drawing.Size( 352, 21 );
            this.knownLoginsCmb.TabIndex = 21;
            // 
            // statusBar
            // 
            this.statusBar.ImageScalingSize = new System.Drawing.Size( 32, 32 );
            this.statusBar.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.statusProgress} );
            this.statusBar.Location = new System.Drawing.Point( 0, 509 );
            this.statusBar.Name = "statusBar";
            this.statusBar.Padding = new System.Windows.Forms.Padding( 0, 0, 7, 0 );
            this.statusBar.Size = new System.Drawing.Size( 580, 22 );
            this.statusBar.TabIndex = 3;
            // 
            // statusProgress
            // 
            this.statusProgress.MarqueeAnimationSpeed = 50;
            this.statusProgress.Name = "statusProgress";
            this.statusProgress.Size = new System.Drawing.Size( 175, 16 );
            this.statusProgress.Step = 5;
            this.statusProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // trustCertChk
            // 
            this.trustCertChk.AutoSize = true;
            this.trustCertChk.Checked = true;
            this.trustCertChk.CheckState = System.Windows.Forms.CheckState.Checked;
            this.trustCertChk.Location = new System.Drawing.Point( 123, 292 );
            this.trustCertChk.Name = "trustCertChk";
            this.trustCertChk.Size = new System.Drawing.Size( 131, 17 );
            this.trustCertChk.TabIndex = 22;
            this.trustCertChk.Text = "Trust server certificate";
            this.trustCertChk.UseVisualStyleBackColor = true;
            // 
            // SqlServersListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size( 580, 531 );
            this.Controls.Add( this.statusBar );
            this.Controls.Add( this.layout );
            this.Margin = new System.Windows.Forms.Padding( 2 );
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SqlServersListForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "SQL Servers";
            this.layout.ResumeLayout( false );
            this.layout.PerformLayout();
            this.statusBar.ResumeLayout( false );
            this.statusBar.PerformLayout();
            this.ResumeLayout( false );
            this.PerformLayout();

        }
        #endregion
        /// <summary>
        /// Container that owns the tooltip, disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListBox discoveredServersList;
        private System.Windows.Forms.Label discoveredServersListLbl;
        private System.Windows.Forms.TableLayoutPanel layout;
        private System.Windows.Forms.Button discoverServersBtn;
        private System.Windows.Forms.Label serverInstanceLbl;
        private System.Windows.Forms.TextBox serverInstanceTxt;
        private System.Windows.Forms.CheckBox integratedAuthChk;
        private System.Windows.Forms.Label loginNameLbl;
        private System.Windows.Forms.Label loginPasswordLbl;
        private System.Windows.Forms.TextBox loginPasswordTxt;
        private System.Windows.Forms.Button connectBtn;
        private System.Windows.Forms.Label errorMessageLbl;
        private System.Windows.Forms.StatusStrip statusBar;
        /// <summary>
        /// The marquee is visible only while a scan or connection attempt is running.
        /// </summary>
        private System.Windows.Forms.ToolStripProgressBar statusProgress;
        private System.Windows.Forms.Button copyMessagesBtn;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.TextBox statusTxt;
        private System.Windows.Forms.TextBox loginNameTxt;
        private System.Windows.Forms.Label knownLoginsLbl;
        private System.Windows.Forms.ComboBox knownLoginsCmb;
        private System.Windows.Forms.CheckBox trustCertChk;

        #endregion
    }
}
