/*
 * Shortens a printer name to maxLength characters for display by ending it with "...".
 */
using System.Drawing.Printing;

namespace RalnoBex.Services {

  public static class PrinterSettingsExtension {

    public static string GetPrinterName(this PrinterSettings settings, int maxLength) {
      string printerName = settings.PrinterName;
      if (printerName != null && printerName.Length > maxLength) {
        // E.g. maxLength 10 and a 15-character name keep 7 characters plus "..."; a maxLength
        // below 3 throws.
        printerName = printerName.Substring(0, maxLength - 3) + "...";
      }
      return printerName;
    }

  }

}
