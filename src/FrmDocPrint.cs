/*
 * Starts the data fetch when the form is first shown. Once the connector reports completion, it
 * fills in the document name and the copy spinner. The print button stays off until a document is
 * loaded, at least one copy is chosen and printer settings are stored under SETTINGS_KEY. Printing
 * rechecks the stored printer, then hands the document id, settings and offsets to a
 * PrintFormController, which is given this form as its PrintForm.
 */
using RalnoBex.Connector;
using RalnoBex.PrintSpool;
using RalnoBex.Services;
using System;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace RalnoBex
{
    /// <summary>
    /// Prints one document (a null id is the connector's first document) on the printer saved for
    /// other documents, after the server has allowed the copies.
    /// </summary>
    public partial class FrmDocPrint : Form, PrintForm
    {
        private const String SETTINGS_KEY = "";
        private readonly PrintFormController controller;
        private readonly PrintConnector connector;
        private readonly string documentId;
        private AntragDruckDokument document;

        public FrmDocPrint(PrintConnector connector, string documentId)
        {
            InitializeComponent();
            this.connector = connector;
            this.documentId = documentId;
            controller = new PrintFormController(connector, this);
            // Attached here, before FrmDocPrint_Shown starts the fetch, so the completion cannot
            // be missed.
            this.connector.FetchComplete += connector_Complete;
            FrmSetup.ShowPrinter(lblPrinterName, SETTINGS_KEY);
        }

        void connector_Complete()
        {
            // Invoke runs the block on the form's thread and waits for it, whatever thread raises
            // FetchComplete.
            Invoke((MethodInvoker)delegate
            {
                document = connector.GetDocument(documentId) as AntragDruckDokument;
                lblDocumentName.Text = document.filename;
                // Maximum is set before Value because NumericUpDown throws on a Value outside its
                // range: suggestedCopies 5 with allCopies 3 gives Maximum 3 and Value 3. A changed
                // Value raises ValueChanged, which recomputes the print button with document
                // already set.
                nudNumberOfCopies.Maximum = document.allCopies;
                nudNumberOfCopies.Value = Math.Min(document.suggestedCopies, document.allCopies);
            });
        }

        private bool AllSettingsAreValid()
        {
            // Stored settings are read on each call, so a save made in FrmPrintSettings counts at
            // once.
            return document != null && nudNumberOfCopies.Value > 0 && SettingPersistence.LoadPrinterSettings(SETTINGS_KEY) != null;
        }

        private void btnSelectPrinter_Click(object sender, EventArgs e)
        {
            using (var frmPrintSettings = new FrmPrintSettings(connector, SETTINGS_KEY, false, true, "für Dokumente", document) { TestPrintEnabled = true })
            {
                frmPrintSettings.ShowDialog(this);
            }
            FrmSetup.ShowPrinter(lblPrinterName, SETTINGS_KEY);
            btnPrint.Enabled = AllSettingsAreValid();
        }

        private void nudNumberOfCopies_ValueChanged(object sender, EventArgs e)
        {
            btnPrint.Enabled = AllSettingsAreValid();
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            PrinterSettings printerSettings = SettingPersistence.LoadPrinterSettings(SETTINGS_KEY);
            // The demo-mode flag fills the slot that FrmPrintSettings fills with withPdfPrinter.
            var check = PrinterChecker.IsValidPrinterSettings(printerSettings, document, connector.IsDemoMode);
            if (check != PrinterChecker.PrinterCheckResult.OK)
            {
                PrinterChecker.ShowPrintSelectError(check, document);
                return;
            }
            EnableButtons(false);
            printerSettings.Copies = (short)nudNumberOfCopies.Value;
            CustomPrinterSettings customSettings = CustomPrinterSettings.Load(SETTINGS_KEY);
            // The continuation runs only if the print task ran to completion, not if it faulted or
            // was cancelled.
            controller.StartPrint(document.Id, printerSettings, customSettings).ContinueWith(t =>
            {
                PrintPolicy.OnPrintProcessCompleted();
            }, System.Threading.Tasks.TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        #region PrintForm Members

        public void EnableButtons(bool state)
        {
            // With state true the button is still off if AllSettingsAreValid fails.
            Invoke((MethodInvoker)delegate { btnPrint.Enabled = state && AllSettingsAreValid(); });
        }

        public string GetPrintSuccessMessage(DocPrinter sender)
        {
            return "Ihr Ausdruck des Dokuments '" + sender.Document.filename + "' wurde durchgeführt und gezählt.";
        }

        public void HandlePrintComplete(DocPrinter.PrintState state, DocPrinter sender)
        {
        }

        public Form GetForm()
        {
            return this;
        }

        #endregion

        private void FrmDocPrint_FormClosing(object sender, FormClosingEventArgs e)
        {
            connector.ReportAppClosed();
        }

        private void FrmDocPrint_Shown(object sender, EventArgs e)
        {
            connector.FetchDruckDataAsync();
        }
    }
}
