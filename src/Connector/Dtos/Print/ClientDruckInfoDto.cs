/*
 * JSON shapes for the print client. Its initialization response adds endpoint links and a list of
 * documents to print, each with name, paper kind, copy limits, size and download link. Further
 * shapes report a finished print job, whether printing is allowed, and the client's current
 * action.
 */
using System;

namespace RalnoBex.Connector.Dtos.Print
{
    public class DruckClientDruckInfoDto
    {
        public string Id { get; set; }
        public string Filename { get; set; }
        public string PaperKind { get; set; }
        public Int64 MaxCopies { get; set; }
        public Int64 AllCopies { get; set; }
        public Int64 FileSize { get; set; }
        public Uri DownloadLink { get; set; }
    }

    public class DruckClientEndpoints
    {
        public Uri PostReportProgress { get; set; }
        public Uri PostReportError { get; set; }

        public Uri GetDocument { get; set; }
        public Uri PostPrintComplete { get; set; }
        public Uri GetCheckPrint { get; set; }
    }

    public class DruckClientInitializationDto : ClientInitializationDto
    {
        public DruckClientEndpoints Endpoints { get; set; }

        public System.Collections.Generic.IList<DruckClientDruckInfoDto> DruckInfos { get; set; }
    }

    public class DruckClientPrintCompleteDto
    {
        public string Id { get; set; }
        public string Printer { get; set; }
        public int Count { get; set; }
        public bool Success { get; set; }
    }

    public class DruckClientPrintingAllowedDto
    {
        public bool PrintingAllowed { get; set; }
    }

    /// <summary>
    /// Two states, printing or closing, the same shape as the signature client's action enum.
    /// </summary>
    public enum DruckClientAction
    {
        PRINTING,
        CLOSING
    }
}
