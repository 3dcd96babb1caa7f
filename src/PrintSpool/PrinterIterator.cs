using System;
using System.Management;
using System.Runtime.InteropServices;

namespace RalnoBex.PrintSpool
{
    /// <summary>
    /// Runs a printer query and hands each printer found to the callback.
    /// </summary>
    public interface PrinterIterator
    {
        PrinterChecker.PrinterCheckResult ForEach(string query, Func<PrinterProperties, PrinterChecker.PrinterCheckResult> callback);
    }

    public interface PropertyPipe
    {
        string GetProperty(PropertyDataCollection properties, string key);
    }

    /// <summary>
    /// Windows SYSTEMTIME, as the spooler lays it out.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SYSTEMTIME
    {
        public ushort wYear;
        public ushort wMonth;
        public ushort wDayOfWeek;
        public ushort wDay;
        public ushort wHour;
        public ushort wMinute;
        public ushort wSecond;
        public ushort wMilliseconds;
    }

    /// <summary>
    /// The Data member of PRINTER_NOTIFY_INFO_DATA: buffer size and pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PRINTER_NOTIFY_INFO_DATA_DATA
    {
        public uint cbBuf;
        public IntPtr pBuf;
    }
}
