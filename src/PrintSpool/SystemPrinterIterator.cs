/*
 * Runs a WMI query and hands each printer found to a callback, reduced to its DeviceID, DriverName
 * and PortName. The walk stops at the first callback result other than OK and returns that result.
 * If every callback returns OK, or the query finds nothing, the result is OK. Missing or null
 * properties reach the callback as empty strings.
 */
using System;
using System.Management;

namespace RalnoBex.PrintSpool
{
    public class SystemPrinterIterator : PrinterIterator
    {
        public PrinterChecker.PrinterCheckResult ForEach(string query, Func<PrinterProperties, PrinterChecker.PrinterCheckResult> callback)
        {
            // The using blocks dispose the searcher and the result collection even when the loop
            // returns early.
            using (ManagementObjectSearcher printSearcher = new ManagementObjectSearcher(query))
            using (var printers = printSearcher.Get())
            {
                foreach (ManagementObject printer in printers)
                {
                    var properties = printer.Properties;
                    var printProperties = new PrintPropertyPipe();
                    string deviceId = printProperties.GetProperty(properties, "DeviceID");
                    string driverName = printProperties.GetProperty(properties, "DriverName");
                    string portName = printProperties.GetProperty(properties, "PortName");
                    var currentprinter = new PrinterProperties(deviceId, driverName, portName);

                    PrinterChecker.PrinterCheckResult result = callback(currentprinter);
                    if (result != PrinterChecker.PrinterCheckResult.OK)
                    {
                        return result;
                    }
                }
            }
            return PrinterChecker.PrinterCheckResult.OK;
        }
    }
}
