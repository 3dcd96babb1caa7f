/*
 * Holds a printer name for a print job in a single read-write property backed by a private field.
 */
namespace RalnoBex.PrintSpool
{
    internal class AMSPrintJobInfo
    {
        private string printerName;
        public string PrinterName
        {
            get
            {
                return printerName;
            }

            set
            {
                printerName = value;
            }
        }
    }
}
