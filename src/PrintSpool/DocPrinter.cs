/*
 * Prints the pages of a document's PDF through a PrintDocument, reports each stage through
 * OnPrintProgress, and returns a Task from StartPrint that settles when the run ends. StartPrint
 * either uses the given PrinterSettings or reopens a PrintDialog until PrinterChecker accepts the
 * choice. It then asks CheckPrintCopyAllowed before calling Print. The PrintDocument drives
 * BeginPrint, then QueryPageSettings and PrintPage for each page, then EndPrint, and EndPrint
 * chooses between OnFailure and OnSuccess. Those two raise the final state and settle the shared
 * TaskCompletionSource on a new thread. In simplex mode each instance prints one page, and
 * GetNextPageSimplexDocPrinter chains a successor that shares the same completion source, so the
 * Task completes only after the last page.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Printing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using RalnoBex.Properties;
using log4net;
using PdfiumViewer;
using System.Management;
using System.ComponentModel;

namespace RalnoBex.PrintSpool
{
    /// <summary>
    /// Each instance can run StartPrint once, because a second call finds currentJobId already set
    /// and throws.
    /// </summary>
    public class DocPrinter
    {
        /// <summary>
        /// DialogAborted, PrintCopiesNotAllowed, PrintJobError and PrintCancelled each go with
        /// settling the Task; PrintJobComplete settles it only when no simplex pages remain.
        /// </summary>
        public enum PrintState
        {
            DialogShown,            // The user has begun selecting a printer
            DialogAborted,          // The user aborted print selection
            PrinterChecked,         // The user has selected suitable printing options
            PrintCopiesNotAllowed,  // There are no more print copies available
            PrintingDrawingStarted, // The printing drawing job has started (type is decided on BeginPrint)
            PrintJobStarted,        // The actual print job has started, things like paper sizes and all are known by now
            PrintJobComplete,       // All pages have been sent to the printer (which will send them to the operating system)
            /// <summary>
            /// Raised when Print throws a Win32Exception, when EndPrint finds pages left in a
            /// non-simplex run, or when the application quits.
            /// </summary>
            PrintJobError,
            PrintingStarted,        // the State of the printing Job after confirmation by the user, an hour-glass should probably be shown in the Main window during this state
            PrintCancelled,         // the printing has been cancelled
        };

        /// <summary>
        /// Defines the method that can be called when printing progress occurs
        /// </summary>
        /// <param name="state">Print state</param>
        /// <param name="sender"></param>
        public delegate void PrintProgressDelegate (PrintState state, DocPrinter sender);

        /// <summary>
        /// Handlers run on the thread that raises the state, and the final states from OnSuccess
        /// and OnFailure arrive on a newly started thread.
        /// </summary>
        public event PrintProgressDelegate OnPrintProgress;

        public delegate bool PrintCheckOnlineDelegate(DocPrinter sender, int copyCount);

        /// <summary>
        /// Receives the copy count of the chosen printer; printing goes on only if it returns true.
        /// </summary>
        public event PrintCheckOnlineDelegate CheckPrintCopyAllowed;

        private static ILog log = LogManager.GetLogger (typeof (DocPrinter));

        /// <summary>
        /// Passed to PrinterChecker as withPdfPrinter, so in demo mode only the paper size is
        /// checked.
        /// </summary>
        private bool isDemoMode;

        /// <summary>
        /// Optional offsets, treated as centimetres, and a scale in percent, all used in
        /// Pd_PrintPage; null means no offset and 100 percent.
        /// </summary>
        private CustomPrinterSettings customPrinterSettings;

        /// <summary>
        /// When null, StartPrint shows the dialog and stores the accepted settings here;
        /// GetNextPageSimplexDocPrinter passes them on to the successor.
        /// </summary>
        private PrinterSettings printerSettings;

        private bool isDisposed = false;

        private bool printingStarted = false; // is set when BeginPrint is handled
                                              // Sometimes, especially when cancelling a print job, EndPrint is called without prior BeginPrint

        private bool raisedFinalEvent = false;

        /// <summary>
        /// Set only by ActivateSimplexPrint; when set, each PrintDocument run prints exactly one
        /// page.
        /// </summary>
        public bool IsSimplex { get; private set; }

        /// <summary>
        /// Zero-based index of the page the next PrintPage call renders; QueryPageSettings reads it
        /// for orientation, and after the run EndPrint compares it with PageCount.
        /// </summary>
        int nextPageToPrintIdx = 0;
        /// <summary>
        /// Set after the first rendered page; EndPrint treats a run without any rendered page as
        /// cancelled.
        /// </summary>
        bool printedOnePage = false;

        public int PrintedCopyCount { get; private set; }

        public AntragDruckDokument Document { get; private set; }

        public bool TestPrint { get; private set; }

        /// <summary>
        /// Shared by all chained simplex printers, so a single Task covers every page.
        /// </summary>
        private readonly TaskCompletionSource<bool> completionSource;

        /// <summary>
        /// Creates a fresh completion source; only the private constructor lets a simplex successor
        /// reuse an existing one.
        /// </summary>
        public DocPrinter(AntragDruckDokument document, bool isTestPrint, CustomPrinterSettings customPrinterSettings, PrinterSettings printerSettings, bool isDemoMode) : this(document, isTestPrint, customPrinterSettings, printerSettings, isDemoMode, new TaskCompletionSource<bool>()) {

        }

        private DocPrinter(AntragDruckDokument document, bool isTestPrint, CustomPrinterSettings customPrinterSettings, PrinterSettings printerSettings, bool isDemoMode, TaskCompletionSource<bool> completionSource)
        {
            Document = document;
            TestPrint = isTestPrint;

            this.customPrinterSettings = customPrinterSettings;
            this.printerSettings = printerSettings;
            this.isDemoMode = isDemoMode;

            this.completionSource = completionSource;

            // An application quit fails any pending run through OnQuit; Dispose removes this
            // subscription again.
            SigPrintApp.Quit += OnQuit;
        }

        ~DocPrinter()
        {
            Dispose();
        }

        /// <summary>
        /// Switches to one page per run, starting at the given zero-based page; for a 3-page
        /// document, 0 to 2 are accepted and 3 throws.
        /// </summary>
        public void ActivateSimplexPrint(int currentPageNumber)
        {
            if (currentPageNumber < 0)
            {
                throw new ArgumentOutOfRangeException("Ungültige (negative) Seitenangabe beim Drucken");
            }
            if (currentPageNumber >= Document.PdfDocument.PageCount)
            {
                throw new ArgumentOutOfRangeException(string.Format("Kann nicht Seite {0} drucken, weil das Dokument nur {1} Seiten hat", currentPageNumber, Document.PdfDocument.PageCount));
            }
            IsSimplex = true;
            nextPageToPrintIdx = currentPageNumber;
        }

        /// <summary>
        /// Becomes false once the last page's PrintPage has moved the index up to PageCount, and
        /// that lets OnSuccess complete the Task.
        /// </summary>
        public bool ShouldProceedSimplexPrint() => IsSimplex && nextPageToPrintIdx < Document.PdfDocument.PageCount;

        /// <summary>
        /// Call this after this instance's page has printed, because the successor starts at the
        /// index this instance reached. For example, page 0 of 3 printed moves the index to 1, so
        /// the successor prints page 1.
        /// </summary>
        public DocPrinter GetNextPageSimplexDocPrinter()
        {
            if (!ShouldProceedSimplexPrint())
            {
                throw new InvalidOperationException("Can not create next simplex doc printer since there are no more pages");
            }

            DocPrinter nextDocPrinter = new DocPrinter(Document, TestPrint, customPrinterSettings, printerSettings, isDemoMode, completionSource);
            nextDocPrinter.ActivateSimplexPrint(nextPageToPrintIdx);
            return nextDocPrinter;
        }

        private void OnQuit()
        {
            // raisedFinalEvent inside OnFailure keeps this from settling the Task a second time if
            // the run already ended.
            OnFailure(PrintState.PrintJobError, new Exception("Error")); // triggers failing Task returned by StartPrint()
        }

        /// <summary>
        /// Will treat synchronous printing issues by throwing an exceptionm and will 
        /// tread asynchronous printing issues by calling OnFailure.
        /// </summary>
        /// <returns></returns>
        public Task StartPrint()
        {
            // currentJobId is empty until the first call, so this check stops an instance from
            // starting twice.
            if (!string.IsNullOrEmpty(currentJobId))
            {
                throw new Exception("Printing already started");
            }

            // A random 8-character tag names the job in the spooler document name and in the log.
            currentJobId = "{Id:" + Tools.GetRandomBase62(8) + "}";

            PrintDocument pd = new PrintDocument();
            pd.DocumentName = "Antragsunterlagen " + currentJobId;
            // The handlers are attached before Print is called; the PrintDocument calls
            // BeginPrint, then QueryPageSettings and PrintPage for each page, then EndPrint.
            pd.QueryPageSettings += Pd_QueryPageSettings;
            pd.PrintPage += Pd_PrintPage;
            pd.EndPrint += Pd_EndPrint;
            pd.BeginPrint += Pd_BeginPrint;

            log.InfoFormat("Beginne Druck: {0}", currentJobId);

            // Settings that are passed in skip both the dialog and the PrinterChecker validation.
            if (printerSettings != null)
            {
                pd.PrinterSettings = printerSettings;
            }
            else
            {
                PrintDialog dialog = new PrintDialog();
                dialog.UseEXDialog = true;
                // this is buggy, see https://connect.microsoft.com/VisualStudio/feedback/details/791061/detection-of-pages-printed
                dialog.AllowSomePages = false;
                dialog.AllowPrintToFile = false;
                dialog.AllowCurrentPage = false;
                dialog.Document = pd;

                // The dialog reopens until the checker returns OK or the user aborts; each
                // rejection shows its reason before the next attempt.
                while (true)
                {
                    DialogResult result = dialog.ShowDialog();
                    if (result != DialogResult.OK)
                    {
                        // An abort cancels the Task rather than faulting it, and the quit
                        // subscription is dropped before the state is reported.
                        Dispose();
                        RaiseProgress(PrintState.DialogAborted);
                        completionSource.SetCanceled();
                        return completionSource.Task;
                    }
                    PrinterChecker.PrinterCheckResult checkResult = PrinterChecker.IsValidPrinterSettings(dialog.PrinterSettings, Document, isDemoMode);
                    if (checkResult == PrinterChecker.PrinterCheckResult.OK)
                    {
                        break;
                    }
                    PrinterChecker.ShowPrintSelectError(checkResult, Document);
                }
                // Kept for the next pages of a simplex print, so their printers show no dialog.
                printerSettings = pd.PrinterSettings;
            }

            // Read after selection; three copies chosen in the dialog means CheckPrintCopyAllowed
            // receives 3.
            PrintedCopyCount = pd.PrinterSettings.Copies;
            RaiseProgress(PrintState.PrinterChecked);
            // With no handler attached, the null check yields false, so printing is refused.
            if (!(CheckPrintCopyAllowed?.Invoke(this, PrintedCopyCount) ?? false))
            {
                Dispose();
                RaiseProgress(PrintState.PrintCopiesNotAllowed);
                completionSource.SetException(new Exception("Printing not allowed"));
                return completionSource.Task;
            }

            // Kept for BuildAMSPrintJobInfo, which reports an empty name until this point is
            // reached.
            this.printerName = pd.PrinterSettings.PrinterName;

            try
            {
                // If this throws a Win32Exception, the Task faults here without going through
                // OnFailure, unless EndPrint has already ended it that way.
                pd.Print(); // this actually starts the printing, it is probably not synchronous
            }
            catch (Win32Exception ex)
            {
                Dispose();
                log.Error(ex);
                // EndPrint may already have settled the Task, so the flag is checked before
                // raising the error state.
                if (!raisedFinalEvent)
                {
                    raisedFinalEvent = true;
                    RaiseProgress(PrintState.PrintJobError);

                    completionSource.SetException(ex);
                }
            }

            // Returns without waiting; the Task settles later from OnSuccess or OnFailure.
            return completionSource.Task;
        }
        private string currentJobId = "";

        private string printerName = "";

        internal AMSPrintJobInfo BuildAMSPrintJobInfo()
        {
            return new AMSPrintJobInfo()
            {
                PrinterName = printerName
            };
        }

        private void RaiseProgress(PrintState state)
        {
            OnPrintProgress?.Invoke(state, this);
        }

        /// <summary>
        /// Only the first final outcome counts. The flag is set at once, while the state, the
        /// exception and Dispose run on a new thread, so the calling print event returns without
        /// waiting for handlers.
        /// </summary>
        private void OnFailure(PrintState printState, Exception error)
        {
            if (!raisedFinalEvent)
            {
                raisedFinalEvent = true;
                new Thread(new ThreadStart(() =>
                {
                    RaiseProgress(printState);
                    completionSource.SetException(error);
                    Dispose();
                })).Start();
            }
        }

        /// <summary>
        /// In simplex mode the Task stays pending while pages remain, so the next chained printer
        /// can finish it, and the last page sets the result to true.
        /// </summary>
        private void OnSuccess()
        {
            if (!raisedFinalEvent)
            {
                raisedFinalEvent = true;
                new Thread(new ThreadStart(() =>
                {
                    RaiseProgress(PrintState.PrintJobComplete);
                    if (!ShouldProceedSimplexPrint())
                    {
                        // simplex case => do not do this until we are at the last page
                        //                 when we are finished with printing
                        completionSource.SetResult(true);

                    }

                    Dispose();
                })).Start();
            }
        }

        /// <summary>
        /// Marks the run as begun, because EndPrint treats a run that never reached BeginPrint as
        /// cancelled.
        /// </summary>
        private void Pd_BeginPrint(object sender, PrintEventArgs e)
        {
            log.InfoFormat("BeginPrint (Action={0})", e.PrintAction);
            RaiseProgress(PrintState.PrintingDrawingStarted);
            printingStarted = true;
        }

        private void Pd_EndPrint(object sender, PrintEventArgs e)
        {
            log.InfoFormat("EndPrint (Action={0})", e.PrintAction);

            // A cancel flag, a missing BeginPrint, or no rendered page all count as a cancel.
            if (e.Cancel || !printingStarted || !printedOnePage)
            {
                // cancelled
                OnFailure(PrintState.PrintCancelled, new Exception("Cancelled"));
            }
            else if (!IsSimplex && nextPageToPrintIdx < Document.PdfDocument.PageCount)
            {
                // not all pages printed
                OnFailure(PrintState.PrintJobError, new Exception("Error"));
            }
            else
            {
                OnSuccess();
            }
            log.Debug("=================================");
        }

        private void Pd_QueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            // Orientation follows the page about to print; a 842 by 595 page, for example, is
            // switched to landscape.
            SizeF pageSize = Document.PdfDocument.PageSizes[nextPageToPrintIdx];
            e.PageSettings.Landscape = pageSize.Width > pageSize.Height;
        }

        private void Pd_PrintPage(object sender, PrintPageEventArgs e)
        {
            log.InfoFormat("PrintPage #{0}, max page is {1}", nextPageToPrintIdx + 1, Document.PdfDocument.PageCount);
            Graphics gr = e.Graphics;
            PdfDocument doc = Document.PdfDocument;

            SizeF sizeOfPage = doc.PageSizes[nextPageToPrintIdx];

            // PDF sizes are in points of 1/72 inch, so multiplying by DPI over 72 gives device
            // units; for example, 595 points at 600 dpi is about 4958.
            float width = sizeOfPage.Width * gr.DpiX / 72.0F;  // DpiX should be used here
            float height = sizeOfPage.Height * gr.DpiY / 72.0F;


            int leftOffset = 0;
            int topOffset = 0;
            int scaleInPercent = 100;
            if (customPrinterSettings != null)
            {
                // Dividing by 2.54 turns centimetres into inches, and multiplying by DPI gives
                // device units; for example, 0.5 at 600 dpi becomes 118.
                leftOffset = (int)(customPrinterSettings.HorizontalOffset / 2.54 * gr.DpiX);
                topOffset = (int)(customPrinterSettings.VerticalOffset / 2.54 * gr.DpiY);
                scaleInPercent = customPrinterSettings.Scale;
            }

            // Scale changes only the size, not the offset; a width of 4958 at 95 percent becomes
            // 4710.
            Rectangle page = new Rectangle(leftOffset, topOffset, (int)(width * scaleInPercent / 100.0f), (int)(height * scaleInPercent / 100.0f));

            if (log.IsDebugEnabled) {
                // A failure while reading these metrics is only logged, so it cannot stop the page
                // from rendering.
                try
                {
                    log.DebugFormat("Printing context has the following metrics:\n" +
                        "\tMarginBounds\t = {0}\n" +
                        "\tPageBounds\t = {1}\n" +
                        "\tPageSettings.Bounds\t = {2}\n" +
                        "\tPageSettings.HardMarginX\t = {3}\n" +
                        "\tPageSettings.HardMarginY\t = {4}\n" +
                        "\tPageSettings.Margins\t = {5}\n" +
                        "\tPageSettings.PrintableArea\t = {6}\n" +
                        "\tGraphics.ClipBounds\t = {7}\n" +
                        "\tGraphics.VisibleClipBounds\t = {8}\n" +
                        "\tGraphics.DpiX\t = {9}\n" +
                        "\tGraphics.DpiY\t = {10}",
                        e.MarginBounds,
                        e.PageBounds,
                        e.PageSettings.Bounds,
                        e.PageSettings.HardMarginX,
                        e.PageSettings.HardMarginY,
                        e.PageSettings.Margins,
                        e.PageSettings.PrintableArea,
                        e.Graphics.ClipBounds,
                        e.Graphics.VisibleClipBounds,
                        e.Graphics.DpiX,
                        e.Graphics.DpiY);
                    log.DebugFormat("Printed page has the following metrics:\n" +
                        "\tH-Offset\t = {0}\n" +
                        "\tV-Offset\t = {1}\n" +
                        "\tScale\t = {2}%\n" +
                        "\tBounds\t = {3}",
                        leftOffset,
                        topOffset,
                        scaleInPercent,
                        page);
                } catch (Exception e2)
                {
                    log.DebugFormat("Der Zugriff auf Druckereinstellungen für die Log-Informationen hat ein Fehler ausgelöst: {0}", e2);
                }
            }

            doc.Render(nextPageToPrintIdx, gr, gr.DpiX, gr.DpiY, page, PdfRenderFlags.ForPrinting | PdfRenderFlags.Annotations);

            // PrintJobStarted is raised once per instance, after the first page is drawn.
            if (!printedOnePage)
            {
                RaiseProgress(PrintState.PrintJobStarted);
                printedOnePage = true;
            }

            nextPageToPrintIdx++;

            // A simplex run stops after one page, and the next page needs a new printer from
            // GetNextPageSimplexDocPrinter.
            if (IsSimplex)
            {
                e.HasMorePages = false;
            }
            else
            {
                e.HasMorePages = nextPageToPrintIdx < doc.PageCount;
            }
        }

        /// <summary>
        /// Entsorgt ressourcenbelegende Objekte.
        /// </summary>
        public void Dispose()
        {
            // Repeated calls do nothing; the only work is removing the quit subscription, and the
            // Task is left as it is.
            if (isDisposed) return;

            isDisposed = true;

            SigPrintApp.Quit -= OnQuit;
        }
    }
}
