/*
 * Managed mirrors of Windows print spooler constants and job records for platform invoke. The code
 * defines printer attribute and job status flags, job control commands, and two layouts of the
 * level-1 job record, one with unsigned and one with signed integer fields.
 */
using System;
using System.Runtime.InteropServices;

namespace RalnoBex.PrintSpool
{
    #region STRUCTS ENUMS

    /// <summary>
    /// Each value is a single bit, so attributes combine with | and are tested with &amp;, e.g. a
    /// shared network printer has 0x08 | 0x10 = 0x18.
    /// </summary>
    [FlagsAttribute]
    public enum PRINTERATTRIBUTES
    {
        QUEUED = 0x00000001,
        DIRECT = 0x00000002,
        DEFAULT = 0x00000004,
        SHARED = 0x00000008,
        NETWORK = 0x00000010,
        HIDDEN = 0x00000020,
        LOCAL = 0x00000040,
        ENABLE_DEVQ = 0x00000080,
        KEEPPRINTEDJOBS = 0x00000100,
        DO_COMPLETE_FIRST = 0x00000200,
        WORK_OFFLINE = 0x00000400,
        ENABLE_BIDI = 0x00000800,
        RAW_ONLY = 0x00001000,
        PUBLISHED = 0x00002000
    }

    /// <summary>
    /// Plain command codes, not flags: use one value at a time, because combining them yields
    /// another command, e.g. PAUSE | RESUME = 1 | 2 = 3, which is CANCEL.
    /// </summary>
    public enum JOBCONTROL
    {
        JOB_CONTROL_PAUSE = 1,
        JOB_CONTROL_RESUME = 2,
        JOB_CONTROL_CANCEL = 3,
        JOB_CONTROL_RESTART = 4,
        JOB_CONTROL_DELETE = 5,
        JOB_CONTROL_SENT_TO_PRINTER = 6,
        JOB_CONTROL_LAST_PAGE_EJECTED = 7,
        JOB_CONTROL_RETAIN = 8,
        JOB_CONTROL_RELEASE = 9
    }

    /// <summary>
    /// Sequential layout maps fields by position, so their order and types must match the native
    /// record exactly; CharSet.Auto picks the string encoding by platform.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct JOB_INFO_1
    {

        public uint JobId;
        public string pPrinterName;
        public string pMachineName;
        public string pUserName;
        public string pDocument;
        public string pDatatype;
        public string pStatus;
        public uint Status;
        public uint Priority;
        public uint Position;
        public uint TotalPages;
        public uint PagesPrinted;
        public SYSTEMTIME Submitted;
    }

    /// <summary>
    /// A job can carry several bits at once, e.g. 0x10 | 0x80 = 0x90 has both PRINTING and PRINTED
    /// set, so test single bits with &amp; rather than comparing for equality.
    /// </summary>
    [FlagsAttribute]
    public enum JOBSTATUS
    {
        JOB_STATUS_PAUSED = 0x00000001,
        JOB_STATUS_ERROR = 0x00000002,
        JOB_STATUS_DELETING = 0x00000004,
        JOB_STATUS_SPOOLING = 0x00000008,
        JOB_STATUS_PRINTING = 0x00000010,
        JOB_STATUS_OFFLINE = 0x00000020,
        JOB_STATUS_PAPEROUT = 0x00000040,
        JOB_STATUS_PRINTED = 0x00000080,
        JOB_STATUS_DELETED = 0x00000100,
        JOB_STATUS_BLOCKED_DEVQ = 0x00000200,
        JOB_STATUS_USER_INTERVENTION = 0x00000400,
        JOB_STATUS_RESTART = 0x00000800,
        JOB_STATUS_COMPLETE = 0x00001000,
        JOB_STATUS_RETAINED = 0x00002000,
        JOB_STATUS_RENDERING_LOCALLY = 0x00004000
    }

    /// <summary>
    /// Same fields as JOB_INFO_1 but with signed integers and per-field string marshaling; a C#
    /// struct without a StructLayout attribute is still laid out sequentially, so field order
    /// matters here too.
    /// </summary>
    public struct JOBINFO
    {
        public int JobId;

        /// <summary>
        /// LPTStr marshals each string as a pointer to a platform-dependent character string.
        /// </summary>
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pPrinterName;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string pMachineName;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string pUserName;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string pDocument;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string pDatatype;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string pStatus;

        public int Status;
        public int Priority;
        public int Position;
        public int TotalPages;
        public int PagesPrinted;
        public SYSTEMTIME Submitted;
    }
    #endregion
}
