/*
 * Lets the user print an original and a chosen number of copies of a document, each on its own
 * printer with its own saved settings. The constructor loads any saved printer settings, Shown
 * starts the connector's data fetch, and the fetch-complete callback adjusts the original checkbox
 * and copy count. Every control change leads to UpdateButtonStates, which enables Print only when
 * AllSettingsAreValid. A Print click reloads and checks the printer settings, prints the original,
 * then the copies, through the controller, and finally reports completion to PrintPolicy.
 * Callbacks from the connector and controller switch to the UI thread with Invoke.
 */
using RalnoBex.Connector;
using RalnoBex.PrintSpool;
using RalnoBex.Properties;
using RalnoBex.Services;
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RalnoBex
{
    public partial class FrmDualPrint : Form, PrintForm
    {
        /// <summary>
        /// Each key is used for SettingPersistence, CustomPrinterSettings and FrmPrintSettings
        /// alike, so saving and loading both use the same key.
        /// </summary>
        private const String SETTINGS_KEY_ORIGINAL = "original";
        private const String SETTINGS_KEY_COPY = "kopie";
        private PrintFormController controller;
        private PrintConnector connector;

        public FrmDualPrint(PrintConnector connector)
        {
            InitializeComponent();
            if (connector != null)
            {
                controller = new PrintFormController(connector, this);
            }

            this.connector = connector;
            this.connector.FetchComplete += connector_Complete;

            // No dialog here: printers saved earlier appear at once; if nothing is saved, the
            // label keeps its red designer text and Print stays disabled.
            SetNewSettings(lblCopiesPrinterName, SETTINGS_KEY_COPY, false, null);
            SetNewSettings(lblOriginalPrinterName, SETTINGS_KEY_ORIGINAL, false, null);
            UpdateButtonStates();
        }

        /// <summary>
        /// Runs when the fetch started in FrmDualPrint_Shown finishes. An original whose
        /// suggestedCopies is 0 gets its checkbox unchecked and locked, and the notice is shown.
        /// For the copy document, the spinner takes suggestedCopies. Both changes raise events that
        /// re-run UpdateButtonStates.
        /// </summary>
        void connector_Complete()
        {
            Invoke((MethodInvoker)delegate
            {
                AntragDruckDokument origDoc = this.connector.GetPrintDocument(AntragDruckDokument.ORIGINAL_ID);
                if (origDoc != null && origDoc.suggestedCopies == 0)
                {
                    this.cbPrintOriginal.Checked = false;
                    this.cbPrintOriginal.Enabled = false;
                    this.lblNoPrintsAvailable.Visible = true;
                }

                AntragDruckDokument copyDoc = this.connector.GetPrintDocument(AntragDruckDokument.COPY_ID);
                if (copyDoc != null)
                {
                    this.nudNumberOfCopies.Value = copyDoc.suggestedCopies;
                    
                    /* currently max is 99 -> consistency has to be retained in durchschrift-webservices */
                    this.nudNumberOfCopies.Maximum = 99; 
                }
            });
        }

        /// <summary>
        /// Detects a missing printer by comparing the label with the designer's placeholder text,
        /// so that text and these comparisons must change together. Examples: original unchecked
        /// and 0 copies is invalid; original checked with a printer chosen, plus 2 copies whose
        /// label still shows the placeholder, is also invalid.
        /// </summary>
        private bool AllSettingsAreValid()
        {
            bool valid = true;
            if (cbPrintOriginal.Checked && lblOriginalPrinterName.Text.Equals("kein Drucker ausgewählt"))
            {
                valid = false;
            }
            if (nudNumberOfCopies.Value > 0 && lblCopiesPrinterName.Text.Equals("kein Drucker ausgewählt"))
            {
                valid = false;
            }
            if (cbPrintOriginal.Checked == false && nudNumberOfCopies.Value <= 0)
            {
                valid = false;
            }
            return valid;
        }

        /// <summary>
        /// Each printer label is greyed out while its part will not be printed.
        /// </summary>
        private void UpdateButtonStates()
        {
            if (cbPrintOriginal.Checked == true)
            {
                this.lblOriginalPrinterName.Enabled = true;
            }
            else
            {
                this.lblOriginalPrinterName.Enabled = false;
            }

            if (nudNumberOfCopies.Value > 0)
            {
                this.lblCopiesPrinterName.Enabled = true;
            }
            else
            {
                this.lblCopiesPrinterName.Enabled = false;
            }

            bool validSettings = AllSettingsAreValid();
            this.btnPrint.Enabled = validSettings;
        }

        #region Events

        private void cbPrintOriginal_CheckedChanged(object sender, EventArgs e)
        {
            setDirtyAndUpdateControlStates();
        }

        private void btnSelectCopyPrinter_Click(object sender, EventArgs e)
        {
            SetNewSettings(lblCopiesPrinterName, SETTINGS_KEY_COPY, true, "für UZ-Kopien");
        }

        private void btnSelectOriginalPrinter_Click(object sender, EventArgs e)
        {
            SetNewSettings(lblOriginalPrinterName, SETTINGS_KEY_ORIGINAL, true, "für UZ-Originale");
        }

        /// <summary>
        /// After the modal dialog, settings are always reloaded from persistence, so a cancelled
        /// dialog still shows whatever was saved before. If nothing is saved, the label stays
        /// unchanged. Color.Empty drops the red so the label inherits its parent's colour.
        /// </summary>
        private void SetNewSettings(Label lbl, String prefix, bool showDialog, String dialogPostfix)
        {
            if (showDialog)
            {
                using (var frmPrintSettings = new FrmPrintSettings(connector, prefix, false, true, dialogPostfix, null) { TestPrintEnabled = true })
                {
                    frmPrintSettings.ShowDialog();
                }
            }

            PrinterSettings settings = SettingPersistence.LoadPrinterSettings(prefix);
            if (settings != null)
            {
                lbl.Text = PrinterSettingsExtension.GetPrinterName(settings, 37);
                lbl.ForeColor = Color.Empty;
                setDirtyAndUpdateControlStates();
            }
        }

        private void nudPrintCopies_ValueChanged(object sender, EventArgs e)
        {
            setDirtyAndUpdateControlStates();
        }
        #endregion

        #region PrintForm Members

        /// <summary>
        /// Called through PrintForm. Even with state true, Print stays disabled while the settings
        /// are invalid.
        /// </summary>
        public virtual void EnableButtons(bool state)
        {
            Invoke((MethodInvoker)delegate { this.btnPrint.Enabled = state && AllSettingsAreValid(); });
        }

        /// <summary>
        /// Example: PrintedCopyCount 3 gives the plural wording with "3". A count of 1 or less
        /// gives the singular wording.
        /// </summary>
        public virtual String GetPrintSuccessMessage(DocPrinter sender)
        {
            if (sender.Document.Id == AntragDruckDokument.ORIGINAL_ID)
            {
                return "Ihr Ausdruck des Originals wurde durchgeführt und gezählt.";
            }

            return "Ihr Ausdruck " +
                (sender.PrintedCopyCount > 1 ? "von " + sender.PrintedCopyCount + " Durchschriften" : "einer Durchschrift")
                + " wurde durchgeführt und gezählt.";
        }

        /// <summary>
        /// Only PrintJobComplete is handled. After the original, its checkbox is unchecked and
        /// locked so this form cannot print it again. After copies, the spinner is reset to the
        /// document's suggestedCopies.
        /// </summary>
        public void HandlePrintComplete(DocPrinter.PrintState state, DocPrinter sender)
        {
            if (state == DocPrinter.PrintState.PrintJobComplete)
            {
                if (sender.Document.Id == AntragDruckDokument.ORIGINAL_ID)
                {
                    Invoke((MethodInvoker)delegate
                    {
                        this.cbPrintOriginal.Checked = false;
                        this.cbPrintOriginal.Enabled = false;
                    });
                }
                else
                {
                    Invoke((MethodInvoker)delegate
                    {
                        nudNumberOfCopies.Value = sender.Document.suggestedCopies;
                    });
                }
            }
        }

        public System.Windows.Forms.Form GetForm()
        {
            return this;
        }

        #endregion

        /// <summary>
        /// Settings are reloaded on every click, so changes made in the settings dialog take
        /// effect. Only the parts that will print are checked, and the first failing check shows
        /// its error and stops before anything prints.
        /// </summary>
        private void btnPrint_Click(object sender, EventArgs e)
        {
            pdgOriginal.PrinterSettings = SettingPersistence.LoadPrinterSettings(SETTINGS_KEY_ORIGINAL);
            pdgCopies.PrinterSettings = SettingPersistence.LoadPrinterSettings(SETTINGS_KEY_COPY);
            if (this.cbPrintOriginal.Checked)
            {
                AntragDruckDokument origDoc = this.connector.GetPrintDocument(AntragDruckDokument.ORIGINAL_ID);
                PrinterChecker.PrinterCheckResult checkPrinterOrig = PrinterChecker.IsValidPrinterSettings(pdgOriginal.PrinterSettings, origDoc, this.connector.IsDemoMode);
                if (checkPrinterOrig != PrinterChecker.PrinterCheckResult.OK)
                {
                    PrinterChecker.ShowPrintSelectError(checkPrinterOrig, origDoc);
                    return;
                }
            }

            if (nudNumberOfCopies.Value > 0)
            {
                AntragDruckDokument copyDoc = this.connector.GetPrintDocument(AntragDruckDokument.COPY_ID);
                PrinterChecker.PrinterCheckResult checkPrinterCopies = PrinterChecker.IsValidPrinterSettings(pdgCopies.PrinterSettings, copyDoc, this.connector.IsDemoMode);
                if (checkPrinterCopies != PrinterChecker.PrinterCheckResult.OK)
                {
                    PrinterChecker.ShowPrintSelectError(checkPrinterCopies, copyDoc);
                    return;
                }
            }

            // The copies start only if the original task ran to completion, and the completion
            // report only if the copies did. A faulted or cancelled original skips both. Wait()
            // keeps the second continuation from firing before the copies finish. The copies are
            // started on the UI thread, as the original is, because they read the form's controls.
            PrintOriginalIfNecessary().ContinueWith((origTask) =>
            {
                ((Task)Invoke(new Func<Task>(PrintCopiesIfNecessary))).Wait();
            }, TaskContinuationOptions.OnlyOnRanToCompletion).ContinueWith(t =>
            {
                OnDualPrintCompleted();
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        /// <summary>
        /// Reached only when both the original and copy steps ran to completion.
        /// </summary>
        private void OnDualPrintCompleted()
        {
            PrintPolicy.OnPrintProcessCompleted();
        }

        /// <summary>
        /// Copies is forced to 1 on the loaded settings object, so the original prints once
        /// whatever count was saved with it. An unchecked original yields an already completed
        /// task, so the copies still follow.
        /// </summary>
        private System.Threading.Tasks.Task PrintOriginalIfNecessary()
        {
            if (!this.cbPrintOriginal.Checked)
            {
                return Tools.GetCompletedTask();
            }

            PrinterSettings printerSettings = pdgOriginal.PrinterSettings;
            printerSettings.Copies = 1;
            CustomPrinterSettings customSettings = CustomPrinterSettings.Load(SETTINGS_KEY_ORIGINAL);
            return controller.StartPrint(AntragDruckDokument.ORIGINAL_ID, printerSettings, customSettings);
        }

        /// <summary>
        /// Example: spinner value 3 sets Copies to 3 and starts the copy document once with that
        /// printer copy count. After the fetch the spinner's maximum is 99, well inside Int16.
        /// </summary>
        private System.Threading.Tasks.Task PrintCopiesIfNecessary()
        {
            decimal copies = nudNumberOfCopies.Value;
            if (copies <= 0)
            {
                return Tools.GetCompletedTask();
            }

            PrinterSettings printerSettings = pdgCopies.PrinterSettings;
            printerSettings.Copies = (Int16)copies;
            CustomPrinterSettings customSettings = CustomPrinterSettings.Load(SETTINGS_KEY_COPY);
            return controller.StartPrint(AntragDruckDokument.COPY_ID, printerSettings, customSettings);
        }


        /// <summary>
        /// Tells the connector about the close on every closing, whatever the print state.
        /// </summary>
        private void FrmDualPrint_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.connector.ReportAppClosed();
        }

        /// <summary>
        /// The fetch starts only once the form is visible. Its result arrives in
        /// connector_Complete.
        /// </summary>
        private void FrmDualPrint_Shown(object sender, EventArgs e)
        {
            this.connector.FetchDruckDataAsync();
        }

        /// <summary>
        /// Shared path for every control change, so the button state is recomputed from all
        /// controls each time.
        /// </summary>
        private void setDirtyAndUpdateControlStates()
        {
            UpdateButtonStates();
        }
    }
}
