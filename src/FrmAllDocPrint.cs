using RalnoBex.Connector;
using RalnoBex.PrintSpool;
using RalnoBex.Services;
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RalnoBex
{
    /// <summary>
    /// Prints every document of the connector with its own number of copies, one after the other,
    /// on the printer saved for other documents.
    /// </summary>
    public partial class FrmAllDocPrint : Form, PrintForm
    {
        private const String SETTINGS_KEY = "";
        private readonly PrintFormController controller;
        private readonly PrintConnector connector;

        public FrmAllDocPrint(PrintConnector connector)
        {
            InitializeComponent();
            this.connector = connector;
            controller = new PrintFormController(connector, this);
            this.connector.FetchComplete += connector_Complete;
            FrmSetup.ShowPrinter(lblPrinterName, SETTINGS_KEY);
        }

        void connector_Complete()
        {
            Invoke((MethodInvoker)delegate
            {
                foreach (AntragDruckDokument doc in connector.GetDocuments())
                {
                    int row = dgvDocuments.Rows.Add(doc.filename, (int)Math.Min(doc.suggestedCopies, doc.allCopies));
                    dgvDocuments.Rows[row].Tag = doc;
                }
            });
        }

        private bool AllSettingsAreValid()
        {
            return dgvDocuments.Rows.Cast<DataGridViewRow>().Any(r => r.Cells[colCopies.Index].Value is int copies && copies > 0)
                && SettingPersistence.LoadPrinterSettings(SETTINGS_KEY) != null;
        }

        private void btnSelectPrinter_Click(object sender, EventArgs e)
        {
            var first = connector.GetDocuments().FirstOrDefault() as AntragDruckDokument;
            using (var frmPrintSettings = new FrmPrintSettings(connector, SETTINGS_KEY, false, true, "für Dokumente", first) { TestPrintEnabled = true })
            {
                frmPrintSettings.ShowDialog(this);
            }
            FrmSetup.ShowPrinter(lblPrinterName, SETTINGS_KEY);
            btnPrint.Enabled = AllSettingsAreValid();
        }

        private void dgvDocuments_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            btnPrint.Enabled = AllSettingsAreValid();
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            dgvDocuments.EndEdit();
            var jobs = dgvDocuments.Rows.Cast<DataGridViewRow>()
                .Select(r => new { Document = (AntragDruckDokument)r.Tag, Copies = (int)r.Cells[colCopies.Index].Value })
                .Where(j => j.Copies > 0).ToList();
            PrinterSettings savedSettings = SettingPersistence.LoadPrinterSettings(SETTINGS_KEY);
            foreach (var job in jobs)
            {
                var check = PrinterChecker.IsValidPrinterSettings(savedSettings, job.Document, connector.IsDemoMode);
                if (check != PrinterChecker.PrinterCheckResult.OK)
                {
                    PrinterChecker.ShowPrintSelectError(check, job.Document);
                    return;
                }
            }
            EnableButtons(false);
            CustomPrinterSettings customSettings = CustomPrinterSettings.Load(SETTINGS_KEY);

            // Each document starts only when the one before has printed; a failure stops the rest.
            Task chain = Tools.GetCompletedTask();
            foreach (var job in jobs)
            {
                chain = chain.ContinueWith(t =>
                {
                    PrinterSettings printerSettings = SettingPersistence.LoadPrinterSettings(SETTINGS_KEY);
                    printerSettings.Copies = (short)job.Copies;
                    controller.StartPrint(job.Document.Id, printerSettings, customSettings).Wait();
                }, TaskContinuationOptions.OnlyOnRanToCompletion);
            }
            chain.ContinueWith(t =>
            {
                PrintPolicy.OnPrintProcessCompleted();
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        #region PrintForm Members

        public void EnableButtons(bool state)
        {
            Invoke((MethodInvoker)delegate { btnPrint.Enabled = state && AllSettingsAreValid(); });
        }

        public string GetPrintSuccessMessage(DocPrinter sender)
        {
            return "Ihr Ausdruck von " + sender.PrintedCopyCount + " Exemplar(en) des Dokuments '" + sender.Document.filename + "' wurde durchgeführt und gezählt.";
        }

        public void HandlePrintComplete(DocPrinter.PrintState state, DocPrinter sender)
        {
            if (state == DocPrinter.PrintState.PrintJobComplete)
            {
                Invoke((MethodInvoker)delegate
                {
                    var row = dgvDocuments.Rows.Cast<DataGridViewRow>().First(r => r.Tag == sender.Document);
                    row.Cells[colCopies.Index].Value = (int)sender.Document.suggestedCopies;
                });
            }
        }

        public Form GetForm()
        {
            return this;
        }

        #endregion

        private void FrmAllDocPrint_FormClosing(object sender, FormClosingEventArgs e)
        {
            connector.ReportAppClosed();
        }

        private void FrmAllDocPrint_Shown(object sender, EventArgs e)
        {
            connector.FetchDruckDataAsync();
        }
    }
}
