using System;
using System.Windows.Forms;
using Branonor.SpiraTest.AddOns.AlmOctaneImporter.Properties;

namespace Branonor.SpiraTest.AddOns.AlmOctaneImporter
{
	/// <summary>
	/// Asks for the Spira and Octane connections and what to import (bound to the settings), then starts the import
	/// </summary>
	public partial class MainForm : Form
	{
		public MainForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Saves the settings and imports the workspace whose ids were typed
		/// </summary>
		private void btnImport_Click(object sender, EventArgs e)
		{
			Settings.Default.Save();
			using (ProgressForm progressForm = new ProgressForm(this.txtWorkspaceId.Text.Trim(), this.txtSharedSpaceId.Text.Trim()))
			{
				progressForm.ShowDialog(this);
			}
		}
	}
}
