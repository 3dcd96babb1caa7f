using System.Linq;
using System.Drawing.Printing;

namespace RalnoBex
{
    /*
     * internally used class for printer settings and additional information
     */
    class CheckedPrinterSettings
    {
        /*
         * printer settings from Printer APIs
         */
        public PrinterSettings PrinterSettings { get; set; }

        /*
         * if printer is known as virtual printer
         */
        public bool IsVirtual { get; set; }
        
        /*
         * if capabilities and paper sizes were checked
         */
        public bool WasChecked { get; set; }
    }
}
