using System;
using System.Threading;
using System.Windows.Forms;

namespace Branonor.SpiraTest.AddOns.AlmOctaneImporter
{
	/// <summary>
	/// Runs the import on a worker thread and shows its progress
	/// </summary>
	public partial class ProgressForm : Form
	{
		private ImportThread importThread;

		public ProgressForm(string octaneWorkspaceId, string octaneSharedSpaceId)
		{
			InitializeComponent();
			this.importThread = new ImportThread(this, octaneWorkspaceId, octaneSharedSpaceId);
		}

		/// <summary>
		/// Starts the import once the window is open
		/// </summary>
		private void ProgressForm_Shown(object sender, EventArgs e)
		{
			Thread thread = new Thread(this.importThread.ImportData);
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Runs the action on the UI thread, since the import calls from its worker thread
		/// </summary>
		private void OnUiThread(MethodInvoker action)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(action);
			}
			else
			{
				action();
			}
		}

		/// <summary>
		/// Called when the import has completed one of its steps
		/// </summary>
		/// <param name="step">The step completed (1-7)</param>
		public void ProgressForm_OnProgressUpdate(int step)
		{
			OnUiThread(() =>
			{
				this.progressBar.Value = step;
				this.lblStatus.Text = "Completed step " + step + " of " + this.progressBar.Maximum + "...";
			});
		}

		/// <summary>
		/// Called when the import has finished
		/// </summary>
		public void ProgressForm_OnFinish()
		{
			OnUiThread(() =>
			{
				this.progressBar.Value = this.progressBar.Maximum;
				this.lblStatus.Text = "The import is complete. The log file is on your desktop.";
			});
		}

		/// <summary>
		/// Called when the import has stopped with an error
		/// </summary>
		public void ProgressForm_OnError(Exception exception)
		{
			ProgressForm_OnError(exception.GetBaseException().Message);
		}

		/// <summary>
		/// Called when the import has stopped with an error
		/// </summary>
		public void ProgressForm_OnError(string message)
		{
			OnUiThread(() => this.lblStatus.Text = "Error: " + message);
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}
	}
}
