using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace VelsaVel.AddUser.Forms
{
    partial class SqlServerLoginUserForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.layout = new TableLayoutPanel();
            this.databaseNameLbl = new Label();
            this.databaseName = new ComboBox();
            this.loginNameLbl = new Label();
            this.loginNameTxt = new TextBox();
            this.loginPasswordLbl = new Label();
            this.loginPasswordTxt = new TextBox();
            this.generatePassword = new Button();
            this.dbUserNameLbl = new Label();
            this.userNameTxt = new TextBox();
            this.serverLbl = new Label();
            this.serverTxt = new TextBox();
            this.statusDetails = new ListView();
            this.colItem = new ColumnHeader();
            this.colOK = new ColumnHeader();
            this.colCurrentStatus = new ColumnHeader();
            this.applyBtn = new Button();
            this.versionLbl = new Label();
            this.versionTxt = new TextBox();
            this.refreshBtn = new Button();
            this.maxxTraxxRepair = new Button();
            this.layout.SuspendLayout();
            this.SuspendLayout();
            // 
            // layout
            // 
            this.layout.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right));
            this.layout.ColumnCount = 3;
            this.layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 240F));
            this.layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 180F));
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
            this.layout.Location = new System.Drawing.Point(12, 12);
            this.layout.Name = "layout";
            this.layout.RowCount = 9;
            this.layout.RowStyles.Add(new RowStyle());
            this.layout.RowStyles.Add(new RowStyle());
            this.layout.RowStyles.Add(new RowStyle());
            this.layout.RowStyles.Add(new RowStyle());
            this.layout.RowStyles.Add(new RowStyle());
            this.layout.RowStyles.Add(new RowStyle());
            this.layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.layout.RowStyles.Add(new RowStyle());
            this.layout.RowStyles.Add(new RowStyle());
            this.layout.Size = new System.Drawing.Size(1013, 816);
            this.layout.TabIndex = 0;
            // 
            // databaseNameLbl
            // 
            this.databaseNameLbl.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.databaseNameLbl.AutoSize = true;
            this.databaseNameLbl.Location = new System.Drawing.Point(71, 141);
            this.databaseNameLbl.Margin = new Padding(6, 12, 6, 6);
            this.databaseNameLbl.Name = "databaseNameLbl";
            this.databaseNameLbl.Size = new System.Drawing.Size(163, 25);
            this.databaseNameLbl.TabIndex = 7;
            this.databaseNameLbl.Text = "Database name";
            this.databaseNameLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // databaseName
            // 
            this.databaseName.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.databaseName.DropDownStyle = ComboBoxStyle.DropDownList;
            this.databaseName.FormattingEnabled = true;
            this.databaseName.Location = new System.Drawing.Point(246, 135);
            this.databaseName.Margin = new Padding(6);
            this.databaseName.Name = "databaseName";
            this.databaseName.Size = new System.Drawing.Size(581, 33);
            this.databaseName.TabIndex = 8;
            // 
            // loginNameLbl
            // 
            this.loginNameLbl.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.loginNameLbl.AutoSize = true;
            this.loginNameLbl.Location = new System.Drawing.Point(96, 191);
            this.loginNameLbl.Margin = new Padding(6, 12, 6, 6);
            this.loginNameLbl.Name = "loginNameLbl";
            this.loginNameLbl.Size = new System.Drawing.Size(138, 25);
            this.loginNameLbl.TabIndex = 9;
            this.loginNameLbl.Text = "LOGIN Name";
            this.loginNameLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // loginNameTxt
            // 
            this.loginNameTxt.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.loginNameTxt.Location = new System.Drawing.Point(246, 185);
            this.loginNameTxt.Margin = new Padding(6);
            this.loginNameTxt.Name = "loginNameTxt";
            this.loginNameTxt.Size = new System.Drawing.Size(581, 31);
            this.loginNameTxt.TabIndex = 10;
            this.loginNameTxt.Text = "VelsaVelLogin";
            // 
            // loginPasswordLbl
            // 
            this.loginPasswordLbl.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.loginPasswordLbl.AutoSize = true;
            this.loginPasswordLbl.Location = new System.Drawing.Point(58, 234);
            this.loginPasswordLbl.Margin = new Padding(6, 12, 6, 6);
            this.loginPasswordLbl.Name = "loginPasswordLbl";
            this.loginPasswordLbl.Size = new System.Drawing.Size(176, 25);
            this.loginPasswordLbl.TabIndex = 11;
            this.loginPasswordLbl.Text = "LOGIN Password";
            this.loginPasswordLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // loginPasswordTxt
            // 
            this.loginPasswordTxt.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.loginPasswordTxt.Location = new System.Drawing.Point(246, 228);
            this.loginPasswordTxt.Margin = new Padding(6);
            this.loginPasswordTxt.Name = "loginPasswordTxt";
            this.loginPasswordTxt.Size = new System.Drawing.Size(581, 31);
            this.loginPasswordTxt.TabIndex = 12;
            // 
            // generatePassword
            // 
            this.generatePassword.Location = new System.Drawing.Point(839, 228);
            this.generatePassword.Margin = new Padding(6, 6, 0, 0);
            this.generatePassword.Name = "generatePassword";
            this.generatePassword.Size = new System.Drawing.Size(150, 44);
            this.generatePassword.TabIndex = 13;
            this.generatePassword.Text = "Generate";
            this.generatePassword.UseVisualStyleBackColor = true;
            // 
            // dbUserNameLbl
            // 
            this.dbUserNameLbl.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.dbUserNameLbl.AutoSize = true;
            this.dbUserNameLbl.Location = new System.Drawing.Point(67, 284);
            this.dbUserNameLbl.Margin = new Padding(6, 12, 6, 6);
            this.dbUserNameLbl.Name = "dbUserNameLbl";
            this.dbUserNameLbl.Size = new System.Drawing.Size(167, 25);
            this.dbUserNameLbl.TabIndex = 15;
            this.dbUserNameLbl.Text = "DB USER Name";
            this.dbUserNameLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // userNameTxt
            // 
            this.userNameTxt.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.userNameTxt.Location = new System.Drawing.Point(246, 278);
            this.userNameTxt.Margin = new Padding(6);
            this.userNameTxt.Name = "userNameTxt";
            this.userNameTxt.Size = new System.Drawing.Size(581, 31);
            this.userNameTxt.TabIndex = 16;
            this.userNameTxt.Text = "VelsaVelUser";
            // 
            // serverLbl
            // 
            this.serverLbl.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.serverLbl.AutoSize = true;
            this.serverLbl.Location = new System.Drawing.Point(114, 0);
            this.serverLbl.Name = "serverLbl";
            this.serverLbl.Size = new System.Drawing.Size(123, 25);
            this.serverLbl.TabIndex = 18;
            this.serverLbl.Text = "SQL Server";
            // 
            // serverTxt
            // 
            this.serverTxt.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.serverTxt.Location = new System.Drawing.Point(243, 3);
            this.serverTxt.Name = "serverTxt";
            this.serverTxt.ReadOnly = true;
            this.serverTxt.Size = new System.Drawing.Size(587, 31);
            this.serverTxt.TabIndex = 19;
            // 
            // statusDetails
            // 
            this.statusDetails.Anchor = ((AnchorStyles)(((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right))));
            this.statusDetails.Columns.AddRange(new ColumnHeader[] {
            this.colItem,
            this.colOK,
            this.colCurrentStatus});
            this.statusDetails.GridLines = true;
            this.statusDetails.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.statusDetails.HideSelection = false;
            this.statusDetails.Location = new System.Drawing.Point(243, 318);
            this.statusDetails.Name = "statusDetails";
            this.statusDetails.Size = new System.Drawing.Size(587, 395);
            this.statusDetails.TabIndex = 17;
            this.statusDetails.UseCompatibleStateImageBehavior = false;
            this.statusDetails.View = View.Details;
            // 
            // colItem
            // 
            this.colItem.Text = "Item";
            this.colItem.Width = 240;
            // 
            // colOK
            // 
            this.colOK.Text = "OK";
            this.colOK.TextAlign = HorizontalAlignment.Center;
            // 
            // colCurrentStatus
            // 
            this.colCurrentStatus.Text = "Status";
            this.colCurrentStatus.Width = 120;
            // 
            // applyBtn
            // 
            this.applyBtn.Location = new System.Drawing.Point(243, 719);
            this.applyBtn.Name = "applyBtn";
            this.applyBtn.Size = new System.Drawing.Size(300, 44);
            this.applyBtn.TabIndex = 20;
            this.applyBtn.Text = "Apply LOGIN and USER";
            this.applyBtn.UseVisualStyleBackColor = true;
            // 
            // versionLbl
            // 
            this.versionLbl.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.versionLbl.AutoSize = true;
            this.versionLbl.Location = new System.Drawing.Point(111, 37);
            this.versionLbl.Name = "versionLbl";
            this.versionLbl.Size = new System.Drawing.Size(126, 25);
            this.versionLbl.TabIndex = 21;
            this.versionLbl.Text = "Version Info";
            // 
            // versionTxt
            // 
            this.versionTxt.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.versionTxt.Location = new System.Drawing.Point(243, 40);
            this.versionTxt.Multiline = true;
            this.versionTxt.Name = "versionTxt";
            this.versionTxt.ReadOnly = true;
            this.versionTxt.Size = new System.Drawing.Size(587, 86);
            this.versionTxt.TabIndex = 22;
            // 
            // refreshBtn
            // 
            this.refreshBtn.Location = new System.Drawing.Point(836, 132);
            this.refreshBtn.Name = "refreshBtn";
            this.refreshBtn.Size = new System.Drawing.Size(150, 44);
            this.refreshBtn.TabIndex = 23;
            this.refreshBtn.Text = "Refresh";
            this.refreshBtn.UseVisualStyleBackColor = true;
            // 
            // maxxTraxxRepair
            // 
            this.maxxTraxxRepair.Location = new System.Drawing.Point(243, 769);
            this.maxxTraxxRepair.Name = "maxxTraxxRepair";
            this.maxxTraxxRepair.Size = new System.Drawing.Size(300, 44);
            this.maxxTraxxRepair.TabIndex = 24;
            this.maxxTraxxRepair.Text = "MaxxTraxx Status Repair";
            this.maxxTraxxRepair.UseVisualStyleBackColor = true;
            // 
            // SqlServerLoginUserForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1037, 840);
            this.Controls.Add(this.layout);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SqlServerLoginUserForm";
            this.SizeGripStyle = SizeGripStyle.Show;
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
