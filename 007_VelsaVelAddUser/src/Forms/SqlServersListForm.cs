/*
 * Lets the user pick or type a SQL Server data source, choose Windows or login/password
 * authentication, connect, and then open a SqlServerLoginUserForm filled with that server's
 * databases. On load the server list holds two presets; "Scan network" replaces them with
 * discovered instances, and picking an item copies its data source name into the server text box.
 * Connect either reuses the selected instance, when the text still matches it, or parses the typed
 * text, then TryConnectAsync builds the connection string, connects and enumerates databases. Each
 * step is logged with a timestamp to the event list box, and controls are disabled while work is
 * pending.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Data.SqlClient;
using Meldanor.Utility;

namespace VelsaVel.AddUser.Forms;

public class SqlServersListForm : Form
{
    private System.ComponentModel.IContainer? components;

    private ListBox discoveredServersList;
    private Label  discoveredServersListLbl;

    private TableLayoutPanel layout;
    private Button           discoverServersBtn;
    private Label            serverInstanceLbl;
    private TextBox          serverInstanceTxt;
    private CheckBox         integratedAuthChk;
    private Label            loginNameLbl;
    private TextBox          loginNameTxt;
    private Label            loginPasswordLbl;
    private TextBox          loginPasswordTxt;
    private Button           connectBtn;
    private Label            errorMessageLbl;
    private StatusStrip      statusBar;
    private ToolStripProgressBar statusProgress;
    private ToolStripStatusLabel statusLbl;
    private ListBox                statusEventsLstbx;

    /// <summary>
    /// Built once and shared by every instance of the form; the null-forgiving operator asserts
    /// that these fixed data sources always parse. The first argument is "Preset" here, while typed
    /// input is parsed with null in that position.
    /// </summary>
    private static readonly SqlServerInstance _defaultLocal = SqlServerInstance.TryParseConnectionStringDataSource( "Preset", "(local)" )!;
    private static readonly SqlServerInstance _defaultLocalSqlExpress = SqlServerInstance.TryParseConnectionStringDataSource( "Preset", "(local)\\SQLEXPRESS" )!;

    public SqlServersListForm()
    {
        this.InitializeComponent();

        this.errorMessageLbl.Text = "";
        this.statusLbl.Text = "Ready.";
        this.statusProgress.Visible = false;

        this.discoverServersBtn.Click    += this.DiscoverServersBtn_Click;
        this.discoveredServersList.SelectedIndexChanged += this.DiscoveredServersList_SelectedIndexChanged;
        this.integratedAuthChk.CheckedChanged += this.IntegratedAuthChk_CheckedChanged;
        this.connectBtn.Click += this.ConnectBtn_Click;
    }

    private void ShowStatus( String message )
    {
        // The "T" specifier gives the long time pattern of the current culture, so each entry
        // reads like "[14:03:22] message".
        this.statusEventsLstbx.Items.Add( "[{0:T}] {1}".Fmt( DateTime.Now, message ) );
        // Scrolls the list so the newest entry, always appended last, is visible.
        this.statusEventsLstbx.TopIndex = this.statusEventsLstbx.Items.Count - 1;
    }

    protected override void OnLoad( EventArgs e )
    {
        String domainAndUserName = "{0}\\{1}".Fmt( Environment.UserDomainName, Environment.UserName );
        this.integratedAuthChk.Text = "Use Windows Authentication ({0})".Fmt( domainAndUserName );

        // Added to Items directly; RefreshServerListAsync later sets DataSource, which shows the
        // discovered list in place of these presets.
        this.discoveredServersList.Items.Add( _defaultLocal );
        this.discoveredServersList.Items.Add( _defaultLocalSqlExpress );

        base.OnLoad( e );
    }

    private async void DiscoverServersBtn_Click( Object? sender, EventArgs e )
    {
        // ConfigureAwait(true) resumes on the UI thread. RefreshServerListAsync catches its own
        // exceptions, so this async void handler does not let them escape.
        await this.RefreshServerListAsync().ConfigureAwait( true );
    }

    private void DiscoveredServersList_SelectedIndexChanged( Object? sender, EventArgs e )
    {
        if( this.discoveredServersList.SelectedItem == null ) return;

        // Only strings and SqlServerInstance items are handled; any other item type leaves the
        // text box unchanged.
        if( this.discoveredServersList.SelectedItem is String s )
        {
            this.serverInstanceTxt.Text = s;
        }
        else if( this.discoveredServersList.SelectedItem is SqlServerInstance sqlInst )
        {
            this.serverInstanceTxt.Text = sqlInst.DataSourceName;
        }
    }

    private void IntegratedAuthChk_CheckedChanged( Object? sender, EventArgs e )
    {
        // ReadOnly is used rather than Enabled, because SetConnectionControlsEnabled toggles
        // Enabled for the busy state, and the two must not overwrite each other.
        this.loginNameTxt    .ReadOnly = this.integratedAuthChk.Checked;
        this.loginPasswordTxt.ReadOnly = this.integratedAuthChk.Checked;
    }

    private async void ConnectBtn_Click( Object? sender, EventArgs e )
    {
        String serverInstanceOrDataSource = this.serverInstanceTxt.Text;

        if( String.IsNullOrWhiteSpace( serverInstanceOrDataSource ) )
        {
            this.ShowStatus( "Error: No SQL Server specified" );
            return;
        }


        // If it came from the list of servers then we'll use those settings.
        {
            SqlServerInstance? fromListbox = this.discoveredServersList.SelectedItem as SqlServerInstance;

            // The selected instance is reused only if the text box still names it. For example, if
            // "(local)\SQLEXPRESS" is selected and the text is then edited to "myhost", this test
            // fails and the text is parsed instead.
            if( fromListbox is not null && serverInstanceOrDataSource.EqualsIns( fromListbox.DataSourceName ) )
            {
                await this.TryConnectAsync( fromListbox ).ConfigureAwait( true );
                return;
            }
        }

        // Otherwise we'll try to parse it
        {
            // A null result means the text could not be parsed; it is reported and nothing is
            // attempted.
            SqlServerInstance? parsedFromUserInput = SqlServerInstance.TryParseConnectionStringDataSource( null, serverInstanceOrDataSource );
            if( parsedFromUserInput is null )
            {
                this.ShowStatus( "Error: Could not parse \"{0}\" as a SQL Server instance name or data-source.".Fmt( serverInstanceOrDataSource ) );
                return;
            }

            await this.TryConnectAsync( parsedFromUserInput ).ConfigureAwait( true );
            return;
        }
    }

    private async Task RefreshServerListAsync( CancellationToken cancellationToken = default )
    {
        // Passing true marks the form as busy: the list and scan button are disabled and the
        // marquee progress bar is shown.
        this.SetDiscoveryControlsEnabled( true );

        this.ShowStatus( "Scanning network for SQL Server instances..." );
        try
        {
            // The callers in this form pass no token, so the cancellation branch is reached only
            // if discovery raises OperationCanceledException itself.
            IReadOnlyList<SqlServerInstance> list = await SqlServerUtility.GetSqlServerInstancesAsync( cancellationToken );
            this.discoveredServersList.DataSource = list;

            this.ShowStatus( "Discovered {0:N0} SQL Server instances.".Fmt( list.Count ) );
        }
        catch( OperationCanceledException )
        {
            this.ShowStatus( "Server discovery canceled." );
        }
        catch( Exception ex )
        {
            this.ShowStatus( "Error when discovering servers: " + ex.Message );
        }
        finally
        {
            this.SetDiscoveryControlsEnabled( false );
        }
    }

    private void SetDiscoveryControlsEnabled( Boolean isBusy )
    {
        this.discoveredServersList.Enabled = !isBusy;
        // A disabled list is greyed with the Control colour and restored to the Window colour when
        // work finishes.
        this.discoveredServersList.BackColor = !isBusy ? SystemColors.Window : SystemColors.Control;
        this.discoverServersBtn.Enabled = !isBusy;

        this.statusProgress.Visible = isBusy;
    }

    private async Task TryConnectAsync( SqlServerInstance inst, CancellationToken cancellationToken = default )
    {
        this.SetConnectionControlsEnabled( true );

        this.ShowStatus( "Connecting to {0}...".Fmt( inst.DataSourceName ) );
        try
        {
            // A null credential is what selects Windows authentication. The text boxes are read
            // only when the checkbox is unchecked.
            NetworkCredential? cred = null;
            if( !this.integratedAuthChk.Checked )
            {
                cred = new NetworkCredential( this.loginNameTxt.Text, this.loginPasswordTxt.Text );
            }

            SqlConnectionStringBuilder csb = inst.GetConnectionString( cred, trustCert: false );
            // The result holds either a connected instance (T0) or an error message string, which
            // is shown in the else branch.
            OneOf<ConnectedSqlServerInstance,String> result = await ConnectedSqlServerInstance.TryConnectAsync( csb, inst.Comment, cancellationToken );

            if( result.TryPickT0( out ConnectedSqlServerInstance connectedInst, out String? errMsg ) )
            {
                this.ShowStatus( "Connected OK. Now getting database names..." );

                IReadOnlyList<SqlServerDatabase> databases;
                try
                {
                    // Runs synchronously on the UI thread after the connection succeeds. A failure
                    // here returns early, but the finally block still re-enables the controls.
                    databases = connectedInst.GetDatabaseNames();
                }
                catch( Exception ex )
                {
                    this.ShowStatus( "Connected successfully, but failed to enumerate databases: " + ex.Message );
                    return;
                }

                SqlServerLoginUserForm frm = new SqlServerLoginUserForm();
                frm.InitPopulate( connectedInst, databases );
                // Shown modelessly with this form as its owner, so this form stays usable for
                // further connections.
                frm.Show( this );
            }
            else
            {
                this.ShowStatus( "Error: " + errMsg );
            }
        }
        catch( OperationCanceledException )
        {
            this.ShowStatus( "Connection attempt canceled." );
        }
        catch( Exception ex )
        {
            this.ShowStatus( "Error when connecting to {0}: {1}".Fmt( inst.DataSourceName, ex.Message ) );
        }
        finally
        {
            this.SetConnectionControlsEnabled( false );
        }
    }

    private void SetConnectionControlsEnabled( Boolean isBusy )
    {
        // Applies the busy state to the discovery controls first, so a connection attempt also
        // blocks scanning.
        this.SetDiscoveryControlsEnabled( isBusy );

        this.serverInstanceTxt.Enabled = !isBusy;
        this.integratedAuthChk.Enabled = !isBusy;

        this.loginNameTxt    .Enabled = !isBusy;
        this.loginPasswordTxt.Enabled = !isBusy;

        this.connectBtn.Enabled = !isBusy;
    }

    protected override void Dispose( Boolean disposing )
    {
        if( disposing && components != null )
        {
            components.Dispose();
        }
        base.Dispose( disposing );
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// The layout has 3 columns and 11 rows: row 0 (80%) holds the server list, and row 10 (20%)
    /// holds the event log. The login boxes start ReadOnly to match the checkbox, which starts
    /// checked, and the login name defaults to "sa".
    /// </summary>
    private void InitializeComponent()
    {
        this.discoveredServersList = new ListBox();
        this.discoveredServersListLbl = new Label();
        this.layout = new TableLayoutPanel();
        this.discoverServersBtn = new Button();
        this.serverInstanceLbl = new Label();
        this.serverInstanceTxt = new TextBox();
        this.integratedAuthChk = new CheckBox();
        this.loginNameLbl = new Label();
        this.loginPasswordLbl = new Label();
        this.loginNameTxt = new TextBox();
        this.loginPasswordTxt = new TextBox();
        this.connectBtn = new Button();
        this.errorMessageLbl = new Label();
        this.statusEventsLstbx = new ListBox();
        this.statusBar = new StatusStrip();
        this.statusLbl = new ToolStripStatusLabel();
        this.statusProgress = new ToolStripProgressBar();
        layout.SuspendLayout();
        this.statusBar.SuspendLayout();
        SuspendLayout();
        // 
        // discoveredServersList
        // 
        this.discoveredServersList.Dock = DockStyle.Fill;
        this.discoveredServersList.FormattingEnabled = true;
        this.discoveredServersList.IntegralHeight = false;
        this.discoveredServersList.Location = new System.Drawing.Point( 122, 2 );
        this.discoveredServersList.Margin = new Padding( 2 );
        this.discoveredServersList.Name = "discoveredServersList";
        this.discoveredServersList.Size = new System.Drawing.Size( 354, 280 );
        this.discoveredServersList.TabIndex = 0;
        // 
        // discoveredServersListLbl
        // 
        this.discoveredServersListLbl.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.discoveredServersListLbl.AutoSize = true;
        this.discoveredServersListLbl.Location = new System.Drawing.Point( 30, 0 );
        this.discoveredServersListLbl.Margin = new Padding( 2, 0, 2, 0 );
        this.discoveredServersListLbl.Name = "discoveredServersListLbl";
        this.discoveredServersListLbl.Size = new System.Drawing.Size( 88, 26 );
        this.discoveredServersListLbl.TabIndex = 1;
        this.discoveredServersListLbl.Text = "Discovered SQL Server instances";
        // 
        // layout
        // 
        this.layout.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.layout.ColumnCount = 3;
        this.layout.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 120F ) );
        this.layout.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 100F ) );
        this.layout.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 90F ) );
        this.layout.Controls.Add( this.discoveredServersListLbl, 0, 0 );
        this.layout.Controls.Add( this.discoveredServersList, 1, 0 );
        this.layout.Controls.Add( this.discoverServersBtn, 2, 0 );
        this.layout.Controls.Add( this.serverInstanceLbl, 0, 2 );
        this.layout.Controls.Add( this.serverInstanceTxt, 1, 2 );
        this.layout.Controls.Add( this.integratedAuthChk, 1, 3 );
        this.layout.Controls.Add( this.loginNameLbl, 0, 4 );
        this.layout.Controls.Add( this.loginPasswordLbl, 0, 5 );
        this.layout.Controls.Add( this.loginNameTxt, 1, 4 );
        this.layout.Controls.Add( this.loginPasswordTxt, 1, 5 );
        this.layout.Controls.Add( this.connectBtn, 1, 9 );
        this.layout.Controls.Add( this.errorMessageLbl, 1, 1 );
        this.layout.Controls.Add( statusEventsLstbx, 1, 10 );
        this.layout.Location = new System.Drawing.Point( 6, 6 );
        this.layout.Margin = new Padding( 2 );
        this.layout.Name = "layout";
        this.layout.RowCount = 11;
        this.layout.RowStyles.Add( new RowStyle( SizeType.Percent, 80F ) );
        this.layout.RowStyles.Add( new RowStyle( SizeType.Absolute, 10F ) );
        this.layout.RowStyles.Add( new RowStyle() );
        this.layout.RowStyles.Add( new RowStyle() );
        this.layout.RowStyles.Add( new RowStyle() );
        this.layout.RowStyles.Add( new RowStyle() );
        this.layout.RowStyles.Add( new RowStyle() );
        this.layout.RowStyles.Add( new RowStyle() );
        this.layout.RowStyles.Add( new RowStyle() );
        this.layout.RowStyles.Add( new RowStyle() );
        this.layout.RowStyles.Add( new RowStyle( SizeType.Percent, 20F ) );
        this.layout.Size = new System.Drawing.Size( 568, 489 );
        this.layout.TabIndex = 2;
        // 
        // discoverServersBtn
        // 
        this.discoverServersBtn.Location = new System.Drawing.Point( 480, 2 );
        this.discoverServersBtn.Margin = new Padding( 2 );
        this.discoverServersBtn.Name = "discoverServersBtn";
        this.discoverServersBtn.Size = new System.Drawing.Size( 86, 23 );
        this.discoverServersBtn.TabIndex = 2;
        this.discoverServersBtn.Text = "Scan network";
        this.discoverServersBtn.UseVisualStyleBackColor = true;
        // 
        // serverInstanceLbl
        // 
        this.serverInstanceLbl.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.serverInstanceLbl.AutoSize = true;
        this.serverInstanceLbl.Location = new System.Drawing.Point( 10, 294 );
        this.serverInstanceLbl.Margin = new Padding( 2, 0, 2, 0 );
        this.serverInstanceLbl.Name = "serverInstanceLbl";
        this.serverInstanceLbl.Size = new System.Drawing.Size( 108, 13 );
        this.serverInstanceLbl.TabIndex = 3;
        this.serverInstanceLbl.Text = "SQL Server\\Instance";
        // 
        // serverInstanceTxt
        // 
        this.serverInstanceTxt.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.serverInstanceTxt.Location = new System.Drawing.Point( 122, 296 );
        this.serverInstanceTxt.Margin = new Padding( 2 );
        this.serverInstanceTxt.Name = "serverInstanceTxt";
        this.serverInstanceTxt.Size = new System.Drawing.Size( 354, 20 );
        this.serverInstanceTxt.TabIndex = 4;
        // 
        // integratedAuthChk
        // 
        this.integratedAuthChk.AutoSize = true;
        this.integratedAuthChk.Checked = true;
        this.integratedAuthChk.CheckState = CheckState.Checked;
        this.integratedAuthChk.Location = new System.Drawing.Point( 122, 320 );
        this.integratedAuthChk.Margin = new Padding( 2 );
        this.integratedAuthChk.Name = "integratedAuthChk";
        this.integratedAuthChk.Size = new System.Drawing.Size( 185, 17 );
        this.integratedAuthChk.TabIndex = 6;
        this.integratedAuthChk.Text = "Use Windows Authentication ([0})";
        this.integratedAuthChk.UseVisualStyleBackColor = true;
        // 
        // loginNameLbl
        // 
        this.loginNameLbl.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.loginNameLbl.AutoSize = true;
        this.loginNameLbl.Location = new System.Drawing.Point( 55, 345 );
        this.loginNameLbl.Margin = new Padding( 3, 6, 3, 3 );
        this.loginNameLbl.Name = "loginNameLbl";
        this.loginNameLbl.Size = new System.Drawing.Size( 62, 13 );
        this.loginNameLbl.TabIndex = 9;
        this.loginNameLbl.Text = "Login name";
        this.loginNameLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // loginPasswordLbl
        // 
        this.loginPasswordLbl.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.loginPasswordLbl.AutoSize = true;
        this.loginPasswordLbl.Location = new System.Drawing.Point( 36, 371 );
        this.loginPasswordLbl.Margin = new Padding( 3, 6, 3, 3 );
        this.loginPasswordLbl.Name = "loginPasswordLbl";
        this.loginPasswordLbl.Size = new System.Drawing.Size( 81, 13 );
        this.loginPasswordLbl.TabIndex = 11;
        this.loginPasswordLbl.Text = "Login password";
        this.loginPasswordLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // loginNameTxt
        // 
        this.loginNameTxt.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.loginNameTxt.Location = new System.Drawing.Point( 123, 342 );
        this.loginNameTxt.Name = "loginNameTxt";
        this.loginNameTxt.ReadOnly = true;
        this.loginNameTxt.Size = new System.Drawing.Size( 352, 20 );
        this.loginNameTxt.TabIndex = 12;
        this.loginNameTxt.Text = "sa";
        // 
        // loginPasswordTxt
        // 
        this.loginPasswordTxt.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.loginPasswordTxt.Location = new System.Drawing.Point( 123, 368 );
        this.loginPasswordTxt.Name = "loginPasswordTxt";
        this.loginPasswordTxt.ReadOnly = true;
        this.loginPasswordTxt.Size = new System.Drawing.Size( 352, 20 );
        this.loginPasswordTxt.TabIndex = 13;
        // 
        // connectBtn
        // 
        this.connectBtn.Location = new System.Drawing.Point( 122, 393 );
        this.connectBtn.Margin = new Padding( 2 );
        this.connectBtn.Name = "connectBtn";
        this.connectBtn.Size = new System.Drawing.Size( 125, 23 );
        this.connectBtn.TabIndex = 14;
        this.connectBtn.Text = "Connect...";
        this.connectBtn.UseVisualStyleBackColor = true;
        // 
        // errorMessageLbl
        // 
        this.errorMessageLbl.AutoSize = true;
        this.errorMessageLbl.Location = new System.Drawing.Point( 122, 284 );
        this.errorMessageLbl.Margin = new Padding( 2, 0, 2, 0 );
        this.errorMessageLbl.Name = "errorMessageLbl";
        this.errorMessageLbl.Size = new System.Drawing.Size( 43, 10 );
        this.errorMessageLbl.TabIndex = 15;
        this.errorMessageLbl.Text = "(Status)";
        // 
        // statusEventsLstbx
        // 
        this.statusEventsLstbx.Dock = DockStyle.Fill;
        this.statusEventsLstbx.FormattingEnabled = true;
        this.statusEventsLstbx.Location = new System.Drawing.Point( 123, 421 );
        this.statusEventsLstbx.Name = "statusEventsLstbx";
        this.statusEventsLstbx.ScrollAlwaysVisible = true;
        this.statusEventsLstbx.Size = new System.Drawing.Size( 352, 65 );
        this.statusEventsLstbx.TabIndex = 16;
        // 
        // statusBar
        // 
        this.statusBar.ImageScalingSize = new System.Drawing.Size( 32, 32 );
        this.statusBar.Items.AddRange( new ToolStripItem[] { this.statusLbl, this.statusProgress } );
        this.statusBar.Location = new System.Drawing.Point( 0, 492 );
        this.statusBar.Name = "statusBar";
        this.statusBar.Padding = new Padding( 0, 0, 7, 0 );
        this.statusBar.Size = new System.Drawing.Size( 580, 25 );
        this.statusBar.TabIndex = 3;
        // 
        // statusLbl
        // 
        this.statusLbl.AutoToolTip = true;
        this.statusLbl.BackgroundImageLayout = ImageLayout.None;
        this.statusLbl.BorderSides = ToolStripStatusLabelBorderSides.All;
        this.statusLbl.DisplayStyle = ToolStripItemDisplayStyle.Text;
        this.statusLbl.Margin = new Padding( 0, 3, 0, 0 );
        this.statusLbl.Name = "statusLbl";
        this.statusLbl.Size = new System.Drawing.Size( 46, 22 );
        this.statusLbl.Text = "Ready.";
        this.statusLbl.TextAlign = System.Drawing.ContentAlignment.TopLeft;
        // 
        // statusProgress
        // 
        this.statusProgress.MarqueeAnimationSpeed = 50;
        this.statusProgress.Name = "statusProgress";
        this.statusProgress.Size = new System.Drawing.Size( 125, 19 );
        this.statusProgress.Step = 5;
        this.statusProgress.Style = ProgressBarStyle.Marquee;
        // 
        // SqlServersListForm
        // 
        AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size( 580, 517 );
        Controls.Add( this.statusBar );
        Controls.Add( this.layout );
        Margin = new Padding( 2 );
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "SqlServersListForm";
        SizeGripStyle = SizeGripStyle.Show;
        Text = "SQL Servers";
        layout.ResumeLayout( false );
        layout.PerformLayout();
        this.statusBar.ResumeLayout( false );
        this.statusBar.PerformLayout();
        ResumeLayout( false );
        PerformLayout();
    }

    #endregion
}
