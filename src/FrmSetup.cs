/*
 * Shows the printer saved for each of three document kinds, each kind keyed by a settings prefix:
 * the original id, the copy id, and an empty prefix for other documents. Each button opens
 * FrmPrintSettings for its prefix. Once that dialog closes, the label is reloaded from the stored
 * settings, so the label reflects what was saved, not what the dialog displayed.
 */
using RalnoBex.Services;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalnoBex
{
    /// <summary>
    /// Window without a start link: shows and sets the printers saved for originals, copies and
    /// other documents.
    /// </summary>
    public partial class FrmSetup : Form
    {
        public FrmSetup()
        {
            InitializeComponent();
            ShowPrinter(lblOriginalPrinterName, AntragDruckDokument.ORIGINAL_ID);
            ShowPrinter(lblCopiesPrinterName, AntragDruckDokument.COPY_ID);
            // The empty prefix selects the settings for other documents.
            ShowPrinter(lblDocumentPrinterName, "");
        }

        /// <summary>
        /// Shows the printer saved under the prefix; the label keeps its text when none is saved.
        /// </summary>
        internal static void ShowPrinter(Label lbl, string prefix)
        {
            var settings = SettingPersistence.LoadPrinterSettings(prefix);
            // Setting Color.Empty makes the label inherit its parent's colour, so a saved printer
            // shows in normal text. The designer's red stays only while nothing is saved.
            if (settings != null)
            {
                lbl.Text = settings.GetPrinterName(37);
                lbl.ForeColor = Color.Empty;
            }
        }

        private void SetNewSettings(Label lbl, string prefix, string dialogPostfix)
        {
            // The dialog result is not checked. Reloading from storage afterwards covers both a
            // confirmed dialog and a cancelled one.
            using (var frmPrintSettings = new FrmPrintSettings(null, prefix, false, true, dialogPostfix, null))
            {
                frmPrintSettings.ShowDialog(this);
            }
            ShowPrinter(lbl, prefix);
        }

        private void btnSelectOriginalPrinter_Click(object sender, EventArgs e)
        {
            // The prefix passed here must match the one used by ShowPrinter in the constructor, or
            // the label would show another kind's printer.
            SetNewSettings(lblOriginalPrinterName, AntragDruckDokument.ORIGINAL_ID, "für UZ-Originale");
        }

        private void btnSelectCopiesPrinter_Click(object sender, EventArgs e)
        {
            SetNewSettings(lblCopiesPrinterName, AntragDruckDokument.COPY_ID, "für UZ-Kopien");
        }

        private void btnSelectDocumentPrinter_Click(object sender, EventArgs e)
        {
            SetNewSettings(lblDocumentPrinterName, "", "für weitere Dokumente");
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
