using System.Windows.Forms;

namespace RalnoBex
{
	public class PrintPolicy
	{
		
		/// <summary>
		/// Ends the whole application, not just the current form.
		/// </summary>
		public static void OnPrintProcessCompleted() {
			// Close the entire application
			Application.Exit();
		}
	}
}
