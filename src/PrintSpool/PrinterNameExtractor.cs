/*
 * Splits a spooler printer name into server and queue. A name that starts with a backslash and has
 * another backslash at index 2 or later is cut at that backslash, and leading backslashes are
 * stripped from the queue. Any other name becomes the queue, with a null server.
 */
using System;

namespace RalnoBex.PrintSpool
{
    public class PrinterNameExtractor
    {
        public static PrinterName Extract(string spoolerName)
        {
            if (spoolerName.StartsWith(@"\") && spoolerName.IndexOf(@"\", 2) > 0)
            {
                int length = spoolerName.IndexOf(@"\", 2);
                string server = spoolerName.Substring(0, length);
                // A single leading backslash is doubled, so \srv\q gives server \\srv, while
                // \\srv\\q gives \\srv and, after stripping, queue q.
                if (server.StartsWith(@"\") && !server.StartsWith(@"\\"))
                {
                    server = @"\" + server;
                }
                string queue = spoolerName.Substring(length + 1);
                while (queue.StartsWith(@"\"))
                {
                    queue = queue.Substring(1);
                }
                return new PrinterName(server, queue);
            }
            else
            {
                return new PrinterName(null, spoolerName);
            }
        }
    }
}
