using RalnoBex.Crypto;
using System.Windows.Forms;

namespace RalnoBex
{
	/// <summary>
	/// Shows the chosen certificate while the card is used, with hints for connecting, PIN entry at
	/// the reader and a wrong PIN.
	/// </summary>
	public partial class FrmCardInfo : Form
	{
		public FrmCardInfo()
		{
			InitializeComponent();
		}

		public void ReadInfo(CertificateHolder holder)
		{
			lblName.Text = holder.GetSubjectCN();
			lblSerialNumber.Text = holder.GetSubjectSerialNumber();
			lblValidity.Text = holder.Certificate.NotBefore.ToString("dd.MM.yyyy") + " - " + holder.Certificate.NotAfter.ToString("dd.MM.yyyy");
		}

		public void centerForm()
		{
			var screen = Screen.PrimaryScreen.WorkingArea;
			StartPosition = FormStartPosition.Manual;
			Location = new System.Drawing.Point(screen.Left + (screen.Width - Width) / 2, screen.Top + (screen.Height - Height) / 2);
		}

		public void ShowVerbindeLabel(bool visible)
		{
			lblVerbinde.Visible = visible;
		}

		public void ShowPinEingabeLabel(bool visible)
		{
			lblPinEingabe.Visible = visible;
		}

		public void ShowFalschePinLabel(bool visible)
		{
			lblFalschePin.Visible = visible;
		}
	}
}
