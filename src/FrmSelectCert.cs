/*
 * Lists the given certificate holders one per row, with display name and validity dates, and
 * selects the first row. OK or a double-click stores the holder at the selected row's index, so
 * the rows must stay in the same order as the holders list.
 */
using RalnoBex.Crypto;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RalnoBex
{
	/// <summary>
	/// Lets the user pick one of several signature certificates. SelectedHolder stays null unless
	/// the choice is confirmed with OK.
	/// </summary>
	public partial class FrmSelectCert : Form
	{
		private readonly List<CertificateHolder> holders;

		public CertificateHolder SelectedHolder { get; private set; }

		public FrmSelectCert(List<CertificateHolder> holders)
		{
			InitializeComponent();
			this.holders = holders;
			foreach (var holder in holders)
			{
				lvCertificates.Items.Add(new ListViewItem(new[] {
					holder.GetDisplayName(),
					holder.Certificate.NotBefore.ToString("dd.MM.yyyy"),
					holder.Certificate.NotAfter.ToString("dd.MM.yyyy")
				}));
			}
			// Needs at least one holder: with an empty list there is no row 0 and this line
			// throws.
			lvCertificates.Items[0].Selected = true;
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			if (lvCertificates.SelectedIndices.Count == 0)
			{
				return;
			}
			// The row index doubles as the list index because rows were added in list order and
			// are never re-sorted.
			SelectedHolder = holders[lvCertificates.SelectedIndices[0]];
			DialogResult = DialogResult.OK;
		}

		private void lvCertificates_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The OK button is disabled while no row is selected. A double-click still reaches
			// btnOk_Click, so that method checks the selection itself.
			btnOk.Enabled = lvCertificates.SelectedIndices.Count > 0;
		}
	}
}
