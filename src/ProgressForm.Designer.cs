namespace Branonor.SpiraTest.AddOns.AlmOctaneImporter
{
	partial class ProgressForm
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
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.lblStatus = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// progressBar
			//
			this.progressBar.Location = new System.Drawing.Point(12, 12);
			this.progressBar.Maximum = 7;
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(460, 23);
			this.progressBar.TabIndex = 0;
			//
			// lblStatus
			//
			this.lblStatus.Location = new System.Drawing.Point(12, 45);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(460, 60);
			this.lblStatus.TabIndex = 1;
			this.lblStatus.Text = "Importing from Octane...";
			//
			// btnClose
			//
			this.btnClose.Location = new System.Drawing.Point(397, 112);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.TabIndex = 2;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			//
			// ProgressForm
			//
			this.ClientSize = new System.Drawing.Size(484, 147);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "ProgressForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Importing Octane Workspace";
			this.Shown += new System.EventHandler(this.ProgressForm_Shown);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Button btnClose;
	}
}
