/*
 * Decides whether chosen printer settings suit a document and shows a message when they do not.
 * IsValidPrinterSettings checks the paper size first. Unless PDF printers are allowed, it then
 * rejects names containing pdf or xps and queries WMI through printerIterator for the port and
 * driver of the matching printer. ShowPrintSelectError turns a rejected result into a message that
 * names the document.
 */
using System;
using System.Linq;
using System.Management;
using RalnoBex.Properties;
using System.Windows.Forms;
using log4net;
using System.Drawing.Printing;

namespace RalnoBex.PrintSpool
{
    public class PrinterChecker
    {
        private static ILog log = LogManager.GetLogger(typeof(PrinterChecker));


        /// <summary>
        /// Static and writable, so every check uses whatever iterator is assigned here.
        /// </summary>
        public static PrinterIterator printerIterator = new SystemPrinterIterator();


        public enum PrinterCheckResult
        {
            OK,
            PAGE_SIZE,
            FILE_PRINT,
            VIRTUAL_PRINTER,
            ERROR,
        }

        /// <summary>
        /// A paper mismatch is reported even when PDF printers are allowed, and a null document
        /// skips the paper check. Name matching ignores case, so a name like 'My PDF Writer' gives
        /// VIRTUAL_PRINTER.
        /// </summary>
        public static PrinterCheckResult IsValidPrinterSettings(PrinterSettings settings, AntragDruckDokument document, bool withPdfPrinter)
        {
            if (document != null && settings.DefaultPageSettings.PaperSize.Kind != document.PaperKind) {
                return PrinterCheckResult.PAGE_SIZE;
            }
            if (withPdfPrinter) {
                return PrinterCheckResult.OK;
            }

            if (settings.PrinterName.ToLower().Contains("pdf") || settings.PrinterName.ToLower().Contains("xps")) {
                return PrinterCheckResult.VIRTUAL_PRINTER;
            }

            return CheckBlacklists(settings);
        }


        private static PrinterCheckResult CheckBlacklists(PrinterSettings settings)
        {
            // Backslashes and quotes are escaped for the WQL string literal, so a name like
            // \\srv\lp appears in the query as \\\\srv\\lp.
            string safePrinterName = settings.PrinterName.Replace("\\","\\\\").Replace("\"", "\\\"").Replace("'", "\\'");
            log.DebugFormat("Ermittle Drucker mit Name: {0}", settings.PrinterName);

            // The leading % matches any printer whose name ends with the given name.
            String selectString = String.Format("SELECT * from Win32_Printer WHERE Name LIKE '%{0}'", safePrinterName);
            try
            {
                return printerIterator.ForEach(selectString, (printerProperties) =>
                {
                    string deviceId = printerProperties.DeviceID;
                    string driverName = printerProperties.DriverName;
                    string portName = printerProperties.PortName;

                    log.DebugFormat("{0}\t{1}\t{2}", deviceId, driverName, portName);

                    // Port checks ignore case, while the DeviceID and DriverName matches are
                    // case-sensitive; the first rule that matches decides the result.
                    string portNameLower = portName.ToLower();
                    if (deviceId.Contains("OneNote"))
                    {
                        return PrinterCheckResult.VIRTUAL_PRINTER;
                    }
                    // These ports write output to a file instead of a device.
                    if (portNameLower == "file:" || portNameLower == "portprompt:")
                    {
                        return PrinterCheckResult.FILE_PRINT;
                    }
                    if (portNameLower.Contains("pdf") || portNameLower.Contains("xpsport"))
                    {
                        return PrinterCheckResult.VIRTUAL_PRINTER;
                    }
                    if (driverName.Contains("Shared Fax Driver") || portNameLower == "shrfax:")
                    {
                        return PrinterCheckResult.VIRTUAL_PRINTER;
                    }
                    return PrinterCheckResult.OK;
                });
            }
            catch (Exception e)
            {
                // Any failure in the query or the callback yields ERROR, which the dialog loop in
                // DocPrinter treats as a rejection.
                log.Error(e);
                return PrinterCheckResult.ERROR;
            }            
        }


        /// <summary>
        /// PAGE_SIZE also changes the advice to choosing another paper format, while ERROR and any
        /// other value get the generic reason. The document is named by its Id: the original, the
        /// copy, or else its file name.
        /// </summary>
        public static void ShowPrintSelectError(PrinterCheckResult checkResult, AntragDruckDokument document) {
            string reason, advice = "Wählen Sie bitte einen anderen Drucker aus.";
            if (checkResult == PrinterCheckResult.PAGE_SIZE) {
                reason = "Das gewählte Papierformat weicht vom benötigten Papierformat (" + document.PaperKind.ToString() + ") ab.";
                advice = "Wählen Sie bitte ein anderes Papierformat.";
            } else if (checkResult == PrinterCheckResult.VIRTUAL_PRINTER) {
                reason = "Der Ausdruck kann nicht auf virtuellen Druckern (PDF-Drucker, XPS-Drucker etc.) erfolgen.";
            } else if (checkResult == PrinterCheckResult.FILE_PRINT) {
                reason = "Der Ausdruck kann nicht in eine Datei erfolgen.";
            } else {
                reason = "Der Drucker konnte nicht überprüft werden.";
            }
            string what;
            if (document.Id == AntragDruckDokument.ORIGINAL_ID)
            {
                what = "Das Original";
            }
            else if (document.Id == AntragDruckDokument.COPY_ID)
            {
                what = "Die Durchschrift";
            }
            else
            {
                what = "Das Dokument '" + document.filename + "'";
            }

            Tools.MessageBox.Show(what + " kann auf dem gewählten Drucker nicht gedruckt werden:\n\n" + reason + "\n\n" + advice, "Ausdruck nicht möglich.", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
