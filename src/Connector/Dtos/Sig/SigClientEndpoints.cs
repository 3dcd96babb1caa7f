/*
 * Server links the signature client calls; the Nexus check and telemetry links are optional, and
 * the connector skips those calls when either is missing.
 */
using System;

namespace RalnoBex.Connector.Dtos.Sig
{
    public class SigClientEndpoints
    {
        public Uri PostReportProgress { get; set; }
        public Uri PostReportError { get; set; }
        public Uri GetDocument { get; set; }
        public Uri PostSignature { get; set; }
        public Uri PostRequestSignatureCheck { get; set; }
        public Uri? PostNexusCheck { get; set; }
        public Uri? PostTelemetrics { get; set; }
    }
}
