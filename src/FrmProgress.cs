using System;
using System.Windows.Forms;

namespace RalnoBex
{
	/// <summary>
	/// Small window over its owner that shows the progress of a running step.
	/// </summary>
	public partial class FrmProgress : Form
	{
		public FrmProgress()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Sets the bar (0..100) and the message line; may be called from any thread.
		/// </summary>
		public void Update(int percent, string message)
		{
			if (InvokeRequired)
			{
				Invoke((MethodInvoker)(() => Update(percent, message)));
				return;
			}
			progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(percent, progressBar.Maximum));
			lblMessage.Text = message;
			Refresh();
		}

		private void FrmProgress_Shown(object sender, EventArgs e)
		{
			// Centred over the owner, as a modal dialog would be.
			if (Owner != null)
			{
				Left = Owner.Left + (Owner.Width - Width) / 2;
				Top = Owner.Top + (Owner.Height - Height) / 2;
			}
		}
	}
}
