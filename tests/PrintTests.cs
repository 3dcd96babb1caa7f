/*
 * Drives printing end to end against the shared portal fixture and the CUPS queues named in the
 * class summary. The cases cover the copy limits granted by the server, the print dialog, the
 * document list, printer checks and saved printer settings. Fetched turns the connector's
 * asynchronous fetch into a blocking call. Printer builds PrinterSettings through the same encoded
 * form the program decodes. CompletedJobs counts finished CUPS jobs, so a test can see whether a
 * job really reached the Buero-Drucker queue.
 */
using System;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RalnoBex.Connector;
using RalnoBex.PrintSpool;
using Xunit;

namespace RalnoBex.Tests
{
    /// <summary>
    /// Printing against the server stand-in and the CUPS queues of stubs/Printer/cups.sh:
    /// Buero-Drucker (A4), Letter-Drucker and PDF-Drucker.
    /// </summary>
    [Collection("portal")]
    public class PrintTests
    {
        private readonly Portal portal;

        public PrintTests(Portal portal)
        {
            this.portal = portal;
        }

        private PrintConnector Fetched(string query)
        {
            // Both handlers are attached before the fetch starts, so a quick completion is not
            // missed. An error also sets the event, which ends the wait at once and lets
            // Assert.Null report the error instead of waiting out the 30-second timeout.
            var connector = portal.Print(query);
            var done = new ManualResetEventSlim();
            Exception error = null;
            connector.FetchComplete += done.Set;
            connector.Error += e => { error = e; done.Set(); };
            connector.FetchDruckDataAsync();
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            Assert.Null(error);
            return connector;
        }

        /// <summary>
        /// For example, Printer("Letter-Drucker") decodes
        /// "printer=Letter-Drucker&amp;paper=US+Letter&amp;duplex=0"; every other name gets A4
        /// paper, and duplex=0 in all cases.
        /// </summary>
        private static PrinterSettings Printer(string name) =>
            CustomPrinterSettings.DecodePrinterSettings("printer=" + name + "&paper=" + (name == "Letter-Drucker" ? "US+Letter" : "A4") + "&duplex=0");

        private static int CompletedJobs()
        {
            // lpstat -W completed -o lists finished jobs one per line, each starting with its
            // queue name and a dash. Reading to the end before WaitForExit keeps a full output
            // pipe from stalling the process.
            var lpstat = Process.Start(new ProcessStartInfo("lpstat", "-W completed -o") { UseShellExecute = false, RedirectStandardOutput = true });
            string output = lpstat.StandardOutput.ReadToEnd();
            lpstat.WaitForExit();
            return output.Split('\n').Count(l => l.StartsWith("Buero-Drucker-"));
        }

        [Fact]
        public void CopiesArePrintedOnlyAsFarAsTheServerAllows()
        {
            var connector = Fetched("m=PaidPrint");
            var copy = connector.GetPrintDocument(AntragDruckDokument.COPY_ID);
            // The server grants the original one copy and the copy document three.
            Assert.Equal(1, connector.GetPrintDocument(AntragDruckDokument.ORIGINAL_ID).allCopies);
            Assert.Equal(3, copy.allCopies);

            var settings = Printer("Buero-Drucker");
            // Two of the three allowed copies are printed, so the log line at the end reports 3 -
            // 2 = 1 remaining.
            settings.Copies = 2;
            var printer = new DocPrinter(copy, false, new CustomPrinterSettings(0.5f, 0, 90), settings, false);
            printer.CheckPrintCopyAllowed += (sender, count) => connector.CheckPrintingAllowed(sender, count);
            // The count is taken before printing, so the new job shows up as a difference of
            // exactly one.
            int jobs = CompletedJobs();
            Assert.True(printer.StartPrint().Wait(TimeSpan.FromSeconds(60)));
            connector.ReportPrintComplete(true, printer.PrintedCopyCount, printer.BuildAMSPrintJobInfo(), copy);
            // Polls CUPS for up to 100 × 100 ms = 10 s until the finished job appears.
            for (int i = 0; i < 100 && CompletedJobs() == jobs; i++) Thread.Sleep(100);
            Assert.Equal(jobs + 1, CompletedJobs());
            Assert.True(portal.Logged("Druck abgeschlossen: kopie x2 auf 'Buero-Drucker', Erfolg=True (verbleibend 1)"));

            // This printer asks for two copies again, but only one is left. The connector refuses,
            // the task faults (Wait wraps the exception in an AggregateException), the last
            // progress state is PrintCopiesNotAllowed, and no CUPS job is added.
            var refused = new DocPrinter(copy, false, null, settings, false);
            refused.CheckPrintCopyAllowed += (sender, count) => connector.CheckPrintingAllowed(sender, count);
            DocPrinter.PrintState? last = null;
            refused.OnPrintProgress += (state, sender) => last = state;
            Assert.Throws<AggregateException>(() => refused.StartPrint().Wait());
            Assert.Equal(DocPrinter.PrintState.PrintCopiesNotAllowed, last);
            Assert.Equal(jobs + 1, CompletedJobs());
            Assert.False(ListensToQuit(refused));
        }

        /// <summary>Whether the printer would still fail its Task when the program quits.</summary>
        private static bool ListensToQuit(DocPrinter printer) =>
            ((Delegate)typeof(SigPrintApp).GetField("Quit", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))?
                .GetInvocationList().Any(listener => listener.Target == printer) ?? false;

        [Fact]
        public void PrinterChosenInTheDialogPrintsEverySimplexPage()
        {
            // Mono's print dialog gives the queue's A4 as PaperKind.Custom, so the document asks for that.
            var document = new AntragDruckDokument("doc1", "antrag.pdf", 0, null, "Custom", 1, 1);
            Portal.ReadDocument(document, "antrag.pdf");
            // Answers each print dialog as the user would: first Cancel, then OK on the default printer.
            var answer = DialogResult.Cancel;
            int dialogs = 0;
            // A WinForms timer ticks through the message loop that a modal dialog runs, so it can
            // answer the dialog while StartPrint waits on it.
            using (var timer = new System.Windows.Forms.Timer { Interval = 300 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToList copies the open modal forms first, because clicking a button closes
                    // the dialog and changes Application.OpenForms.
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        dialogs++;
                        // answer.ToString() gives "Cancel" or "OK", which is matched against the
                        // button text.
                        Portal.Controls<Button>(dialog).First(b => b.Text == answer.ToString()).PerformClick();
                    }
                };
                timer.Start();

                var cancelled = new DocPrinter(document, true, null, null, false);
                // Cancelling the dialog yields a canceled task rather than a faulted one.
                Assert.True(cancelled.StartPrint().IsCanceled);
                Assert.False(ListensToQuit(cancelled));

                answer = DialogResult.OK;
                var printer = new DocPrinter(document, true, null, null, false);
                printer.ActivateSimplexPrint(0);
                printer.CheckPrintCopyAllowed += (sender, count) => true;
                DocPrinter next = null;
                // On PrintJobComplete the printer for the next simplex page is taken from the
                // sender; the loop below polls up to 10 s for it.
                printer.OnPrintProgress += (state, sender) => { if (state == DocPrinter.PrintState.PrintJobComplete) next = sender.GetNextPageSimplexDocPrinter(); };
                var printed = printer.StartPrint();
                for (int i = 0; i < 100 && next == null; i++) Thread.Sleep(100);
                // The next-page printer needs its own allowance handler, because handlers are
                // attached per DocPrinter.
                next.CheckPrintCopyAllowed += (sender, count) => true;
                next.StartPrint();
                Assert.True(printed.Wait(TimeSpan.FromSeconds(60)));
                // Only the cancelled and the accepted dialogs were counted, so the next-page
                // printer opened no dialog of its own.
                Assert.Equal(2, dialogs);
            }
        }

        [Fact]
        public void EveryDocumentIsListedWithItsOwnCopies()
        {
            var documents = Fetched("m=AllDocumentPrint").GetDocuments().Cast<AntragDruckDokument>().ToList();
            Assert.Equal(new[] { "antrag.pdf", "ursprungszeugnis.pdf", "rechnung.pdf" }, documents.Select(d => d.filename));
            // Each document carries its own suggested copies (1, 2 and 3) in server order.
            Assert.Equal(new long[] { 1, 2, 3 }, documents.Select(d => d.suggestedCopies));
            Assert.All(documents, d => Assert.Equal(PaperKind.A4, d.PaperKind));
            // GetDocument(null) on a single-document print gives that one document, doc1.
            Assert.Equal("doc1", ((AntragDruckDokument)Fetched("m=DocumentPrint").GetDocument(null)).Id);
        }

        [Fact]
        public void VirtualPrintersAndOtherPaperAreRefused()
        {
            var document = Fetched("m=DocumentPrint").GetPrintDocument("doc1");
            Assert.Equal(PrinterChecker.PrinterCheckResult.OK, PrinterChecker.IsValidPrinterSettings(Printer("Buero-Drucker"), document, false));
            // PDF-Drucker is refused as virtual unless the third argument is true. Letter-Drucker
            // then fails on page size against the A4 document, but passes when no document is
            // given.
            Assert.Equal(PrinterChecker.PrinterCheckResult.VIRTUAL_PRINTER, PrinterChecker.IsValidPrinterSettings(Printer("PDF-Drucker"), document, false));
            Assert.Equal(PrinterChecker.PrinterCheckResult.OK, PrinterChecker.IsValidPrinterSettings(Printer("PDF-Drucker"), document, true));
            Assert.Equal(PrinterChecker.PrinterCheckResult.PAGE_SIZE, PrinterChecker.IsValidPrinterSettings(Printer("Letter-Drucker"), document, true));
            Assert.Equal(PrinterChecker.PrinterCheckResult.OK, PrinterChecker.IsValidPrinterSettings(Printer("Letter-Drucker"), null, false));
        }

        [Fact]
        public void SavedPrinterIsLoadedAgain()
        {
            // The key is "printerSettings" followed by the suffix, so LoadPrinterSettings("Test")
            // reads this value.
            SettingPersistence.SetValue("printerSettingsTest", CustomPrinterSettings.EncodePrinterSettings(Printer("Letter-Drucker")));
            var loaded = SettingPersistence.LoadPrinterSettings("Test");
            Assert.Equal("Letter-Drucker", loaded.PrinterName);
            Assert.Equal(PaperKind.Letter, loaded.DefaultPageSettings.PaperSize.Kind);
            // No scale was saved, so LoadScale gives 100.
            Assert.Equal(100, SettingPersistence.LoadScale("Test"));
            SettingPersistence.DeleteValue("printerSettingsTest");
            // Once the value is deleted, no settings are returned.
            Assert.Null(SettingPersistence.LoadPrinterSettings("Test"));
        }
    }
}
