/*
 * Fetches print documents from the server and reports print outcomes back to it.
 * FetchDruckDataAsync runs on a background thread. An initialization request fills the endpoints
 * and the document map, then each document's PDF is loaded and completion is signalled. Any
 * exception is reported to the server and then to listeners. The other methods read the shared map
 * and build requests from the endpoints, so they depend on initialization having finished.
 * ReportAppClosed sets a flag that makes a still-running fetch stop before the downloads.
 */
using RalnoBex.Connector.Dtos.Print;
using RalnoBex.PrintSpool;
using log4net;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace RalnoBex.Connector
{
    public class PrintConnector : ServerConnector
    {
        /// <summary>
        /// Set only by a CLOSING action and read by the fetch thread after initialization, so the
        /// PDF downloads are skipped once the app is closing.
        /// </summary>
        bool ShutdownAhead = false;
        private static readonly ILog log = LogManager.GetLogger(typeof(PrintConnector));
        /// <summary>
        /// Keyed by document id. Add throws on a duplicate id, so a response that lists the same id
        /// twice sends the fetch into its error path.
        /// </summary>
        protected IDictionary<String, AntragDokument> documents = new Dictionary<String, AntragDokument>();
        /// <summary>
        /// Null until the initialization response arrives. ReportPrintComplete and
        /// CheckPrintingAllowed dereference it without a check, while ReportAction tests it first.
        /// </summary>
        private DruckClientEndpoints endpoints;


        public PrintConnector(IRestClient client, EuzParameters parameters) : base(client, parameters) { }

        protected void FetchPdfs()
        {
            foreach (var doc in this.documents.Values)
            {
                // Progress restarts at 0 of 100 for each document rather than adding up across
                // documents.
                this.NotifyProgress("Starte Download...", 0, 100);
                this.LoadPdf(doc);
            }
        }

        internal AntragDruckDokument GetPrintDocument(String id) {
            return GetDocument(id) as AntragDruckDokument;
        }

        internal AntragDruckDokument GetFirstPrintDocument()
        {
            // On an empty map, FirstOrDefault yields a default pair whose Value is null, so this
            // returns null. It also returns null when the first entry is not a print document.
            return documents.FirstOrDefault().Value as AntragDruckDokument;
        }

        internal void ReportPrintComplete(bool success, int copyCount, AMSPrintJobInfo lastJobInfo, AntragDruckDokument doc)
        {
            log.InfoFormat("PRINT COMPLETE, SUCCESS? {0}", success);
            var request = new RestRequest(endpoints.PostPrintComplete, Method.POST);
            request.AddParameter("application/json", JsonConvert.SerializeObject(new DruckClientPrintCompleteDto
            {
                Id = doc.Id,
                Printer = lastJobInfo?.PrinterName,
                Count = copyCount,
                Success = success
            }), ParameterType.RequestBody);
            SendData(request);
        }

        public void FetchDruckDataAsync()
        {
            this.NotifyProgress("Rufe Dokumenteninformationen ab...", 0, 10);
            var thread = new System.Threading.Thread(this.FetchDruckDocumentInfo);
            thread.IsBackground = true;
            thread.Start();
        }

        private void ReportAction(DruckClientAction action) {
            if (action == DruckClientAction.CLOSING) {
                ShutdownAhead = true;
            }

            // A CLOSING action has already set the flag above even when it cannot be sent from
            // here.
            if (endpoints == null) {
                log.Warn("Can not report since endpoints are not yet available");
                return;
            }

            try {
                var request = new RestRequest(endpoints.PostReportProgress, Method.POST);
                request.AddParameter("application/json", JsonConvert.SerializeObject(action), ParameterType.RequestBody);
                SendData(request);
            } catch (Exception e) {
                log.Error(e);
            } finally {
                // Shutdown sits in finally, so a failed send still shuts the connector down.
                if (action == DruckClientAction.CLOSING) { Shutdown(); }
            }
        }

        internal void ReportAppClosed()
        {
            ReportAction(DruckClientAction.CLOSING);
        }

        private void FetchDruckDocumentInfo()
        {
            try
            {
                this.InitializeDruckClient();
                if (ShutdownAhead) {
                    //We maybe got no data, so to avoid querying for documents that don't exist, we return here.
                    return;
                }
                this.FetchPdfs();
                this.NotifyFetchComplete();
            }
            catch (Exception e)
            {
                ReportClientError(e, true);
                this.NotifyError(e);
            }
        }

        private void InitializeDruckClient() {
            log.Info("Initialisiere Druck-Client");
            var dto = this.SendInitializationRequest<DruckClientInitializationDto>(tempDto =>
            {
                this.endpoints = tempDto.Endpoints;
                SetReportErrorAddress(this.endpoints.PostReportError);
            });
            foreach (DruckClientDruckInfoDto d in dto.DruckInfos)
            {
                AntragDruckDokument doc = new AntragDruckDokument(d.Id, d.Filename, d.FileSize, d.DownloadLink, d.PaperKind, d.MaxCopies, d.AllCopies);
                this.documents.Add(doc.Id, doc);
            }
        }

        public AntragDokument GetDocument(String id)
        {
            if (id == null)
            {
                // A null id selects the first stored document, and First throws when none were
                // loaded. An unknown id makes the indexer throw KeyNotFoundException.
                return this.documents.Values.First();
            }

            return this.documents[id];
        }

        public ICollection<AntragDokument> GetDocuments()
        {
            return this.documents.Values;
        }

        public Boolean CheckPrintingAllowed(DocPrinter printer, int count)
        {
            var request = new RestRequest(endpoints.GetCheckPrint, Method.GET);
            request.AddParameter("count", count);
            request.AddParameter("doc", printer.Document.Id);

            var dto = MakeCall<DruckClientPrintingAllowedDto>(request);
            // A null response counts as a refusal, so printing is allowed only on an explicit yes
            // from the server.
            return (dto != null && dto.PrintingAllowed);
        }
    }
}
