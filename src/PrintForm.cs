/*
 * Contract for a print window: toggle buttons, give success text, handle print completion, and
 * expose its Windows Forms form.
 */
using System.Windows.Forms;
using RalnoBex.PrintSpool;

namespace RalnoBex
{
    public interface PrintForm
    {
        void EnableButtons(bool state);
        string GetPrintSuccessMessage(DocPrinter sender);
        void HandlePrintComplete(DocPrinter.PrintState state, DocPrinter sender);
        Form GetForm();
    }
}
