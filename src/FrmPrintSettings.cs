/*
 * Keeps a working copy of one prefix's printer settings, offsets and scale, which the constructor
 * loads. The printer button replaces the printer only after PrinterChecker accepts it. When
 * saveOnOk is set, OK writes everything back under keys made of a name plus the prefix.
 * EnableButtons ties OK to a chosen printer, and ties the test print also to the document's
 * PdfDocument. A test print uses one PrintFormController, given this form as its PrintForm.
 */
using RalnoBex.Connector;
using RalnoBex.PrintSpool;
using RalnoBex.Services;
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace RalnoBex
{
    /// <summary>
    /// Chooses the printer, offsets and scale for one kind of document and saves them under its
    /// prefix. withPdfPrinter is handed to PrinterChecker; saveOnOk decides whether OK saves. A test
    /// print needs a connector and a loaded document; it is neither approved nor counted.
    /// </summary>
    public partial class FrmPrintSettings : Form, PrintForm
    {
        private readonly PrintConnector connector;
        private readonly string prefix;
        private readonly bool withPdfPrinter;
        private readonly bool saveOnOk;
        private readonly AntragDruckDokument document;
        private PrinterSettings printerSettings;
        private PrintFormController controller;

        public bool TestPrintEnabled { get; set; }

        public FrmPrintSettings(PrintConnector connector, string prefix, bool withPdfPrinter, bool saveOnOk, string dialogPostfix, AntragDruckDokument document)
        {
            InitializeComponent();
            this.connector = connector;
            this.prefix = prefix;
            this.withPdfPrinter = withPdfPrinter;
            this.saveOnOk = saveOnOk;
            // Without a passed document, the connector's documents are searched for an
            // AntragDruckDokument whose Id equals the prefix. With no connector or no match,
            // document stays null and the test print button stays disabled.
            this.document = document ?? connector?.GetDocuments().OfType<AntragDruckDokument>().FirstOrDefault(d => d.Id == prefix);
            if (dialogPostfix != null)
            {
                Text += " " + dialogPostfix;
            }

            printerSettings = SettingPersistence.LoadPrinterSettings(prefix);
            // These offset key names must match those written in btnOk_Click. A stored offset
            // outside -5 to 5 cm or a scale outside 50 to 150 % makes the Value setter throw.
            nudHorizontalOffset.Value = SettingPersistence.LoadSetting("horizontalOffset" + prefix);
            nudVerticalOffset.Value = SettingPersistence.LoadSetting("verticalOffset" + prefix);
            nudScale.Value = SettingPersistence.LoadScale(prefix);
            ShowPrinter();
        }

        /// <summary>
        /// TestPrintEnabled is set by an object initializer after the constructor returns, so the
        /// button's visibility can only be decided here.
        /// </summary>
        private void FrmPrintSettings_Load(object sender, EventArgs e)
        {
            btnTestPrint.Visible = TestPrintEnabled && connector != null;
            EnableButtons(true);
        }

        private void ShowPrinter()
        {
            lblPrinterName.Text = printerSettings != null ? printerSettings.GetPrinterName(45) : "kein Drucker ausgewählt";
        }

        private CustomPrinterSettings GetCustomPrinterSettings()
        {
            return new CustomPrinterSettings((float)nudHorizontalOffset.Value, (float)nudVerticalOffset.Value, (int)nudScale.Value);
        }

        private void btnSelectPrinter_Click(object sender, EventArgs e)
        {
            using (var dialog = new PrintDialog { UseEXDialog = true, AllowPrintToFile = false })
            {
                if (printerSettings != null)
                {
                    dialog.PrinterSettings = printerSettings;
                }
                // On cancel, or when the check below fails, printerSettings keeps the earlier
                // printer.
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                // The check sees the settings as they are saved and used for printing.
                var chosen = CustomPrinterSettings.DecodePrinterSettings(CustomPrinterSettings.EncodePrinterSettings(dialog.PrinterSettings));
                var checkResult = PrinterChecker.IsValidPrinterSettings(chosen, document, withPdfPrinter);
                if (checkResult != PrinterChecker.PrinterCheckResult.OK)
                {
                    if (document != null)
                    {
                        PrinterChecker.ShowPrintSelectError(checkResult, document);
                    }
                    else
                    {
                        Tools.MessageBox.Show("Auf dem gewählten Drucker kann nicht gedruckt werden. Wählen Sie bitte einen anderen Drucker aus.",
                            "Ausdruck nicht möglich.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return;
                }
                printerSettings = chosen;
                ShowPrinter();
                EnableButtons(true);
            }
        }

        private void btnTestPrint_Click(object sender, EventArgs e)
        {
            // Created on the first test print and reused for later ones.
            controller = controller ?? new PrintFormController(connector, this);
            EnableButtons(false);
            var settings = CustomPrinterSettings.DecodePrinterSettings(CustomPrinterSettings.EncodePrinterSettings(printerSettings));
            // Copies is set on the settings decoded from the round trip, not on printerSettings
            // itself, which OK saves.
            settings.Copies = 1;
            controller.StartPrint(true, document, settings, GetCustomPrinterSettings());
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Without saveOnOk nothing is persisted and the caller only sees DialogResult.OK.
            // printerSettings is non-null here because EnableButtons keeps OK disabled until a
            // printer is set.
            if (saveOnOk)
            {
                SettingPersistence.SetValue("printerSettings" + prefix, CustomPrinterSettings.EncodePrinterSettings(printerSettings));
                SettingPersistence.SetValue("horizontalOffset" + prefix, nudHorizontalOffset.Value.ToString());
                SettingPersistence.SetValue("verticalOffset" + prefix, nudVerticalOffset.Value.ToString());
                SettingPersistence.SetValue("scale" + prefix, (int)nudScale.Value);
            }
            // Setting DialogResult closes the modal dialog.
            DialogResult = DialogResult.OK;
        }

        #region PrintForm Members

        public void EnableButtons(bool state)
        {
            MethodInvoker enable = () =>
            {
                btnOk.Enabled = state && printerSettings != null;
                btnTestPrint.Enabled = state && printerSettings != null && document?.PdfDocument != null;
            };
            // Invoke is used only when called off the form's thread, so the method works from the
            // event handlers and from any other thread alike.
            if (InvokeRequired)
            {
                Invoke(enable);
            }
            else
            {
                enable();
            }
        }

        public string GetPrintSuccessMessage(DocPrinter sender)
        {
            return "Der Testdruck wurde durchgeführt.";
        }

        public void HandlePrintComplete(DocPrinter.PrintState state, DocPrinter sender)
        {
        }

        public Form GetForm()
        {
            return this;
        }

        #endregion
    }
}
