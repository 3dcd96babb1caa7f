/*
 * Pairs the server part and the queue part of a printer name, both fixed at construction; either
 * may be null.
 */
namespace RalnoBex.PrintSpool
{
    public class PrinterName
    {
        public string Server { get; }
        public string Queue { get; }

        // Constructor
        public PrinterName(string server, string queue)
        {
            this.Server = server;
            this.Queue = queue;
        }
    }
}
