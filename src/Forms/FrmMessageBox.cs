using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalnoBex.Forms
{
	/// <summary>
	/// Modal message box with two buttons of given texts: the first answers OK, the second, Escape
	/// and closing answer Cancel. Without a second text only the first button shows.
	/// </summary>
	public partial class FrmMessageBox : Form
	{
		private FrmMessageBox(string text, string caption, string btnText1, string btnText2, Icon icon)
		{
			InitializeComponent();
			Text = caption;
			lblText.Text = text;
			btnFirst.Text = btnText1;
			btnSecond.Text = btnText2;
			btnSecond.Visible = !string.IsNullOrEmpty(btnText2);
			if (icon != null)
			{
				pictureIcon.Image = icon.ToBitmap();
			}

			// The window grows with the text; the buttons stay at the bottom right.
			var textSize = lblText.GetPreferredSize(new Size(lblText.MaximumSize.Width, 0));
			lblText.Size = textSize;
			ClientSize = new Size(Math.Max(ClientSize.Width, lblText.Left + textSize.Width + 20),
				Math.Max(ClientSize.Height, lblText.Top + textSize.Height + 70));
		}

		public static DialogResult ShowModal(string text, string caption, string btnText1, string btnText2)
		{
			using (var form = new FrmMessageBox(text, caption, btnText1, btnText2, SystemIcons.Information))
			{
				return form.ShowDialog();
			}
		}

		public static DialogResult ShowError(string text, string caption, string btnText1, string btnText2)
		{
			using (var form = new FrmMessageBox(text, caption, btnText1, btnText2, SystemIcons.Error))
			{
				return form.ShowDialog();
			}
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Escape)
			{
				DialogResult = DialogResult.Cancel;
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}
	}
}
