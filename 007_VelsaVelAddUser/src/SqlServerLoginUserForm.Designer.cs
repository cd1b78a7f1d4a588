using System.Windows.Forms;

namespace VelsaVel.AddUser
{
    public partial class SqlServerLoginUserForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.layout = new System.Windows.Forms.TableLayoutPanel();
            this.databaseNameLbl = new System.Windows.Forms.Label();
            this.databaseName = new System.Windows.Forms.ComboBox();
            this.loginNameLbl = new System.Windows.Forms.Label();
            this.loginNameTxt = new System.Windows.Forms.TextBox();
            this.loginPasswordLbl = new System.Windows.Forms.Label();
            this.loginPasswordTxt = new System.Windows.Forms.TextBox();
            this.generatePassword = new System.Windows.Forms.Button();
            this.dbUserNameLbl = new System.Windows.Forms.Label();
            this.userNameTxt = new System.Windows.Forms.TextBox();
            this.serverLbl = new System.Windows.Forms.Label();
            this.serverTxt = new System.Windows.Forms.TextBox();
            this.statusDetails = new System.Windows.Forms.ListView();
            this.colItem = new System.Windows.Forms.ColumnHeader();
            this.colOK = new System.Windows.Forms.ColumnHeader();
            this.colCurrentStatus = new System.Windows.Forms.ColumnHeader();
            this.applyBtn = new System.Windows.Forms.Button();
            this.versionLbl = new System.Windows.Forms.Label();
            this.versionTxt = new System.Windows.Forms.TextBox();
            this.refreshBtn = new System.Windows.Forms.Button();
            this.maxxTraxxRepair = new System.Windows.Forms.Button();
            this.layout.SuspendLayout();
            this.SuspendLayout();
            // 
            // layout
            // 
            this.layout.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.layout.ColumnCount = 3;
            this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.layout.Controls.Add(this.databaseNameLbl, 0, 2);
            this.layout.Controls.Add(this.databaseName, 1, 2);
            this.layout.Controls.Add(this.loginNameLbl, 0, 3);
            this.layout.Controls.Add(this.loginNameTxt, 1, 3);
            this.layout.Controls.Add(this.loginPasswordLbl, 0, 4);
            this.layout.Controls.Add(this.loginPasswordTxt, 1, 4);
            this.layout.Controls.Add(this.generatePassword, 2, 4);
            this.layout.Controls.Add(this.dbUserNameLbl, 0, 5);
            this.layout.Controls.Add(this.userNameTxt, 1, 5);
            this.layout.Controls.Add(this.serverLbl, 0, 0);
            this.layout.Controls.Add(this.serverTxt, 1, 0);
            this.layout.Controls.Add(this.statusDetails, 1, 6);
            this.layout.Controls.Add(this.applyBtn, 1, 7);
            this.layout.Controls.Add(this.versionLbl, 0, 1);
            this.layout.Controls.Add(this.versionTxt, 1, 1);
            this.layout.Controls.Add(this.refreshBtn, 2, 2);
            this.layout.Controls.Add(this.maxxTraxxRepair, 1, 8);
            this.layout.Location = new System.Drawing.Point(6, 6);
            this.layout.Margin = new System.Windows.Forms.Padding(2);
            this.layout.Name = "layout";
            this.layout.RowCount = 9;
            this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layout.Size = new System.Drawing.Size(506, 424);
            this.layout.TabIndex = 0;
            // 
            // databaseNameLbl
            // 
            this.databaseNameLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.databaseNameLbl.AutoSize = true;
            this.databaseNameLbl.Location = new System.Drawing.Point(35, 102);
            this.databaseNameLbl.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.databaseNameLbl.Name = "databaseNameLbl";
            this.databaseNameLbl.Size = new System.Drawing.Size(82, 13);
            this.databaseNameLbl.TabIndex = 7;
            this.databaseNameLbl.Text = "Database name";
            this.databaseNameLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // databaseName
            // 
            this.databaseName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.databaseName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.databaseName.FormattingEnabled = true;
            this.databaseName.Location = new System.Drawing.Point(123, 99);
            this.databaseName.Name = "databaseName";
            this.databaseName.Size = new System.Drawing.Size(290, 21);
            this.databaseName.TabIndex = 8;
            // 
            // loginNameLbl
            // 
            this.loginNameLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.loginNameLbl.AutoSize = true;
            this.loginNameLbl.Location = new System.Drawing.Point(46, 129);
            this.loginNameLbl.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.loginNameLbl.Name = "loginNameLbl";
            this.loginNameLbl.Size = new System.Drawing.Size(71, 13);
            this.loginNameLbl.TabIndex = 9;
            this.loginNameLbl.Text = "LOGIN Name";
            this.loginNameLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // loginNameTxt
            // 
            this.loginNameTxt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.loginNameTxt.Location = new System.Drawing.Point(123, 126);
            this.loginNameTxt.Name = "loginNameTxt";
            this.loginNameTxt.Size = new System.Drawing.Size(290, 20);
            this.loginNameTxt.TabIndex = 10;
            this.loginNameTxt.Text = "VelsaVelLogin";
            // 
            // loginPasswordLbl
            // 
            this.loginPasswordLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.loginPasswordLbl.AutoSize = true;
            this.loginPasswordLbl.Location = new System.Drawing.Point(28, 155);
            this.loginPasswordLbl.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.loginPasswordLbl.Name = "loginPasswordLbl";
            this.loginPasswordLbl.Size = new System.Drawing.Size(89, 13);
            this.loginPasswordLbl.TabIndex = 11;
            this.loginPasswordLbl.Text = "LOGIN Password";
            this.loginPasswordLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // loginPasswordTxt
            // 
            this.loginPasswordTxt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.loginPasswordTxt.Location = new System.Drawing.Point(123, 152);
            this.loginPasswordTxt.Name = "loginPasswordTxt";
            this.loginPasswordTxt.Size = new System.Drawing.Size(290, 20);
            this.loginPasswordTxt.TabIndex = 12;
            // 
            // generatePassword
            // 
            this.generatePassword.Location = new System.Drawing.Point(419, 152);
            this.generatePassword.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
            this.generatePassword.Name = "generatePassword";
            this.generatePassword.Size = new System.Drawing.Size(75, 23);
            this.generatePassword.TabIndex = 13;
            this.generatePassword.Text = "Generate";
            this.generatePassword.UseVisualStyleBackColor = true;
            // 
            // dbUserNameLbl
            // 
            this.dbUserNameLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.dbUserNameLbl.AutoSize = true;
            this.dbUserNameLbl.Location = new System.Drawing.Point(31, 181);
            this.dbUserNameLbl.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.dbUserNameLbl.Name = "dbUserNameLbl";
            this.dbUserNameLbl.Size = new System.Drawing.Size(86, 13);
            this.dbUserNameLbl.TabIndex = 15;
            this.dbUserNameLbl.Text = "DB USER Name";
            this.dbUserNameLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // userNameTxt
            // 
            this.userNameTxt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.userNameTxt.Location = new System.Drawing.Point(123, 178);
            this.userNameTxt.Name = "userNameTxt";
            this.userNameTxt.Size = new System.Drawing.Size(290, 20);
            this.userNameTxt.TabIndex = 16;
            this.userNameTxt.Text = "VelsaVelUser";
            // 
            // serverLbl
            // 
            this.serverLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.serverLbl.AutoSize = true;
            this.serverLbl.Location = new System.Drawing.Point(56, 0);
            this.serverLbl.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.serverLbl.Name = "serverLbl";
            this.serverLbl.Size = new System.Drawing.Size(62, 13);
            this.serverLbl.TabIndex = 18;
            this.serverLbl.Text = "SQL Server";
            // 
            // serverTxt
            // 
            this.serverTxt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.serverTxt.Location = new System.Drawing.Point(122, 2);
            this.serverTxt.Margin = new System.Windows.Forms.Padding(2);
            this.serverTxt.Name = "serverTxt";
            this.serverTxt.ReadOnly = true;
            this.serverTxt.Size = new System.Drawing.Size(292, 20);
            this.serverTxt.TabIndex = 19;
            // 
            // statusDetails
            // 
            this.statusDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.statusDetails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colItem,
            this.colOK,
            this.colCurrentStatus});
            this.statusDetails.GridLines = true;
            this.statusDetails.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.statusDetails.HideSelection = false;
            this.statusDetails.Location = new System.Drawing.Point(122, 203);
            this.statusDetails.Margin = new System.Windows.Forms.Padding(2);
            this.statusDetails.Name = "statusDetails";
            this.statusDetails.Size = new System.Drawing.Size(292, 165);
            this.statusDetails.TabIndex = 17;
            this.statusDetails.UseCompatibleStateImageBehavior = false;
            this.statusDetails.View = System.Windows.Forms.View.Details;
            // 
            // colItem
            // 
            this.colItem.Text = "Item";
            this.colItem.Width = 240;
            // 
            // colOK
            // 
            this.colOK.Text = "OK";
            this.colOK.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // colCurrentStatus
            // 
            this.colCurrentStatus.Text = "Status";
            this.colCurrentStatus.Width = 120;
            // 
            // applyBtn
            // 
            this.applyBtn.Location = new System.Drawing.Point(122, 372);
            this.applyBtn.Margin = new System.Windows.Forms.Padding(2);
            this.applyBtn.Name = "applyBtn";
            this.applyBtn.Size = new System.Drawing.Size(150, 23);
            this.applyBtn.TabIndex = 20;
            this.applyBtn.Text = "Apply LOGIN and USER";
            this.applyBtn.UseVisualStyleBackColor = true;
            // 
            // versionLbl
            // 
            this.versionLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.versionLbl.AutoSize = true;
            this.versionLbl.Location = new System.Drawing.Point(55, 24);
            this.versionLbl.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.versionLbl.Name = "versionLbl";
            this.versionLbl.Size = new System.Drawing.Size(63, 13);
            this.versionLbl.TabIndex = 21;
            this.versionLbl.Text = "Version Info";
            // 
            // versionTxt
            // 
            this.versionTxt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.versionTxt.Location = new System.Drawing.Point(122, 26);
            this.versionTxt.Margin = new System.Windows.Forms.Padding(2);
            this.versionTxt.Multiline = true;
            this.versionTxt.Name = "versionTxt";
            this.versionTxt.ReadOnly = true;
            this.versionTxt.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.versionTxt.Size = new System.Drawing.Size(292, 68);
            this.versionTxt.TabIndex = 22;
            // 
            // refreshBtn
            // 
            this.refreshBtn.Location = new System.Drawing.Point(418, 98);
            this.refreshBtn.Margin = new System.Windows.Forms.Padding(2);
            this.refreshBtn.Name = "refreshBtn";
            this.refreshBtn.Size = new System.Drawing.Size(75, 23);
            this.refreshBtn.TabIndex = 23;
            this.refreshBtn.Text = "Refresh";
            this.refreshBtn.UseVisualStyleBackColor = true;
            // 
            // maxxTraxxRepair
            // 
            this.maxxTraxxRepair.Location = new System.Drawing.Point(122, 399);
            this.maxxTraxxRepair.Margin = new System.Windows.Forms.Padding(2);
            this.maxxTraxxRepair.Name = "maxxTraxxRepair";
            this.maxxTraxxRepair.Size = new System.Drawing.Size(150, 23);
            this.maxxTraxxRepair.TabIndex = 24;
            this.maxxTraxxRepair.Text = "MaxxTraxx Status Repair";
            this.maxxTraxxRepair.UseVisualStyleBackColor = true;
            // 
            // SqlServerLoginUserForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(518, 437);
            this.Controls.Add(this.layout);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SqlServerLoginUserForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SQL Server Logins/Users";
            this.layout.ResumeLayout(false);
            this.layout.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private TableLayoutPanel layout;
        private Label databaseNameLbl;
        private ComboBox databaseName;
        private Label loginNameLbl;
        private TextBox loginNameTxt;
        private Label loginPasswordLbl;
        private TextBox loginPasswordTxt;
        private Button generatePassword;
        private Label dbUserNameLbl;
        private TextBox userNameTxt;
        private ListView statusDetails;
        private ColumnHeader colItem;
        private ColumnHeader colCurrentStatus;
        private ColumnHeader colOK;
        private Label serverLbl;
        private TextBox serverTxt;
        private Button applyBtn;
        private Label versionLbl;
        private TextBox versionTxt;
        private Button refreshBtn;
        private Button maxxTraxxRepair;
    }
}
