/*
 * Drives printing for a PrintForm. It starts DocPrinter jobs and turns their states into a
 * progress window. For manual duplex it asks the user to turn the sheet and chains a printer for
 * the next page. Finished jobs are reported to the connector and the owner form. The connector's
 * fetch progress, completion and error events share the same progress window, and a counter of
 * running print tasks decides when that window may close. Window work goes through the owner
 * form's Invoke, so it runs on that form's UI thread.
 */
using RalnoBex.Connector;
using RalnoBex.PrintSpool;
using log4net;
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RalnoBex
{
        public class PrintFormController
        {
                /// <summary>
                /// Its Error, FetchComplete and Progress events are wired to this controller in the
                /// constructor and are not detached in this class.
                /// </summary>
                protected readonly PrintConnector connector;
                private static readonly ILog log = LogManager.GetLogger(typeof(PrintFormController));
                private PrintForm owner;

                /// <summary>
                /// Null while no progress window is open; it is created and cleared on the owner
                /// form's thread in ShowProgressForm and CloseProgressForm.
                /// </summary>
                private FrmProgress progForm;

                /// <summary>
                /// Counts print tasks started by StartPrint and not yet ended. It is changed only
                /// with Interlocked operations and decides when the progress window closes.
                /// </summary>
                private int queuedPrints;

                public PrintFormController(PrintConnector connector, PrintForm owner)
                {
                        this.connector = connector;
                        this.connector.Error += new ServerConnector.ErrorDelegate(Connector_Error);
                        this.connector.FetchComplete += new ServerConnector.ReceiveCompleteDelegate(Connector_FetchComplete);
                        this.connector.Progress += new ServerConnector.ProgressDelegate(Connector_Progress);
                        this.owner = owner;
                }

                /// <summary>
                /// Runs the action synchronously on the owner form's thread through Control.Invoke,
                /// passing that form. The caller blocks until the action returns, including any
                /// modal message box it shows.
                /// </summary>
                private void InvokeWithForm(Action<Form> action)
                {
                        Form form = owner.GetForm();
                        form.Invoke(new MethodInvoker(() =>
                        {
                                action(form);
                        }));
                }

                private void Connector_Progress(string message, int currentStep, int maxStep)
                {
                        ShowProgressForm();
                        // Converts steps to a percentage: step 3 of 4 gives 75. A maxStep of zero
                        // or less gives 0 instead of dividing by it.
                        progForm.Update(maxStep <= 0 ? 0 : (int)((float)currentStep / (float)maxStep * 100.0f), message);
                }

                /// <summary>
                /// Once the connector has fetched its data, the progress window closes and the
                /// owner's buttons become usable.
                /// </summary>
                private void Connector_FetchComplete()
                {
                        CloseProgressForm();
                        owner.EnableButtons(true);
                }

                /// <summary>
                /// Every connector error is fatal here: the window closes, the error dialog is
                /// shown, and the application exits after the user dismisses it.
                /// </summary>
                private void Connector_Error(Exception error)
                {
                        CloseProgressForm();
                        Tools.ShowError(error);
                        Application.Exit();
                }

                /// <summary>
                /// Starts one print and returns a task that ends when the DocPrinter's start task
                /// ends. The task faults with the original error of a failed start, or with a new
                /// exception on cancellation. The job's final outcome arrives separately through
                /// Doc_OnPrintProgress.
                /// </summary>
                public Task StartPrint(bool isTestPrint, AntragDruckDokument dokument, PrinterSettings printerSettings, CustomPrinterSettings customPrinterSettings)
                {
                        // A missing document is reported to the user and yields an already failed
                        // task, without touching the print counter.
                        if (dokument == null)
                        {
                                var msg = "Das Dokument für den Druck konnte nicht ermittelt werden.";
                                InvokeWithForm(form =>
                                {
                                        Tools.MessageBox.ShowModal(form, "Start des Druckvorgangs nicht möglich. " + msg, "Fehler beim Druckvorgang.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                });
                                return Tools.GetFailedTask(new Exception("Druck fehlgeschlagen"));
                        }

                        var beleg = dokument.Id;

                        var doc = new DocPrinter(dokument, isTestPrint, customPrinterSettings, printerSettings, connector.IsDemoMode);
                        // Multi-page copy or original documents on a printer set to simplex go
                        // through ActivateSimplexPrint. Doc_OnPrintProgress then continues each
                        // finished job with GetNextPageSimplexDocPrinter after asking the user to
                        // turn the page.
                        if (dokument.PdfDocument.PageCount > 1 && printerSettings.Duplex == System.Drawing.Printing.Duplex.Simplex)
                        {
                                if (beleg == AntragDruckDokument.COPY_ID || beleg == AntragDruckDokument.ORIGINAL_ID)
                                {
                                        doc.ActivateSimplexPrint(0); 
                                }

                        }
                        // Handlers are attached before StartPrint so events raised while it starts
                        // still reach this controller.
                        doc.OnPrintProgress += Doc_OnPrintProgress;
                        doc.CheckPrintCopyAllowed += Doc_CheckPrintCopyAllowed;

                        // Counted before the task starts, so the progress window stays open until
                        // OnPrintTaskEnded brings the count back to zero.
                        Interlocked.Increment(ref queuedPrints);
                        log.DebugFormat("Starte Druck, Warteschlange enthält nun: {0}", queuedPrints);

                        return doc.StartPrint().ContinueWith(t =>
                        {
                                // The counter is decremented first, so a faulted or cancelled
                                // print still releases its count before the exception is thrown.
                                OnPrintTaskEnded();

                                if (t.IsFaulted)
                                {
                                        // The continuation then faults with the print's original
                                        // error rather than the wrapping AggregateException.
                                        throw t.Exception.InnerException;
                                }

                                if (t.IsCanceled)
                                {
                                        throw new Exception("Der Druckvorgang wurde abgebrochen");
                                }
                        });
                }

                /// <summary>
                /// Decrements the running count. With two prints running, one ending leaves 1 and
                /// the window stays open; the last one ending leaves 0 and closes it.
                /// </summary>
                private void OnPrintTaskEnded()
                {
                        var queueStatus = Interlocked.Decrement(ref queuedPrints);
                        // A negative count means more endings than starts; it is logged and reset
                        // to 0 so later prints count from zero again.
                        if (queueStatus < 0)
                        {
                                log.WarnFormat("Achtung, die Anzahl der gestarteten Drucke wurde als negative Zahl gelesen: {0}", queueStatus);
                                Interlocked.Exchange(ref queuedPrints, 0);
                        }

                        if (queueStatus <= 0)
                        {
                                CloseProgressForm();
                        }
                }

                /// <summary>
                /// Looks the document up on the connector by id and starts a non-test print. A null
                /// lookup result ends in the failed task of the other overload.
                /// </summary>
                public Task StartPrint(string id, PrinterSettings printerSettings, CustomPrinterSettings customPrinterSettings)
                {
                        AntragDruckDokument selectedDocument = connector.GetPrintDocument(id);

                        return StartPrint(false, selectedDocument, printerSettings, customPrinterSettings);
                }

                /// <summary>
                /// Test prints skip the server check; otherwise the connector decides whether
                /// copyCount copies may be printed.
                /// </summary>
                private bool Doc_CheckPrintCopyAllowed(DocPrinter sender, int copyCount)
                {
                        if (sender.TestPrint)
                        {
                                return true;
                        }

                        return connector.CheckPrintingAllowed(sender, copyCount);
                }

                /// <summary>
                /// Maps each DocPrinter state to a progress step or a final outcome; states not
                /// handled here are only logged. Dialog abort and print cancellation end the job at
                /// once, without a progress update.
                /// </summary>
                private void Doc_OnPrintProgress(DocPrinter.PrintState state, DocPrinter sender)
                {
                        log.InfoFormat("Print progress: {0}", state);
                        if (state == DocPrinter.PrintState.DialogAborted || state == DocPrinter.PrintState.PrintCancelled)
                        {
                                HandleTerminalPrintEvent(state, sender);
                                return;
                        }
                        switch (state)
                        {
                                case DocPrinter.PrintState.DialogShown:
                                        UpdateProgress(20, "Warte auf Druckerauswahl durch Anwender...");
                                        break;
                                case DocPrinter.PrintState.PrinterChecked:
                                        UpdateProgress(30, "Drucker wurde überprüft.");
                                        break;
                                case DocPrinter.PrintState.PrintingDrawingStarted:
                                        UpdateProgress(50, "Dokument wird gedruckt...");
                                        break;
                                case DocPrinter.PrintState.PrintJobStarted:
                                        UpdateProgress(60, "Warte auf Abschluss des Druckvorgangs...");
                                        break;
                                case DocPrinter.PrintState.PrintingStarted:
                                        UpdateProgress(70, "Ausdruck erfolgt...");
                                        break;
                        }

                        // In manual duplex, a completed job for one page is not final. Invoke
                        // blocks until the user confirms the turn-page message. A printer for the
                        // next page then takes over the same handlers, and this one is disposed
                        // before it starts. No completion is reported for the page just printed.
                        if (state == DocPrinter.PrintState.PrintJobComplete && sender.ShouldProceedSimplexPrint())
                        {

                                InvokeWithForm(form =>
                                {
                                        Tools.BringWindowToFront(form);
                                        Tools.MessageBox.ShowModal(form, "Bitte die Seite umdrehen!", "Ausdruck", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                });
                                var nextDocPrinter = sender.GetNextPageSimplexDocPrinter();
                                nextDocPrinter.OnPrintProgress += Doc_OnPrintProgress;
                                nextDocPrinter.CheckPrintCopyAllowed += Doc_CheckPrintCopyAllowed;
                                sender.Dispose();
                                // The task returned here is neither awaited nor counted in
                                // queuedPrints.
                                nextDocPrinter.StartPrint();
                                return;
                        }

                        // A finished or failed job shows 90 percent and then goes through the
                        // common final handling, which disposes the printer.
                        if (state == DocPrinter.PrintState.PrintJobComplete || state == DocPrinter.PrintState.PrintJobError)
                        {
                                UpdateProgress(90, (state == DocPrinter.PrintState.PrintJobError ? "Fehlerhafter" : "Erfolgreicher") + " Druckvorgang wird abgeschlossen...");
                                HandleTerminalPrintEvent(state, sender);
                                return;
                        }

                        // When the copy release is refused, the hint suggests fewer copies if more
                        // than one was requested. The job then ends as an unsuccessful print.
                        if (state == DocPrinter.PrintState.PrintCopiesNotAllowed)
                        {
                                InvokeWithForm(form =>
                                {
                                        Tools.MessageBox.ShowModal(form,
                                                        "Die Freigabe des Ausdrucks konnte nicht eingeholt werden." +
                                                        (sender.PrintedCopyCount > 1 ?
                                                                " Reduzieren Sie die Anzahl der zu druckenden Exemplare und probieren Sie es erneut." :
                                                                "Sie können den Ausdruck erneut probieren.") +
                                                        "\n\nSollte ein Ausdruck weiterhin nicht möglich sein, wenden Sie sich an Ihre VELDAZA.",
                                                        "Ausdruck",
                                                        MessageBoxButtons.OK,
                                                        MessageBoxIcon.Information
                                        );
                                });
                                HandleTerminalPrintEvent(state, sender);
                        }
                }

                /// <summary>
                /// Disposes the printer before completion handling; HandlePrintComplete still reads
                /// its TestPrint, PrintedCopyCount, Document and job info afterwards.
                /// </summary>
                private void HandleTerminalPrintEvent(DocPrinter.PrintState state, DocPrinter sender)
                {
                        sender.Dispose();
                        HandlePrintComplete(state, sender);
                }
                /// <summary>
                /// Only non-test prints are reported to the server, with success meaning exactly
                /// PrintJobComplete.
                /// </summary>
                private void HandlePrintComplete(DocPrinter.PrintState state, DocPrinter sender)
                {
                        if (!sender.TestPrint)
                        {
                                connector.ReportPrintComplete(state == DocPrinter.PrintState.PrintJobComplete, sender.PrintedCopyCount, sender.BuildAMSPrintJobInfo(), sender.Document);
                        }

                        if (state == DocPrinter.PrintState.PrintJobComplete)
                        {
                                // Suggested copies drop by the printed count but not below zero: 2
                                // suggested and 3 printed gives Max(-1, 0) = 0.
                                sender.Document.suggestedCopies = Math.Max(sender.Document.suggestedCopies - sender.PrintedCopyCount, 0);
                                log.InfoFormat("Der Druckvorgang war erfolgreich.\n\n{0}", owner.GetPrintSuccessMessage(sender));
                        }
                        else
                        {
                                InvokeWithForm(form =>
                                {
                                        var errorMessage = "Der Druckvorgang war NICHT erfolgreich.";
                                        log.Warn(errorMessage);
                                        Tools.BringWindowToFront(form);
                                        Tools.MessageBox.ShowModal(form, errorMessage, "Ausdruck", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                });
                        }

                        // Buttons are re-enabled and the owner is notified for every outcome,
                        // successful or not.
                        owner.EnableButtons(true);
                        owner.HandlePrintComplete(state, sender);
                }

                /// <summary>
                /// DoEvents lets pending window messages run, so the progress window repaints while
                /// the caller is still busy.
                /// </summary>
                private void UpdateProgress(int progress, string message)
                {
                        log.Info(message);
                        ShowProgressForm();
                        progForm.Update(progress, message);
                        Application.DoEvents();
                }

                /// <summary>
                /// Returns without doing anything when the owner form is gone or has no handle yet,
                /// since Invoke needs a window handle.
                /// </summary>
                private void CloseProgressForm()
                {
                        var ownerForm = owner.GetForm();
                        if (ownerForm == null || !ownerForm.IsHandleCreated)
                        {
                                return;
                        }
                        InvokeWithForm(form =>
                        {
                                if (progForm != null)
                                {
                                        progForm.Close();
                                        progForm = null;
                                        // The owner form was disabled while the window was shown.
                                        // It is enabled and refocused only if a window was
                                        // actually open.
                                        form.Enabled = true;
                                        form.Focus();
                                }
                        });
                }

                /// <summary>
                /// Opens the progress window once, owned by the form, and disables the form so it
                /// can't be used meanwhile. Later calls only bring the existing window to the
                /// front.
                /// </summary>
                private void ShowProgressForm()
                {
                        InvokeWithForm(form =>
                        {
                                if (progForm == null)
                                {
                                        form.Enabled = false;
                                        progForm = new FrmProgress();
                                        progForm.Show(form);
                                }
                                else
                                {
                                        progForm.BringToFront();
                                }
                        });
                }
        }
}
