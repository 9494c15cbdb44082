namespace Branonor.SpiraTest.AddOns.AlmOctaneImporter
{
	partial class MainForm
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
			this.lblSpiraUrl = new System.Windows.Forms.Label();
			this.txtSpiraUrl = new System.Windows.Forms.TextBox();
			this.lblSpiraUserName = new System.Windows.Forms.Label();
			this.txtSpiraUserName = new System.Windows.Forms.TextBox();
			this.lblSpiraPassword = new System.Windows.Forms.Label();
			this.txtSpiraPassword = new System.Windows.Forms.TextBox();
			this.lblOctaneUrl = new System.Windows.Forms.Label();
			this.txtOctaneUrl = new System.Windows.Forms.TextBox();
			this.lblOctaneUserName = new System.Windows.Forms.Label();
			this.txtOctaneUserName = new System.Windows.Forms.TextBox();
			this.lblOctanePassword = new System.Windows.Forms.Label();
			this.txtOctanePassword = new System.Windows.Forms.TextBox();
			this.lblSharedSpaceId = new System.Windows.Forms.Label();
			this.txtSharedSpaceId = new System.Windows.Forms.TextBox();
			this.lblWorkspaceId = new System.Windows.Forms.Label();
			this.txtWorkspaceId = new System.Windows.Forms.TextBox();
			this.chkUsers = new System.Windows.Forms.CheckBox();
			this.chkReleases = new System.Windows.Forms.CheckBox();
			this.chkRequirements = new System.Windows.Forms.CheckBox();
			this.chkTestCases = new System.Windows.Forms.CheckBox();
			this.chkTestSets = new System.Windows.Forms.CheckBox();
			this.chkTestRuns = new System.Windows.Forms.CheckBox();
			this.chkDefects = new System.Windows.Forms.CheckBox();
			this.btnImport = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblSpiraUrl
			//
			this.lblSpiraUrl.AutoSize = true;
			this.lblSpiraUrl.Location = new System.Drawing.Point(12, 18);
			this.lblSpiraUrl.Name = "lblSpiraUrl";
			this.lblSpiraUrl.Text = "Spira URL:";
			//
			// txtSpiraUrl
			//
			this.txtSpiraUrl.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::Branonor.SpiraTest.AddOns.AlmOctaneImporter.Properties.Settings.Default, "SpiraUrl", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.txtSpiraUrl.Location = new System.Drawing.Point(130, 15);
			this.txtSpiraUrl.Name = "txtSpiraUrl";
			this.txtSpiraUrl.Size = new System.Drawing.Size(300, 20);
			this.txtSpiraUrl.TabIndex = 0;
			//
			// lblSpiraUserName
			//
			this.lblSpiraUserName.AutoSize = true;
			this.lblSpiraUserName.Location = new System.Drawing.Point(12, 46);
			this.lblSpiraUserName.Name = "lblSpiraUserName";
			this.lblSpiraUserName.Text = "Spira Login:";
			//
			// txtSpiraUserName
			//
			this.txtSpiraUserName.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::Branonor.SpiraTest.AddOns.AlmOctaneImporter.Properties.Settings.Default, "SpiraUserName", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.txtSpiraUserName.Location = new System.Drawing.Point(130, 43);
			this.txtSpiraUserName.Name = "txtSpiraUserName";
			this.txtSpiraUserName.Size = new System.Drawing.Size(300, 20);
			this.txtSpiraUserName.TabIndex = 1;
			//
			// lblSpiraPassword
			//
			this.lblSpiraPassword.AutoSize = true;
			this.lblSpiraPassword.Location = new System.Drawing.Point(12, 74);
			this.lblSpiraPassword.Name = "lblSpiraPassword";
			this.lblSpiraPassword.Text = "Spira Password:";
			//
			// txtSpiraPassword
			//
			this.txtSpiraPassword.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::Branonor.SpiraTest.AddOns.AlmOctaneImporter.Properties.Settings.Default, "SpiraPassword", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.txtSpiraPassword.Location = new System.Drawing.Point(130, 71);
			this.txtSpiraPassword.Name = "txtSpiraPassword";
			this.txtSpiraPassword.Size = new System.Drawing.Size(300, 20);
			this.txtSpiraPassword.TabIndex = 2;
			this.txtSpiraPassword.UseSystemPasswordChar = true;
			//
			// lblOctaneUrl
			//
			this.lblOctaneUrl.AutoSize = true;
			this.lblOctaneUrl.Location = new System.Drawing.Point(12, 102);
			this.lblOctaneUrl.Name = "lblOctaneUrl";
			this.lblOctaneUrl.Text = "Octane URL:";
			//
			// txtOctaneUrl
			//
			this.txtOctaneUrl.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::Branonor.SpiraTest.AddOns.AlmOctaneImporter.Properties.Settings.Default, "OctaneUrl", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.txtOctaneUrl.Location = new System.Drawing.Point(130, 99);
			this.txtOctaneUrl.Name = "txtOctaneUrl";
			this.txtOctaneUrl.Size = new System.Drawing.Size(300, 20);
			this.txtOctaneUrl.TabIndex = 3;
			//
			// lblOctaneUserName
			//
			this.lblOctaneUserName.AutoSize = true;
			this.lblOctaneUserName.Location = new System.Drawing.Point(12, 130);
			this.lblOctaneUserName.Name = "lblOctaneUserName";
			this.lblOctaneUserName.Text = "Octane Login:";
			//
			// txtOctaneUserName
			//
			this.txtOctaneUserName.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::Branonor.SpiraTest.AddOns.AlmOctaneImporter.Properties.Settings.Default, "OctaneUserName", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.txtOctaneUserName.Location = new System.Drawing.Point(130, 127);
			this.txtOctaneUserName.Name = "txtOctaneUserName";
			this.txtOctaneUserName.Size = new System.Drawing.Size(300, 20);
			this.txtOctaneUserName.TabIndex = 4;
			//
			// lblOctanePassword
			//
			this.lblOctanePassword.AutoSize = true;
			this.lblOctanePassword.Location = new System.Drawing.Point(12, 158);
			this.lblOctanePassword.Name = "lblOctanePassword";
			this.lblOctanePassword.Text = "Octane Password:";
			//
			// txtOctanePassword
			//
			this.txtOctanePassword.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::Branonor.SpiraTest.AddOns.AlmOctaneImporter.Properties.Settings.Default, "OctanePassword", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.txtOctanePassword.Location = new System.Drawing.Point(130, 155);
			this.txtOctanePassword.Name = "txtOctanePassword";
			this.txtOctanePassword.Size = new System.Drawing.Size(300, 20);
			this.txtOctanePassword.TabIndex = 5;
			this.txtOctanePassword.UseSystemPasswordChar = true;
			//
			// lblSharedSpaceId
			//
			this.lblSharedSpaceId.AutoSize = true;
			this.lblSharedSpaceId.Location = new System.Drawing.Point(12, 186);
			this.lblSharedSpaceId.Name = "lblSharedSpaceId";
			this.lblSharedSpaceId.Text = "Shared Space Id:";
			//
			// txtSharedSpaceId
			//
			this.txtSharedSpaceId.Location = new System.Drawing.Point(130, 183);
			this.txtSharedSpaceId.Name = "txtSharedSpaceId";
			this.txtSharedSpaceId.Size = new System.Drawing.Size(300, 20);
			this.txtSharedSpaceId.TabIndex = 6;
			//
			// lblWorkspaceId
			//
			this.lblWorkspaceId.AutoSize = true;
			this.lblWorkspaceId.Location = new System.Drawing.Point(12, 214);
			this.lblWorkspaceId.Name = "lblWorkspaceId";
			this.lblWorkspaceId.Text = "Workspace Id:";
			//
			// txtWorkspaceId
			//
			this.txtWorkspaceId.Location = new System.Drawing.Point(130, 211);
			this.txtWorkspaceId.Name = "txtWorkspaceId";
			this.txtWorkspaceId.Size = new System.Drawing.Size(300, 20);
			this.txtWorkspaceId.TabIndex = 7;
			//
			// chkUsers
			//
			this.chkUsers.AutoSize = true;
			this.chkUsers.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::Branonor.SpiraTest.AddOns.AlmOctaneImporter.Properties.Settings.Default, "Users", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.chkUsers.Location = new System.Drawing.Point(12, 245);
			this.chkUsers.Name = "chkUsers";
			this.chkUsers.TabIndex = 8;
			this.chkUsers.Text = "Users";
			//
			// chkReleases
			//
			this.chkReleases.AutoSize = true;
			this.chkReleases.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::Branonor.SpiraTest.AddOns.AlmOctaneImporter.Properties.Settings.Default, "Releases", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.chkReleases.Location = new System.Drawing.Point(117, 245);
			this.chkReleases.Name = "chkReleases";
			this.chkReleases.TabIndex = 9;
			this.chkReleases.Text = "Releases";
			//
			// chkRequirements
			//
			this.chkRequirements.AutoSize = true;
			this.chkRequirements.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::Branonor.SpiraTest.AddOns.AlmOctaneImporter.Properties.Settings.Default, "Requirements", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.chkRequirements.Location = new System.Drawing.Point(222, 245);
			this.chkRequirements.Name = "chkRequirements";
			this.chkRequirements.TabIndex = 10;
			this.chkRequirements.Text = "Requirements";
			//
			// chkTestCases
			//
			this.chkTestCases.AutoSize = true;
			this.chkTestCases.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::Branonor.SpiraTest.AddOns.AlmOctaneImporter.Properties.Settings.Default, "TestCases", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.chkTestCases.Location = new System.Drawing.Point(327, 245);
			this.chkTestCases.Name = "chkTestCases";
			this.chkTestCases.TabIndex = 11;
			this.chkTestCases.Text = "Test Cases";
			//
			// chkTestSets
			//
			this.chkTestSets.AutoSize = true;
			this.chkTestSets.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::Branonor.SpiraTest.AddOns.AlmOctaneImporter.Properties.Settings.Default, "TestSets", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.chkTestSets.Location = new System.Drawing.Point(12, 270);
			this.chkTestSets.Name = "chkTestSets";
			this.chkTestSets.TabIndex = 12;
			this.chkTestSets.Text = "Test Sets";
			//
			// chkTestRuns
			//
			this.chkTestRuns.AutoSize = true;
			this.chkTestRuns.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::Branonor.SpiraTest.AddOns.AlmOctaneImporter.Properties.Settings.Default, "TestRuns", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.chkTestRuns.Location = new System.Drawing.Point(117, 270);
			this.chkTestRuns.Name = "chkTestRuns";
			this.chkTestRuns.TabIndex = 13;
			this.chkTestRuns.Text = "Test Runs";
			//
			// chkDefects
			//
			this.chkDefects.AutoSize = true;
			this.chkDefects.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::Branonor.SpiraTest.AddOns.AlmOctaneImporter.Properties.Settings.Default, "Defects", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.chkDefects.Location = new System.Drawing.Point(222, 270);
			this.chkDefects.Name = "chkDefects";
			this.chkDefects.TabIndex = 14;
			this.chkDefects.Text = "Defects";
			//
			// btnImport
			//
			this.btnImport.Location = new System.Drawing.Point(355, 305);
			this.btnImport.Name = "btnImport";
			this.btnImport.Size = new System.Drawing.Size(75, 23);
			this.btnImport.TabIndex = 15;
			this.btnImport.Text = "Import";
			this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
			//
			// MainForm
			//
			this.AcceptButton = this.btnImport;
			this.ClientSize = new System.Drawing.Size(444, 340);
			this.Controls.Add(this.lblSpiraUrl);
			this.Controls.Add(this.txtSpiraUrl);
			this.Controls.Add(this.lblSpiraUserName);
			this.Controls.Add(this.txtSpiraUserName);
			this.Controls.Add(this.lblSpiraPassword);
			this.Controls.Add(this.txtSpiraPassword);
			this.Controls.Add(this.lblOctaneUrl);
			this.Controls.Add(this.txtOctaneUrl);
			this.Controls.Add(this.lblOctaneUserName);
			this.Controls.Add(this.txtOctaneUserName);
			this.Controls.Add(this.lblOctanePassword);
			this.Controls.Add(this.txtOctanePassword);
			this.Controls.Add(this.lblSharedSpaceId);
			this.Controls.Add(this.txtSharedSpaceId);
			this.Controls.Add(this.lblWorkspaceId);
			this.Controls.Add(this.txtWorkspaceId);
			this.Controls.Add(this.chkUsers);
			this.Controls.Add(this.chkReleases);
			this.Controls.Add(this.chkRequirements);
			this.Controls.Add(this.chkTestCases);
			this.Controls.Add(this.chkTestSets);
			this.Controls.Add(this.chkTestRuns);
			this.Controls.Add(this.chkDefects);
			this.Controls.Add(this.btnImport);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.Text = "ALM Octane to Spira Importer";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label lblSpiraUrl;
		private System.Windows.Forms.TextBox txtSpiraUrl;
		private System.Windows.Forms.Label lblSpiraUserName;
		private System.Windows.Forms.TextBox txtSpiraUserName;
		private System.Windows.Forms.Label lblSpiraPassword;
		private System.Windows.Forms.TextBox txtSpiraPassword;
		private System.Windows.Forms.Label lblOctaneUrl;
		private System.Windows.Forms.TextBox txtOctaneUrl;
		private System.Windows.Forms.Label lblOctaneUserName;
		private System.Windows.Forms.TextBox txtOctaneUserName;
		private System.Windows.Forms.Label lblOctanePassword;
		private System.Windows.Forms.TextBox txtOctanePassword;
		private System.Windows.Forms.Label lblSharedSpaceId;
		private System.Windows.Forms.TextBox txtSharedSpaceId;
		private System.Windows.Forms.Label lblWorkspaceId;
		private System.Windows.Forms.TextBox txtWorkspaceId;
		private System.Windows.Forms.CheckBox chkUsers;
		private System.Windows.Forms.CheckBox chkReleases;
		private System.Windows.Forms.CheckBox chkRequirements;
		private System.Windows.Forms.CheckBox chkTestCases;
		private System.Windows.Forms.CheckBox chkTestSets;
		private System.Windows.Forms.CheckBox chkTestRuns;
		private System.Windows.Forms.CheckBox chkDefects;
		private System.Windows.Forms.Button btnImport;
	}
}
